using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes of a chance: the debug chance picker (DebugTestScene), the stadiums it loads
/// additively (RP_home_Day, RP_home_Night) and the 3D part a chance plays in (also the match
/// scene's). The goal line is at GameData.GOAL_CENTER_BASE, the attack runs towards +x.
/// </summary>
public static class ChanceScenes {
	const float GOAL_HALF_WIDTH = 3.66f;
	const float GOAL_HEIGHT = 2.44f;
	const float GOAL_DEPTH = 2.2f;
	const float BALL_RADIUS = 0.11f;

	#region DebugTestScene

	/// <summary>
	/// The chance picker: the 3D chance with its placeholder players and keeper already in the
	/// scene, and the menu listing the chance files, with the skill and graph settings.
	/// </summary>
	public static void BuildDebugTestScene() {
		MatchChanceManager manager = BuildChance3D(true);

		GameObject ui = SceneBuilder.Create("UIRoot");
		UICamera uiCamera = SceneBuilder.Add<UICamera>("Camera", ui.transform);
		uiCamera.gameObject.AddComponent<Camera>();
		BuildDebugMenu(ui.transform, manager);
		SceneBuilder.BuildBackgroundMask(ui.transform);
		DebugOverlays.Build(ui.transform);

		SceneBuilder.Activate(manager.gameObject, ui);
	}

	static DebugSceneMenuView BuildDebugMenu(Transform parent, MatchChanceManager manager) {
		DebugSceneMenuView view = SceneBuilder.Add<DebugSceneMenuView>("DebugSceneMenu", parent);
		Transform root = view.transform;

		// The picker: chance list, replay and back buttons; hidden while a chance plays.
		GameObject selection = SceneBuilder.Create("ChanceSelectionMenu", root);
		UIScrollView scrollView = SceneBuilder.Add<UIScrollView>("ChanceList", selection.transform);
		scrollView.movement = UIScrollView.Movement.Vertical;
		Transform grid = SceneBuilder.Create("Grid", scrollView.transform).transform;
		SceneBuilder.Set(view, "m_chanceSelectionMenuContainer", selection);
		SceneBuilder.Set(view, "m_chanceButtonsScrollView", scrollView);
		SceneBuilder.Set(view, "m_chanceNamesGridContainer", grid);
		SceneBuilder.Set(view, "m_chanceButtonPrefab", ChanceButtonTemplate(grid));
		SceneBuilder.Set(view, "m_ChancesListTween", selection.AddComponent<TweenPosition>());
		UIButton replayButton = SceneBuilder.Button("m_ReplayButton", selection.transform, "Replay");
		replayButton.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_ReplayButton", replayButton);
		SceneBuilder.Set(view, "m_backToMainMenuButton", SceneBuilder.Button("m_backToMainMenuButton", selection.transform, "Main Menu"));
		SceneBuilder.Set(view, "m_refreshConfigData", SceneBuilder.Button("m_refreshConfigData", selection.transform, "Refresh Config"));
		SceneBuilder.Set(view, "m_powerGraphServerValues", SceneBuilder.Label("m_powerGraphServerValues", selection.transform));
		SceneBuilder.Set(view, "m_precisionGraphServerValues", SceneBuilder.Label("m_precisionGraphServerValues", selection.transform));

		// The buttons kept on screen: pick chance, graph mode and the shot upload.
		GameObject menuButtons = SceneBuilder.Create("MenuButtons", root);
		SceneBuilder.Set(view, "m_menuButtonsTween", menuButtons.AddComponent<TweenPosition>());
		SceneBuilder.Set(view, "m_HeadingLabel", SceneBuilder.Label("m_HeadingLabel", menuButtons.transform, "Match Chances"));
		UIButton pickButton = SceneBuilder.Button("m_PickChanceButton", menuButtons.transform, "Show Console");
		SceneBuilder.Set(view, "m_PickChanceButton", pickButton);
		SceneBuilder.Set(view, "m_SwitchModeButtonLabel", pickButton.GetComponentInChildren<UILabel>(true));
		SceneBuilder.Set(view, "m_graphSkillButton", SceneBuilder.Button("m_graphSkillButton", menuButtons.transform, "Graph / Skill"));
		SceneBuilder.Set(view, "m_submitShotDataButton", SubmitShotDataButton(menuButtons.transform));

		// The skill and curve settings.
		GameObject stats = SceneBuilder.Create("StatsContainer", root);
		SceneBuilder.Set(view, "m_StatsContainerTween", stats.AddComponent<TweenPosition>());
		SceneBuilder.Set(view, "m_goalie_skill_stat", StatSetting("m_goalie_skill_stat", stats.transform, 1f, 10f, 0f, 100f));
		SceneBuilder.Set(view, "m_shooting_player_stat", StatSetting("m_shooting_player_stat", stats.transform, 1f, 10f, 0f, 100f));
		SceneBuilder.Set(view, "m_power_curve_x_offset", StatSetting("m_power_curve_x_offset", stats.transform, 0.01f, 0.1f, -2f, 2f));
		SceneBuilder.Set(view, "m_power_curve_x_scale", StatSetting("m_power_curve_x_scale", stats.transform, 0.01f, 0.1f, 0.1f, 4f));
		SceneBuilder.Set(view, "m_precision_curve_x_offset", StatSetting("m_precision_curve_x_offset", stats.transform, 0.01f, 0.1f, -2f, 2f));
		SceneBuilder.Set(view, "m_precision_curve_x_scale", StatSetting("m_precision_curve_x_scale", stats.transform, 0.01f, 0.1f, 0.1f, 4f));

		SceneBuilder.Set(view, "m_matchChanceManager", manager);
		return view;
	}

