using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The practice scenes: the tutorial chance (TutorialChanceScene), a warm-up penalty taken three
/// times with its tutorials and stats, and the flick practice (FlickTest), balls set up in turn at
/// kick positions before a target in the goal. Both play the 3D chance of ChanceScenes.
/// </summary>
public static class PracticeScenes {
	#region TutorialChanceScene

	/// <summary>
	/// The managers (a copy, which ManagersContainer destroys when the game already has them), the
	/// tutorial panel and states, the 3D chance as a tutorial, and the stats view. The chance and
	/// the views are switched on by PracticeSceneStart once the team is there.
	/// </summary>
	public static void BuildTutorialChanceScene() {
		GameObject managers = BuildManagers(true);

		GameObject tutorials = SceneBuilder.Create("TutorialManager");
		TutorialManager tutorialManager = tutorials.AddComponent<TutorialManager>();
		SceneBuilder.Set(tutorialManager, "m_tutorial_ui", MainMenuScene.BuildTutorialView(tutorials.transform));

		MatchChanceManager chance = ChanceScenes.BuildChance3D(true);
		chance.m_is_tutorial = true;
		// The placeholder players and keeper stay; this is not the debug chance picker.
		SceneBuilder.Set(chance, "m_debug_scene_mode", false);

		GameObject ui = SceneBuilder.Create("UIRoot");
		UICamera uiCamera = SceneBuilder.Add<UICamera>("Camera", ui.transform);
		uiCamera.gameObject.AddComponent<Camera>();
		TutorialChanceViewManager viewManager = SceneBuilder.Add<TutorialChanceViewManager>("TutorialChanceViewManager", ui.transform);
		SceneBuilder.Set(viewManager, "m_matchChanceManager", chance);
		SceneBuilder.Set(viewManager, "m_viewStats", BuildStatsView(ui.transform, viewManager));
		TutorialTriggerPlayerStars stars = SceneBuilder.Add<TutorialTriggerPlayerStars>("PlayerStarsTrigger", tutorials.transform);
		ShootingPlayerView shooter = BuildShootingPlayerView(ui.transform);
		SceneBuilder.Set(stars, "m_shootingPlayerView", shooter);
		SceneBuilder.Set(viewManager, "m_tutorial_warmup", SceneBuilder.State("Warmup", "tutorial_warmup", tutorials.transform,
			SceneBuilder.Step("WARM-UP", "Take three penalties to warm up. The keeper gets better as you score."),
			SceneBuilder.Step("YOUR STRIKER", "Your striker runs up to the ball. Get ready to shoot.", stars, shooter.gameObject)));
		SceneBuilder.Set(viewManager, "m_tutorial_window", SceneBuilder.State("Window", "tutorial_window", tutorials.transform,
			SceneBuilder.Step("THE SHOOTING WINDOW", "When your striker reaches the ball, time slows down: that is your moment to shoot.")));
		SceneBuilder.Set(viewManager, "m_tutorial_flick", SceneBuilder.State("Flick", "tutorial_flick", tutorials.transform,
			SceneBuilder.Step("FLICK TO SHOOT", "Swipe up the screen towards the goal. The faster the swipe, the harder the shot.")));
		SceneBuilder.Set(viewManager, "m_tutorial_curve", SceneBuilder.State("Curve", "tutorial_curve", tutorials.transform,
			SceneBuilder.Step("CURL IT", "Bend your swipe to curl the ball around the keeper.")));
		SceneBuilder.Set(viewManager, "m_tutorial_accuracy", SceneBuilder.State("Accuracy", "tutorial_accuracy", tutorials.transform,
			SceneBuilder.Step("PICK YOUR SPOT", "Aim for the corners: the keeper saves what comes straight at him.")));
		SceneBuilder.Set(viewManager, "m_tutorial_more_kicks", SceneBuilder.State("MoreKicks", "tutorial_more_kicks", tutorials.transform,
			SceneBuilder.Step("MORE KICKS", "Keep practising: continue for three more kicks.")));
		SceneBuilder.BuildBackgroundMask(ui.transform);

		PracticeSceneStart start = SceneBuilder.Add<PracticeSceneStart>("PracticeSceneStart");
		start.m_roots = new GameObject[] { tutorials, chance.gameObject, ui };
		SceneBuilder.Activate(managers, start.gameObject);
	}

