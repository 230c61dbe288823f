/*
 * Registers every scene name with Engine.RegisterScene, paired with the delegate that builds it,
 * then calls Prefabs.RegisterAll so the Resources prefabs are registered in the same call. Names
 * come from GameData constants or literals.
 */
using UnityEngine;

/// <summary>
/// The game's scene list, as the build settings hold it: scene name and the code that builds it.
/// </summary>
public static class SceneList {
	public static void RegisterAll() {
		Engine.RegisterScene(GameData.SCENE_NAME_INIT_LEVEL, InitScene.Build);
		Engine.RegisterScene("SignUp", SignUpScene.Build);
		Engine.RegisterScene(GameData.SCENE_NAME_MAIN_LEVEL, MainMenuScene.Build);
		Engine.RegisterScene("KitTextureBakeTest", KitTextureBakeTestScene.Build);
		Engine.RegisterScene(GameData.SCENE_NAME_DEBUG, ChanceScenes.BuildDebugTestScene);
		// The day and night stadiums share one builder; only the boolean passed to BuildStadium
		// differs.
		Engine.RegisterScene(GameData.SCENE_NAME_DAY_STADIUM_LEVEL, () => ChanceScenes.BuildStadium(false));
		Engine.RegisterScene("RP_home_Night", () => ChanceScenes.BuildStadium(true));
		Engine.RegisterScene(GameData.SCENE_NAME_TUTORIAL, PracticeScenes.BuildTutorialChanceScene);
		Engine.RegisterScene(GameData.SCENE_NAME_FLICK_TEST_LEVEL, PracticeScenes.BuildFlickTestScene);
		Engine.RegisterScene(GameData.SCENE_NAME_MATCHCHANCE_LEVEL, MatchScenes.BuildMatchChanceScene);
		Engine.RegisterScene("MatchStateTester", MatchScenes.BuildMatchStateTester);
		Prefabs.RegisterAll();
	}
}