	/// <summary>
	/// The chance button the list copies: a sprite anchored in the grid, the button and the name.
	/// </summary>
	static GameObject ChanceButtonTemplate(Transform parent) {
		ChanceNameButtonView button = SceneBuilder.Add<ChanceNameButtonView>("ChanceButton", parent);
		button.gameObject.AddComponent<UISprite>();
		button.gameObject.AddComponent<UIButton>();
		SceneBuilder.Set(button, "m_chanceName", SceneBuilder.Label("Label", button.transform));
		return button.gameObject;
	}

	/// <summary>
	/// Manual mode: shown, and enabled once a chance's shot record starts.
	/// </summary>
	static GameObject SubmitShotDataButton(Transform parent) {
		UIButton button = SceneBuilder.Button("m_submitShotDataButton", parent, "Submit Shot");
		SubmitShotDataButton submit = button.gameObject.AddComponent<SubmitShotDataButton>();
		SceneBuilder.Set(submit, "m_button_comp", button);
		return button.gameObject;
	}

	static GuiStatSettingView StatSetting(string name, Transform parent, float small, float large, float min, float max) {
		GuiStatSettingView stat = SceneBuilder.Add<GuiStatSettingView>(name, parent);
		SceneBuilder.Set(stat, "m_stat_value_label", SceneBuilder.Label("m_stat_value_label", stat.transform));
		SceneBuilder.Set(stat, "m_SmallStatDecrease", SceneBuilder.Button("m_SmallStatDecrease", stat.transform, "-"));
		SceneBuilder.Set(stat, "m_LargeStatDecrease", SceneBuilder.Button("m_LargeStatDecrease", stat.transform, "--"));
		SceneBuilder.Set(stat, "m_SmallStatIncrease", SceneBuilder.Button("m_SmallStatIncrease", stat.transform, "+"));
		SceneBuilder.Set(stat, "m_LargeStatIncrease", SceneBuilder.Button("m_LargeStatIncrease", stat.transform, "++"));
		SceneBuilder.Set(stat, "m_small_increment", small);
		SceneBuilder.Set(stat, "m_large_increment", large);
		SceneBuilder.Set(stat, "m_min_value", min);
		SceneBuilder.Set(stat, "m_max_value", max);
		return stat;
	}

	#endregion

	#region Stadium

