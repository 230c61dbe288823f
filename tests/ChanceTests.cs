using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

/// <summary>
/// A chance in 3D, played from the debug panel's chance picker: the flick shot, the goalkeeper,
/// goal or miss, and the shot records.
/// </summary>
public class ChanceTests : GameTest {
	const string ChanceButton = "ChanceButton(Clone)";
	const string ShooterSkill = "UIRoot/DebugSceneMenu/StatsContainer/m_shooting_player_stat";

	/// <summary>
	/// A new team's main menu, then the debug panel's chance picker.
	/// </summary>
	void OpenChancePicker() {
		CreateTeam();
		Start();
		Game.Do("tap DebugButton");
		Game.Do("tap m_debugSceneButton");
		Assert.Equal(GameData.SCENE_NAME_DEBUG, Application.loadedLevelName);
	}

	/// <summary>
	/// Taps the Nth chance (or the replay button) and waits for its shooting window.
	/// </summary>
	void PlayToShootingWindow(int chance) {
		PlayToShootingWindow(ChanceButton + "#" + chance);
	}

	void PlayToShootingWindow(string button) {
		Game.Do("tap " + button);
		for (int i = 0; i < 50 && !FlickControlSystemTom.Instance.FlickEnabled; i++) {
			Game.Do("wait 0.1");
		}
		Assert.True(FlickControlSystemTom.Instance.FlickEnabled);
	}

	/// <summary>
	/// A straight swipe up the screen, quick unless slower seconds are given, ending where the shoot
	/// camera sees the target; then 3 seconds more unless told otherwise.
	/// </summary>
	void FlickAt(Vector3 target, float seconds = 0.05f, float wait = 3f) {
		Vector3 end = Game.Find("ShootCamera").GetComponent<Camera>().WorldToScreenPoint(target);
		Game.Do(string.Format(CultureInfo.InvariantCulture, "flick {0} {1} {2} {3} {4}", end.x, end.y - 0.4f * UnityEngine.Screen.height, end.x, end.y, seconds));
		Game.Do(string.Format(CultureInfo.InvariantCulture, "wait {0}", wait));
	}

	[Fact]
	public void ChancePickerListsTheChanceFilesAndPlaysOne() {
		OpenChancePicker();
		string[] chances = Screen().Split('\n').Where(line => line.Contains(ChanceButton + "/Label")).Select(line => line.Substring(line.LastIndexOf(' ') + 1)).ToArray();
		Assert.Equal(new[] { "chance_01", "chance_02", "chance_03", "chance_04", "chance_05" }, chances);

		PlayToShootingWindow(1);
		Assert.DoesNotContain(ChanceButton, Screen());
		Assert.True(Time.timeScale < 0.05f);
		// The striker has run from his place in the chance file onto the pass: the ball is at his feet.
		MatchPlayer striker = MatchChanceManager.Instance.m_human_player.MatchPlayer;
		Assert.True((striker.ModelTransform.position - striker.Transform.position).magnitude > 4f);
		Assert.True((FlickControlSystemTom.Ball.transform.position - striker.ModelTransform.position).magnitude < 1.5f);
	}

