/*
 * Starts the Init scene in different setups and checks where it leads: the version and login
 * buttons, a retry screen without network, the maintenance and update gates, and the routes to
 * sign-up. Server rows and settings are set between Prepare and Start so that the scene's first
 * run reads them.
 */
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class InitTests : GameTest {
	[Fact]
	public void StartShowsVersionEnvironmentAndLoginButtons() {
		Start();
		string screen = Screen();
		Assert.Contains("Version ID : 2.7.9", screen);
		Assert.Contains("DB Env : Staging", screen);
		Assert.Contains("m_nativeLoginButton", screen);
		Assert.Contains("m_FBLoginButton", screen);
		Assert.DoesNotContain("ERROR", screen);
		Assert.False(ParseManager.IsLoggedIn);
	}

	[Fact]
	public void NoNetworkShowsRetryUntilConnected() {
		Start(network: false);
		Assert.Contains("Not Connected To Internet", Screen());
		Assert.Contains("button  InitView/m_helpButton", Screen());
		Assert.DoesNotContain("m_nativeLoginButton", Screen());

		Game.Do("network on");
		Game.Do("wait 2");
		Assert.Contains("m_nativeLoginButton", Screen());
	}

	[Fact]
	public void MaintenanceModeStopsPlayers() {
		Prepare();
		// Set after Prepare and before Start so that the start-up check sees it.
		ParseServerSettings.Override("isMaintenanceModeEnabled", true);
		Start();
		Assert.Contains("App is in maintenance mode", Screen());
		Assert.DoesNotContain("m_nativeLoginButton", Screen());
	}

	[Fact]
	public void MaintenanceModeLetsAdministratorsThrough() {
		Prepare();
		ParseUser admin = new ParseUser() { Username = "admin", Password = "admin" };
		// Sign-up completes at once and leaves admin as the current user. The Administrator role
		// below lists him, so the maintenance gate lets the start through.
		Assert.True(admin.SignUpAsync().IsCompletedSuccessfully);
		ParseServerStore.Put("_Role", new Dictionary<string, object> {
			{ "name", "Administrator" },
			{ "users", new List<object> { admin } }
		});
		ParseServerSettings.Override("isMaintenanceModeEnabled", true);
		Start();
		Assert.DoesNotContain("maintenance", Screen());
		Assert.Contains("m_nativeLoginButton", Screen());
	}

	/// <summary>
	/// Version parts are compared as numbers: in "2.10", 10 is above 7, though as text "10" sorts
	/// before "7".
	/// </summary>
	[Theory]
	[InlineData("2.8.0")]
	[InlineData("2.10")]
	public void NewerServerVersionAsksForUpdate(string version) {
		Prepare();
		ParseServerSettings.Override("versionID", version);
		Start();
		Assert.Contains("Update required. Please update to v" + version, Screen());
	}

	[Fact]
	public void OlderServerVersionWithTwoDigitPartsKeepsThePlayerIn() {
		CreateTeam();
		// 1.10.10 is below 2.7.9 because its first part, 1, is below 2; its two-digit parts must
		// not make it look newer.
		ParseServerSettings.Override("versionID", "1.10.10");
		Start();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// The game keeps running for over five minutes of time, and the log must still hold no
		// out-of-date message.
		Game.Do("wait 301");
		Assert.DoesNotContain("Version out of date", Output.ToString());
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void WithoutAnInitViewAFirstStartGoesStraightToSignUp() {
		Prepare();
		// Replaces how Init is built: the normal scene, but with ParseManager's init view cleared.
		Engine.RegisterScene("Init", () => {
			InitScene.Build();
			SceneBuilder.Set(Object.FindObjectOfType<ParseManager>(), "m_initView", null);
		});
		Start();
		Assert.Equal("SignUp", Application.loadedLevelName);
	}

	[Fact]
	public void BackQuitsWhenTheKeyboardWasNeverShown() {
		Start("FlickTest");
		// Added after the scene starts, so its OnApplicationQuit shows whether Escape quit the
		// program.
		QuitWatch watch = new GameObject("QuitWatch").AddComponent<QuitWatch>();
		Game.Do("key Escape");
		Assert.True(watch.HasQuit);
	}

	class QuitWatch : MonoBehaviour {
		public bool HasQuit;

		void OnApplicationQuit() {
			HasQuit = true;
		}
	}

	[Fact]
	public void NativeLoginWithoutAccountAsksForSignUp() {
		Start();
		Game.Do("tap m_nativeLoginButton");
		Assert.Contains("CREATE YOUR TEAM", Screen());
		Assert.Contains("SignUpTeamNameBadgeView/m_teamName", Screen());
	}
}