	/// <summary>
	/// A stadium, loaded on top of a chance scene: the pitch, the goal frame and net at the goal
	/// line, the end-of-shot triggers around the goal and the crowd.
	/// </summary>
	public static void BuildStadium(bool night) {
		GameObject stadium = SceneBuilder.Create(night ? "RP_home_Night" : "RP_home_Day");
		Transform root = stadium.transform;

		BoxCollider pitch = SceneBuilder.Add<BoxCollider>("Pitch", root);
		pitch.transform.position = new Vector3(0f, -0.5f, 0f);
		// The ground goes on past the lines, farther than any shot carries: a shot off target comes
		// down on it and its flight ends there, not still falling when the next chance starts.
		pitch.size = new Vector3(300f, 1f, 300f);
		MeshRenderer pitchRenderer = pitch.gameObject.AddComponent<MeshRenderer>();
		pitchRenderer.sharedMaterial = BlankMaterial(night ? "pitch_night" : "pitch_day");

		Transform goal = SceneBuilder.Create("Goal", root).transform;
		goal.position = GameData.GOAL_CENTER_BASE;
		GoalFrame("LeftPost", goal, new Vector3(0.06f, GOAL_HEIGHT / 2f, -GOAL_HALF_WIDTH - 0.06f), new Vector3(0.12f, GOAL_HEIGHT, 0.12f));
		GoalFrame("RightPost", goal, new Vector3(0.06f, GOAL_HEIGHT / 2f, GOAL_HALF_WIDTH + 0.06f), new Vector3(0.12f, GOAL_HEIGHT, 0.12f));
		GoalFrame("Crossbar", goal, new Vector3(0.06f, GOAL_HEIGHT + 0.06f, 0f), new Vector3(0.12f, 0.12f, GOAL_HALF_WIDTH * 2f + 0.24f));
		BuildNet(goal);

		// Past the byline on either side of the goal, and over the bar: a shot there is over.
		Transform endShot = SceneBuilder.Create("EndShot_Triggers", root).transform;
		EndShotTrigger("Byline_Left", endShot, new Vector3(58f, 6f, -24f), new Vector3(12f, 12f, 40f));
		EndShotTrigger("Byline_Right", endShot, new Vector3(58f, 6f, 24f), new Vector3(12f, 12f, 40f));
		EndShotTrigger("OverTheBar", endShot, new Vector3(58f, 8.3f, 0f), new Vector3(12f, 11f, 8f));

		SceneBuilder.Add<CrowdSoundManager>("CrowdSoundManager", root);
		StadiumDressing.Build(root, night);
		SceneBuilder.Activate(stadium);
	}

	static void GoalFrame(string name, Transform goal, Vector3 localPosition, Vector3 size) {
		BoxCollider post = SceneBuilder.Add<BoxCollider>(name, goal);
		post.transform.localPosition = localPosition;
		post.size = size;
		post.gameObject.AddComponent<GoalFrameCollider>();
	}

	static void EndShotTrigger(string name, Transform parent, Vector3 position, Vector3 size) {
		BoxCollider trigger = SceneBuilder.Add<BoxCollider>(name, parent);
		trigger.transform.position = position;
		trigger.size = size;
		trigger.isTrigger = true;
		trigger.gameObject.AddComponent<EndShot_Trigger>();
	}

	/// <summary>
	/// The net's bounding boxes (back, roof, sides), each reporting to the net manager, on the net
	/// cloth's layer: a flying ball ignores their touch, its net check catches it there instead.
	/// </summary>
	static void BuildNet(Transform goal) {
		GoalNetManager net = SceneBuilder.Add<GoalNetManager>("Net", goal);
		GameObject cloth = SceneBuilder.Create("NetCloth", net.transform);
		cloth.layer = LayerMask.NameToLayer("goal_net_cloth");
		cloth.AddComponent<MeshRenderer>().sharedMaterial = BlankMaterial("net");
		NetBox("NetBack", net, new Vector3(GOAL_DEPTH + 0.05f, GOAL_HEIGHT / 2f, 0f), new Vector3(0.1f, GOAL_HEIGHT, GOAL_HALF_WIDTH * 2f));
		NetBox("NetRoof", net, new Vector3(GOAL_DEPTH / 2f + 0.12f, GOAL_HEIGHT + 0.05f, 0f), new Vector3(GOAL_DEPTH - 0.12f, 0.1f, GOAL_HALF_WIDTH * 2f));
		NetBox("NetLeft", net, new Vector3(GOAL_DEPTH / 2f + 0.12f, GOAL_HEIGHT / 2f, -GOAL_HALF_WIDTH - 0.05f), new Vector3(GOAL_DEPTH - 0.12f, GOAL_HEIGHT, 0.1f));
		NetBox("NetRight", net, new Vector3(GOAL_DEPTH / 2f + 0.12f, GOAL_HEIGHT / 2f, GOAL_HALF_WIDTH + 0.05f), new Vector3(GOAL_DEPTH - 0.12f, GOAL_HEIGHT, 0.1f));
	}

