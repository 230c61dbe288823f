/*
 * Tests of the debug panel and overlays. Each test starts a new team's main menu, taps buttons by
 * name through Game.Do, then checks the screen dump from Screen(), the loaded scene, label text
 * and colours, or game state. Several tests change static settings (GameData.ConsoleActive,
 * GameData.IsDebugMode, InitScene.DatabaseEnvironment) before or during the start. Those tests
 * reset the settings in finally blocks, because static fields keep their values after a test ends
 * and would change the next test's start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugToolsTests : GameTest {
	void StartWithNewTeam() {
		CreateTeam();
		Start();
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	UILabel FPSLabel {
		get { return Game.Find("m_fpsCounter").GetComponent<UILabel>(); }
	}

	/// <summary>
	/// The device hangs for a while inside one half-second reading of the counter (30 frames).
	/// </summary>
	void Stall(float seconds) {
		// The hang comes first and the half-second run after it, so the stalled time falls inside
		// one reading of the counter.
		Engine.Stall(seconds);
		Engine.Run(0.5f);
	}

	[Fact]
	public void FPSButtonShowsAndHidesTheCounter() {
		StartWithNewTeam();
		// The counter and the console log view both start hidden on a new team's menu.
		Assert.DoesNotContain("m_fpsCounter", Screen());
		Assert.DoesNotContain("ConsoleLogView", Screen());
		Game.Do("tap m_toggleFPSButton");
		// Right after it is switched on, before any full reading, the counter shows 60, coloured
		// green.
		Assert.Contains("label   UIRoot/DebugOverlays/FPSCounter/m_fpsCounter: 60", Screen());
		Assert.Equal(Color.green, FPSLabel.color);
		Game.Do("tap m_toggleFPSButton");
		Assert.DoesNotContain("m_fpsCounter", Screen());
	}

	[Fact]
	public void FPSCounterColoursByThreshold() {
		StartWithNewTeam();
		Game.Do("tap m_toggleFPSButton");
		// The labels match 30 frames read over 0.5 s plus the stall: 0.5 gives 30/1.0 = 30, 2.5
		// gives 30/3.0 = 10, and 3 gives 30/3.5 ≈ 8.6, shown as 9.
		Stall(0.5f);
		Assert.Equal("30", FPSLabel.text);
		Assert.Equal(Color.green, FPSLabel.color);
		Stall(2.5f);
		Assert.Equal("10", FPSLabel.text);
		// 10 is still yellow and 9 is red, so the test pins the red boundary between those two
		// readings.
		Assert.Equal(Color.yellow, FPSLabel.color);
		Stall(3f);
		Assert.Equal("9", FPSLabel.text);
		Assert.Equal(Color.red, FPSLabel.color);
	}

	[Fact]
	public void ConsoleLogShowsTheLogWhenTheConsoleIsOn() {
		// The console must be on before the start, and the log must be emptied, so that lines from
		// earlier tests cannot satisfy these checks.
		GameData.ConsoleActive = true;
		GameData.ClearLog();
		try {
			StartWithNewTeam();
			UILabel log = Game.Find("m_ConsoleLogText").GetComponent<UILabel>();
			// Log lines carry a white colour tag and warnings a yellow one.
			Assert.Contains("[ffffff]Log - Parse: Successfully loaded team", log.text);
			Game.Do("tap m_ClearLogButton");
			Game.Do("tap DebugButton");
			Game.Do("tap m_configRefreshButton");
			Assert.Contains("[ffffff]Log - Parse: Successfully got config", log.text);
			// The clear button removed the team-load line, so only lines written after the clear
			// remain.
			Assert.DoesNotContain("Successfully loaded team", log.text);
			// Pausing is what makes the notification manager schedule, and that writes the yellow
			// warning.
			Engine.Pause(true);
			Assert.Contains("[ffff00]Warning - NotificationManager Schedual(Team healed", log.text);
		}
		finally {
			GameData.ConsoleActive = false;
			GameData.ClearLog();
		}
	}

	/// <summary>
	/// In the chance picker, its stadium loaded: 3 and 5 look over the pitch from one spot at two
	/// yaws, 6 flies the custom camera (W one step ahead), 1 keeps the last pose, 0 hides it.
	/// </summary>
	[Fact]
	public void NumberKeysSwitchTheDebugCamera() {
		StartWithNewTeam();
		Game.Do("tap DebugButton");
		Game.Do("tap m_debugSceneButton");
		Assert.Null(Game.Find("DEBUG_CAM"));
		Game.Do("key Alpha3");
		Transform camera = Game.Find("DEBUG_CAM").transform;
		// Key 3 places the camera at (52, 5, 0) facing yaw 270; key 5 keeps the spot and turns it
		// to 310.
		Assert.True((camera.position - new Vector3(52f, 5f, 0f)).magnitude < 0.001f);
		Assert.Equal(270f, camera.eulerAngles.y, 2);
		Game.Do("key Alpha5");
		Assert.Equal(310f, camera.eulerAngles.y, 2);
		Game.Do("key Alpha6");
		Game.Do("key W");
		Assert.True((camera.position - new Vector3(0.2f, 2f, 0f)).magnitude < 0.001f);
		Game.Do("key Alpha1");
		// Key 1 leaves the camera where key 6 and W put it.
		Assert.True((camera.position - new Vector3(0.2f, 2f, 0f)).magnitude < 0.001f);
		Game.Do("key Alpha0");
		Assert.Null(Game.Find("DEBUG_CAM"));
	}

	/// <summary>
	/// In a match on the debug database, a chance shows the debug button and its name; the button
	/// opens the contents, which hide the name and go back to the main menu.
	/// </summary>
	[Fact]
	public void DebugViewInAMatchTogglesTheChanceNameAndGoesBackToTheMainMenu() {
		StartWithNewTeam();
		Game.Do("tap HubButton");
		Game.Do("tap FixturesButton");
		Game.Do("wait 2");
		Game.Do("tap UIRoot/Hub/HubTabs/FixturesView/ScrollView/Grid/LadderEntryView(Clone)/m_playFixtureButton");
		Game.Do("wait 2");
		Game.Do("tap AcceptChallengeButton");
		Game.Do("wait 3");
		Game.Do("tap UIRoot/IntroView/m_skipButton");
		// The chance does not start at a fixed time, so this polls up to 200 × 0.5 s = 100 s for
		// the debug button.
		for (int i = 0; i < 200 && !Screen().Contains("DebugView/m_debugMenuButton"); i++) {
			Game.Do("wait 0.5");
		}
		Assert.Contains("UIRoot/DebugView/m_sceneName: " + MatchChanceManager.Instance.m_chance_name, Screen());
		Assert.DoesNotContain("DebugView/m_contentsGO/m_mainMenuButton", Screen());
		Game.Do("tap m_debugMenuButton");
		Assert.Contains("DebugView/m_contentsGO/m_mainMenuButton", Screen());
		Game.Do("tap m_toggleChanceNameButton");
		Assert.DoesNotContain("DebugView/m_sceneName", Screen());
		Game.Do("tap m_mainMenuButton");
		Game.Do("wait 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void KitBakeTestLoadsItsSceneWithTheTeamInItsKit() {
		StartWithNewTeam();
		Game.Do("tap DebugButton");
		try {
			Game.Do("tap m_textureBakeSceneButton");
			Game.Do("wait 1");
			Assert.Equal("KitTextureBakeTest", Application.loadedLevelName);
			// The bake scene turns on debug mode, and the finally block turns it off again for
			// later tests.
			Assert.True(GameData.IsDebugMode);
			MainMenu3DPlayerView[] models = Object.FindObjectsOfType<MainMenu3DPlayerView>();
			// One player model per squad member, 11 in all.
			Assert.Equal(11, models.Length);
			Texture2D kit = (Texture2D)models[1].BodyRendererLOD1.materials[0].mainTexture;
			Assert.Equal(Color.red, kit.GetPixel(0, 0));
		}
		finally {
			GameData.IsDebugMode = false;
		}
	}

	[Fact]
	public void TestNotificationIsScheduledThirtySecondsAhead() {
		StartWithNewTeam();
		Game.Do("tap DebugButton");
		Game.Do("tap m_testNotification");
		// The button's label flips to "Disable", so the same button also cancels the notification.
		Assert.Contains("m_testNotification/Label: Disable Test Notification", Screen());
		// Pausing the app is what hands scheduled notifications to the Android manager.
		Engine.Pause(true);
		AndroidNotificationBuilder test = AndroidNotificationManager.ScheduledNotifications.Single(n => n.Title == "Test notification");
		// The 29 to 30 range allows for time passing between the tap and the check.
		Assert.InRange(test.Time, 29, 30);
	}

	[Fact]
	public void LiveBuildStartsAnalyticsAndCrashReportsWithLiveKeysAndHidesTheFPSButton() {
		// Live must be set before the start to pick the live keys; the finally block puts back
		// Staging.
		InitScene.DatabaseEnvironment = ParseManager.DatabaseEnvironment.Live;
		try {
			StartWithNewTeam();
			Assert.Contains("Analytics: started live-analytics-key", Output.ToString());
			Assert.Contains("CrashReporting: started live-crash-key", Output.ToString());
			Assert.DoesNotContain("m_toggleFPSButton", Screen());
		}
		finally {
			InitScene.DatabaseEnvironment = ParseManager.DatabaseEnvironment.Staging;
		}
	}
}
