/*
 * Builds the MainMenu scene in code as four roots, TutorialManager, 3D, UIRoot and Services, which
 * the final SceneBuilder.Activate call switches on together. Build runs in dependency order. The
 * tutorial objects come first, then the camera and both teams' player models, then the UI views
 * that are handed those models. The MainMenuManager that lists the screens and side-menu buttons
 * follows, and last come the tutorial states that point at the finished cards and squad view. Each
 * helper returns the component it made so Build can pass it on, other scene builders hang their
 * parts under the same UI root, and KitTextureBakeTestScene reuses BuildPlayerModels.
 */
using UnityEngine;

/// <summary>
/// The scene MainMenu: the 3D team on its plinths, the Team screen's player cards, formation
/// selector and heal-all button, the top bar (coins, diamonds, reputation, team, news), the hub, the
/// challenge screen, the pop-up, the tutorials and the notification, ads and effect managers.
/// </summary>
public static class MainMenuScene {
	/// <summary>
	/// This is the number of cards each TeamView gets. Card 0 is parented to the keeper node and
	/// the intro's swap trigger reads cards 5 and 9, so the count must stay above 9.
	/// </summary>
	const int PLAYER_COUNT = 11;
	/// <summary>
	/// Channels are given out of 255, so 125f / 255f is about 0.49. The selected colour is the
	/// lighter of the two and is shared by the side-menu buttons and the hub's selected tab.
	/// </summary>
	static readonly Color SelectedButtonColor = new Color(125f / 255f, 117f / 255f, 21f / 255f);
	static readonly Color UnselectedButtonColor = new Color(68f / 255f, 63f / 255f, 11f / 255f);