	static void NetBox(string name, GoalNetManager net, Vector3 localPosition, Vector3 size) {
		BoxCollider box = SceneBuilder.Add<BoxCollider>(name, net.transform);
		box.transform.localPosition = localPosition;
		box.size = size;
		box.gameObject.layer = LayerMask.NameToLayer("goal_net_cloth");
		NetBoundingCollider bounding = box.gameObject.AddComponent<NetBoundingCollider>();
		SceneBuilder.Set(bounding, "goal_net_manager", net);
	}

	#endregion

	#region The chance in 3D

	/// <summary>
	/// The chance manager with the ball and its path, the goalkeeper, both teams, the goal trigger,
	/// the cameras and the flick shot. The debug scene keeps placeholder players and a keeper model
	/// in the scene; a match loads them from the teams. Returned inactive, for the caller to add
	/// its own parts and switch on.
	/// </summary>
	public static MatchChanceManager BuildChance3D(bool debugSceneMode) {
		MatchChanceManager manager = SceneBuilder.Add<MatchChanceManager>("MatchChanceManager");
		Transform root = manager.transform;

		PlayerAnimationSettingsManager animSettings = BuildPlayerAnimationSettings(root);
		BallManager ballManager = BuildBall(root);
		SoccerBall ball = ballManager.GetBall();
		Goalie goalie = BuildGoalkeeper(root, ballManager, debugSceneMode);
		GoalTrigger goalTrigger = BuildGoalTrigger(root);
		Camera overlayCamera = BuildCameras(root);
		FlickControlSystemTom flick = BuildFlickControl(root, ball);

		LookTargetList lookTargets = SceneBuilder.Add<LookTargetList>("LookTargetList", root);
		SceneBuilder.Set(lookTargets, "_ball", new LookTarget { name = "Ball", transform = ball.transform });
		SceneBuilder.Set(lookTargets, "_goalkeeper", new LookTarget { name = "Goalkeeper", transform = goalie.transform });

		SceneBuilder.Set(manager, "m_transform", root);
		SceneBuilder.Set(manager, "m_ball_manager", ballManager);
		SceneBuilder.Set(manager, "m_goalkeeper", goalie);
		SceneBuilder.Set(manager, "m_goal_trigger", goalTrigger);
		SceneBuilder.Set(manager, "m_flick_controller", flick);
		SceneBuilder.Set(manager, "m_overlayCamera", overlayCamera);
		SceneBuilder.Set(manager, "lookTargetList", lookTargets);
		SceneBuilder.Set(manager, "m_debug_scene_mode", debugSceneMode);
		// The serializer's empty instance (PlayerData has no parameterless constructor).
		SceneBuilder.Set(manager, "m_human_player", new PlayerData(PLAYER_POSITIONS.GK));
		// A pitch to edit chances on without the stadium; destroyed as the scene starts.
		SceneBuilder.Set(manager, "m_sample_pitch", SceneBuilder.Create("SamplePitch", root));

		if (debugSceneMode) {
			PlaceholderTeam(manager.m_attacking_team, "A_", root, 0);
			PlaceholderTeam(manager.m_defending_team, "D_", root, 5);
		}
		return manager;
	}

	/// <summary>
	/// The movement cycles a player's path picks by speed (walk, jog, run), on every match model.
	/// </summary>
	static PlayerAnimationSettingsManager BuildPlayerAnimationSettings(Transform parent) {
		PlayerAnimationSettingsManager settings = SceneBuilder.Add<PlayerAnimationSettingsManager>("PlayerAnimationSettings", parent);
		settings.m_movement_anim_setups = new List<MovementAnimationSettings> {
			MovementCycle("walk_01", 0.6f, 0f),
			MovementCycle("jog_01", 0.9f, 2.5f),
			MovementCycle("run_01", 1.2f, 5f)
		};
		settings.m_min_movement_speed = 0.5f;
		settings.m_max_movement_speed = 8f;
		return settings;
	}