	[Fact]
	public void FlickIntoTheTopCornerScores() {
		OpenChancePicker();
		PlayToShootingWindow(1);
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 2f, -3f));

		Assert.True(FlickControlSystemTom.Instance.HasKicked);
		Assert.Contains("Goal Score : True", Output.ToString());
		Assert.Contains("button  UIRoot/DebugSceneMenu/ChanceSelectionMenu/m_ReplayButton", Screen());
	}

	[Fact]
	public void FlickWideOfThePostMisses() {
		OpenChancePicker();
		PlayToShootingWindow(2);
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 1f, 8f));

		Assert.True(FlickControlSystemTom.Instance.HasKicked);
		Assert.Contains("Goal Score : False", Output.ToString());
		Assert.True(FlickControlSystemTom.Ball.transform.position.z > GameData.GOAL_CENTER_BASE.z + 3.66f);
	}

	[Fact]
	public void NoFlickGetsTheForcedKickWide() {
		OpenChancePicker();
		PlayToShootingWindow(3);
		Game.Do("wait 4");

		UserActionInput shot = GameData.CurrentActionInput;
		Assert.Equal(0.2f, shot.m_targetPoint.y, 3);
		Assert.Equal(4.5f, Mathf.Abs(shot.m_targetPoint.z), 3);
		Assert.Contains("Goal Score : False", Output.ToString());
	}

	[Fact]
	public void ShotRecordIsKeptAndSubmittedOnce() {
		OpenChancePicker();
		PlayToShootingWindow(4);
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 1.8f, 3f));
		Game.Do("tap m_submitShotDataButton");
		Game.Do("tap m_submitShotDataButton");

		Dictionary<string, object> upload = Parse.ParseServerStore.Objects("UserShotUploads").Single();
		JSONObject shot = JSONObject.Parse((string)upload["shotJsonData"]);
		Assert.Equal("chance_04", shot["matchChanceId"].Str);
		Assert.True(shot["shotSpeed"].Number > 12);

		Game.Do("tap m_backToMainMenuButton");
		Game.Do("wait 2");
		JSONArray kept = JSONArray.Parse(PlayerPrefs.GetString("WRF_UserActionInputs"));
		Assert.Equal(1, kept.Count);
		Assert.Equal("chance_04", kept[0].Obj["matchChanceId"].Str);
	}

	#region Outcome rules

	[Fact]
	public void WeakCentralShotIsSaved() {
		OpenChancePicker();
		PlayToShootingWindow(1);
		// A slow swipe, 0.3 of the screen in 0.3 s: the POWER curve gives the slowest shot.
		Vector3 end = Game.Find("ShootCamera").GetComponent<Camera>().WorldToScreenPoint(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 1f, 0f));
		Game.Do(string.Format(CultureInfo.InvariantCulture, "flick {0} {1} {2} {3} 0.3", end.x, end.y - 0.3f * UnityEngine.Screen.height, end.x, end.y));
		Game.Do("wait 3");

		Assert.InRange(FlickControlSystemTom.Instance.ShotSpeedInMPH, 25f, 30f);
		Assert.Contains("Goal Score : False", Output.ToString());
		// The keeper caught it and throws it back out.
		Assert.Equal(GOALIE_STATE.CLEARANCE_THROW, Goalie.Instance.GoalieState);
	}

	[Fact]
	public void ParriedShotGoesOutOnItsOwnSideAndEndsTheChance() {
		OpenChancePicker();
		PlayToShootingWindow(1);
		// A middling swipe inside the post at +z: the keeper dives and pushes it out past that post.
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 1f, 2.3f), 0.2f, 0f);
		// He faces the shot, so +z is on his right: he dives the way he planned, to his right.
		Assert.Equal(GOALIE_STATE.SAVE_ACTION, Goalie.Instance.GoalieState);
		Assert.True(Game.Find("Goalkeeper").GetComponentInChildren<Animation>()["gk_dive_high_right"].enabled);
		Game.Do("wait 3");

		Assert.Equal(GOALIE_STATE.POST_SAVE_REACTION, Goalie.Instance.GoalieState);
		Assert.Contains("Goal Score : False", Output.ToString());
		Assert.True(FlickControlSystemTom.Ball.transform.position.z > 3.66f);
	}

	[Fact]
	public void TheSameFlickStraysFurtherFromItsAimAtALowerShooterSkill() {
		OpenChancePicker();
		// Over the bar, where the aim is not remapped: the shot's target is the aimed point, moved by
		// the stray alone.
		Vector3 aim = GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 3.5f, 0f);
		Game.Do("tap " + ShooterSkill + "/m_LargeStatDecrease");
		Game.Do("tap " + ShooterSkill + "/m_LargeStatDecrease");
		PlayToShootingWindow(1);
		FlickAt(aim);
		float lowSkillStray = Vector3.Distance(GameData.CurrentActionInput.m_targetPoint, aim);

		for (int i = 0; i < 10; i++) {
			Game.Do("tap " + ShooterSkill + "/m_LargeStatIncrease");
		}
		PlayToShootingWindow("m_ReplayButton");
		FlickAt(aim);
		float highSkillStray = Vector3.Distance(GameData.CurrentActionInput.m_targetPoint, aim);
		Assert.True(lowSkillStray > highSkillStray + 0.05f);
	}

	[Fact]
	public void FlickOverTheBarIsNotPulledIntoTheGoalAndMisses() {
		OpenChancePicker();
		PlayToShootingWindow(1);
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 3.5f, 0f));

		// Only aims inside the goal mouth are remapped inside the frame.
		Assert.True(GameData.CurrentActionInput.m_targetPoint.y > 3f);
		Assert.Contains("Goal Score : False", Output.ToString());
	}

	[Fact]
	public void GoalCountsOnceAndOnlyWhileTheChanceRuns() {
		OpenChancePicker();
		PlayToShootingWindow(1);
		FlickAt(GameData.GOAL_CENTER_BASE + new Vector3(-0.13f, 2f, -3f));

		// The ball goes back out of the net and in again after the chance has ended.
		Rigidbody ball = FlickControlSystemTom.Ball.CachedRigidBody;
		ball.velocity = Vector3.zero;
		ball.position = new Vector3(45f, 1f, 0f);
		Game.Do("wait 0.1");
		ball.position = GameData.GOAL_CENTER_BASE + new Vector3(1f, 1f, 0f);
		Game.Do("wait 0.1");

		Assert.Single(Output.ToString().Split('\n'), line => line.Contains("Goal Score : True"));
		Assert.Contains("Goal scored whilst match chance wasn't running!", Output.ToString());
	}

	[Fact]
	public void ShotRecordsKeepTheLatestTwenty() {
		CreateTeam();
		JSONArray stored = new JSONArray();
		for (int i = 0; i < 20; i++) {
			stored.Add(new UserActionInput() { m_matchChanceId = "old_" + i, m_goalieSkill = 42.5f }.ExportData());
		}
		PlayerPrefs.SetString("WRF_UserActionInputs", stored.ToString());
		Start();
		Game.Do("tap DebugButton");
		Game.Do("tap m_debugSceneButton");
		PlayToShootingWindow(1);
		Game.Do("wait 4");
		Game.Do("tap m_backToMainMenuButton");
		Game.Do("wait 2");

		JSONArray kept = JSONArray.Parse(PlayerPrefs.GetString("WRF_UserActionInputs"));
		Assert.Equal(20, kept.Count);
		Assert.Equal("old_1", kept[0].Obj["matchChanceId"].Str);
		Assert.Equal(42.5, kept[0].Obj["goalieSkill"].Number);
		Assert.Equal("chance_01", kept[19].Obj["matchChanceId"].Str);
	}

	[Fact]
	public void AutomaticSubmitButtonStaysItsFullTimeAfterTheLatestShotData() {
		OpenChancePicker();
		Game.Find("m_submitShotDataButton").GetComponent<SubmitShotDataButton>().m_automatic_mode = true;
		GameData.CurrentActionShotDataAdded();
		Game.Do("wait 3");
		GameData.CurrentActionShotDataAdded();
		Game.Do("wait 3");
		Assert.Contains("m_submitShotDataButton", Screen());
		Game.Do("wait 3");
		Assert.DoesNotContain("m_submitShotDataButton", Screen());
	}

	#endregion

	#region The chance's own classes

	[Fact]
	public void ImportedChanceKeepsItsSupportingPlayerWhereverHeIsListed() {
		OpenChancePicker();
		JSONObject chance = JSONObject.Parse(GameData.Instance.GetMatchChanceDataByName("chance_01").ToString());
		chance["supporting_player_hash"] = 2;
		chance["attacking_team_players"].Array[1].Obj["player_hash"] = 2;
		MatchChanceManager.Instance.ImportMatchChance(chance);

		MatchTeam attackers = MatchChanceManager.Instance.m_attacking_team;
		Assert.Same(attackers.GetPlayer((OUTFIELD_PLAYER_POSITIONS)5), MatchChanceManager.Instance.SupportingPlayer);
	}

	[Fact]
	public void ImpactPointIsWhereTheFlightComesDownToTheAskedHeight() {
		Prepare();
		GameObject go = new GameObject("Ball");
		go.AddComponent<Rigidbody>();
		SoccerBall ball = go.AddComponent<SoccerBall>();
		ball.Speed = 10f;
		ball.CalculateTrajectory(Vector3.right, 45f, 0f);
		Vector3 point;
		float time;
		ball.GetImpactPoint(1f, out point, out time);

		Assert.Equal(1f, point.y, 3);
	}

	[Fact]
	public void KeeperCachePassRunsAtOnceWithItsReactionDelayPending() {
		CreateTeam();
		Start(GameData.SCENE_NAME_TUTORIAL);

		Assert.Single(Output.ToString().Split('\n'), line => line.Contains("OnGoalShot"));
		Assert.DoesNotContain("Coroutine couldn't be started", Output.ToString());
	}

	#endregion
}
