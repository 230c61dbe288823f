using UnityEngine;

/// <summary>
/// The debug overlays a scene shows over its interface: the FPS button with its counter (saved
/// hidden; the button hides itself off the debug databases) and the console log (it hides itself
/// unless the console is on); and the match's debug view.
/// </summary>
public static class DebugOverlays {
	public static void Build(Transform parent) {
		Transform root = SceneBuilder.Create("DebugOverlays", parent).transform;

		FPSCounter counter = SceneBuilder.Add<FPSCounter>("FPSCounter", root);
		SceneBuilder.Set(counter, "m_fpsCounter", SceneBuilder.Label("m_fpsCounter", counter.transform));
		counter.gameObject.SetActive(false);

		ToggleFPS toggle = SceneBuilder.Add<ToggleFPS>("ToggleFPS", root);
		SceneBuilder.Set(toggle, "m_toggleFPSButton", SceneBuilder.Button("m_toggleFPSButton", toggle.transform, "FPS"));
		SceneBuilder.Set(toggle, "m_fpsCounterGameObject", counter.gameObject);

		ConsoleLogView console = SceneBuilder.Add<ConsoleLogView>("ConsoleLogView", root);
		SceneBuilder.Set(console, "m_ConsoleLogText", SceneBuilder.Label("m_ConsoleLogText", console.transform));
		SceneBuilder.Set(console, "m_ClearLogButton", SceneBuilder.Button("m_ClearLogButton", console.transform, "Clear"));
		SceneBuilder.Set(console, "m_RefreshLogButton", SceneBuilder.Button("m_RefreshLogButton", console.transform, "Refresh"));
	}

	/// <summary>
	/// The match's debug view: its button (saved hidden, shown in a chance on the debug databases)
	/// opens the contents, back to the main menu and the chance name on or off; the chance name is
	/// saved hidden.
	/// </summary>
	public static DebugView BuildDebugView(Transform parent) {
		DebugView view = SceneBuilder.Add<DebugView>("DebugView", parent);
		Transform root = view.transform;
		UIButton menuButton = SceneBuilder.Button("m_debugMenuButton", root, "Debug");
		menuButton.gameObject.SetActive(false);
		GameObject contents = SceneBuilder.Create("m_contentsGO", root);
		contents.SetActive(false);
		UILabel chanceName = SceneBuilder.Label("m_sceneName", root);
		chanceName.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_debugMenuButton", menuButton);
		SceneBuilder.Set(view, "m_mainMenuButton", SceneBuilder.Button("m_mainMenuButton", contents.transform, "Main Menu"));
		SceneBuilder.Set(view, "m_toggleChanceNameButton", SceneBuilder.Button("m_toggleChanceNameButton", contents.transform, "Chance Name"));
		SceneBuilder.Set(view, "m_sceneName", chanceName);
		SceneBuilder.Set(view, "m_contentsGO", contents);
		return view;
	}
}