	static MovementAnimationSettings MovementCycle(string clip, float cogRadius, float startSpeed) {
		MovementAnimationSettings cycle = new MovementAnimationSettings();
		cycle.m_clip = Clip(clip, 0.8f, WrapMode.Loop);
		cycle.m_cog_radius = cogRadius;
		cycle.m_start_speed = startSpeed;
		cycle.m_movement_type = MOVEMENT_ANIMATION_TYPE.STANDARD;
		return cycle;
	}

	/// <summary>
	/// The ball manager at the kick-off spot of the chance, and the ball (tagged "ball") with its
	/// rigidbody, collider, trail and net check.
	/// </summary>
	static BallManager BuildBall(Transform parent) {
		BallManager ballManager = SceneBuilder.Add<BallManager>("BallManager", parent);
		SoccerBall ball = SceneBuilder.Add<SoccerBall>("Ball", parent);
		GameObject ballObject = ball.gameObject;
		ballObject.tag = "ball";
		ball.transform.position = new Vector3(30f, GameData.BALL_START_Y, 0f);
		Rigidbody body = ballObject.AddComponent<Rigidbody>();
		body.mass = 0.4f;
		body.drag = 0.4f;
		body.angularDrag = 4f;
		body.maxAngularVelocity = 140f;
		// It rests on the pitch until kicked: the stand-in has no collision solver to hold it up,
		// so gravity comes from the chance file's physics state of each kick.
		body.useGravity = false;
		SphereCollider sphere = ballObject.AddComponent<SphereCollider>();
		sphere.radius = BALL_RADIUS;
		TrailRenderer trail = ballObject.AddComponent<TrailRenderer>();
		trail.enabled = false;

		ball.m_cachedSphereCollider = sphere;
		ball.m_maximum_ball_spin = new Vector3(10f, 40f, 10f);
		ball.m_ball_lod_objects = new List<GameObject> { SceneBuilder.Create("BallLOD0", ball.transform), SceneBuilder.Create("BallLOD1", ball.transform) };
		ball.m_ball_shadow_obj = SceneBuilder.Create("BallShadow", parent);
		SceneBuilder.Set(ball, "m_ballTrailRenderer", trail);
		SceneBuilder.Set(ball, "m_ballTrailMaterial", BlankMaterial("ball_trail"));
		DontGoThroughThings netCheck = ballObject.AddComponent<DontGoThroughThings>();
		netCheck.m_layer_mask = 1 << LayerMask.NameToLayer("goal_net_cloth");
		netCheck.m_skin_width = BALL_RADIUS;
		SceneBuilder.Set(ball, "m_netColliderCheck", netCheck);

		SceneBuilder.Set(ballManager, "m_transform", ballManager.transform);
		SceneBuilder.Set(ballManager, "m_ball_rigidbody", body);
		SceneBuilder.Set(ballManager, "m_ball_transform", ball.transform);
		SceneBuilder.Set(ballManager, "m_ball", ball);
		return ballManager;
	}

