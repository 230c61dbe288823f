/*
 * Tests of Facebook sign-up, log-in, linking, restore and deletion, checked against the rows in
 * ParseServerStore. Each test builds its starting accounts, starts the game and taps through it,
 * then reads the stored rows as dictionaries. Pointers to other objects are stored as dictionaries
 * holding an objectId, which Id unwraps so that they can be compared with user ids.
 * FacebookAccount leaves the device logged out, so a test decides whether the start sees a session
 * by calling FB.Login before Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class FacebookTests : GameTest {
	[Fact]
	public void FirstFacebookStartSignsUpATeamForTheFacebookAccount() {
		Start();
		Game.Do("tap m_FBLoginButton");
		Assert.Equal("SignUp", Application.loadedLevelName);
		// A first start with no team goes to sign-up, flagged as a Facebook sign-up, rather than
		// to the main menu.
		Assert.True(ParseManager.Instance.HasSignedUpViaFB);
		SignUp("Face United");

		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Face United", TeamManager.ActiveTeam.Name);
		Dictionary<string, object> user = ParseServerStore.Objects("_User").Single();
		// The link is stored on the user as authData.facebook.id.
		Dictionary<string, object> facebook = (Dictionary<string, object>)((Dictionary<string, object>)user["authData"])["facebook"];
		Assert.Equal(FB.UserId, facebook["id"]);
		Dictionary<string, object> team = ParseServerStore.Objects("Team").Single(t => (string)t["name"] == "Face United");
		// The team's user pointer and the identity's user pointer must both resolve to the new
		// user.
		Assert.Equal(user["objectId"], Id(team["user"]));
		Dictionary<string, object> identity = ParseServerStore.Objects("Identity").Single();
		Assert.Equal("Facebook", identity["type"]);
		Assert.Equal(FB.UserId, identity["identifier"]);
		Assert.Equal(user["objectId"], Id(identity["user"]));
	}

	[Fact]
	public void AStartWithAFacebookSessionLogsStraightInAndUpdatesTheIdentity() {
		// A login three days back lets the check below pass only if the start rewrote it, since it
		// demands a time more than a day later.
		DateTime lastLogin = DateTime.UtcNow.AddDays(-3);
		FacebookAccount("Face United", "Facebook", lastLogin);
		FB.Login();
		Start();

		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Face United", TeamManager.ActiveTeam.Name);
		Dictionary<string, object> identity = ParseServerStore.Objects("Identity").Single();
		Assert.True((DateTime)identity["login"] > lastLogin.AddDays(1));
	}

	[Fact]
	public void AFacebookLoginKeepsItsOwnIdentityBesideANativeOne() {
		DateTime lastLogin = DateTime.UtcNow.AddDays(-3);
		string userID = FacebookAccount("Face United", "Native", lastLogin);
		FB.Login();
		Start();

		List<Dictionary<string, object>> identities = ParseServerStore.Objects("Identity");
		Assert.Equal(2, identities.Count);
		// The native identity must keep its old login time, to within a millisecond, so only the
		// Facebook identity is touched.
		Assert.Equal(lastLogin, (DateTime)identities.Single(i => (string)i["type"] == "Native")["login"], TimeSpan.FromMilliseconds(1));
		Dictionary<string, object> facebook = identities.Single(i => (string)i["type"] == "Facebook");
		Assert.Equal(FB.UserId, facebook["identifier"]);
		Assert.Equal(userID, Id(facebook["user"]));
	}

	[Fact]
	public void DebugPanelLinksTheNativeAccountToFacebook() {
		CreateTeam();
		Start();
		Game.Do("tap DebugButton");
		Game.Do("tap m_linkParseAccountToFB");
		// The first tap leaves the user unlinked; the link is only stored after the second tap.
		Assert.False(ParseServerStore.Objects("_User").Single().ContainsKey("authData"));
		Game.Do("tap m_linkParseAccountToFB");

		Dictionary<string, object> authData = (Dictionary<string, object>)ParseServerStore.Objects("_User").Single()["authData"];
		Assert.Equal(FB.UserId, ((Dictionary<string, object>)authData["facebook"])["id"]);
	}

	[Fact]
	public void RestoreOffersTheFacebookTeamAndMakesItThisAccountsTeam() {
		FacebookAccount("Face United", "Facebook", DateTime.UtcNow);
		// The coins are read before the restore so that the offer and the main menu can be checked
		// for the same amount.
		long coins = (long)ParseServerStore.Objects("Team").Single(t => (string)t["name"] == "Face United")["coins"];
		Start();
		Game.Do("tap m_nativeLoginButton");
		SignUp("Rovers");
		Game.Do("tap DebugButton");
		Game.Do("tap m_restoreAccount");
		// The view only lists the team after the second tap.
		Game.Do("tap m_restoreAccount");
		Assert.Contains("RestoreAccountView/m_teamInfo: Face United " + coins, Screen());
		Game.Do("tap m_rejectButton");
		Assert.DoesNotContain("RestoreAccountView", Screen());

		Game.Do("tap m_restoreAccount");
		Game.Do("tap m_acceptButton");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Face United", TeamManager.ActiveTeam.Name);
		Assert.Contains("Coins/Amount: " + coins, Screen());
		Dictionary<string, object> team = ParseServerStore.Objects("Team").Single(t => (string)t["name"] == "Face United");
		// Accepting moves the team's user pointer to the account signed up as Rovers.
		Assert.Equal(ParseUser.CurrentUser.ObjectId, Id(team["user"]));

		// The restored team must still be active after a restart.
		Restart();
		Assert.Equal("Face United", TeamManager.ActiveTeam.Name);
	}

	[Fact]
	public void DebugPanelDeletesTheUserAndTeamAndLogsOut() {
		FacebookAccount("Face United", "Facebook", DateTime.UtcNow);
		FB.Login();
		Start();
		// The file exists after a logged-in start, so the check after the delete shows the delete
		// removed it.
		Assert.True(File.Exists(Path.Combine(DataPath, "userInfo.dat")));
		Game.Do("tap DebugButton");
		Game.Do("tap m_deleteParseUserButton");

		Assert.Empty(ParseServerStore.Objects("_User"));
		Assert.Empty(ParseServerStore.Objects("Identity"));
		Assert.DoesNotContain(ParseServerStore.Objects("Team"), t => (string)t["name"] == "Face United");
		Assert.False(File.Exists(Path.Combine(DataPath, "userInfo.dat")));
		Assert.Null(ParseUser.CurrentUser);
	}

	[Fact]
	public void FailedTeamLookupsAnswerTheirCallers() {
		CreateTeam();
		Start();
		List<bool> answers = new List<bool>();
		ParseManager.Instance.StartCoroutine(ParseManager.Instance.GetTeamWithFBUserID("nobody", (found, team) => answers.Add(found)));
		TeamManager.Instance.StartCoroutine(TeamManager.Instance.GetTeamByParseID("noSuchTeam", (found, team) => answers.Add(found)));
		// The network is cut only before the third lookup, so the passive-team load fails for lack
		// of network rather than for a missing id.
		Game.Do("network off");
		TeamManager.Instance.StartCoroutine(TeamManager.Instance.LoadPassiveTeam((found, team) => answers.Add(found)));
		Game.Do("wait 1");
		// Every callback must run with false; a lookup that failed without calling back would
		// leave fewer than three answers.
		Assert.Equal(new[] { false, false, false }, answers);
	}

	/// <summary>
	/// The sign-up screens, from the team name to PLAY.
	/// </summary>
	void SignUp(string teamName) {
		Game.Do("type m_teamName " + teamName);
		// Seven taps on the next button pass the stages between the team name and the captain
		// name.
		for (int stage = 0; stage < 7; stage++) {
			Game.Do("tap m_nextButton");
		}
		Game.Do("type m_captainName Ace Smith");
		Game.Do("tap m_nextButton");
		// The wait lets the team be created and the main menu load, which the callers then assert.
		Game.Do("wait 3");
	}

	/// <summary>
	/// An account with a team, linked to the test Facebook account, with one identity of the given
	/// type; then logged out, with no Facebook session on this device. Returns the user's id.
	/// </summary>
	string FacebookAccount(string teamName, string identityType, DateTime login) {
		CreateTeam(teamName);
		FB.Login();
		// Wait blocks until the link is saved, so the user is linked before the identity that
		// points at it is saved.
		ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).Wait();
		ParseObject identity = new ParseObject("Identity");
		identity["type"] = identityType;
		// A non-Facebook identity gets the fixed identifier "manager".
		identity["identifier"] = identityType == "Facebook" ? FB.UserId : "manager";
		identity["login"] = login;
		identity["user"] = ParseUser.CurrentUser;
		identity.SaveAsync().Wait();
		// The id is read before LogOut, which clears ParseUser.CurrentUser.
		string userID = ParseUser.CurrentUser.ObjectId;
		ParseUser.LogOut();
		FB.Logout();
		return userID;
	}

	/// <summary>
	/// A pointer that is not a dictionary throws InvalidCastException, and one without an objectId
	/// throws KeyNotFoundException.
	/// </summary>
	static object Id(object pointer) {
		return ((Dictionary<string, object>)pointer)["objectId"];
	}
}
