using UnityEngine;

/// <summary>
/// The main menu's debug panel and the restore-account view it opens, both saved hidden. The side
/// menu's debug button (shown on the debug databases) shows and hides the panel.
/// </summary>
public static class DebugPanelScene {
	public static void Build(Transform parent, UIButton debugButton) {
		RestoreAccountView restoreView = BuildRestoreAccountView(parent);

		MainMenuDebugView view = SceneBuilder.Add<MainMenuDebugView>("DebugPanel", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_debugSceneButton", SceneBuilder.Button("m_debugSceneButton", root, "Debug Scene"));
		SceneBuilder.Set(view, "m_deleteParseUserButton", SceneBuilder.Button("m_deleteParseUserButton", root, "Delete User"));
		SceneBuilder.Set(view, "m_textureBakeSceneButton", SceneBuilder.Button("m_textureBakeSceneButton", root, "Kit Bake Test"));
		SceneBuilder.Set(view, "m_matchSimButton", SceneBuilder.Button("m_matchSimButton", root, "Match Sim"));
		SceneBuilder.Set(view, "m_configRefreshButton", SceneBuilder.Button("m_configRefreshButton", root, "Refresh Config"));
		SceneBuilder.Set(view, "m_linkParseAccountToFB", SceneBuilder.Button("m_linkParseAccountToFB", root, "Link To Facebook"));
		SceneBuilder.Set(view, "m_restoreAccount", SceneBuilder.Button("m_restoreAccount", root, "Restore Account"));
		SceneBuilder.Set(view, "m_testNotification", SceneBuilder.Button("m_testNotification", root, "Enable Test Notification"));
		SceneBuilder.Set(view, "m_startTutorial", SceneBuilder.Button("m_startTutorial", root, "Start Tutorial"));
		SceneBuilder.Set(view, "m_postEffectsToggle", SceneBuilder.Button("m_postEffectsToggle", root, "Post Effects"));
		SceneBuilder.Set(view, "m_restoreTeamView", restoreView);
		view.gameObject.SetActive(false);

		// As the buttons' On Click lists are set in the scene: show or hide the panel, open the flick
		// practice.
		GameObject panel = view.gameObject;
		EventDelegate.Add(debugButton.onClick, () => NGUITools.SetActiveSelf(panel, !panel.activeSelf));
		EventDelegate.Add(SceneBuilder.Button("FlickTestButton", root, "Flick Test").onClick, () => GameData.Instance.PlayShootPracticeScene());
	}

	/// <summary>
	/// The team found by Facebook id, its name and coins, with accept and reject.
	/// </summary>
	static RestoreAccountView BuildRestoreAccountView(Transform parent) {
		RestoreAccountView view = SceneBuilder.Add<RestoreAccountView>("RestoreAccountView", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_teamInfo", SceneBuilder.Label("m_teamInfo", root));
		SceneBuilder.Set(view, "m_acceptButton", SceneBuilder.Button("m_acceptButton", root, "Restore"));
		SceneBuilder.Set(view, "m_rejectButton", SceneBuilder.Button("m_rejectButton", root, "Cancel"));
		view.gameObject.SetActive(false);
		return view;
	}
}