	public static void Build() {
		// Tutorials first: the team models ask for them as they are switched on.
		GameObject tutorials = SceneBuilder.Create("TutorialManager");
		TutorialManager tutorialManager = tutorials.AddComponent<TutorialManager>();
		TutorialMainMenuViewManager tutorialViewManager = tutorials.AddComponent<TutorialMainMenuViewManager>();
		TutorialUIView tutorialView = BuildTutorialView(tutorials.transform);
		SceneBuilder.Set(tutorialManager, "m_tutorial_ui", tutorialView);

		// The 3D part: camera, both teams' models, area effects. The models start before the cards
		// they are given to.
		GameObject world = SceneBuilder.Create("3D");
		// The rig stands 1.6 up and 3.2 back, and the camera under it tilts 20 degrees down,
		// facing the plinths that BuildPlayerModels lays out from z 0 to 2.4.
		Transform cameraRig = SceneBuilder.Create("PlayerCameraRig", world.transform).transform;
		cameraRig.localPosition = new Vector3(0f, 1.6f, -3.2f);
		Camera playerCamera = SceneBuilder.Add<Camera>("PlayerCamera", cameraRig);
		playerCamera.tag = "MainCamera";
		playerCamera.fieldOfView = 30f;
		playerCamera.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
		// Only the active team's models get the tutorial view manager; the passive models are
		// given null.
		PlayerModelTeamView activeModels = BuildPlayerModels("ActiveTeamModels", world.transform, TeamManager.TeamID.Active, tutorialViewManager);
		PlayerModelTeamView passiveModels = BuildPlayerModels("PassiveTeamModels", world.transform, TeamManager.TeamID.Passive, null);
		// The opponent's models sit 6 units to the side and are saved off; the challenge view is
		// handed them and shows them once an opponent is loaded.
		passiveModels.transform.localPosition = new Vector3(6f, 0f, 0f);
		passiveModels.gameObject.SetActive(false);
		BuildAOEManager(world.transform);

		// The 2D part.
		GameObject ui = SceneBuilder.Create("UIRoot");
		UICamera uiCamera = SceneBuilder.Add<UICamera>("Camera", ui.transform);
		uiCamera.gameObject.AddComponent<Camera>();

		// An empty prefix names the cards PlayerView0 to PlayerView10; the challenge's copy uses
		// the prefix Passive, so its cards get different names.
		TeamView teamView = BuildTeamView("TeamView", "", ui.transform, TeamManager.TeamID.Active, activeModels);
		FormationSelectorView formationSelector = BuildFormationSelector(ui.transform);
		ReputationView reputationView = BuildTopBar(ui.transform);
		ChallengeView challengeView = BuildChallengeView(ui.transform, passiveModels);
		HubView hubView = BuildHubView(ui.transform);
		// HubListsScene finds the hub's HubTabs child by name and appends to its list arrays, so
		// it has to run after BuildHubView.
		HubListsScene.Build(hubView, tutorials.transform);
		// The squad view returned here is needed later by BuildSquadTutorial.
		SquadView squadView = SquadTransferScene.Build(hubView, teamView, tutorials.transform);

		GameObject sideMenu = SceneBuilder.Create("SideMenu", ui.transform);
		MainMenuButtonView teamButton = BuildMainMenuButton("TeamButton", sideMenu.transform, "Team", MainMenuManager.MainMenuScreens.Team, true);
		MainMenuButtonView hubButton = BuildMainMenuButton("HubButton", sideMenu.transform, "Hub", MainMenuManager.MainMenuScreens.HubView, false);
		// The hub button also opens the hub's first list (toggle buttons are index-aligned with the
		// lists), so the hub's exit always has a list to close.
		SceneBuilder.Set(hubView, "m_hubToggleButtons", new UIButton[] { hubButton.GetComponent<UIButton>() });
		UIButton debugButton = SceneBuilder.Button("DebugButton", sideMenu.transform, "Debug");
		// Heal All sits directly under the UI root, outside the side menu, and is handed to the
		// manager further down.
		UIButton healAllButton = SceneBuilder.Button("HealAllButton", ui.transform, "Heal All");
		// DebugPanelScene adds a click handler to this button that shows and hides its panel.
		DebugPanelScene.Build(ui.transform, debugButton);

		// A ScreenView groups the objects that show with its screen; the Team screen carries the
		// active 3D models and the formation selector along with the cards.
		ScreenView teamScreen = BuildScreen("TeamScreen", ui.transform, MainMenuManager.MainMenuScreens.Team,
			teamView.gameObject, activeModels.gameObject, formationSelector.gameObject);
		// The hub screen lists only the HubTabs child, not the hub's root object.
		ScreenView hubScreen = BuildScreen("HubScreen", ui.transform, MainMenuManager.MainMenuScreens.HubView,
			hubView.transform.Find("HubTabs").gameObject);
		ScreenView challengeScreen = BuildScreen("ChallengeScreen", ui.transform, MainMenuManager.MainMenuScreens.Challenge,
			challengeView.gameObject);

		BuildGenericPopUp(ui.transform);
		SceneBuilder.BuildBackgroundMask(ui.transform);
		DebugOverlays.Build(ui.transform);

		// The manager last, so the cards are set up when its server time arrives.
		MainMenuManager manager = SceneBuilder.Add<MainMenuManager>("MainMenuManager", ui.transform);
		// Screens are listed Team, Hub, Challenge; only Team and Hub have side-menu buttons.
		SceneBuilder.Set(manager, "m_screens", new ScreenView[] { teamScreen, hubScreen, challengeScreen });
		SceneBuilder.Set(manager, "m_mainMenuButtons", new MainMenuButtonView[] { teamButton, hubButton });
		// The LoadingTime label is made here and is referenced only through the manager's field.
		SceneBuilder.Set(manager, "m_loadingTime", SceneBuilder.Label("LoadingTime", ui.transform));
		SceneBuilder.Set(manager, "m_debugButtonGO", debugButton.gameObject);
		SceneBuilder.Set(manager, "m_sideMenuElements", new GameObject[] { sideMenu });
		SceneBuilder.Set(manager, "m_3DPlayerCam", playerCamera);
		SceneBuilder.Set(manager, "m_fitnessView", teamView);
		SceneBuilder.Set(manager, "m_challengeView", challengeView);
		SceneBuilder.Set(manager, "m_activeTeamReputationView", reputationView);
		SceneBuilder.Set(manager, "m_UICamera", uiCamera);
		SceneBuilder.Set(manager, "m_healAllPlayersButton", healAllButton);
		// ShopTeamEditScene gets the manager after its fields above are set, and hangs its parts
		// in the side menu and under the tutorials.
		ShopTeamEditScene.Build(manager, sideMenu.transform, tutorials.transform);

		// Tutorial states come after the views they point at: the intro and heal triggers take
		// teamView and its cards, and the squad tutorial is stored into the squad view.
		BuildTutorialStates(tutorials.transform, tutorialManager, tutorialViewManager, teamView);
		BuildSquadTutorial(tutorials.transform, squadView);

		GameObject services = SceneBuilder.Create("Services");
		BuildNotificationManager(services.transform);
		SceneBuilder.Add<UnityAdsManager>("UnityAdsManager", services.transform);

		// All four roots are handed over in one call.
		SceneBuilder.Activate(tutorials, world, ui, services);
	}

