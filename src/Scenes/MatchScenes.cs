/*
 * Builds in code the objects of the match scene and of the match-state tester, and registers the
 * builders for the blob player and blob shadow prefabs. BuildMatchChanceScene takes the 3D chance
 * manager from ChanceScenes and adds components to its intro camera. It then makes a "Match" root
 * for state, simulation and scoreboard objects and a "UIRoot" for the views. The time view and
 * state view made for the HUD are handed on to the result view, and the commentary view it returns
 * goes to the CommentaryManager. Components are linked by naming the target member as a string to
 * SceneBuilder.Set, and SceneBuilder.Activate comes last, after the whole hierarchy is built.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// The match scene (MatchChanceScene): the chance in 3D (ChanceScenes), the match clock and card
/// deck, the simulation of blob players with its possession quads, the commentary, the intro,
/// score, time, scoreboard and result views. And the match-state tester (MatchStateTester) the
/// debug panel opens.
/// </summary>
public static class MatchScenes {
	/// <summary>
	/// Each path is both the key given to Engine.RegisterPrefab and the path later passed to
	/// Resources.Load, so the two uses must stay the same string.
	/// </summary>
	const string BlobPlayerPrefab = "MatchSimulation/BlobPlayer";
	const string BlobShadowPrefab = "MatchSimulation/BlobShadow";
	/// <summary>
	/// Pitch size in world units: length runs along x, width along z. PossessionQuads divides each
	/// by three for its 3x3 grid.
	/// </summary>
	const float PITCH_LENGTH = 104f;
	const float PITCH_WIDTH = 68f;

	public static void RegisterPrefabs() {
		// The shadow builder is registered before the player builder; BlobPlayer loads the shadow
		// prefab by this same path.
		Engine.RegisterPrefab(BlobShadowPrefab, BlobShadow);
		Engine.RegisterPrefab(BlobPlayerPrefab, BlobPlayer);
	}

	#region MatchChanceScene

	public static void BuildMatchChanceScene() {
		MatchChanceManager manager = ChanceScenes.BuildChance3D(false);
		// These lookups go by child name in the hierarchy ChanceScenes builds. Transform.Find
		// returns null for a missing name, so a renamed child fails here with a
		// NullReferenceException.
		Transform cameras = manager.transform.Find("CameraManager");
		GameObject introCamera = cameras.Find("IntroCamera").gameObject;
		introCamera.AddComponent<BlurEffect>();
		introCamera.AddComponent<IntroCamera>();

		GameObject match = SceneBuilder.Create("Match");
		Transform root = match.transform;
		MatchStateController controller = SceneBuilder.Add<MatchStateController>("MatchStateController", root);
		// The controller gets the nine quads in PitchZone order; the index of each quad is its
		// zone.
		SceneBuilder.Set(controller, "m_possessionQuads", PossessionQuads(root));
		SceneBuilder.Add<MatchStateManager>("MatchStateManager", root);
		SceneBuilder.Add<MatchChanceOrganizer>("MatchChanceOrganizer", root);
		BuildSimulator(root);
		BuildStadiumScoreboard(root);

		GameObject ui = SceneBuilder.Create("UIRoot");
		UICamera uiCamera = SceneBuilder.Add<UICamera>("Camera", ui.transform);
		// The UICamera is given a Camera on the same object, since it renders through it.
		uiCamera.gameObject.AddComponent<Camera>();
		BuildIntroView(ui.transform);
		MatchTimeView timeView;
		GameObject stateView;
		// The eye-in-the-sky camera becomes the event pop-up's camera. The time and state views
		// come back through out parameters so the result view below can take the same instances.
		CommentaryView commentaryView = BuildMatchViews(ui.transform, cameras.Find("EyeInTheSkyCamera").GetComponent<Camera>(), out timeView, out stateView);
		BuildResultView(ui.transform, timeView, stateView);
		SceneBuilder.BuildBackgroundMask(ui.transform);
		// Debug view built but left inactive.
		SceneBuilder.Add<MatchDataDebugView>("MatchDataDebugView", ui.transform).gameObject.SetActive(false);
		ChanceScenes.BuildMatchChanceView(ui.transform);
		DebugOverlays.BuildDebugView(ui.transform);
		DebugOverlays.Build(ui.transform);

		// Added only after the UI exists, because it needs the commentary view that
		// BuildMatchViews returned.
		CommentaryManager commentary = SceneBuilder.Add<CommentaryManager>("CommentaryManager", root);
		SceneBuilder.Set(commentary, "m_commentaryText", Resources.Load<TextAsset>("Commentary"));
		SceneBuilder.Set(commentary, "m_commentaryView", commentaryView);

		SceneBuilder.Activate(manager.gameObject, match, ui);
	}

	/// <summary>
	/// The nine zones of the pitch, as MatchStateController.PitchZone orders them: three columns
	/// from left (-x) to right, each from top (+z) to bottom. Each a flat quad over its zone (its
	/// scale the zone's length and width), hidden until the controller shows possession.
	/// </summary>
	static MeshRenderer[] PossessionQuads(Transform parent) {
		Transform quads = SceneBuilder.Create("PossessionQuads", parent).transform;
		MeshRenderer[] renderers = new MeshRenderer[9];
		for (int i = 0; i < 9; i++) {
			// Each quad is named after its zone by casting the loop index to PitchZone.
			MeshRenderer quad = SceneBuilder.Add<MeshRenderer>(((MatchStateController.PitchZone)i).ToString(), quads);
			quad.gameObject.AddComponent<MeshFilter>();
			// Column is i / 3 and row is i % 3. For example, i = 0 gives x = -1 * 104 / 3 ≈ -34.67
			// and z = 1 * 68 / 3 ≈ 22.67, the left top zone; i = 4 gives the centre (0, 0.02, 0);
			// i = 8 gives x ≈ 34.67, z ≈ -22.67. The 0.02 lifts each quad just off y = 0.
			quad.transform.position = new Vector3((i / 3 - 1) * PITCH_LENGTH / 3f, 0.02f, (1 - i % 3) * PITCH_WIDTH / 3f);
			// Turning 90° about x lays the quad's XY plane onto XZ, so scale x spans the zone's
			// length and scale y its width (104/3 by 68/3).
			quad.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			quad.transform.localScale = new Vector3(PITCH_LENGTH / 3f, PITCH_WIDTH / 3f, 1f);
			// BlankMaterial makes a new material on each call, so every zone has its own material
			// to change.
			quad.sharedMaterial = BlankMaterial("possession");
			quad.enabled = false;
			renderers[i] = quad;
		}
		return renderers;
	}

	/// <summary>
	/// The simulator with its phases from MatchSimulationPhases (frames of the 22 blob players'
	/// positions on the pitch, indexed by PHASE_IDX; indexes it never plays stay empty).
	/// </summary>
	static void BuildSimulator(Transform parent) {
		MatchSimulator simulator = SceneBuilder.Add<MatchSimulator>("MatchSimulator", parent);
		simulator.m_blob_player_prefab = Resources.Load<GameObject>(BlobPlayerPrefab).GetComponent<BlobPlayer>();
		simulator.m_blob_kit_material = BlankMaterial("blob_kit");
		simulator.m_phases = new List<MatchSimulationPhase>();
		// Phases are read from the MatchSimulationPhases text asset in Resources; each entry
		// carries its own slot index.
		foreach (JSONValue value in JSONObject.Parse(Resources.Load<TextAsset>("MatchSimulationPhases").text).GetArray("phases")) {
			JSONObject json = value.Obj;
			// The index is truncated to an int. A negative index adds no slots and then throws
			// ArgumentOutOfRangeException on the list assignment below.
			int index = (int)json.GetNumber("index");
			// Grows the list with nulls up to the index. Entries may come in any order, and
			// skipped indexes stay null. For indexes 0 and 3, the list becomes [p0, null, null,
			// p3].
			while (simulator.m_phases.Count <= index) {
				simulator.m_phases.Add(null);
			}
			MatchSimulationPhase phase = new MatchSimulationPhase();
			phase.m_name = json.GetString("name");
			phase.m_start_in_own_half = json.GetBoolean("start_in_own_half");
			phase.m_end_in_own_half = json.GetBoolean("end_in_own_half");
			phase.m_phase_frame_time_factor = (float)json.GetNumber("frame_time_factor");
			JSONArray frames = json.GetArray("frames");
			phase.m_frames = new MatchSimulatorFrame[frames.Length];
			// The frame count is whatever the JSON gives. Each frame is a flat array of 44
			// numbers: x and z for each of the 22 players.
			for (int f = 0; f < frames.Length; f++) {
				JSONArray xz = frames[f].Array;
				MatchSimulatorFrame frame = new MatchSimulatorFrame();
				frame.ResetFrame();
				for (int i = 0; i < 22; i++) {
					// Player i reads x from element 2i and z from 2i+1, with y fixed at 0. A frame
					// starting [10, 5, -3, 8, …] puts player 0 at (10, 0, 5) and player 1 at (-3,
					// 0, 8).
					frame.m_player_positions[i] = new Vector3((float)xz[i * 2].Number, 0f, (float)xz[i * 2 + 1].Number);
				}
				phase.m_frames[f] = frame;
			}
			// A later entry with the same index replaces the earlier one.
			simulator.m_phases[index] = phase;
		}
	}

	/// <summary>
	/// A blob player: body and two legs, its shadow made from the shadow prefab.
	/// </summary>
	static GameObject BlobPlayer() {
		BlobPlayer blob = SceneBuilder.Add<BlobPlayer>("BlobPlayer");
		Transform root = blob.transform;
		MeshRenderer body = SceneBuilder.Add<MeshRenderer>("Body", root);
		// The body sits 1.1 units above the root; the legs stay at the root's origin.
		body.transform.localPosition = new Vector3(0f, 1.1f, 0f);
		blob.m_left_leg = SceneBuilder.Create("LeftLeg", root).transform;
		blob.m_right_leg = SceneBuilder.Create("RightLeg", root).transform;
		blob.m_body_renderer = body;
		SceneBuilder.Set(blob, "m_bodyMesh", body.gameObject.AddComponent<MeshFilter>());
		SceneBuilder.Set(blob, "m_leftLegMesh", blob.m_left_leg.gameObject.AddComponent<MeshFilter>());
		SceneBuilder.Set(blob, "m_rightLegMesh", blob.m_right_leg.gameObject.AddComponent<MeshFilter>());
		// Renderers are listed in the order body, left leg, right leg. The legs' MeshRenderers are
		// created inline here.
		SceneBuilder.Set(blob, "m_renderers", new Renderer[] { body, blob.m_left_leg.gameObject.AddComponent<MeshRenderer>(), blob.m_right_leg.gameObject.AddComponent<MeshRenderer>() });
		// Each blob holds the shadow prefab's FollowObject, loaded from the path registered for
		// BlobShadow.
		blob.m_shadow_prefab = Resources.Load<GameObject>(BlobShadowPrefab).GetComponent<FollowObject>();
		blob.gameObject.SetActive(true);
		return blob.gameObject;
	}

	static GameObject BlobShadow() {
		FollowObject shadow = SceneBuilder.Add<FollowObject>("BlobShadow");
		shadow.gameObject.AddComponent<MeshRenderer>().sharedMaterial = BlankMaterial("blob_shadow");
		// With the y lock on, the shadow follows the blob on the ground plane.
		shadow.m_lock_y = true;
		shadow.gameObject.SetActive(true);
		return shadow.gameObject;
	}

	/// <summary>
	/// The big screen in the stadium: both team names and the score.
	/// </summary>
	static void BuildStadiumScoreboard(Transform parent) {
		StadiumScoreboardView view = SceneBuilder.Add<StadiumScoreboardView>("StadiumScoreboard", parent);
		// At z = 45 the screen stands beyond the +z touchline, which is at half the width (68 / 2
		// = 34), and 12 units up.
		view.transform.position = new Vector3(0f, 12f, 45f);
		SceneBuilder.Set(view, "m_activeTeamName", SceneBuilder.Add<EffectManager>("ActiveTeamName", view.transform));
		SceneBuilder.Set(view, "m_passiveTeamName", SceneBuilder.Add<EffectManager>("PassiveTeamName", view.transform));
		EffectManager score = SceneBuilder.Add<EffectManager>("Score", view.transform);
		// Starts at "0 - 0" before any goal.
		score.Text = "0 - 0";
		SceneBuilder.Set(view, "m_score", score);
	}

	#endregion

	#region Match UI

	/// <summary>
	/// The intro over the circling camera: both teams, a line in each badge colour, skip.
	/// </summary>
	static void BuildIntroView(Transform parent) {
		IntroView view = SceneBuilder.Add<IntroView>("IntroView", parent);
		Transform root = view.transform;
		// The team IDs come from HubListsScene's builder and are not stored on the view here.
		HubListsScene.TeamID("ActiveTeamID", root, true, TeamManager.TeamID.Active);
		HubListsScene.TeamID("PassiveTeamID", root, true, TeamManager.TeamID.Passive);
		SceneBuilder.Set(view, "m_skipButton", SceneBuilder.Button("m_skipButton", root, "Skip"));
		// AutoWire runs after the explicit Set, over the finished hierarchy.
		SceneBuilder.AutoWire(view);
	}

	/// <summary>
	/// The match HUD: the panels the view manager switches (top panel with the timer, player
	/// avatar, scoreboard, regular top panel, commentary banter), the state view with the event
	/// pop-up, and the scoreboard video played after a goal. Returns the commentary view.
	/// </summary>
	static CommentaryView BuildMatchViews(Transform parent, Camera matchCamera, out MatchTimeView timeView, out GameObject stateView) {
		MatchChanceViewManager manager = SceneBuilder.Add<MatchChanceViewManager>("MatchChanceViewManager", parent);
		Transform root = manager.transform;

		GameObject topPanelOne = SceneBuilder.Create("TopPanelOne", root);
		timeView = BuildTimeView(topPanelOne.transform);

		GameObject avatars = SceneBuilder.Create("PlayerAvatars", root);
		// The shooter's avatar: name label plus five star rows.
		ShootingPlayerView shooter = SceneBuilder.Add<ShootingPlayerView>("ShootingPlayerView", avatars.transform);
		UILabel shooterName = SceneBuilder.Label("m_name", shooter.transform);
		SceneBuilder.Set(shooter, "m_name", shooterName);
		GameObject stars = SceneBuilder.Create("m_starContainer", shooter.transform);
		UISprite[] starSprites = new UISprite[5];
		UISprite[] starBackgrounds = new UISprite[5];
		for (int i = 0; i < 5; i++) {
			// Each star's background is created just before its star, so the siblings alternate
			// StarBG0, Star0, StarBG1, and so on.
			starBackgrounds[i] = SceneBuilder.Add<UISprite>("StarBG" + i, stars.transform);
			starSprites[i] = SceneBuilder.Add<UISprite>("Star" + i, stars.transform);
		}
		SceneBuilder.Set(shooter, "m_starContainer", stars);
		SceneBuilder.Set(shooter, "m_starSprites", starSprites);
		SceneBuilder.Set(shooter, "m_starBGSprites", starBackgrounds);
		// Hidden until a chance builds up.
		shooterName.gameObject.SetActive(false);
		stars.SetActive(false);

		GameObject scoreBoard = SceneBuilder.Create("ScoreBoard", root);
		HubListsScene.TeamID("ActiveTeamID", scoreBoard.transform, true, TeamManager.TeamID.Active);
		ScoreView score = SceneBuilder.Add<ScoreView>("ScoreView", scoreBoard.transform);
		// Both scores start at "0". The active team's ID is placed before the score and the
		// passive team's after it.
		SceneBuilder.Set(score, "homeTeamScore", SceneBuilder.Label("homeTeamScore", score.transform, "0"));
		SceneBuilder.Set(score, "awayTeamScore", SceneBuilder.Label("awayTeamScore", score.transform, "0"));
		HubListsScene.TeamID("PassiveTeamID", scoreBoard.transform, true, TeamManager.TeamID.Passive);

		GameObject topPanel = SceneBuilder.Create("TopPanel", root);
		SceneBuilder.Label("MatchTitle", topPanel.transform, "LIVE");

		GameObject banter = SceneBuilder.Create("Banter", root);
		CommentaryView commentary = SceneBuilder.Add<CommentaryView>("CommentaryView", banter.transform);
		UILabel commentaryText = SceneBuilder.Label("m_commentaryText", commentary.transform);
		// The commentary text starts fully transparent and fades over one second
		// (m_fadeTransitionTime).
		commentaryText.alpha = 0f;
		SceneBuilder.Set(commentary, "m_commentaryText", commentaryText);
		SceneBuilder.Set(commentary, "m_fadeTransitionTime", 1f);

		stateView = SceneBuilder.Create("StateView", root);
		MatchEventView events = SceneBuilder.Add<MatchEventView>("MatchEventView", stateView.transform);
		UILabel eventLabel = SceneBuilder.Label("m_eventUI", events.transform);
		// The event label starts hidden.
		eventLabel.gameObject.SetActive(false);
		SceneBuilder.Set(events, "m_eventUI", eventLabel);
		SceneBuilder.Set(events, "m_camera", matchCamera);
		// The pop-up curve rises from 0 to 40 at 0.35 and falls back to 0 at 0.7.
		SceneBuilder.Set(events, "m_animationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.35f, 40f), new Keyframe(0.7f, 0f)));

		// All five panels and the state view start inactive, so nothing in the HUD shows until the
		// view manager enables it.
		GameObject[] panels = { topPanelOne, avatars, scoreBoard, topPanel, banter };
		foreach (GameObject panel in panels) {
			panel.SetActive(false);
		}
		stateView.SetActive(false);
		SceneBuilder.Set(manager, "m_panelGOs", panels);
		SceneBuilder.Set(manager, "m_stateView", stateView);
		SceneBuilder.Set(manager, "m_matchTimeView", timeView);
		// The scoreboard video is built under the manager's root and handed to the manager.
		SceneBuilder.Set(manager, "m_scoreboardVideoView", BuildScoreboardVideo(root));
		return commentary;
	}

	static MatchTimeView BuildTimeView(Transform parent) {
		MatchTimeView view = SceneBuilder.Add<MatchTimeView>("MatchTimeView", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_timer", SceneBuilder.Label("m_timer", root, "00:00"));
		GameObject firstHalf = SceneBuilder.Create("m_firstHalfBarContainer", root);
		GameObject secondHalf = SceneBuilder.Create("m_secondHalfBarContainer", root);
		SceneBuilder.Set(view, "m_firstHalfBarContainer", firstHalf);
		SceneBuilder.Set(view, "m_secondHalfBarContainer", secondHalf);
		UIProgressBar firstHalfBar = SceneBuilder.Add<UIProgressBar>("m_firstHalfBar", firstHalf.transform);
		UIProgressBar secondHalfBar = SceneBuilder.Add<UIProgressBar>("m_secondHalfBar", secondHalf.transform);
		firstHalfBar.value = 0f;
		secondHalfBar.value = 0f;
		SceneBuilder.Set(view, "m_firstHalfBar", firstHalfBar);
		SceneBuilder.Set(view, "m_secondHalfBar", secondHalfBar);
		return view;
	}

	/// <summary>
	/// The goal replay on the big screen: the frames in Resources ScoreboardVideo/Goal, then the
	/// scorer and the score; skippable.
	/// </summary>
	static ScoreboardVideoView BuildScoreboardVideo(Transform parent) {
		ScoreboardVideoView view = SceneBuilder.Add<ScoreboardVideoView>("ScoreboardVideoView", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_skipButton", SceneBuilder.Button("m_skipButton", root, "Skip"));
		SceneBuilder.Set(view, "m_bgTexture", SceneBuilder.Add<UITexture>("m_bgTexture", root));
		EffectManager info = SceneBuilder.Add<EffectManager>("m_matchInfoText", root);
		// The match info text starts hidden.
		info.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_matchInfoText", info);
		SceneBuilder.Set(view, "m_shootingSpeed", SceneBuilder.Add<EffectManager>("m_shootingSpeed", root));
		// GoalVideo is called once per field, so each field holds its own instance. The saved-goal
		// field takes the inner phase array rather than a VideoFramePhases wrapper.
		SceneBuilder.Set(view, "m_goalScoredFramePhases", new VideoFramePhases[] { GoalVideo() });
		SceneBuilder.Set(view, "m_goalScoredWithHighShotSpeedFramePhases", new VideoFramePhases[] { GoalVideo() });
		SceneBuilder.Set(view, "m_goalSavedFramePhases", GoalVideo().Phases);
		return view;
	}

	static VideoFramePhases GoalVideo() {
		VideoFramePhase phase = new VideoFramePhase(0, 0, 1);
		// Each phase reads its frames from the Resources folder ScoreboardVideo/Goal and plays all
		// of them.
		SceneBuilder.Set(phase, "m_folderName", "ScoreboardVideo/Goal");
		SceneBuilder.Set(phase, "m_playAllFrames", true);
		// An empty array, not null, so there are no text effects to run.
		SceneBuilder.Set(phase, "m_textEffects", new EffectManager[0]);
		VideoFramePhases phases = new VideoFramePhases();
		phases.Phases = new VideoFramePhase[] { phase };
		return phases;
	}

	/// <summary>
	/// Full time: the teams, goals and scorers, possession, the prize, Return and Replay. Starts
	/// active (it hides itself once subscribed).
	/// </summary>
	static void BuildResultView(Transform parent, MatchTimeView timeView, GameObject stateView) {
		MatchResultView view = SceneBuilder.Add<MatchResultView>("MatchResultView", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_teamIDView1", HubListsScene.TeamID("m_teamIDView1", root, true, TeamManager.TeamID.Active));
		SceneBuilder.Set(view, "m_teamIDView2", HubListsScene.TeamID("m_teamIDView2", root, true, TeamManager.TeamID.Passive));
		// The time view and state view are the same instances the HUD's view manager holds.
		SceneBuilder.Set(view, "m_matchTimeView", timeView);
		SceneBuilder.Set(view, "m_stateView", stateView);
		SceneBuilder.Set(view, "m_returnToMenuButton", SceneBuilder.Button("m_returnToMenuButton", root, "Return"));
		SceneBuilder.Set(view, "m_replayButton", SceneBuilder.Button("m_replayButton", root, "Replay"));
		SceneBuilder.AutoWire(view);
	}

	#endregion

	#region MatchStateTester

	/// <summary>
	/// The tester: the team editor (both teams' skills by area and their match-day players) and the
	/// simulation viewer (number of games, simulate, the averaged score), one shown at a time.
	/// </summary>
	public static void BuildMatchStateTester() {
		GameObject ui = SceneBuilder.Create("UIRoot");
		// Same UI camera setup as the match scene; this scene has only the UI root.
		UICamera uiCamera = SceneBuilder.Add<UICamera>("Camera", ui.transform);
		uiCamera.gameObject.AddComponent<Camera>();
		MatchStateTesterView tester = SceneBuilder.Add<MatchStateTesterView>("MatchStateTester", ui.transform);
		Transform root = tester.transform;

		UIPanel editor = SceneBuilder.Add<UIPanel>("TeamEditor", root);
		// A MatchStateManager with one team view per side; here it sits under the editor panel,
		// not under a match root.
		MatchStateManager manager = SceneBuilder.Add<MatchStateManager>("MatchStateManager", editor.transform);
		SceneBuilder.Set(manager, "m_activeTeamView", TeamView("ActiveTeamView", editor.transform));
		SceneBuilder.Set(manager, "m_passiveTeamView", TeamView("PassiveTeamView", editor.transform));

		UIPanel viewer = SceneBuilder.Add<UIPanel>("MatchStateSimViewer", root);
		MatchStateSimView simView = SceneBuilder.Add<MatchStateSimView>("MatchStateSimView", viewer.transform);
		SceneBuilder.Set(simView, "m_simulateMatchButton", SceneBuilder.Button("m_simulateMatchButton", simView.transform, "Simulate"));
		// The number of games and the initial chances both default to "10".
		SceneBuilder.Set(simView, "m_numOfGamesToPlay", Input("m_numOfGamesToPlay", simView.transform, "10"));
		SceneBuilder.Set(simView, "m_initChances", Input("m_initChances", simView.transform, "10"));
		SceneBuilder.AutoWire(simView);
		MatchStateSimulator simulator = SceneBuilder.Add<MatchStateSimulator>("MatchStateSimulator", viewer.transform);
		SceneBuilder.Set(simulator, "m_matchStateSimView", simView);
		// The sim viewer starts hidden, so the team editor is the panel shown first.
		viewer.gameObject.SetActive(false);

		// The organizer is needed here too, as in the match scene.
		SceneBuilder.Add<MatchChanceOrganizer>("MatchChanceOrganizer", root);
		SceneBuilder.Set(tester, "m_teamEditorPanel", editor);
		SceneBuilder.Set(tester, "m_matchStateSimViewerPanel", viewer);
		SceneBuilder.Set(tester, "m_goToMatchSimButton", SceneBuilder.Button("m_goToMatchSimButton", root, "Match Sim"));
		SceneBuilder.Set(tester, "m_goToTeamEditorButton", SceneBuilder.Button("m_goToTeamEditorButton", root, "Team Editor"));
		SceneBuilder.Activate(ui);
	}

	static MatchStateTeamView TeamView(string name, Transform parent) {
		MatchStateTeamView view = SceneBuilder.Add<MatchStateTeamView>(name, parent);
		// One player row for each of the 11 match-day players.
		MatchStatePlayerView[] players = new MatchStatePlayerView[11];
		for (int i = 0; i < players.Length; i++) {
			MatchStatePlayerView player = SceneBuilder.Add<MatchStatePlayerView>("Player" + i, view.transform);
			// The skill and potential inputs start empty. AutoWire runs after the explicit Sets,
			// first on each player and then on the team view.
			SceneBuilder.Set(player, "m_rawSkill", Input("m_rawSkill", player.transform, ""));
			SceneBuilder.Set(player, "m_potential", Input("m_potential", player.transform, ""));
			SceneBuilder.AutoWire(player);
			players[i] = player;
		}
		SceneBuilder.Set(view, "m_playerViews", players);
		SceneBuilder.AutoWire(view);
		return view;
	}

	static UIInput Input(string name, Transform parent, string value) {
		UIInput input = SceneBuilder.Add<UIInput>(name, parent);
		// Each input gets its own child label, and the starting value is set once the label is
		// attached.
		input.label = SceneBuilder.Label("Label", input.transform);
		input.value = value;
		return input;
	}

	#endregion

	static Material BlankMaterial(string name) {
		// A fresh material on the "Diffuse" shader for each call. The name only tells the
		// materials apart, such as "possession" or "blob_kit".
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		return material;
	}
}
