using UnityEngine;

/// <summary>
/// The hub's league, fixtures, match history and messages lists in the MainMenu scene, each with its
/// tab button, and the placeholder prefabs of their entries.
/// </summary>
public static class HubListsScene {
	const string LeagueEntryPath = "HubLists/LeagueEntryView";
	const string FixtureEntryPath = "HubLists/FixtureEntryView";
	const string LadderEntryPath = "HubLists/LadderEntryView";
	const string MatchResultEntryPath = "HubLists/MatchResultEntryView";
	const string MessageEntryPath = "HubLists/MessageEntryView";
	const float ButtonSpacing = 160f;

	public static void RegisterPrefabs() {
		Engine.RegisterPrefab(LeagueEntryPath, LeagueEntry);
		Engine.RegisterPrefab(FixtureEntryPath, FixtureEntry);
		Engine.RegisterPrefab(LadderEntryPath, LadderEntry);
		Engine.RegisterPrefab(MatchResultEntryPath, MatchResultEntry);
		Engine.RegisterPrefab(MessageEntryPath, MessageEntry);
	}

	/// <summary>
	/// The lists hang under the hub's tabs, saved switched off until their button opens them; each
	/// list and its button join HubView's index-aligned arrays. The league's tutorial shows on its
	/// first visit.
	/// </summary>
	public static void Build(HubView hubView, Transform tutorials) {
		Transform tabs = hubView.transform.Find("HubTabs");

		LeagueView league = List<LeagueView>("LeagueView", tabs, LeagueEntryPath);
		UICenterOnChild centerOnChild = league.Grid.gameObject.AddComponent<UICenterOnChild>();
		centerOnChild.enabled = false;
		SceneBuilder.Set(league, "m_centerOnChild", centerOnChild);
		SceneBuilder.Set(league, "m_leagueTutorial", SceneBuilder.State("League", "league", tutorials,
			SceneBuilder.Step("THE LEAGUE", "Teams are ranked by reputation. Win matches to climb the table.")));
		Join(hubView, league, "LeagueButton", "League", tabs);

		FixturesView fixtures = List<FixturesView>("FixturesView", tabs, FixtureEntryPath);
		SceneBuilder.Set(fixtures, "m_ladderEntryView", Resources.Load<GameObject>(LadderEntryPath));
		Join(hubView, fixtures, "FixturesButton", "Fixtures", tabs);

		Join(hubView, List<MatchResultHistoryView>("MatchResultHistoryView", tabs, MatchResultEntryPath), "MatchHistoryButton", "History", tabs);
		Join(hubView, List<MessagesView>("MessagesView", tabs, MessageEntryPath), "MessagesButton", "Messages", tabs);
	}