	#region 3D

	/// <summary>
	/// Lays out one team's 3D models. There is a keeper spot 2.4 forward, then defender, midfielder
	/// and forward lines at 1.6, 0.8 and 0, each a GridPositioner with 0.6 spacing. It also adds
	/// the KitAssigner that BuildTeamView later looks up on this object, a hidden ball with three
	/// pass-height curves, and the tutorial view manager, which may be null.
	/// </summary>
	internal static PlayerModelTeamView BuildPlayerModels(string name, Transform parent, TeamManager.TeamID teamID, TutorialMainMenuViewManager tutorials) {
		PlayerModelTeamView view = SceneBuilder.Add<PlayerModelTeamView>(name, parent);
		Transform root = view.transform;
		Transform goalkeeper = SceneBuilder.Create("GoalkeeperSpot", root).transform;
		goalkeeper.localPosition = new Vector3(0f, 0f, 2.4f);
		SceneBuilder.Set(view, "m_goalKeeperTrans", goalkeeper);
		SceneBuilder.Set(view, "m_defendersGrid", Grid("Defenders", root, 0.6f, new Vector3(0f, 0f, 1.6f)));
		SceneBuilder.Set(view, "m_midfieldersGrid", Grid("Midfielders", root, 0.6f, new Vector3(0f, 0f, 0.8f)));
		SceneBuilder.Set(view, "m_forwardsGrid", Grid("Forwards", root, 0.6f, Vector3.zero));
		SceneBuilder.Set(view, "m_teamID", teamID);

		KitAssigner kitAssigner = view.gameObject.AddComponent<KitAssigner>();
		// Each goalie texture is a new 4x4 texture carrying only a name.
		SceneBuilder.Set(kitAssigner, "m_activeGoalieKitTexture", BlankTexture("goalie_kit_active"));
		SceneBuilder.Set(kitAssigner, "m_passiveGoalieKitTexture", BlankTexture("goalie_kit_passive"));
		SceneBuilder.Set(view, "m_kitAssigner", kitAssigner);

		GameObject ball = SceneBuilder.Create("Ball", root);
		ball.SetActive(false);
		SceneBuilder.Set(view, "m_ball", ball);
		// Peak heights fall from 0.4 to 0.2 to 0.05 across the three curves.
		SceneBuilder.Set(view, "m_ballLobbingCurve", Arc(0.4f));
		SceneBuilder.Set(view, "m_ballLobbingBouncingCurve", Arc(0.2f));
		SceneBuilder.Set(view, "m_ballBouncingCurve", Arc(0.05f));
		SceneBuilder.Set(view, "m_tutorialManager", tutorials);
		return view;
	}

	/// <summary>
	/// The position is local to the parent, so each line keeps its place when the whole team object
	/// moves, as the passive team does to x 6.
	/// </summary>
	static GridPositioner Grid(string name, Transform parent, float spacing, Vector3 position) {
		GridPositioner grid = SceneBuilder.Add<GridPositioner>(name, parent);
		SceneBuilder.Set(grid, "m_spacing", spacing);
		grid.transform.localPosition = position;
		return grid;
	}