	/// <summary>
	/// The keeper: his save animations (a chest catch, low and high dives), shuffle blending, the
	/// deflection targets out towards the pitch. The debug scene has a model in place.
	/// </summary>
	static Goalie BuildGoalkeeper(Transform parent, BallManager ballManager, bool withModel) {
		Goalie goalie = SceneBuilder.Add<Goalie>("Goalkeeper", parent);
		GameObject keeper = goalie.gameObject;
		keeper.transform.position = new Vector3(51f, 0f, 0f);
		keeper.transform.rotation = Quaternion.Euler(0f, 270f, 0f);
		keeper.AddComponent<EditorPositionUpdateCheck>();
		GoalieShuffleControl shuffle = keeper.AddComponent<GoalieShuffleControl>();
		shuffle.m_forward_anim = Clip("gk_shuffle_forward", 0.8f, WrapMode.Loop);
		shuffle.m_sideways_anim = Clip("gk_shuffle_sideways", 0.8f, WrapMode.Loop);
		shuffle.m_idle_anim = Clip("gk_idle", 2f, WrapMode.Loop);

		SceneBuilder.Set(goalie, "m_gameObject", keeper);
		SceneBuilder.Set(goalie, "m_tranform", keeper.transform);
		SceneBuilder.Set(goalie, "m_ball_manager", ballManager);
		SceneBuilder.Set(goalie, "m_shuffle_anim_controller", shuffle);
		goalie.m_ball = ballManager.GetBall();
		goalie.m_skill_level = 50f;
		goalie.m_goal_covering_base_point = new Vector3(53.8f, 0f, 0f);
		goalie.m_covering_distance_offset = 2.8f;
		// He faces -x, so he dives right for a shot at +z and left for one at -z; a parry goes out
		// on that side.
		goalie.m_ball_basic_deflection_target_left = new Vector3(40f, 2f, -8f);
		goalie.m_ball_basic_deflection_target_right = new Vector3(40f, 2f, 8f);
		goalie.m_ball_posts_deflection_target_left = new Vector3(48f, 1f, -12f);
		goalie.m_ball_posts_deflection_target_right = new Vector3(48f, 1f, 12f);
		goalie.m_ball_deflection_target_over_bar = new Vector3(54f, 4f, 0f);
		// The throw after a catch, out in front of him.
		goalie.m_goalie_throw_ball_force = new Vector3(0f, 4f, 10f);
		goalie.m_goalie_throw_ball_force_mode = ForceMode.VelocityChange;
		SceneBuilder.Set(goalie, "m_handBallCatchRadius", 0.3f);
		SceneBuilder.Set(goalie, "m_goalie_animations", new List<GoalieAnimation> {
			SaveAnimation("gk_catch_chest", GOALIE_CATCH_HAND.LEFT, 1f, SaveOption(0.3f, 1.7f, 1.7f, 0.35f, true, 1f)),
			SaveAnimation("gk_dive_low", GOALIE_CATCH_HAND.RIGHT, 1.2f, SaveOption(2.2f, 0.9f, 0.9f, 0.5f, false, 1f)),
			SaveAnimation("gk_dive_high", GOALIE_CATCH_HAND.RIGHT, 1.2f, SaveOption(2f, 2.8f, 1.9f, 0.55f, false, 1f))
		});

		if (withModel) {
			PlayerModelReferences model = Model(PlayerIDs()[0]);
			model.transform.SetParent(keeper.transform, false);
			SceneBuilder.Set(goalie, "m_model_references", model);
		}
		return goalie;
	}

	static GoalieAnimation SaveAnimation(string clip, GOALIE_CATCH_HAND hand, float length, GoalieAnimSettingsBase save) {
		GoalieAnimation animation = new GoalieAnimation();
		animation.m_animation_left = Clip(clip + "_left", length, WrapMode.Once);
		animation.m_animation_right = Clip(clip + "_right", length, WrapMode.Once);
		animation.m_catch_hand = hand;
		animation.m_min_anim_speed = 0.8f;
		animation.m_max_anim_speed = 1.2f;
		animation.m_anim_crossfade_time = 0.1f;
		// Any approach angle: the dive starts on the line from the ball back to the keeper.
		animation.m_max_angle = 180f;
		animation.is_disabled = false;
		animation.m_save_options = new List<GoalieAnimSettingsBase> { save };
		return animation;
	}

	static GoalieAnimSettingsBase SaveOption(float reach, float bandTop, float bandHeight, float timeToExecute, bool catchBall, float shuffleFactor) {
		GoalieAnimSettingsBase save = new GoalieAnimSettingsBase();
		save.m_movement_offset_x = reach;
		save.m_target_band_top_y = bandTop;
		save.m_target_band_height = bandHeight;
		save.m_time_to_execute = timeToExecute;
		save.m_ball_catch = catchBall;
		save.m_shuffle_speed_factor = shuffleFactor;
		save.m_deflection_type = DEFLECTION_TYPE.BASIC_DEFLECTION;
		return save;
	}