	/// <summary>
	/// A vertical scroll view clipping its grid, the status label and the spinner.
	/// </summary>
	internal static T List<T>(string name, Transform parent, string entryPath) where T : HubListView {
		T view = SceneBuilder.Add<T>(name, parent);
		UIScrollView scrollView = SceneBuilder.Add<UIScrollView>("ScrollView", view.transform);
		scrollView.movement = UIScrollView.Movement.Vertical;
		scrollView.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, -200f, 900f, 500f);
		UIGrid grid = SceneBuilder.Add<UIGrid>("Grid", scrollView.transform);
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100f;
		SceneBuilder.Set(view, "m_scrollView", scrollView);
		SceneBuilder.Set(view, "m_grid", grid);
		SceneBuilder.Set(view, "m_statusLabel", SceneBuilder.Label("Status", view.transform));
		SceneBuilder.Set(view, "m_spinner", SceneBuilder.Add<UISprite>("Spinner", view.transform).gameObject);
		SceneBuilder.Set(view, "m_entryViewPrefab", Resources.Load<GameObject>(entryPath));
		view.gameObject.SetActive(false);
		return view;
	}

	/// <summary>
	/// The tab button, black until its list is shown, in a row along the top of the hub.
	/// </summary>
	internal static void Join(HubView hubView, HubListView list, string buttonName, string text, Transform tabs) {
		HubListView[] lists = (HubListView[])SceneBuilder.Get(hubView, "m_hubListViews");
		UIButton[] buttons = (UIButton[])SceneBuilder.Get(hubView, "m_hubListButtons");
		UIButton button = SceneBuilder.Button(buttonName, tabs, text);
		button.gameObject.AddComponent<UISprite>();
		button.defaultColor = Color.black;
		button.transform.localPosition = new Vector3(-400f + ButtonSpacing * buttons.Length, 305f, 0f);
		SceneBuilder.Set(hubView, "m_hubListViews", Append(lists, list));
		SceneBuilder.Set(hubView, "m_hubListButtons", Append(buttons, button));
	}

	static T[] Append<T>(T[] array, T item) {
		T[] longer = new T[array.Length + 1];
		array.CopyTo(longer, 0);
		longer[array.Length] = item;
		return longer;
	}

	#region Entry prefabs

	/// <summary>
	/// Rank, name, badge and reputation over a background whose alpha marks the player's own row.
	/// </summary>
	static GameObject LeagueEntry() {
		LeagueEntryView view = SceneBuilder.Add<LeagueEntryView>("LeagueEntryView");
		SceneBuilder.AutoWire(view);
		// Saved switched on: each copy wakes as it is made.
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	/// <summary>
	/// Both teams, competition, round, leg and the countdown; the aggregate score is saved hidden
	/// until a second leg shows it.
	/// </summary>
	static GameObject FixtureEntry() {
		FixtureEntryView view = SceneBuilder.Add<FixtureEntryView>("FixtureEntryView");
		SceneBuilder.Set(view, "m_homeTeamIDView", TeamID("m_homeTeamIDView", view.transform, false));
		SceneBuilder.Set(view, "m_awayTeamIDView", TeamID("m_awayTeamIDView", view.transform, false));
		SceneBuilder.Set(view, "m_playFixtureButton", SceneBuilder.Button("m_playFixtureButton", view.transform, "Play"));
		SceneBuilder.Set(view, "m_timer", view.gameObject.AddComponent<Timer>());
		SceneBuilder.AutoWire(view);
		((UILabel)SceneBuilder.Get(view, "m_aggScore")).gameObject.SetActive(false);
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	/// <summary>
	/// The ladder entry is never given a fixture: the player's own team and a play button.
	/// </summary>
	static GameObject LadderEntry() {
		FixtureEntryView view = SceneBuilder.Add<FixtureEntryView>("LadderEntryView");
		SceneBuilder.Set(view, "m_homeTeamIDView", TeamID("m_homeTeamIDView", view.transform, true));
		SceneBuilder.Set(view, "m_competitionName", SceneBuilder.Label("m_competitionName", view.transform, "Ladder"));
		SceneBuilder.Set(view, "m_playFixtureButton", SceneBuilder.Button("m_playFixtureButton", view.transform, "Play"));
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	/// <summary>
	/// Both teams and scores, date, time, competition and result over backgrounds tinted by it.
	/// </summary>
	static GameObject MatchResultEntry() {
		MatchResultEntryView view = SceneBuilder.Add<MatchResultEntryView>("MatchResultEntryView");
		SceneBuilder.Set(view, "m_homeTeamIDView", TeamID("m_homeTeamIDView", view.transform, false));
		SceneBuilder.Set(view, "m_awayTeamIDView", TeamID("m_awayTeamIDView", view.transform, false));
		SceneBuilder.Set(view, "m_tintedBackgrounds", new UISprite[] { SceneBuilder.Add<UISprite>("Background", view.transform) });
		SceneBuilder.Set(view, "m_competitionNameBackgrounds", new UISprite[] { SceneBuilder.Add<UISprite>("CompetitionBackground", view.transform) });
		SceneBuilder.Set(view, "m_winColor", new Color(0.1f, 0.5f, 0.1f, 1f));
		SceneBuilder.Set(view, "m_loseColor", new Color(0.6f, 0.1f, 0.1f, 1f));
		SceneBuilder.AutoWire(view);
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	static GameObject MessageEntry() {
		MessageEntryView view = SceneBuilder.Add<MessageEntryView>("MessageEntryView");
		SceneBuilder.AutoWire(view);
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	/// <summary>
	/// A team's name and badge. Only the ladder's fills itself with the active team on Start; the
	/// other entries fill theirs from their fixture or result. The match scenes' views fill
	/// themselves with the team they are given.
	/// </summary>
	internal static TeamIDView TeamID(string name, Transform parent, bool initOnStart, TeamManager.TeamID teamID = TeamManager.TeamID.Active) {
		TeamIDView view = SceneBuilder.Add<TeamIDView>(name, parent);
		SceneBuilder.Set(view, "m_teamName", SceneBuilder.Label("TeamName", view.transform));
		SceneBuilder.Set(view, "m_badge", SceneBuilder.Add<UISprite>("Badge", view.transform));
		SceneBuilder.Set(view, "m_initOnStart", initOnStart);
		SceneBuilder.Set(view, "m_teamID", teamID);
		return view;
	}

	#endregion
}