	/// <summary>
	/// A ball's height over a pass, from 0 up to height half way and back.
	/// </summary>
	static AnimationCurve Arc(float height) {
		// Keyframes built from time and value alone have zero tangents, so the curve is flat at
		// start, peak and end. For example, Arc(0.2) gives 0 at time 0, 0.2 at 0.5 and 0 at 1.
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, height), new Keyframe(1f, 0f));
	}

	static Texture2D BlankTexture(string name) {
		Texture2D texture = new Texture2D(4, 4);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// The effects are saved switched off; AOEManager switches each copy on and removes it when its
	/// animation ends.
	/// </summary>
	static void BuildAOEManager(Transform parent) {
		// Each effect is a child of the manager itself, beside the AOEContainer, with an Animation
		// holding a fresh clip of the effect's name; each one is switched off before it is listed.
		AOEManager manager = SceneBuilder.Add<AOEManager>("AOEManager", parent);
		Transform container = SceneBuilder.Create("AOEContainer", manager.transform).transform;
		string[] effects = { "HealthEffect", "LevelUpEffect", "MoveEffect" };
		GameObject[] aoes = new GameObject[effects.Length];
		for (int i = 0; i < effects.Length; i++) {
			aoes[i] = SceneBuilder.Create(effects[i], manager.transform);
			Animation animation = aoes[i].AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.name = effects[i];
			clip.length = 1f;
			animation.clip = clip;
			aoes[i].SetActive(false);
		}
		// m_aoes follows the order of the names above: HealthEffect, LevelUpEffect, MoveEffect.
		SceneBuilder.Set(manager, "m_aoeContainerTransform", container);
		SceneBuilder.Set(manager, "m_aoes", aoes);
	}

	#endregion

	#region Team screen

	/// <summary>
	/// Eleven player cards: the keeper's under its own spot, the others laid out by formation line in
	/// the three grids when the view starts.
	/// </summary>
	static TeamView BuildTeamView(string name, string prefix, Transform parent, TeamManager.TeamID teamID, PlayerModelTeamView models) {
		// The UI lines use 140 spacing and sit 150 apart. The keeper node is at -300, below the
		// defenders at -150, and the forwards are at 150 on top.
		TeamView view = SceneBuilder.Add<TeamView>(name, parent);
		Transform root = view.transform;
		Transform goalkeeper = SceneBuilder.Create("Goalkeeper", root).transform;
		goalkeeper.localPosition = new Vector3(0f, -300f, 0f);
		SceneBuilder.Set(view, "m_defenders", Grid("Defenders", root, 140f, new Vector3(0f, -150f, 0f)));
		SceneBuilder.Set(view, "m_midfielders", Grid("Midfielders", root, 140f, Vector3.zero));
		SceneBuilder.Set(view, "m_forwards", Grid("Forwards", root, 140f, new Vector3(0f, 150f, 0f)));
		SceneBuilder.Set(view, "m_teamID", teamID);
		// Fitness animations play only on the active team's cards.
		SceneBuilder.Set(view, "m_PlayFitnessAnimations", teamID == TeamManager.TeamID.Active);
		// GetComponent finds the KitAssigner that BuildPlayerModels added, so the models must be
		// built first; otherwise this stores null.
		SceneBuilder.Set(view, "m_kitAssigner", models.GetComponent<KitAssigner>());
		SceneBuilder.Set(view, "playerModelTeamView", models);

		PlayerView[] playerViews = new PlayerView[PLAYER_COUNT];
		for (int i = 0; i < PLAYER_COUNT; i++) {
			// Card 0 goes under the keeper node, and cards 1 to 10 go under the view's root.
			playerViews[i] = BuildPlayerView(prefix, i, i == 0 ? goalkeeper : root);
		}
		SceneBuilder.Set(view, "m_playerViews", playerViews);
		return view;
	}

	static PlayerView BuildPlayerView(string prefix, int index, Transform parent) {
		// Names join prefix, type and index, so prefix Passive and index 3 give PassivePlayerView3
		// and PassivePlayerButton3.
		PlayerView view = SceneBuilder.Add<PlayerView>(prefix + "PlayerView" + index, parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_playerName", SceneBuilder.Label("Name", root));
		SceneBuilder.Set(view, "m_positionLabel", SceneBuilder.Label("Position", root));
		UILabel timerText = SceneBuilder.Label("Timer", root);
		timerText.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_timerText", timerText);
		SceneBuilder.Set(view, "m_timer", view.gameObject.AddComponent<Timer>());

		UIButton button = SceneBuilder.Add<UIButton>(prefix + "PlayerButton" + index, root);
		button.gameObject.AddComponent<UISprite>();
		SceneBuilder.Set(view, "m_playerButton", button);
		SceneBuilder.Set(view, "m_playerButtonTrigger", button.gameObject.AddComponent<UIEventListener>());

		// Five stars of 20 skill points each.
		GameObject stars = SceneBuilder.Create("Stars", root);
		// The star and background arrays are index-aligned: both get entry i in the same pass,
		// five entries each.
		UISprite[] starSprites = new UISprite[5];
		UISprite[] starBGSprites = new UISprite[5];
		for (int i = 0; i < starSprites.Length; i++) {
			starBGSprites[i] = SceneBuilder.Add<UISprite>("StarBG" + i, stars.transform);
			starSprites[i] = SceneBuilder.Add<UISprite>("Star" + i, stars.transform);
		}
		stars.SetActive(false);
		SceneBuilder.Set(view, "m_starContainer", stars);
		SceneBuilder.Set(view, "m_starSprites", starSprites);
		SceneBuilder.Set(view, "m_starBGSprites", starBGSprites);
		return view;
	}

	/// <summary>
	/// The scroll buttons are told apart by name: only "ScrollUp" steps forward.
	/// </summary>
	static FormationSelectorView BuildFormationSelector(Transform parent) {
		FormationSelectorView view = SceneBuilder.Add<FormationSelectorView>("FormationSelector", parent);
		SceneBuilder.Set(view, "m_currentFormationLabel", SceneBuilder.Label("Formation", view.transform));
		SceneBuilder.Set(view, "m_scrollFormationUp", SceneBuilder.Button("ScrollUp", view.transform, ">"));
		SceneBuilder.Set(view, "m_scrollFormationDown", SceneBuilder.Button("ScrollDown", view.transform, "<"));
		return view;
	}

	/// <summary>
	/// Coins, diamonds, reputation, the team's name and badge and the news ticker.
	/// </summary>
	static ReputationView BuildTopBar(Transform parent) {
		Transform bar = SceneBuilder.Create("TopBar", parent).transform;
		Currency("Coins", bar, CurrencyView.CurrencyType.Coins);
		Currency("Diamonds", bar, CurrencyView.CurrencyType.Diamonds);

		ReputationView reputation = SceneBuilder.Add<ReputationView>("Reputation", bar);
		SceneBuilder.Set(reputation, "m_reputation", SceneBuilder.Label("Label", reputation.transform));
		SceneBuilder.Set(reputation, "m_teamID", TeamManager.TeamID.Active);

		// Unlike the challenge's team ID view, this one gets no team ID or initOnStart value, so
		// both keep the component's defaults.
		TeamIDView teamID = SceneBuilder.Add<TeamIDView>("TeamID", bar);
		SceneBuilder.Set(teamID, "m_teamName", SceneBuilder.Label("TeamName", teamID.transform));
		SceneBuilder.Set(teamID, "m_badge", SceneBuilder.Add<UISprite>("Badge", teamID.transform));

		NewsView news = SceneBuilder.Add<NewsView>("News", bar);
		UIPanel newsPanel = news.gameObject.AddComponent<UIPanel>();
		// The panel clips a 600 by 40 window, and the 740-wide label inside it starts at x 300.
		newsPanel.baseClipRegion = new Vector4(0f, 0f, 600f, 40f);
		UILabel newsLabel = SceneBuilder.Label("NewsText", news.transform);
		newsLabel.SetDimensions(740, 40);
		newsLabel.transform.localPosition = new Vector3(300f, 0f, 0f);
		TweenPosition scroll = newsLabel.gameObject.AddComponent<TweenPosition>();
		// From and to are both the label's starting position, so the looping tween moves nothing
		// until they are changed.
		scroll.from = newsLabel.transform.localPosition;
		scroll.to = newsLabel.transform.localPosition;
		scroll.style = UITweener.Style.Loop;
		SceneBuilder.Set(news, "m_newsLabel", newsLabel);
		SceneBuilder.Set(news, "m_newsPanel", newsPanel);
		SceneBuilder.Set(news, "m_tweenPosition", scroll);
		return reputation;
	}

	/// <summary>
	/// One amount label per currency; the views are told apart only by the type set on them.
	/// </summary>
	static void Currency(string name, Transform parent, CurrencyView.CurrencyType type) {
		CurrencyView view = SceneBuilder.Add<CurrencyView>(name, parent);
		SceneBuilder.Set(view, "m_unitsOfCurrency", SceneBuilder.Label("Amount", view.transform));
		SceneBuilder.Set(view, "m_currencyType", type);
	}

	#endregion

	#region Other screens

	/// <summary>
	/// The opponent's cards, models and name show once the opponent has been loaded.
	/// </summary>
	static ChallengeView BuildChallengeView(Transform parent, PlayerModelTeamView passiveModels) {
		// The whole view is saved off. Inside it the team-load spinner is on, while the level-load
		// spinner, the opponent's team ID and the opponent's cards are off.
		ChallengeView view = SceneBuilder.Add<ChallengeView>("ChallengeView", parent);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_acceptChallengeButton", SceneBuilder.Button("AcceptChallengeButton", root, "Play"));
		SceneBuilder.Set(view, "m_skipOpponentButton", SceneBuilder.Button("SkipOpponentButton", root, "Skip"));
		SceneBuilder.Set(view, "m_costToSkipOpponentLabel", SceneBuilder.Label("SkipCost", root));
		SceneBuilder.Set(view, "m_currencyLabel", SceneBuilder.Label("Coins", root));
		SceneBuilder.Set(view, "m_timerText", SceneBuilder.Label("Countdown", root));
		SceneBuilder.Set(view, "m_timer", view.gameObject.AddComponent<Timer>());
		SceneBuilder.Set(view, "m_teamLoadSpinner", SceneBuilder.Add<UISprite>("TeamLoadSpinner", root));
		UISprite levelLoadSpinner = SceneBuilder.Add<UISprite>("LevelLoadSpinner", root);
		levelLoadSpinner.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_levelLoadSpinner", levelLoadSpinner);

		TeamIDView passiveTeamID = SceneBuilder.Add<TeamIDView>("PassiveTeamID", root);
		SceneBuilder.Set(passiveTeamID, "m_teamName", SceneBuilder.Label("TeamName", passiveTeamID.transform));
		SceneBuilder.Set(passiveTeamID, "m_badge", SceneBuilder.Add<UISprite>("Badge", passiveTeamID.transform));
		SceneBuilder.Set(passiveTeamID, "m_teamID", TeamManager.TeamID.Passive);
		SceneBuilder.Set(passiveTeamID, "m_initOnStart", false);
		passiveTeamID.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_passiveTeamIDView", passiveTeamID);

		// This is built by the same BuildTeamView as the Team screen, with the prefix Passive and
		// the passive models, so it takes their KitAssigner.
		TeamView passiveTeamView = BuildTeamView("PassiveTeamView", "Passive", root, TeamManager.TeamID.Passive, passiveModels);
		passiveTeamView.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_passiveTeamView", passiveTeamView);
		SceneBuilder.Set(view, "m_passiveTeamModelView", passiveModels.gameObject);

		view.gameObject.SetActive(false);
		return view;
	}

	/// <summary>
	/// The hub's tab bar and exit button; its lists and their buttons join m_hubListViews and
	/// m_hubListButtons (index-aligned) as they are built.
	/// </summary>
	static HubView BuildHubView(Transform parent) {
		// HubListsScene looks the tabs up by the name HubTabs, so Find returns null there if this
		// name changes.
		HubView view = SceneBuilder.Add<HubView>("Hub", parent);
		GameObject tabs = SceneBuilder.Create("HubTabs", view.transform);
		SceneBuilder.Set(view, "m_exitButton", SceneBuilder.Button("HubExitButton", tabs.transform, "Exit"));
		SceneBuilder.Set(view, "m_selectedViewButtonColor", SelectedButtonColor);
		SceneBuilder.Set(view, "m_SelecteViewGradientTrans", SceneBuilder.Add<UISprite>("SelectedGradient", tabs.transform).transform);
		tabs.SetActive(false);
		return view;
	}

	/// <summary>
	/// The selected button shows in the lighter colour, as the scene is saved with Team selected.
	/// </summary>
	static MainMenuButtonView BuildMainMenuButton(string name, Transform parent, string text, MainMenuManager.MainMenuScreens screen, bool isSelected) {
		// The sprite is added to the button's own object and coloured by isSelected; Build passes
		// true only for the Team button.
		UIButton button = SceneBuilder.Button(name, parent, text);
		UISprite background = button.gameObject.AddComponent<UISprite>();
		background.color = isSelected ? SelectedButtonColor : UnselectedButtonColor;
		MainMenuButtonView view = button.gameObject.AddComponent<MainMenuButtonView>();
		SceneBuilder.Set(view, "m_screenToShow", screen);
		SceneBuilder.Set(view, "m_button", button);
		SceneBuilder.Set(view, "m_isShadedWhenNotSelected", true);
		return view;
	}

	/// <summary>
	/// params lets each call list as many objects as its screen shows, and the array is stored as
	/// given.
	/// </summary>
	static ScreenView BuildScreen(string name, Transform parent, MainMenuManager.MainMenuScreens screen, params GameObject[] objects) {
		ScreenView view = SceneBuilder.Add<ScreenView>(name, parent);
		SceneBuilder.Set(view, "m_screenID", screen);
		SceneBuilder.Set(view, "m_screenObjects", objects);
		return view;
	}

	/// <summary>
	/// Saved hidden: the widget off and the content switched off until Show.
	/// </summary>
	static void BuildGenericPopUp(Transform parent) {
		GenericPopUpView view = SceneBuilder.Add<GenericPopUpView>("GenericPopUp", parent);
		UIWidget widget = view.gameObject.AddComponent<UIWidget>();
		widget.enabled = false;
		GameObject content = SceneBuilder.Create("Content", view.transform);
		UIButton accept = SceneBuilder.Button("AcceptButton", content.transform, "OK");
		SceneBuilder.Set(view, "m_contentContainer", content);
		SceneBuilder.Set(view, "m_message", SceneBuilder.Label("Message", content.transform));
		SceneBuilder.Set(view, "m_acceptButton", accept);
		// Passing true includes inactive children in the search for the OK label.
		SceneBuilder.Set(view, "m_acceptButtonLabel", accept.GetComponentInChildren<UILabel>(true));
		SceneBuilder.Set(view, "m_cancelButton", SceneBuilder.Button("CancelButton", content.transform, "Cancel"));
		SceneBuilder.Set(view, "m_mainWidget", widget);
		content.SetActive(false);
	}

	#endregion

	#region Tutorials

	/// <summary>
	/// The panel a tutorial step shows on, saved hidden.
	/// </summary>
	internal static TutorialUIView BuildTutorialView(Transform parent) {
		// Public fields such as m_mainPanel, continue_button and button_quit are set directly, and
		// private ones through SceneBuilder.Set.
		TutorialUIView view = SceneBuilder.Add<TutorialUIView>("TutorialUIView", parent);
		Transform root = view.transform;
		view.m_mainPanel = view.gameObject.AddComponent<UIPanel>();

		UISprite background = SceneBuilder.Add<UISprite>("Background", root);
		background.color = new Color(0f, 0f, 0f, 0.6f);
		// The backdrop is black at 0.6 alpha and carries a BoxCollider, which is stored as
		// background_collider.
		view.background_collider = background.gameObject.AddComponent<BoxCollider>();
		SceneBuilder.Set(view, "m_background", background);
		SceneBuilder.Set(view, "m_title", SceneBuilder.Label("Title", root));
		SceneBuilder.Set(view, "m_copy", SceneBuilder.Label("Copy", root));
		view.continue_button = SceneBuilder.Button("ContinueButton", root, "Continue");
		view.button_quit = SceneBuilder.Button("QuitButton", root, "Skip");

		// The cursor's tweens wait until a step plays them.
		TutorialCursor cursor = SceneBuilder.Add<TutorialCursor>("TouchCursor", root);
		GameObject touch = SceneBuilder.Create("Touch", cursor.transform);
		cursor.m_tweenTouchPosition = touch.AddComponent<TweenPosition>();
		cursor.m_tweenTouchAlpha = touch.AddComponent<TweenAlpha>();
		cursor.m_tweenReticuleScale = SceneBuilder.Create("Reticule", cursor.transform).AddComponent<TweenScale>();
		cursor.m_tweenTouchPosition.enabled = false;
		cursor.m_tweenTouchAlpha.enabled = false;
		cursor.m_tweenReticuleScale.enabled = false;
		cursor.gameObject.SetActive(false);
		view.touch_cursor = cursor;

		view.gameObject.SetActive(false);
		return view;
	}

	/// <summary>
	/// The main menu's tutorials, stored as done under their keys: the intro (ending with a swap
	/// by drag), the one before the first match, and healing a tired player once the intro is done.
	/// </summary>
	static void BuildTutorialStates(Transform parent, TutorialManager manager, TutorialMainMenuViewManager viewManager, TeamView teamView) {
		// The swap trigger hangs under the intro state, pairs cards 5 and 9, and is passed to the
		// second of the three steps.
		TutorialState intro = SceneBuilder.State("Intro", "intro", parent);
		TutorialTriggerPlayerSwap swap = SceneBuilder.Add<TutorialTriggerPlayerSwap>("SwapTrigger", intro.transform);
		swap.teamView = teamView;
		swap.playerA = teamView.PlayerViews[5];
		swap.playerB = teamView.PlayerViews[9];
		intro.m_tutorial_steps = new TutorialStep[] {
			SceneBuilder.Step("WELCOME, MANAGER", "This is your team. Each card shows a player's name, position and fitness."),
			SceneBuilder.Step("SWAP PLAYERS", "Drag a player's card onto another to swap their places.", swap),
			SceneBuilder.Step("FITNESS", "Tired players recover over time. Tap a tired player to heal him with coins.")
		};

		TutorialState preMatch = SceneBuilder.State("PreMatch", "pre_match", parent);
		preMatch.m_tutorial_steps = new TutorialStep[] {
			SceneBuilder.Step("READY TO PLAY", "Open the hub to play your fixtures. Wins bring coins and reputation.")
		};

		TutorialState heal = SceneBuilder.State("Heal", "heal", parent);
		// The heal trigger gets the team view both through its m_teamView field and through its
		// public teamView field.
		TutorialTriggerMainMenuHealPlayer healTrigger = SceneBuilder.Add<TutorialTriggerMainMenuHealPlayer>("HealTrigger", heal.transform);
		SceneBuilder.Set(healTrigger, "m_teamView", teamView);
		healTrigger.teamView = teamView;
		heal.m_tutorial_steps = new TutorialStep[] {
			SceneBuilder.Step("HEAL A PLAYER", "This player is tired. Tap him to spend coins on his fitness.", healTrigger)
		};

		// The view manager gets the three states by field, along with the TutorialManager built
		// first in Build.
		SceneBuilder.Set(viewManager, "m_tutorial_intro", intro);
		SceneBuilder.Set(viewManager, "m_tutorial_pre_match", preMatch);
		SceneBuilder.Set(viewManager, "m_tutorial_heal", heal);
		SceneBuilder.Set(viewManager, "m_manager", manager);
	}

	/// <summary>
	/// Shown by the squad list when it opens until done: sliding an in-team toggle (the first row's,
	/// brought above the panel) moves it on.
	/// </summary>
	static void BuildSquadTutorial(Transform parent, SquadView squadView) {
		// The trigger is given the squad view and row index 0, and it drives the first of the two
		// steps.
		TutorialState squadChange = SceneBuilder.State("SquadChange", "squad_change", parent);
		TutorialTriggerSquadChange trigger = SceneBuilder.Add<TutorialTriggerSquadChange>("SquadChangeTrigger", squadChange.transform);
		trigger.m_squadView = squadView;
		trigger.index = 0;
		squadChange.m_tutorial_steps = new TutorialStep[] {
			SceneBuilder.Step("CHANGE YOUR SQUAD", "Slide a player's toggle to take him out of the eleven or bring him in.", trigger),
			SceneBuilder.Step("UPDATE THE SQUAD", "With exactly eleven players picked, tap Update to save your line-up.")
		};
		SceneBuilder.Set(squadView, "m_squadTutorial", squadChange);
	}

	#endregion

	#region Services

	/// <summary>
	/// The notifications the game schedules when it goes to the background.
	/// </summary>
	static void BuildNotificationManager(Transform parent) {
		// Each binding's settings get a name, title and body, and afterwards the test binding is
		// switched off.
		NotificationManager manager = SceneBuilder.Add<NotificationManager>("NotificationManager", parent);
		Notification(manager.TeamHealthNotification, "team_health", "Team healed", "Your players are fully fit and ready to play!");
		Notification(manager.ShieldExpireNotification, "shield_expire", "Shield expired", "Your team can be challenged again.");
		Notification(manager.TestNotification, "test", "Test notification", "This is a test notification.");
		// The debug panel switches the test notification on.
		manager.TestNotification.isEnabled = false;
	}

	static void Notification(NotificationBinding binding, string name, string title, string body) {
		binding.settings.name = name;
		binding.settings.title = title;
		binding.settings.body = body;
	}

	#endregion
}