	/// <summary>
	/// Inside the goal, just behind the line: the ball entering it is a goal.
	/// </summary>
	static GoalTrigger BuildGoalTrigger(Transform parent) {
		GoalTrigger trigger = SceneBuilder.Add<GoalTrigger>("GoalTrigger", parent);
		trigger.transform.position = GameData.GOAL_CENTER_BASE + new Vector3(0.2f + (GOAL_DEPTH - 0.2f) / 2f, GOAL_HEIGHT / 2f, 0f);
		BoxCollider box = trigger.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(GOAL_DEPTH - 0.2f, GOAL_HEIGHT, GOAL_HALF_WIDTH * 2f);
		box.isTrigger = true;
		return trigger;
	}

	/// <summary>
	/// The camera manager's slots (the player's head camera takes the first when a chance plays),
	/// and the overlay camera drawn over the chance.
	/// </summary>
	static Camera BuildCameras(Transform parent) {
		CameraManager cameras = SceneBuilder.Add<CameraManager>("CameraManager", parent);
		Camera playerCamera = SceneBuilder.Add<Camera>("PlayerCamera", cameras.transform);
		Camera eyeInTheSky = SceneBuilder.Add<Camera>("EyeInTheSkyCamera", cameras.transform);
		eyeInTheSky.transform.position = new Vector3(36f, 25f, -20f);
		eyeInTheSky.transform.LookAt(new Vector3(44f, 0f, 0f));
		Camera intro = SceneBuilder.Add<Camera>("IntroCamera", cameras.transform);
		intro.transform.position = new Vector3(20f, 8f, 0f);
		intro.transform.LookAt(GameData.GOAL_CENTER_BASE);
		SceneBuilder.Set(cameras, "m_cameras", new Camera[] { playerCamera, eyeInTheSky, intro });

		Camera overlay = SceneBuilder.Add<Camera>("OverlayCamera", parent);
		overlay.clearFlags = CameraClearFlags.Depth;
		overlay.depth = 10f;
		return overlay;
	}

	/// <summary>
	/// One placeholder player for every outfield slot, its model in place, named as
	/// MatchTeam.AddTeamPlayer names them; the chance file places and moves them.
	/// </summary>
	static void PlaceholderTeam(MatchTeam team, string prefix, Transform parent, int firstModel) {
		string[] ids = PlayerIDs();
		foreach (OUTFIELD_PLAYER_POSITIONS position in System.Enum.GetValues(typeof(OUTFIELD_PLAYER_POSITIONS))) {
			PlayerData slot = team.GetPlayer(position);
			MatchPlayer player = SceneBuilder.Add<MatchPlayer>(prefix + slot.m_position, parent);
			player.SetModelReference(Model(ids[(firstModel + (int)position) % ids.Length]));
			slot.MatchPlayer = player;
		}
	}

	static PlayerModelReferences Model(string id) {
		return Object.Instantiate(Resources.Load<GameObject>("players match/" + id)).GetComponent<PlayerModelReferences>();
	}

	/// <summary>
	/// The chance's overlay: the letterbox boxes (saved apart, each tween from together to apart,
	/// switched off until the view plays them) and the goal text.
	/// </summary>
	public static MatchChanceView BuildMatchChanceView(Transform parent) {
		MatchChanceView view = SceneBuilder.Add<MatchChanceView>("MatchChanceView", parent);
		LetterboxView letterbox = SceneBuilder.Add<LetterboxView>("LetterboxView", view.transform);
		SceneBuilder.Set(letterbox, "m_topBoxTween", LetterboxBox("TopBox", letterbox.transform, 1f));
		SceneBuilder.Set(letterbox, "m_bottomBoxTween", LetterboxBox("BottomBox", letterbox.transform, -1f));
		SceneBuilder.Set(view, "m_letterBoxView", letterbox);
		SceneBuilder.Set(view, "m_goal_scored_text", SceneBuilder.Add<EffectManager>("GoalScoredText", view.transform));
		return view;
	}

	static TweenPosition LetterboxBox(string name, Transform parent, float side) {
		UISprite box = SceneBuilder.Add<UISprite>(name, parent);
		box.color = Color.black;
		TweenPosition tween = box.gameObject.AddComponent<TweenPosition>();
		tween.from = new Vector3(0f, side * 260f, 0f);
		tween.to = new Vector3(0f, side * 420f, 0f);
		tween.duration = 0.5f;
		tween.enabled = false;
		box.transform.localPosition = tween.to;
		return tween;
	}

	#endregion

	#region Flick shot

