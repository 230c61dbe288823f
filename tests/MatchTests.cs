/*
 * Plays matches through the game console and checks both the screen and the rows kept by the local
 * server store. Each test first calls CreateTeam. It then changes server rows (NoChanceConverts,
 * prize overrides, fixture and team edits) before Start, so those changes are in place when the
 * program's start logs in. The helpers then chain together: OpenChallenge taps through the hub to
 * a fixture entry, StartMatch accepts it and checks the match scene loaded, and PlayToFullTime
 * polls through WaitUntil until the result view offers its return button. Assertions read three
 * sources: screen lines of the form "path: text", the raw store rows, and the game's own
 * singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// A match from the fixtures list: the challenge, the match scene, the result and its prize, pause
/// and resume, and the debug panel's match-state tester.
/// </summary>
public class MatchTests : GameTest {
	/// <summary>
	/// Path prefix of the fixtures list; callers add an entry name such as "LadderEntryView(Clone)"
	/// and then the button below it.
	/// </summary>
	const string Fixtures = "UIRoot/Hub/HubTabs/FixturesView/ScrollView/Grid/";
	/// <summary>
	/// Used both as a tap path and as a prefix searched for in the Screen() text, where each
	/// element shows as "path: text".
	/// </summary>
	const string Score = "UIRoot/MatchChanceViewManager/ScoreBoard/ScoreView/";
	const string Result = "UIRoot/MatchResultView/";
	/// <summary>
	/// Set by each test from CreateTeam's return; xUnit builds a fresh instance for every test, so
	/// no value carries over between tests.
	/// </summary>
	string m_teamID;

	/// <summary>
	/// Reads the raw stored row rather than the game's team object, so it shows what actually
	/// reached the server; Single throws when no row, or more than one row, has that id.
	/// </summary>
	static Dictionary<string, object> Team(string id) {
		return ParseServerStore.Objects("Team").Single(t => (string)t["objectId"] == id);
	}

	/// <summary>
	/// Stored pointers are dictionaries that carry the target's objectId; a null pointer gives null
	/// instead of throwing.
	/// </summary>
	static string PointerID(object pointer) {
		return pointer == null ? null : (string)((Dictionary<string, object>)pointer)["objectId"];
	}

	/// <summary>
	/// No chance is ever converted: the opponent's rolls all fail (the global rates are 0 and the
	/// computer teams have no stats of their own); the player's chances are missed without a flick.
	/// </summary>
	static void NoChanceConverts() {
		// Each Put names the row by its objectId and sets just the one field given.
		foreach (Dictionary<string, object> chance in ParseServerStore.Objects("MatchChance")) {
			ParseServerStore.Put("MatchChance", new Dictionary<string, object> { { "objectId", chance["objectId"] }, { "timesConverted", 0 } });
		}
		foreach (Dictionary<string, object> team in ParseServerStore.Objects("Team")) {
			ParseServerStore.Put("Team", new Dictionary<string, object> { { "objectId", team["objectId"] }, { "matchChanceStats", new Dictionary<string, object>() } });
		}
	}

	/// <summary>
	/// The two-second waits let the fixtures list fill in and then let the challenge view open
	/// after the play button is tapped.
	/// </summary>
	void OpenChallenge(string entry) {
		Game.Do("tap HubButton");
		Game.Do("tap FixturesButton");
		Game.Do("wait 2");
		Game.Do("tap " + Fixtures + entry + "/m_playFixtureButton");
		Game.Do("wait 2");
	}

	/// <summary>
	/// Fails at once if accepting did not load the match scene within three seconds, before any
	/// later step depends on it.
	/// </summary>
	void StartMatch(string entry) {
		OpenChallenge(entry);
		Game.Do("tap AcceptChallengeButton");
		Game.Do("wait 3");
		Assert.Equal(GameData.SCENE_NAME_MATCHCHANCE_LEVEL, Application.loadedLevelName);
	}

	/// <summary>
	/// Polls every half second of game time, so seconds * 2 polls; with 400 that is up to 800
	/// waits, 400 s. The closing Assert checks done once more, so a condition that never held fails
	/// here and not at some later step.
	/// </summary>
	void WaitUntil(Func<bool> done, int seconds) {
		for (int i = 0; i < seconds * 2 && !done(); i++) {
			Game.Do("wait 0.5");
		}
		Assert.True(done());
	}

	void PlayToFullTime() {
		Game.Do("tap UIRoot/IntroView/m_skipButton");
		// 400 s covers a whole match played at game speed with no flick from the player.
		WaitUntil(() => Screen().Contains(Result + "m_returnToMenuButton"), 400);
	}

	[Fact]
	public void LadderChallengeShowsTheOpponentSkipCostsCoinsAndAcceptLoadsTheMatch() {
		m_teamID = CreateTeam();
		Start();
		OpenChallenge("LadderEntryView(Clone)");
		// The challenge's opponent is whatever team the stored team row's opposition pointer
		// names.
		string first = (string)Team(PointerID(Team(m_teamID)["opposition"]))["name"];
		Assert.Contains("ChallengeView/PassiveTeamID/TeamName: " + first, Screen());

		Game.Do("tap SkipOpponentButton");
		// Skipping re-points opposition on the server, so the second lookup must find a different
		// name.
		string second = (string)Team(PointerID(Team(m_teamID)["opposition"]))["name"];
		Assert.NotEqual(first, second);
		Assert.Contains("ChallengeView/PassiveTeamID/TeamName: " + second, Screen());
		// The skip's cost must show in the challenge view and also be stored in the team row, as a
		// long.
		Assert.Contains("ChallengeView/Coins: 950", Screen());
		Assert.Equal(950L, Team(m_teamID)["coins"]);

		// Accepted as the countdown reaches 0s: its expiry does not start the match again.
		WaitUntil(() => Screen().Contains("ChallengeView/Countdown: 0s"), 40);
		Game.Do("tap AcceptChallengeButton");
		Game.Do("wait 3");
		Assert.Equal(GameData.SCENE_NAME_MATCHCHANCE_LEVEL, Application.loadedLevelName);
		Assert.Contains("IntroView/PassiveTeamID/TeamName: " + second, Screen());
		Assert.Single(Engine.LogLines, l => l.Contains("startLadderMatch"));
	}

	[Fact]
	public void CupFixtureAfterALadderMatchChallengesItsAwayTeamAndTheTimerStartsTheMatch() {
		m_teamID = CreateTeam();
		NoChanceConverts();
		// The tie is against a team the ladder does not offer first.
		Dictionary<string, object> fixture = ParseServerStore.Objects("Fixture").Single();
		// Last picks the final team in the store other than our own, which the assertion below
		// confirms the ladder did not offer first.
		Dictionary<string, object> away = ParseServerStore.Objects("Team").Last(t => (string)t["objectId"] != m_teamID);
		ParseServerStore.Put("Fixture", new Dictionary<string, object> { { "objectId", fixture["objectId"] }, { "away", new Dictionary<string, object> { { "__type", "Pointer" }, { "className", "Team" }, { "objectId", away["objectId"] } } } });
		Start();
		StartMatch("LadderEntryView(Clone)");
		Assert.NotEqual(away["name"], TeamManager.PassiveTeam.Name);
		PlayToFullTime();
		Game.Do("tap " + Result + "m_returnToMenuButton");
		Game.Do("wait 5");

		OpenChallenge("FixtureEntryView(Clone)");
		Assert.Contains("ChallengeView/PassiveTeamID/TeamName: " + away["name"], Screen());
		// No accept tap here: the challenge countdown running out is what has to load the match
		// against the edited away team.
		Game.Do("wait 30");
		Assert.Equal(GameData.SCENE_NAME_MATCHCHANCE_LEVEL, Application.loadedLevelName);
		Assert.Equal(away["name"], TeamManager.PassiveTeam.Name);
	}

	[Fact]
	public void MatchPlaysIntroWalkOnCommentaryAFlickedGoalAndHalfTime() {
		m_teamID = CreateTeam();
		Start();
		StartMatch("LadderEntryView(Clone)");
		Assert.Contains("UIRoot/IntroView/ActiveTeamID/TeamName: Rovers", Screen());
		// During the intro the scoreboard is not on screen; the intro view is gone once the skip
		// has run.
		Assert.DoesNotContain(Score, Screen());

		Game.Do("tap UIRoot/IntroView/m_skipButton");
		// The chance overlay, switched off and on, still answers the goal below.
		GameObject overlay = Game.Find("MatchChanceView");
		overlay.SetActive(false);
		overlay.SetActive(true);
		Game.Do("wait 4");
		Assert.DoesNotContain("UIRoot/IntroView", Screen());
		Assert.Contains(Score + "homeTeamScore: 0", Screen());
		// A commentary line, its placeholders filled with the event's names.
		string commentary = Game.Find("UIRoot/MatchChanceViewManager/Banter/CommentaryView/m_commentaryText").GetComponent<UILabel>().text;
		// The highlighted name carries a red colour tag, and no leftover brace shows that every
		// placeholder was replaced.
		Assert.Contains("[FF0000]", commentary);
		Assert.DoesNotContain("{", commentary);
		Assert.True(MatchStateController.Instance.CurrentMinute > 0);

		// The first of the player's chances: the build-up names the shooter, the flick scores.
		WaitUntil(() => MatchStateController.Instance.ActiveTeamShootingPlayer != null, 200);
		Assert.Contains("ShootingPlayerView/m_name: " + MatchStateController.Instance.ActiveTeamShootingPlayer.Name, Screen());
		WaitUntil(() => FlickControlSystemTom.Instance.FlickEnabled, 30);
		// Same flick as ChanceTests' FlickAt: it starts 0.4 of the screen height below the point
		// where the shoot camera sees the top-corner target and takes 0.05 s.
		Vector3 end = Game.Find("ShootCamera").GetComponent<Camera>().WorldToScreenPoint(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 2f, -3f));
		Game.Flick(new Vector2(end.x, end.y - 0.4f * UnityEngine.Screen.height), new Vector2(end.x, end.y), 0.05f);
		Game.Do("wait 3");
		Assert.Equal(1, MatchStateController.Instance.ActiveTeamScore);
		// The goal banner's text is read from the overlay that was toggled above, so the goal
		// reached it after being switched off and on.
		Assert.Equal("GOAL!!!", overlay.GetComponentInChildren<EffectManager>().Text);
		WaitUntil(() => Screen().Contains(Score + "homeTeamScore: 1"), 20);

		// The scoreboard's replay ends and the match goes on to half time.
		WaitUntil(() => MatchStateController.Instance.CurrentMinute >= 45, 200);
		Assert.Contains("CommentaryView/m_commentaryText: ", Screen());
		Assert.True(Screen().Contains("end of the first half") || Screen().Contains("for half time"));
	}

	[Fact]
	public void ChanceAfterAShotWideStillRunsWhenItsShootingWindowOpens() {
		m_teamID = CreateTeam();
		Start();
		StartMatch("LadderEntryView(Clone)");
		PlayToFullTime();
		Game.Do("tap " + Result + "m_returnToMenuButton");
		Game.Do("wait 5");

		// In the next match chance_04, whose ball is played back away from the goal, follows three
		// chances whose forced kicks went wide: the flick in its window is its shot.
		StartMatch("LadderEntryView(Clone)");
		Game.Do("tap UIRoot/IntroView/m_skipButton");
		// Both conditions are needed: the flick window opens for every chance, and only
		// chance_04's window is the case under test.
		WaitUntil(() => FlickControlSystemTom.Instance.FlickEnabled && MatchChanceManager.Instance.m_chance_name == "chance_04", 400);
		Vector3 end = Game.Find("ShootCamera").GetComponent<Camera>().WorldToScreenPoint(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 2f, -3f));
		Game.Flick(new Vector2(end.x, end.y - 0.4f * UnityEngine.Screen.height), new Vector2(end.x, end.y), 0.05f);
		Game.Do("wait 3");
		Assert.Equal(1, MatchStateController.Instance.ActiveTeamScore);
	}

	[Fact]
	public void FullTimeResolvesTheLadderMatchWithItsPrizeAndReturnsToTheMainMenu() {
		m_teamID = CreateTeam();
		NoChanceConverts();
		// With no chance converted the match ends 0-0, so only the draw prize is overridden and
		// the awards must be 120 coins and 7 reputation.
		ParseServerSettings.Override("matchPrizes", new Dictionary<string, object> {
			{ "draw", new Dictionary<string, object> { { "reputation", 7 }, { "coins", 120 } } }
		});
		Start();
		StartMatch("LadderEntryView(Clone)");
		string opponent = TeamManager.PassiveTeam.ObjectId;
		// Coins are read after the match has started, so the expected total is exactly this plus
		// the 120 prize.
		long coins = (long)Team(m_teamID)["coins"];
		PlayToFullTime();

		Assert.Contains(Result + "m_goal1Label: 0", Screen());
		Assert.Contains(Result + "m_goal2Label: 0", Screen());
		Assert.Contains(Result + "m_coinsAwardedLabel: 120", Screen());
		Assert.Contains(Result + "m_reputationAwardedLabel: 7", Screen());
		Dictionary<string, object> result = ParseServerStore.Objects("MatchResult").Last();
		Assert.Equal(m_teamID, PointerID(result["homeTeam"]));
		Assert.Equal(opponent, PointerID(result["awayTeam"]));
		Assert.Equal(coins + 120, Team(m_teamID)["coins"]);
		// 107 is 100 plus the 7 awarded; the cup test's 90 is 100 minus 10, so both start from a
		// reputation of 100.
		Assert.Equal(107L, Team(m_teamID)["reputation"]);

		Game.Do("tap " + Result + "m_returnToMenuButton");
		Game.Do("wait 5");
		Assert.Equal(GameData.SCENE_NAME_MAIN_LEVEL, Application.loadedLevelName);
		Assert.Contains("UIRoot/TopBar/Coins/Amount: " + (coins + 120), Screen());
		Game.Do("tap HubButton");
		Game.Do("tap MatchHistoryButton");
		Game.Do("wait 2");
		Assert.Contains("DRAW", Screen());
	}

	[Fact]
	public void ChanceWithoutAServerRowAndFewerChancesThanTiersPlayAndARefusedResolveStillShowsTheResult() {
		m_teamID = CreateTeam();
		NoChanceConverts();
		// The server has no row for chance_05, so the global table holds four chances for five
		// tiers; the team has played the others three times each, so its own table holds the same
		// four and chance_05 is its unplayed chance.
		Dictionary<string, object> row = ParseServerStore.Objects("MatchChance").Single(c => (string)c["name"] == "chance_05");
		// Renaming the row rather than removing it leaves the global table with no row named
		// chance_05.
		ParseServerStore.Put("MatchChance", new Dictionary<string, object> { { "objectId", row["objectId"] }, { "name", "chance_retired" } });
		Dictionary<string, object> stats = new Dictionary<string, object> { { "chance_05", new Dictionary<string, object> { { "timesPlayed", 0 }, { "timesConverted", 0 } } } };
		foreach (string name in new[] { "chance_01", "chance_02", "chance_03", "chance_04" }) {
			stats[name] = new Dictionary<string, object> { { "timesPlayed", 3 }, { "timesConverted", 1 } };
		}
		ParseServerStore.Put("Team", new Dictionary<string, object> { { "objectId", m_teamID }, { "matchChanceStats", stats } });
		Start();
		StartMatch("FixtureEntryView(Clone)");
		// Counted before the match ends, so the closing comparison shows that the refused resolve
		// stored no MatchResult.
		int results = ParseServerStore.Objects("MatchResult").Count;
		Game.Do("tap UIRoot/IntroView/m_skipButton");
		WaitUntil(() => MatchStateController.Instance.CurrentMinute >= 85, 400);
		// The unplayed chance_05 got played even though the server has no row for it.
		Assert.True(Convert.ToInt32(TeamManager.ActiveTeam.GetMatchChanceStat("chance_05")["timesPlayed"]) > 0);

		// The tie gets a result elsewhere before full time, so the server refuses this one: the
		// result shows without a prize.
		Dictionary<string, object> fixture = ParseServerStore.Objects("Fixture").Single();
		// A fixture that already points to a result is the case in which the server refuses this
		// match's resolve.
		ParseServerStore.Put("Fixture", new Dictionary<string, object> { { "objectId", fixture["objectId"] }, { "result", new Dictionary<string, object> { { "__type", "Pointer" }, { "className", "MatchResult" }, { "objectId", "elsewhere" } } } });
		WaitUntil(() => Screen().Contains(Result + "m_returnToMenuButton"), 60);
		Assert.Contains(Result + "m_coinsAwardedLabel: 0", Screen());
		Assert.Contains(Result + "m_reputationAwardedLabel: 0", Screen());
		Assert.Equal(results, ParseServerStore.Objects("MatchResult").Count);
		Assert.DoesNotContain(Engine.LogLines, l => l.Contains("Exception"));
		Game.Do("tap " + Result + "m_returnToMenuButton");
		Game.Do("wait 5");
		Assert.Equal(GameData.SCENE_NAME_MAIN_LEVEL, Application.loadedLevelName);
	}

	[Fact]
	public void DrawnCupMatchIsSettledByTheForcedChanceAndTheFixtureGetsItsResult() {
		m_teamID = CreateTeam();
		NoChanceConverts();
		Start();
		StartMatch("FixtureEntryView(Clone)");
		PlayToFullTime();

		// The forced chance at 90 is missed, so the opponent is given the winner: a loss.
		Assert.Equal(0, MatchStateController.Instance.ActiveTeamScore);
		Assert.Equal(1, MatchStateController.Instance.PassiveTeamScore);
		Assert.Contains(Result + "m_reputationAwardedLabel: -10", Screen());
		Assert.Contains(Result + "m_coinsAwardedLabel: 50", Screen());
		Dictionary<string, object> fixture = ParseServerStore.Objects("Fixture").Single();
		// The result is found through the fixture's own pointer, which proves the fixture was
		// linked to the stored result.
		Dictionary<string, object> result = ParseServerStore.Objects("MatchResult").Single(r => (string)r["objectId"] == PointerID(fixture["result"]));
		Assert.Equal(1L, result["awayTeamScore"]);
		Assert.Equal(90L, Team(m_teamID)["reputation"]);
	}

	[Fact]
	public void PausingTheMainMenuSavesTheTeamAndResumingGoesThroughInit() {
		m_teamID = CreateTeam();
		Start();
		// Scrolling changes only the local team's formation; the stored row still has the old one
		// until the pause saves it.
		Game.Do("tap UIRoot/FormationSelector/ScrollUp");
		string formation = TeamManager.ActiveTeam.CurrentFormation;
		Assert.NotEqual(formation, Team(m_teamID)["formationv2"]);
		Game.Do("pause");
		Assert.Equal(formation, Team(m_teamID)["formationv2"]);

		// Logins are counted before resuming, so exactly one more shows that the resume went
		// through Init and loaded the team again.
		int logins = Engine.LogLines.Count(l => l.Contains("Successfully loaded team"));
		Game.Do("resume");
		Game.Do("wait 5");
		Assert.Equal(GameData.SCENE_NAME_MAIN_LEVEL, Application.loadedLevelName);
		Assert.Equal(logins + 1, Engine.LogLines.Count(l => l.Contains("Successfully loaded team")));
	}

	[Fact]
	public void PausedMatchGoesOnAfterFourMinutesAndIsSimulatedAfterSix() {
		m_teamID = CreateTeam();
		Start();
		StartMatch("LadderEntryView(Clone)");
		Game.Do("tap UIRoot/IntroView/m_skipButton");
		Game.Do("wait 15");
		Game.Do("pause");
		// Pausing mid-match stores the unfinished match on the team row and the user's last
		// activity time.
		Assert.True(Team(m_teamID).ContainsKey("incompleteMatch"));
		Assert.True(ParseServerStore.Objects("_User").Single().ContainsKey("lastActive"));

		float minute = MatchStateController.Instance.CurrentMinute;
		// 240 s is four minutes: the match must reopen and its clock must move on past the minute
		// noted at the pause.
		Game.Do("wait 240");
		Game.Do("resume");
		Game.Do("wait 3");
		Assert.Equal(GameData.SCENE_NAME_MATCHCHANCE_LEVEL, Application.loadedLevelName);
		WaitUntil(() => MatchStateController.Instance.CurrentMinute > minute, 30);

		int results = ParseServerStore.Objects("MatchResult").Count;
		Game.Do("pause");
		// 360 s is six minutes: on resume the match is simulated to its end, giving one more
		// result row, clearing incompleteMatch and landing on the main menu.
		Game.Do("wait 360");
		Game.Do("resume");
		Game.Do("wait 10");
		Assert.Equal(GameData.SCENE_NAME_MAIN_LEVEL, Application.loadedLevelName);
		Assert.False(Team(m_teamID).ContainsKey("incompleteMatch"));
		Assert.Equal(results + 1, ParseServerStore.Objects("MatchResult").Count);
	}

	/// <summary>
	/// Does not create a team; callers run CreateTeam first so that Start logs in.
	/// </summary>
	void OpenTester() {
		Start();
		Game.Do("tap DebugButton");
		Game.Do("tap m_matchSimButton");
		Game.Do("wait 2");
		Assert.Equal("MatchStateTester", Application.loadedLevelName);
		Game.Do("tap m_goToMatchSimButton");
	}

	/// <summary>
	/// Reads the label component directly instead of the Screen() text, giving the raw value to
	/// parse.
	/// </summary>
	string Label(string name) {
		return Game.Find("UIRoot/MatchStateTester/MatchStateSimViewer/MatchStateSimView/" + name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void MatchStateTesterSimulatesGamesAndShowsTheAveragedScore() {
		m_teamID = CreateTeam();
		OpenTester();
		Assert.DoesNotContain("TeamEditor/ActiveTeamView", Screen());
		Game.Do("type m_numOfGamesToPlay 50");
		Game.Do("tap m_simulateMatchButton");

		// Ten chances between the two, each side's goals averaged over the 50 games.
		int active = Label("m_activeChances").Split(',').Length - 1;
		int passive = Label("m_PassiveChances").Split(',').Length - 1;
		Assert.Equal(10, active + passive);
		Assert.InRange(int.Parse(Label("m_activeTeamScore")), 0, active);
		Assert.InRange(int.Parse(Label("m_passiveTeamScore")), 0, passive);
		Game.Do("tap m_goToTeamEditorButton");
		Assert.Contains("TeamEditor/ActiveTeamView/m_teamName: Rovers", Screen());
	}

	[Fact]
	public void ChanceDeckGivesTheStrongerMidfieldMoreChancesWithinTheMinimumAndCyclesTheTiers() {
		m_teamID = CreateTeam();
		// Every player on our team is made strong, in form and fully fit since a day ago, so our
		// midfield far outweighs the opponent's.
		foreach (Dictionary<string, object> player in ParseServerStore.Objects("Player").Where(p => PointerID(p["team"]) == m_teamID)) {
			ParseServerStore.Put("Player", new Dictionary<string, object> {
				{ "objectId", player["objectId"] }, { "skill", 95.0 }, { "fitness", "InForm" }, { "timeWhenFullyFit", ParseServerStore.Now.AddDays(-1) }
			});
		}
		OpenTester();
		Game.Do("tap m_simulateMatchButton");

		// The midfield difference would move five chances or more, but each side keeps the minimum
		// of two; the attack beating the defence starts at the easiest tier and cycles up, the
		// weaker attack starts at the hardest and cycles down.
		Assert.True(float.Parse(Label("m_midfieldDiff")) >= 100f);
		Assert.Equal("4, 3, ", Label("m_PassiveChances"));
		// Which order is expected depends on whether our attack beat their defence, read from the
		// tester's own figure.
		bool attackWins = float.Parse(Label("m_activeAttackPassiveDefenceDiff")) > 0f;
		Assert.Equal(attackWins ? "0, 1, 2, 3, 4, 0, 1, 2, " : "4, 3, 2, 1, 0, 4, 3, 2, ", Label("m_activeChances"));
	}
}