	/// <summary>
	/// The round's results, saved hidden: attempts, goals, misses and accuracy, and the quit and
	/// continue buttons, which the view hides with itself (their parent) on continue.
	/// </summary>
	static TutorialChanceStatsView BuildStatsView(Transform parent, TutorialChanceViewManager manager) {
		TutorialChanceStatsView view = SceneBuilder.Add<TutorialChanceStatsView>("TutorialChanceStats", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_label_attempts", SceneBuilder.Label("Attempts", root));
		SceneBuilder.Set(view, "m_label_scored", SceneBuilder.Label("Scored", root));
		SceneBuilder.Set(view, "m_label_missed", SceneBuilder.Label("Missed", root));
		SceneBuilder.Set(view, "m_label_accuracy", SceneBuilder.Label("Accuracy", root));
		SceneBuilder.Set(view, "m_body_copy", SceneBuilder.Label("BodyCopy", root, "Well done! Keep practising or head to the main menu."));
		SceneBuilder.Set(view, "m_quit_button", SceneBuilder.Button("StatsQuitButton", root, "Main Menu"));
		SceneBuilder.Set(view, "m_continue_button", SceneBuilder.Button("StatsContinueButton", root, "Continue"));
		SceneBuilder.Set(view, "m_manager", manager);
		view.gameObject.SetActive(false);
		return view;
	}

	/// <summary>
	/// The striker's name and skill stars, saved switched off: the player-stars step shows it as its
	/// art.
	/// </summary>
	static ShootingPlayerView BuildShootingPlayerView(Transform parent) {
		ShootingPlayerView view = SceneBuilder.Add<ShootingPlayerView>("ShootingPlayerView", parent);
		SceneBuilder.Set(view, "m_name", SceneBuilder.Label("Name", view.transform));
		GameObject stars = SceneBuilder.Create("Stars", view.transform);
		UISprite[] starSprites = new UISprite[5];
		for (int i = 0; i < starSprites.Length; i++) {
			starSprites[i] = SceneBuilder.Add<UISprite>("Star" + i, stars.transform);
		}
		SceneBuilder.Set(view, "m_starContainer", stars);
		SceneBuilder.Set(view, "m_starSprites", starSprites);
		view.gameObject.SetActive(false);
		return view;
	}

	#endregion

	#region FlickTest

	/// <summary>
	/// The 3D chance's ball, keeper and flick shot without its manager (nothing here plays a
	/// chance file), the stadium, the target and the scored text, and the controller with its
	/// kick positions. The scene's ball, saved hidden, is the prefab the controller copies.
	/// </summary>
	public static void BuildFlickTestScene() {
		GameObject managers = BuildManagers(false);

		MatchChanceManager chance = ChanceScenes.BuildChance3D(true);
		chance.enabled = false;
		Transform root = chance.transform;
		SoccerBall ball = chance.m_ball_manager.GetBall();
		ball.gameObject.SetActive(false);

		FlickTestController controller = SceneBuilder.Add<FlickTestController>("FlickTestController", root);
		controller.m_ball_prefab = ball;
		controller.m_goalie = chance.m_goalkeeper;
		controller.m_flick_controller = chance.m_flick_controller;
		controller.m_shoot_target = BuildShootTarget(root);
		controller.m_kick_positions = new List<KickPosition> {
			Kick(new Vector3(41f, GameData.BALL_START_Y, 0f), new Vector3(52.1f, 1.6f, -2.4f)),
			Kick(new Vector3(38f, GameData.BALL_START_Y, -6f), new Vector3(52.1f, 0.6f, 2.6f)),
			Kick(new Vector3(36f, GameData.BALL_START_Y, 7f), new Vector3(52.1f, 1.8f, -2.8f))
		};

		GameObject ui = SceneBuilder.Create("UIRoot");
		UICamera uiCamera = SceneBuilder.Add<UICamera>("Camera", ui.transform);
		uiCamera.gameObject.AddComponent<Camera>();
		controller.m_scored_animation = SceneBuilder.Add<EffectManager>("ScoredText", ui.transform);

		SceneBuilder.Activate(managers, root.gameObject, ui);
		// The stadium without the chance's end-of-shot triggers, which end a chance this scene
		// does not have.
		ChanceScenes.BuildStadium(false);
		Object.DestroyImmediate(GameObject.Find("EndShot_Triggers"));
	}

	/// <summary>
	/// A trigger box in the goal mouth; the flying ball's rigidbody raises its OnTriggerEnter.
	/// </summary>
	static FlickShootTarget BuildShootTarget(Transform parent) {
		FlickShootTarget target = SceneBuilder.Add<FlickShootTarget>("ShootTarget", parent);
		target.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		target.gameObject.AddComponent<MeshRenderer>();
		return target;
	}

	/// <summary>
	/// A still ball at the position, a four-second window, the keeper on his line and a target
	/// a metre square (0.2 deep) at the aimed point.
	/// </summary>
	static KickPosition Kick(Vector3 position, Vector3 target) {
		KickPosition kick = new KickPosition();
		kick.m_position = position;
		kick.m_duration = 4f;
		kick.m_target_position = target;
		kick.m_target_scale = new Vector3(0.2f, 1f, 1f);
		return kick;
	}

	#endregion

	/// <summary>
	/// The managers a practice scene reads, as a copy of Init's: GameData (chance files, stadium,
	/// time scale) and, for the team, TeamManager and PlayerManager, and ParseManager switched off,
	/// so only its Awake runs (the Parse classes and keys; the login stays Init's).
	/// </summary>
	static GameObject BuildManagers(bool withTeam) {
		GameObject managers = SceneBuilder.Create("ManagersContainer");
		managers.AddComponent<ManagersContainer>();
		managers.AddComponent<GameData>();
		if (!withTeam) {
			return managers;
		}
		ParseManager parseManager = managers.AddComponent<ParseManager>();
		SceneBuilder.Set(parseManager, "m_parseInitBehaviour", managers.AddComponent<Parse.ParseInitializeBehaviour>());
		SceneBuilder.Set(parseManager, "m_databaseEnvironment", InitScene.DatabaseEnvironment);
		parseManager.enabled = false;
		managers.AddComponent<TeamManager>();
		managers.AddComponent<PlayerManager>();
		return managers;
	}

}

/// <summary>
/// A practice scene played on its own, as the editor plays whichever scene is open, has no team
/// loaded: the stored account's team is fetched through TeamManager first. Then the scene's
/// parts are switched on; without an account (no team) they stay off, as the chance reads the
/// team's skills.
/// </summary>
public class PracticeSceneStart : MonoBehaviour {
	public GameObject[] m_roots;

	IEnumerator Start() {
		if (TeamManager.ActiveTeam == null) {
			yield return StartCoroutine(TeamManager.Instance.LoadActiveTeam());
		}
		if (TeamManager.ActiveTeam == null) {
			Debug.LogError(Application.loadedLevelName + " needs a team: sign up first");
			yield break;
		}
		foreach (GameObject root in m_roots) {
			root.SetActive(true);
		}
	}
}