	/// <summary>
	/// The flick shot: the shoot camera behind the ball looking at the goal, the target plane just
	/// before the goal line with its kick area over the goal mouth (drawn a little inside the
	/// frame), and the shooting graph's POWER and PRECISION curves.
	/// </summary>
	static FlickControlSystemTom BuildFlickControl(Transform parent, SoccerBall ball) {
		FlickControlSystemTom flick = SceneBuilder.Add<FlickControlSystemTom>("FlickControlSystem", parent);
		Transform root = flick.transform;

		Camera shootCamera = SceneBuilder.Add<Camera>("ShootCamera", root);
		shootCamera.fieldOfView = 50f;
		shootCamera.nearClipPlane = MatchChanceManager.PLAYER_CAMERA_NEAR_PLANE_DISTANCE;
		shootCamera.gameObject.AddComponent<MeshFilter>();
		shootCamera.gameObject.AddComponent<MeshRenderer>().sharedMaterial = BlankMaterial("pinhole");
		shootCamera.gameObject.AddComponent<CameraPinHoleManager>();
		shootCamera.enabled = false;

		FlickTargetPlane plane = SceneBuilder.Add<FlickTargetPlane>("FlickTargetPlane", root);
		plane.transform.position = new Vector3(51.86729f, 0f, 0f);
		plane.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		FlickKickArea goalMouth = new FlickKickArea();
		goalMouth.m_center = new Vector3(0f, GOAL_HEIGHT / 2f, 0f);
		goalMouth.m_size = new Vector2(GOAL_HALF_WIDTH * 2f, GOAL_HEIGHT);
		goalMouth.m_mapped_to_center = new Vector2(0f, 1.15f);
		goalMouth.m_mapped_to_size = new Vector2(GOAL_HALF_WIDTH * 2f - 0.6f, GOAL_HEIGHT - 0.4f);
		plane.m_kick_areas = new List<FlickKickArea> { goalMouth };

		Transform lookTarget = SceneBuilder.Create("ShootCameraTarget", root).transform;
		lookTarget.position = GameData.GOAL_CENTER_BASE + new Vector3(0f, 1.2f, 0f);
		CameraDirectionGizmo postShot = SceneBuilder.Add<CameraDirectionGizmo>("PostShotCamera", root);
		postShot.transform.position = new Vector3(44f, 3f, -9f);
		postShot.transform.LookAt(lookTarget.position);
		FlickControlCameraSettings cameraSettings = new FlickControlCameraSettings();
		cameraSettings.name = "Shot";
		cameraSettings.m_init_fov = 50f;
		cameraSettings.m_follow_duration = 1f;
		cameraSettings.m_minFollowDistance = 3f;
		cameraSettings.m_cameraTarget = lookTarget;
		cameraSettings.m_cameraOffset = new Vector3(-3.5f, 1.6f, 0f);
		cameraSettings.m_follow_lerp_progression = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		cameraSettings.m_rotate_lerp_progression = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		cameraSettings.m_fov_lerp_progression = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		cameraSettings.m_postShotPositionHelper = postShot;

		GraphManager graph = SceneBuilder.Add<GraphManager>("ShootingGraph", root);
		SceneBuilder.Set(graph, "m_display_graph", false);

		SceneBuilder.Set(flick, "m_ball", ball);
		flick.m_shoot_camera = shootCamera;
		flick.m_target_plane = plane;
		flick.m_camera_settings = cameraSettings;
		flick.m_shooting_graph = graph;
		// Power: nothing below a quarter of the axis, full at its end. Precision: none at its start, full
		// at its end; a higher skill's offset reads it further along.
		flick.m_power_curve = new AnimationCurve(new Keyframe(0.25f, 0f), new Keyframe(1f, 1f));
		flick.m_precision_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		return flick;
	}

	#endregion

	/// <summary>
	/// A placeholder clip: the name the code plays it by, its length and wrap mode.
	/// </summary>
	static AnimationClip Clip(string name, float length, WrapMode wrapMode) {
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		clip.wrapMode = wrapMode;
		return clip;
	}

	static string[] PlayerIDs() {
		return Resources.Load<TextAsset>("PlayerIDs").text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
	}

	static Material BlankMaterial(string name) {
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		return material;
	}
}
