using UnityEngine;

/// <summary>
/// The scene KitTextureBakeTest, opened from the main menu's debug panel: the kit baker and the
/// active team on its plinths, whose kit assigner bakes the team's kit from the kitBake textures
/// (or loads the kit last baked), seen through a free-flying debug camera.
/// </summary>
public static class KitTextureBakeTestScene {
	public static void Build() {
		GameObject world = SceneBuilder.Create("KitTextureBakeTest");
		SceneBuilder.Add<KitTextureBaker>("KitTextureBaker", world.transform);

		Camera camera = SceneBuilder.Add<Camera>("DebugCamera", world.transform);
		camera.tag = "MainCamera";
		camera.fieldOfView = 30f;
		camera.transform.localPosition = new Vector3(0f, 1.6f, -3.2f);
		camera.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
		DebugCamera debugCamera = camera.gameObject.AddComponent<DebugCamera>();
		SceneBuilder.Set(debugCamera, "m_walkSpeed", 2f);
		SceneBuilder.Set(debugCamera, "m_sprintSpeed", 6f);

		MainMenuScene.BuildPlayerModels("ActiveTeamModels", world.transform, TeamManager.TeamID.Active, null);

		SceneBuilder.Activate(world);
	}
}
