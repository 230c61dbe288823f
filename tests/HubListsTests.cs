/*
 * Seeds the server store, opens one of the hub's lists through the console, and checks the rows by
 * their labels and by their background alpha. Each test calls NewTeam before Open: NewTeam
 * prepares the engine and creates the team, and Open starts the program and taps into the hub and
 * a list. Rows, Text and RowAlpha read the one HubListView on screen, so they can only be used
 * while a single list is open. Pointer and Copy build rows in the dictionary shape that
 * ParseServerStore.Put takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class HubListsTests : GameTest {
	/// <summary>
	/// Set by NewTeam, so the match-history test can name the player's team as a side in the
	/// results it stores.
	/// </summary>
	string m_teamID;

	/// <summary>
	/// Creates the account on the server as sign-up does; the program's start then logs in and opens
	/// MainMenu with the new team (reputation 100, a welcome message and a cup fixture).
	/// </summary>
	void NewTeam() {
		m_teamID = CreateTeam("Hub Testers");
	}

	/// <summary>
	/// Starts the program, opens the hub and taps a list's button; returns the list's rows in order.
	/// </summary>
	List<Transform> Open(string button) {
		// Game already exists because CreateTeam called Prepare, so Start only begins the Init
		// scene, which logs in and opens MainMenu.
		Start();
		Game.Do("tap HubButton");
		Game.Do("tap " + button);
		// Gives the list two seconds to fill from the server before its rows are read.
		Game.Do("wait 2");
		return Rows();
	}

	static List<Transform> Rows() {
		// Single throws when no list or more than one list is open, so a test cannot silently read
		// the wrong one.
		HubListView list = UnityEngine.Object.FindObjectsOfType<HubListView>().Single();
		// Children in grid order, which is the order the player sees.
		return list.Grid.GetChildList();
	}

	static string Text(Transform row, string path) {
		// The path is relative to the row, such as "m_homeTeamIDView/TeamName". A missing child
		// makes Find return null, so the call throws instead of returning empty text.
		return row.Find(path).GetComponent<UILabel>().text;
	}

	static Dictionary<string, object> Pointer(string className, string objectID) {
		// Parse's JSON form of a reference to another object.
		return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", className }, { "objectId", objectID } };
	}

	static Dictionary<string, object> Copy(Dictionary<string, object> row, string key, object value) {
		Dictionary<string, object> copy = row.Where(f => f.Key != "objectId").ToDictionary(f => f.Key, f => f.Value);
		copy[key] = value;
		return copy;
	}

	static float RowAlpha(Transform row) {
		// The player's own row is told apart only by this alpha, 180/255 against 134/255 for the
		// others.
		return row.Find("m_background").GetComponent<UISprite>().color.a;
	}

	[Fact]
	public void LeagueRanksTheTeamsByReputationAndMarksThePlayersRow() {
		NewTeam();
		List<Transform> rows = Open("LeagueButton");

		// The seed has eleven teams, the new one included. With reputation 100 the new team is
		// ninth, at index 8.
		Assert.Equal(11, rows.Count);
		Assert.Equal(Enumerable.Range(1, 11).Select(r => r.ToString()), rows.Select(r => Text(r, "m_rank")));
		Assert.Equal("Oakhurst Olympic", Text(rows[0], "m_teamName"));
		Assert.Equal("Hub Testers", Text(rows[8], "m_teamName"));
		Assert.Equal("Rep: 100", Text(rows[8], "m_reputation"));
		Assert.Equal(180f / 255f, RowAlpha(rows[8]), 3);
		Assert.All(rows.Where((r, i) => i != 8), r => Assert.Equal(134f / 255f, RowAlpha(r), 3));
	}

	[Fact]
	public void FixturesShowTheLadderFirstThenOpenCupTiesAndPlayOpensTheChallenge() {
		NewTeam();
		// The new team's only fixture is its cup tie; the away pointer leads to the opponent's
		// name.
		Dictionary<string, object> cupTie = ParseServerStore.Objects("Fixture").Single();
		string opponent = (string)ParseServerStore.Objects("Team").Single(t => t["objectId"].Equals(((Dictionary<string, object>)cupTie["away"])["objectId"]))["name"];
		// A tie already played and one whose time is over are not listed.
		ParseServerStore.Put("Fixture", Copy(cupTie, "result", Pointer("MatchResult", "played")));
		ParseServerStore.Put("Fixture", Copy(cupTie, "finish", ParseServerStore.Now.AddMinutes(-1)));
		List<Transform> rows = Open("FixturesButton");

		Assert.Equal(new[] { "LadderEntryView(Clone)", "FixtureEntryView(Clone)" }, rows.Select(r => r.name));
		Assert.Equal("Hub Testers", Text(rows[1], "m_homeTeamIDView/TeamName"));
		Assert.Equal(opponent, Text(rows[1], "m_awayTeamIDView/TeamName"));
		Assert.Equal("Cup", Text(rows[1], "m_competitionName"));
		Assert.Equal("Round: 1", Text(rows[1], "m_currentRound"));
		Assert.Equal("1st leg", Text(rows[1], "m_leg"));
		Assert.StartsWith("Closing in 47h", Text(rows[1], "m_timeToPlay"));

		// PathOf makes the tap hit this row's own play button.
		Game.Do("tap " + GameConsole.PathOf(rows[1]) + "/m_playFixtureButton");
		Assert.Equal(MainMenuManager.MainMenuScreens.Challenge, MainMenuManager.Instance.CurrentScreen);
		Assert.Equal(cupTie["objectId"], GameData.Instance.FixtureID);
		Assert.Equal(GameData.MatchType.Cup, GameData.Instance.CurrentMatchType);
		Assert.Contains("ChallengeView/PassiveTeamID/TeamName: " + opponent, Screen());
		Assert.DoesNotContain("FixturesView", Screen());
	}

	[Fact]
	public void MatchHistoryShowsTheTenLastResultsNewestFirst() {
		NewTeam();
		DateTime start = ParseServerStore.Now.AddHours(-12);
		// Eleven results, home and away in turn, the last a cup tie; the seed's result between two
		// other teams is not listed.
		for (int i = 0; i < 11; i++) {
			// For even i the player is at home and scores i against 3. For odd i the player is
			// away and the other side scores i, so when i is 5 the player loses 3-5.
			Dictionary<string, object> result = new Dictionary<string, object> {
				{ "homeTeam", Pointer("Team", i % 2 == 0 ? m_teamID : "QMEQQ3yCcy") },
				{ "awayTeam", Pointer("Team", i % 2 == 0 ? "QMEQQ3yCcy" : m_teamID) },
				{ "homeTeamScore", i }, { "awayTeamScore", 3 },
				{ "createdAt", start.AddMinutes(i) }
			};
			// Only the newest result, i = 10, gets a competition; the rest show as Ladder.
			if (i == 10) {
				result["competition"] = Pointer("CompetitionType", (string)ParseServerStore.Objects("CompetitionType")[0]["objectId"]);
			}
			ParseServerStore.Put("MatchResult", result);
		}
		List<Transform> rows = Open("MatchHistoryButton");

		// Eleven stored, ten shown: the oldest, i = 0, falls off.
		Assert.Equal(10, rows.Count);
		// The home score is i whichever side the player is, so newest first reads 10 down to 1.
		Assert.Equal(new[] { "10", "9", "8", "7", "6", "5", "4", "3", "2", "1" }, rows.Select(r => Text(r, "m_homeScore")));
		Assert.Equal("Hub Testers", Text(rows[0], "m_homeTeamIDView/TeamName"));
		Assert.Equal("Ashford Wanderers", Text(rows[0], "m_awayTeamIDView/TeamName"));
		Assert.Equal("3", Text(rows[0], "m_awayScore"));
		Assert.Equal("Cup", Text(rows[0], "m_competitionName"));
		Assert.Equal(start.AddMinutes(10).ToString("HH:mm"), Text(rows[0], "m_timeMatchPlayed"));
		Assert.Equal("Ladder", Text(rows[1], "m_competitionName"));
		// Rows 4 to 9 are i = 6 down to 1. At i = 6 the player is home and wins 6-3, at i = 5 away
		// and loses 5-3, at 4 home and wins, at 3 away and draws 3-3, at 2 home and loses 2-3, at
		// 1 away and wins 1-3.
		Assert.Equal(new[] { "WIN", "LOSE", "WIN", "DRAW", "LOSE", "WIN" }, rows.Skip(4).Select(r => Text(r, "m_resultStatus")));
	}

	[Fact]
	public void MessagesShowTheirTextWithThePlaceholdersFilled() {
		NewTeam();
		ParseServerStore.Put("Message", new Dictionary<string, object> {
			{ "user", ParseUser.CurrentUser }, { "visible", ParseServerStore.Now.AddDays(1) }, { "message", "Not yet" }
		});
		List<Transform> rows = Open("MessagesButton");

		// The message that only becomes visible tomorrow is left out, so the welcome message is
		// the only row.
		Assert.Single(rows);
		Assert.Equal("Welcome to the league, Hub Testers! Captain Bobby leads your squad, and here are 1000 coins and 50 diamonds to get you started.",
			Text(rows[0], "m_messageLabel"));
	}

	[Fact]
	public void LeagueShowsTheBucketHoldingThePlayerWhenItIsFull() {
		NewTeam();
		// With these, exactly 100 teams have at least the player's reputation: he is 100th, the
		// last of the second bucket of fifty.
		for (int i = 0; i < 91; i++) {
			// The player was ninth of eleven, with eight teams above. The 91 teams added at 1000
			// and more make 99 above, so the player is 100th and two seeded teams stay below.
			ParseServerStore.Put("Team", new Dictionary<string, object> {
				{ "name", "Team " + i }, { "reputation", 1000 + i },
				{ "badge", new Dictionary<string, object> { { "id", "badge_02" }, { "color", Color.blue.ToString() } } }
			});
		}
		List<Transform> rows = Open("LeagueButton");

		// Ranks come in buckets of fifty, and only the bucket holding the player is shown: ranks
		// 51 to 100.
		Assert.Equal(50, rows.Count);
		Assert.Equal("51", Text(rows[0], "m_rank"));
		Assert.Equal("100", Text(rows[49], "m_rank"));
		Assert.Equal("Hub Testers", Text(rows[49], "m_teamName"));
		Assert.Equal(180f / 255f, RowAlpha(rows[49]), 3);
		Assert.Equal(134f / 255f, RowAlpha(rows[0]), 3);
	}

	[Fact]
	public void MessagesBeyondTwentyAreDeletedOldestFirst() {
		NewTeam();
		DateTime now = ParseServerStore.Now;
		for (int i = 1; i <= 21; i++) {
			ParseServerStore.Put("Message", new Dictionary<string, object> {
				{ "user", ParseUser.CurrentUser }, { "visible", now.AddMinutes(-i) }, { "createdAt", now.AddMinutes(-i) },
				{ "message", "Note {{n}}" }, { "parameters", new Dictionary<string, object> { { "n", i } } }
			});
		}
		List<Transform> rows = Open("MessagesButton");

		// All 22 are shown this time; the server keeps the twenty newest.
		Assert.Equal(22, rows.Count);
		// The list is newest first, so Note 21, created 21 minutes ago, is last; the welcome
		// message is newer than every note.
		Assert.Equal("Note 21", Text(rows[21], "m_messageLabel"));
		// Opening the list trimmed the store to twenty, removing the two oldest, Note 20 and Note
		// 21.
		Assert.Equal(20, ParseServerStore.Objects("Message").Count);

		// Switching to League and back reloads the messages from the trimmed store.
		Game.Do("tap LeagueButton");
		Game.Do("tap MessagesButton");
		Game.Do("wait 1");
		Assert.Equal(20, Rows().Count);
		// The rows now read the welcome message, then Note 1 to Note 19.
		Assert.Equal("Note 19", Text(Rows()[19], "m_messageLabel"));
	}

	[Fact]
	public void ACupTieOpensWhileShownCanBePlayedAndClosesAtItsFinish() {
		NewTeam();
		Dictionary<string, object> cupTie = ParseServerStore.Objects("Fixture").Single();
		DateTime now = ParseServerStore.Now;
		// Keeping the objectId rewrites the tie in place: it opens 8 seconds and closes 20 seconds
		// from now.
		ParseServerStore.Put("Fixture", new Dictionary<string, object> { { "objectId", cupTie["objectId"] }, { "start", now.AddSeconds(8) }, { "finish", now.AddSeconds(20) } });
		string play = GameConsole.PathOf(Open("FixturesButton")[1]) + "/m_playFixtureButton";
		// The list is shown before the start time, so the play button is still disabled.
		Assert.Contains(play + " (disabled)", Screen());
		Assert.Contains("FixtureEntryView(Clone)/m_timeToPlay: Opening in", Screen());

		// This wait passes the 8-second start but not the 20-second finish, and the row updates
		// while it stays on screen.
		Game.Do("wait 5");
		Assert.DoesNotContain(play + " (disabled)", Screen());
		Assert.Contains("FixtureEntryView(Clone)/m_timeToPlay: Closing in", Screen());
		// Now past the finish: the row shows Closed and disables play again.
		Game.Do("wait 16");
		Assert.Contains("FixtureEntryView(Clone)/m_timeToPlay: Closed", Screen());
		Assert.Contains(play + " (disabled)", Screen());

		// Another tie, opening while the list is shown, is played.
		Dictionary<string, object> next = Copy(cupTie, "start", ParseServerStore.Now.AddSeconds(4));
		next["finish"] = ParseServerStore.Now.AddHours(1);
		// Put returns the new row's id, which the challenge must later carry as FixtureID.
		string nextTie = ParseServerStore.Put("Fixture", next);
		// Reopening the list rebuilds it. The closed tie is no longer listed, so row 1 is the new
		// one.
		Game.Do("tap MessagesButton");
		Game.Do("tap FixturesButton");
		// Passes the new tie's 4-second start while the list is shown.
		Game.Do("wait 4");
		Game.Do("tap " + GameConsole.PathOf(Rows()[1]) + "/m_playFixtureButton");
		Assert.Equal(MainMenuManager.MainMenuScreens.Challenge, MainMenuManager.Instance.CurrentScreen);
		Assert.Equal(nextTie, GameData.Instance.FixtureID);
	}
}
