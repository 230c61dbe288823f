/*
 * Runs the sign-up flow from the native login button through team name, badge, kit sections and
 * captain to the MainMenu. It then checks the rows this leaves in the Parse server store and the
 * kit image written to the data folder. Other tests check the name rules through the next button's
 * disabled state, a captain with no celebration clip, and a network failure that can be retried.
 * Further tests cover later starts that log in, migrate an older account, or read a user file
 * holding only a name. PrepareAccount builds such an account directly through the Parse user and
 * cloud function calls, so a test can start the program as if an earlier run had signed up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Parse;
using UnityEngine;
using Xunit;

public class SignUpTests : GameTest {
	[Fact]
	public void NewPlayerSignsUpATeamAndReachesTheMainMenu() {
		Start();
		Game.Do("tap m_nativeLoginButton");
		Game.Do("type m_teamName Real F.C.");
		Game.Do("tap m_rightScrollButton");
		// The badge chosen after one step right is read from the view, to compare with what gets
		// stored.
		string badge = Object.FindObjectOfType<TeamNameBadgeView>().CurrentlySelectedSprite.spriteName;
		Game.Do("slide m_colorSlider 0.45");
		Game.Do("tap m_nextButton");
		Game.Do("tap m_nextPatternButton");
		// Each next moves on to the following kit section and sets its colour slider; the number
		// colour follows after these four.
		foreach (string colour in new[] { "0.15", "0.3", "0.75", "0.9" }) {
			Game.Do("tap m_nextButton");
			Game.Do("slide m_kitColorSlider " + colour);
		}
		Game.Do("tap m_nextButton");
		Assert.Contains("m_title: CHOOSE A NUMBER COLOUR", Screen());
		Game.Do("slide m_kitColorSlider 0.6");
		Game.Do("tap m_nextButton");
		Game.Do("type m_captainName Ace Smith");
		Game.Do("tap m_nextButton");
		// Three seconds lets the save and the scene load finish.
		Game.Do("wait 3");

		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Real F.C.", TeamManager.ActiveTeam.Name);
		Assert.Contains("Analytics: createTeam", Output.ToString());
		Dictionary<string, object> team = ParseServerStore.Objects("Team").Single(t => (string)t["name"] == "Real F.C.");
		Dictionary<string, object> user = ParseServerStore.Objects("_User").Single();
		// The user's team pointer holds the new team's object id.
		Assert.Equal(team["objectId"], ((Dictionary<string, object>)user["team"])["objectId"]);
		// A new user is stored with migration version 1.
		Assert.Equal(1L, user["migrationVersion"]);
		Dictionary<string, object> badgeInfo = (Dictionary<string, object>)team["badge"];
		Assert.Equal(badge, badgeInfo["id"]);
		// Colours are stored as Color.ToString text, as RGBA with three decimals.
		Assert.Equal("RGBA(0.000, 1.000, 0.000, 1.000)", badgeInfo["color"]);
		Dictionary<string, object> kit = (Dictionary<string, object>)team["kit"];
		Assert.Equal(1L, kit["patternIndex"]);
		Assert.Equal("RGBA(1.000, 0.000, 0.000, 1.000)", kit["shirtColor"]);
		Assert.Equal("RGBA(1.000, 0.922, 0.016, 1.000)", kit["shirtSecondColor"]);
		Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", kit["shortsColor"]);
		Assert.Equal("RGBA(1.000, 0.000, 1.000, 1.000)", kit["socksColor"]);
		Assert.Equal("RGBA(0.000, 1.000, 1.000, 1.000)", kit["numberColor"]);
		// The captain is stored as a Player row marked Captain that points at the new team.
		Assert.Contains(ParseServerStore.Objects("Player"), p => (string)p["specialStatus"] == "Captain" && (string)p["name"] == "Ace Smith"
			&& ((Dictionary<string, object>)p["team"])["objectId"].Equals(team["objectId"]));

		string username = ParseUser.CurrentUser.Username;
		// Logging in with the username as the password fails.
		Assert.True(ParseUser.LogInAsync(username, username).IsFaulted);

		Texture2D bakedKit = new Texture2D(2, 2);
		// The baked kit is written as teamKitFE.png under the data path, and its corner pixel is
		// red, the shirt colour.
		bakedKit.LoadImage(File.ReadAllBytes(Path.Combine(DataPath, "teamKitFE.png")));
		Assert.Equal(Color.red, bakedKit.GetPixel(0, 0));
	}

	[Fact]
	public void TeamAndCaptainNamesMustKeepTheNameRules() {
		Start();
		Game.Do("tap m_nativeLoginButton");
		// The next button starts disabled, before any name is typed.
		Assert.Contains("button  SignUpManager/m_nextButton (disabled)", Screen());
		foreach (KeyValuePair<string, bool> name in new Dictionary<string, bool> {
			{ "AB", false }, { "Real F.C.", true }, { "Two  Spaces", false }, { "Bad!", false },
			{ "O'Neil & Sons-Town", true }, { "ABCDEFGHIJKLMNOPQRST", true }, { "ABCDEFGHIJKLMNOPQRSTU", false }
		}) {
			Game.Do("type m_teamName " + name.Key);
			// The button must be enabled exactly when the name is marked valid. Two characters
			// fail, twenty pass and twenty-one fail; a double space or an exclamation mark fails,
			// while apostrophes, ampersands, dots and hyphens pass.
			Assert.True(name.Value == !Screen().Contains("m_nextButton (disabled)"), name.Key);
		}

		Game.Do("type m_teamName Real F.C.");
		Game.Do("tap m_nextButton");
		// Six taps step through the badge and kit stages to the captain's name.
		for (int stage = 0; stage < 6; stage++) {
			Game.Do("tap m_nextButton");
		}
		Assert.Contains("NAME YOUR CAPTAIN", Screen());
		foreach (KeyValuePair<string, bool> name in new Dictionary<string, bool> {
			{ "Bad Name!!", false }, { "Ace Smith", true }, { "AB  CD", false }, { "O'Neil-Sm", true },
			{ "Abcdefghij", true }, { "Abcdefghijk", false }
		}) {
			Game.Do("type m_captainName " + name.Key);
			// Captain names allow ten characters but not eleven, and reject double spaces and
			// exclamation marks.
			Assert.True(name.Value == !Screen().Contains("m_nextButton (disabled)"), name.Key);
		}
	}

	[Fact]
	public void ACaptainWithoutTheCelebrationClipStillOpensTheMainMenu() {
		Start();
		Game.Do("tap m_nativeLoginButton");
		Game.Do("type m_teamName Real F.C.");
		// Seven taps on next from the team name reach the captain stage.
		for (int stage = 0; stage < 7; stage++) {
			Game.Do("tap m_nextButton");
		}
		// A fresh Animation component with no clip replaces the captain's animation, so the
		// celebration has nothing to play.
		Object.FindObjectOfType<SignUpManager>().CaptainModelRefs.m_animation = new GameObject("Captain").AddComponent<Animation>();
		Game.Do("type m_captainName Ace Smith");
		Game.Do("tap m_nextButton");
		Game.Do("wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void APlayThatFailsOnTheNetworkCanBeTappedAgain() {
		Start();
		Game.Do("tap m_nativeLoginButton");
		Game.Do("type m_teamName Real F.C.");
		for (int stage = 0; stage < 7; stage++) {
			Game.Do("tap m_nextButton");
		}
		Game.Do("type m_captainName Ace Smith");
		// With the network off the last step fails, and the next button is left enabled for
		// another try.
		Game.Do("network off");
		Game.Do("tap m_nextButton");
		Assert.DoesNotContain("m_nextButton (disabled)", Screen());
		Game.Do("network on");
		Game.Do("tap m_nextButton");
		Game.Do("wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void NextStartLogsInLoadsTheTeamAndSimulatesTheIncompleteMatch() {
		// The account is created already at the current migration version.
		string teamID = PrepareAccount(ParseManager.m_migrationVersion);
		string opponentID = (string)ParseServerStore.Objects("Team").First(t => (string)t["objectId"] != teamID)["objectId"];
		// The existing team row is updated with an opponent pointer and an unfinished match at
		// time 60, with scores 2 and 1.
		ParseServerStore.Put("Team", new Dictionary<string, object> {
			{ "objectId", teamID },
			{ "opposition", new Dictionary<string, object> { { "__type", "Pointer" }, { "className", "Team" }, { "objectId", opponentID } } },
			{ "incompleteMatch", new Dictionary<string, object> { { "time", 60 }, { "details", new Dictionary<string, object> { { "activeScore", 2 }, { "passiveScore", 1 } } } } }
		});
		Start();

		string log = Output.ToString();
		Assert.Contains("Parse: Successfully fetched current user details", log);
		Assert.Contains("Parse: Successfully loaded team", log);
		Assert.Contains("Parse: Successfully simulated incomplete match", log);
		Assert.DoesNotContain("migrated user", log);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Home Town", TeamManager.ActiveTeam.Name);
		// After the simulation, the incomplete match is gone from the team row and a match result
		// with a home score of 2 is stored.
		Assert.False(ParseServerStore.Objects("Team").Single(t => (string)t["objectId"] == teamID).ContainsKey("incompleteMatch"));
		Assert.Contains(ParseServerStore.Objects("MatchResult"), r => ((Dictionary<string, object>)r["homeTeam"])["objectId"].Equals(teamID) && (long)r["homeTeamScore"] == 2);
	}

	[Fact]
	public void AnOlderAccountIsMigratedBeforeItsTeamLoads() {
		PrepareAccount(ParseManager.m_migrationVersion - 1);
		Start();

		string log = Output.ToString();
		Assert.Contains("Parse: Successfully migrated user", log);
		// The migration is logged before the team loads.
		Assert.True(log.IndexOf("migrated user") < log.IndexOf("Successfully loaded team"));
		Assert.Equal((long)ParseManager.m_migrationVersion, ParseServerStore.Objects("_User").Single()["migrationVersion"]);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void AnAccountWhoseUserFileHoldsOnlyItsNameStillLogsIn() {
		PrepareAccount(ParseManager.m_migrationVersion);
		ParseUser.LogOut();
		// The user file is replaced with a binary-formatted string that holds only the name.
		using (FileStream file = File.Create(Path.Combine(DataPath, "userInfo.dat"))) {
			new BinaryFormatter().Serialize(file, "player");
		}
		Start();
		Game.Do("tap m_nativeLoginButton");
		// Tapping login reaches the MainMenu with the stored team.
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Home Town", TeamManager.ActiveTeam.Name);
	}

	/// <summary>
	/// An account left by an earlier run: the user signed in on this device, its team made by the
	/// server with the given migration version. Returns the team's id.
	/// </summary>
	string PrepareAccount(int migrationVersion) {
		Prepare();
		ParseUser user = new ParseUser() { Username = "player", Password = "player" };
		// The task must already have finished successfully when it is checked, because the test
		// never waits on it.
		Assert.True(user.SignUpAsync().IsCompletedSuccessfully);
		// These values give the team's name, badge, kit and captain, and the user's migration
		// version, which the tests above read back.
		Assert.True(ParseCloud.CallFunctionAsync<Dictionary<string, object>>("game_InitialiseUser", new Dictionary<string, object> {
			{ "teamName", "Home Town" },
			{ "badge", new Dictionary<string, object> { { "id", "badge_03" }, { "color", "RGBA(1.000, 0.000, 0.000, 1.000)" }, { "colorSliderValue", 0.15f } } },
			{ "kit", new Dictionary<string, object> {
				{ "shirtColor", "RGBA(1.000, 0.000, 0.000, 1.000)" }, { "shirtSecondColor", "RGBA(1.000, 1.000, 1.000, 1.000)" },
				{ "shortsColor", "RGBA(1.000, 1.000, 1.000, 1.000)" }, { "socksColor", "RGBA(0.000, 0.000, 0.000, 1.000)" },
				{ "numberColor", "RGBA(0.000, 0.000, 0.000, 1.000)" }, { "patternIndex", 6 }, { "colorSliderValues", new List<object> { 0.15, 0, 0, 1, 1 } }
			} },
			{ "captain", new Dictionary<string, object> { { "name", "Ace" }, { "model", "player_01" } } },
			{ "migrationVersion", migrationVersion }
		}).IsCompletedSuccessfully);
		// The team is found by name, so only one team may be called Home Town.
		return (string)ParseServerStore.Objects("Team").Single(t => (string)t["name"] == "Home Town")["objectId"];
	}
}
