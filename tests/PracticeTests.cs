/*
 * Drives the tutorial chance and the flick practice through scripted taps, flicks and waits, then
 * reads the screen dump and live game objects to check what each step left behind. FlickAt turns a
 * world point into a screen swipe through the shoot camera, and Shoot adds a settle wait after it.
 * PlayToShootingWindow loops until flicking is enabled and the chance is not paused, collecting
 * any tutorial titles it dismisses on the way. Each tutorial test sets up its team and scene, then
 * alternates PlayToShootingWindow and Shoot, so a shot is only flicked once the window is open.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The practice scenes, each started as the program starts in a scene: the tutorial chance and
/// the flick practice.
/// </summary>
public class PracticeTests : GameTest {
	/// <summary>
	/// A quick straight swipe up the screen ending where the shoot camera sees the point.
	/// </summary>
	void FlickAt(Vector3 point) {
		// The swipe ends at the screen position where the shoot camera projects the point, so a
		// target in world space sets where the flick finishes.
		Vector3 end = Game.Find("ShootCamera").GetComponent<Camera>().WorldToScreenPoint(point);
		// The swipe starts 0.4 of the screen height below the end, at the same x, and lasts 0.05.
		// InvariantCulture keeps the decimal point a dot, so the command reads the same under any
		// locale. For example, on a 1000-pixel-high screen an end at (300, 700) gives flick 300
		// 300 300 700 0.05.
		Game.Do(string.Format(CultureInfo.InvariantCulture, "flick {0} {1} {2} {3} 0.05", end.x, end.y - 0.4f * UnityEngine.Screen.height, end.x, end.y));
	}

	/// <summary>
	/// Waits for the next penalty's shooting window, moving on any tutorial shown before it; the
	/// titles seen come back.
	/// </summary>
	List<string> PlayToShootingWindow() {
		List<string> titles = new List<string>();
		// The loop runs at most 100 rounds, and each round either taps past one tutorial or waits
		// 0.1, so waiting alone tops out near 10 seconds. It stops as soon as flicking is enabled
		// and the chance is not paused.
		for (int i = 0; i < 100 && !(FlickControlSystemTom.Instance.FlickEnabled && !GameData.isChancePaused); i++) {
			// A tutorial is up when the screen dump has a TutorialUIView title line, and the
			// captured group holds the title text.
			Match title = Regex.Match(Screen(), "TutorialUIView/Title: (.*)");
			if (title.Success) {
				titles.Add(title.Groups[1].Value);
				Game.Do("tap ContinueButton");
			}
			else {
				Game.Do("wait 0.1");
			}
		}
		// If the 100 rounds run out before the window opens, this fails the test instead of
		// returning a partial list.
		Assert.True(FlickControlSystemTom.Instance.FlickEnabled);
		return titles;
	}

	void Shoot(Vector3 point) {
		FlickAt(point);
		// Three seconds lets the shot play out, so the next read sees its outcome.
		Game.Do("wait 3");
	}

	/// <summary>
	/// Both points are offsets from the goal's centre base. The tests below count on TopCorner
	/// being scored and Wide being missed.
	/// </summary>
	static readonly Vector3 TopCorner = GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 2f, -3f);
	static readonly Vector3 Wide = GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 1f, 8f);

	[Fact]
	public void StrikerStepShowsTheEleventhPlayersStarsUntilItEnds() {
		CreateTeam();
		Start(GameData.SCENE_NAME_TUTORIAL);
		// The first continue dismisses the warm-up tutorial, which brings up the striker step.
		Game.Do("tap ContinueButton");
		Assert.Contains("TutorialUIView/Title: YOUR STRIKER", Screen());
		// The striker shown is the eleventh match-day player, at index 10.
		Assert.Contains("UIRoot/ShootingPlayerView/Name: " + TeamManager.ActiveTeam.MatchDayPlayers[10].Name, Screen());
		Game.Do("tap ContinueButton");
		Assert.DoesNotContain("ShootingPlayerView", Screen());
	}

	[Fact]
	public void TutorialChanceTeachesTheShotTakesThreePenaltiesAndShowsTheStats() {
		CreateTeam();
		Start(GameData.SCENE_NAME_TUTORIAL);
		// The first penalty is preceded by four tutorials in this order, while the later ones each
		// show a single tutorial.
		Assert.Equal(new[] { "WARM-UP", "YOUR STRIKER", "THE SHOOTING WINDOW", "FLICK TO SHOOT" }, PlayToShootingWindow());
		Shoot(TopCorner);
		Assert.Equal(new[] { "CURL IT" }, PlayToShootingWindow());
		Shoot(Wide);
		Assert.Equal(new[] { "PICK YOUR SPOT" }, PlayToShootingWindow());
		Shoot(TopCorner);

		string screen = Screen();
		// Two TopCorner goals and one Wide miss give 2 of 3, which is shown as 66.7% accuracy to
		// one decimal place.
		Assert.Contains("TutorialChanceStats/Attempts: 3 of 3", screen);
		Assert.Contains("TutorialChanceStats/Scored: 2", screen);
		Assert.Contains("TutorialChanceStats/Missed: 1", screen);
		Assert.Contains("TutorialChanceStats/Accuracy: 66.7%", screen);

		// Continue plays three more, the tutorials done; quit leaves for the main menu.
		Game.Do("tap StatsContinueButton");
		Assert.DoesNotContain("TutorialChanceStats", Screen());
		for (int i = 0; i < 3; i++) {
			// Tutorials already seen are not shown again, so no titles come back.
			Assert.Empty(PlayToShootingWindow());
			Shoot(TopCorner);
		}
		// Attempts count on from the first three, reaching 6 of 6.
		Assert.Contains("TutorialChanceStats/Attempts: 6 of 6", Screen());
		Game.Do("tap StatsQuitButton");
		Assert.Equal(GameData.SCENE_NAME_MAIN_LEVEL, Application.loadedLevelName);
		// The coins stay at a new team's 1000 after the practice.
		Assert.Contains("Coins/Amount: 1000", Screen());
	}

	[Fact]
	public void KeeperSkillRisesByFiveTimesTheRunUpToFifteenAndFallsFifteenOnAMiss() {
		CreateTeam();
		// Marking all five tutorials as seen lets the shots start without any title in the way.
		foreach (string tutorial in new[] { "tutorial_warmup", "tutorial_window", "tutorial_flick", "tutorial_curve", "tutorial_accuracy" }) {
			PlayerPrefs.SetInt(tutorial, 1);
		}
		Start(GameData.SCENE_NAME_TUTORIAL);
		List<float> skills = new List<float>();
		foreach (Vector3 shot in new[] { TopCorner, TopCorner, TopCorner, Wide, TopCorner, Wide, Wide, Wide }) {
			// The stats screen can stand between penalties, and continuing past it keeps the run
			// going.
			if (Screen().Contains("StatsContinueButton")) {
				Game.Do("tap StatsContinueButton");
			}
			Assert.Empty(PlayToShootingWindow());
			Shoot(shot);
			skills.Add(Goalie.Instance.m_skill_level);
		}
		// From 10: goals add 5, 10, then 15 (capped); misses take 15, down to no less than 0.
		Assert.Equal(new[] { 15f, 25f, 40f, 25f, 30f, 15f, 0f, 0f }, skills);
	}

	[Fact]
	public void FlickPracticeMovesOnAfterAHitAndRetriesAMiss() {
		// The flick practice scene is started by name, without making a team first.
		Start("FlickTest");
		FlickTestController practice = Object.FindObjectOfType<FlickTestController>();
		// The ball starts at the first kick position, ready to be flicked.
		Assert.Equal(practice.m_kick_positions[0].m_position, FlickControlSystemTom.Ball.transform.position);
		Assert.True(FlickControlSystemTom.Instance.FlickEnabled);

		// Aiming at the first position's own target point makes a hit.
		FlickAt(practice.m_kick_positions[0].m_target_position);
		Game.Do("wait 1");
		Assert.True(practice.m_shoot_target.Hit);
		Assert.Equal("SCORE!!!", practice.m_scored_animation.Text);
		Game.Do("wait 3");
		// After the hit and three seconds, the ball has moved to the second kick position and the
		// target is reset.
		Assert.Equal(practice.m_kick_positions[1].m_position, FlickControlSystemTom.Ball.transform.position);
		Assert.False(practice.m_shoot_target.Hit);

		// A point nine units behind the goal's centre base misses the target.
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(0f, 1f, 9f));
		Game.Do("wait 3");
		Assert.False(practice.m_shoot_target.Hit);
		// A miss keeps the same kick position for a retry.
		Assert.Equal(practice.m_kick_positions[1].m_position, FlickControlSystemTom.Ball.transform.position);
		// The retry uses the third ball in the list, at index 2.
		Assert.Same(practice.M_balls[2], FlickControlSystemTom.Ball);
	}
}
