/*
 * Runs the penalty tutorial scene as a loop of repeated chances. Start hooks chance-load,
 * chance-finish and shot-enable events, then loads the first chance. Each loaded chance may show
 * the warmup and window tutorials before and during play, and enabling a shot shows the first
 * incomplete one of the flick, curve and accuracy tutorials. Those pause the chance through
 * GameData.isChancePaused and resume it when dismissed. Each finished chance updates m_stats and
 * the goalie's skill, then either reloads a chance or, once maxAttempts is reached, hands the
 * stats to the stats view.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class TutorialChanceViewManager : MonoBehaviour {
	
	[SerializeField]
	private MatchChanceManager m_matchChanceManager;
	
	[SerializeField]
	private TutorialChanceStatsView m_viewStats;
	
	[SerializeField] private TutorialState 		m_tutorial_warmup;
	[SerializeField] private TutorialState 		m_tutorial_window;
	[SerializeField] private TutorialState 		m_tutorial_flick;
	[SerializeField] private TutorialState 		m_tutorial_curve;
	[SerializeField] private TutorialState 		m_tutorial_accuracy;
	[SerializeField] private TutorialState 		m_tutorial_more_kicks;
	
	private TutorialStats m_stats;
	
	/// <summary>
	/// Goalie skill starts at 10 and moves with the scoring streak in UpdateGoalieSkill.
	/// </summary>
	private float m_goalieSkill = 10;
	
	void Start () {
		m_matchChanceManager.MatchChanceLoaded += MatchChanceLoaded;
		m_matchChanceManager.MatchChanceFinished += MatchChanceFinished;
		MatchStateController.MatchEventOccured += MatchEventOccuredHandler;
		CrowdSoundManager.isMute = true;
		
		m_stats.maxAttempts = GameData.TUTORIAL_DEFAULT_ATTEMPTS;
		
		var flick_controller = m_matchChanceManager.m_flick_controller;
		
		flick_controller.m_OnShootEvent += OnFlickBall;
		flick_controller.m_OnShootEnabled += OnShootEnabled;
		
		// The first chance loads a tenth of a second after Start rather than inside it.
		LeanTween.delayedCall(0.1f, LoadTutorialChance);
		
		MonoSingleton<TutorialManager>.Instance.tutorial_ui.OnQuit += HandleOnQuit;
	}
	
	void OnDestroy () {
		// The match event is static, so it would outlive this scene's manager.
		MatchStateController.MatchEventOccured -= MatchEventOccuredHandler;
	}
	
	private void HandleOnQuit() {
		// Time scale is restored and the chance paused before the screen mask fades in. Only then
		// does the main menu load.
		Time.timeScale = 1.0f;
		GameData.isChancePaused = true;
		BackgroundMask.MaskBackground(0.5f, ()=>{
			GameData.isChancePaused = false;
			Application.LoadLevel("MainMenu");
		});
	}
	
	private void OnFlickBall() {
	}
	
	public void IncreaseAttempts() {
		m_stats.maxAttempts += GameData.TUTORIAL_DEFAULT_ATTEMPTS;
	}
	
	private void OnShotLeadIn() {
		
	}
	
	private void OnShootEnabled() {
		Debug.Log ("OnShootEnabled");
		// Only the first incomplete tutorial of flick, curve and accuracy is shown per shot, so
		// they appear in that order over successive shots.
		if (!m_tutorial_flick.IsComplete) {
			PauseChance();
			MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_tutorial_flick, ResumeChance);
		} else if (!m_tutorial_curve.IsComplete)
		{
			PauseChance();
			MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_tutorial_curve, ResumeChance);
		}
		else if (!m_tutorial_accuracy.IsComplete)
		{
			PauseChance();
			MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_tutorial_accuracy, ResumeChance);
		}
	}
	
	
	private void PauseChance() {
		GameData.isChancePaused = true;
	}
	
	private void ResumeChance() {
		GameData.isChancePaused = false;
	}
	
	private void MatchChanceLoaded() {
		BackgroundMask.UnmaskBackground(0.5f);
		
		// The warmup tutorial is optional. When it is shown, play starts only after it finishes.
		if (m_tutorial_warmup && !m_tutorial_warmup.IsComplete) {
			MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_tutorial_warmup, PlayChance);
		} else {
			PlayChance();
		}
	}
	
	private void ShowTutorial() {
		
	}
	
	private void MatchChanceFinished(bool goal_scored) {
		m_stats.goalsAttempted++;
		if (goal_scored) {
			m_stats.goalsScored++;
			m_stats.goalsChain++;
		} else {
			m_stats.goalsMissed++;
			m_stats.goalsChain = 0;
		}
		
		// Tracks the longest scoring streak reached so far.
		if (m_stats.goalsChain > m_stats.goalsChainBest) {
			m_stats.goalsChainBest = m_stats.goalsChain;
		}
		
		UpdateGoalieSkill();
		
		StartCoroutine(CorResetTutorialChance());
	}
	
	private void UpdateGoalieSkill() {
		if (m_stats.goalsChain > 0) {
			// Scoring raises skill by 5 per streak goal, capped at 15. With a start of 10, a
			// streak of 1, 2, 3 gives 15, 25, 40. A miss lowers skill by 15, and the result is
			// clamped between 0 and Goalie.MAX_SKILL_LEVEL.
			m_goalieSkill += Mathf.Min(5.0f * m_stats.goalsChain, 15.0f);
		} else {
			m_goalieSkill -= 15.0f;
		}
		
		m_goalieSkill = Mathf.Clamp(m_goalieSkill, 0, Goalie.MAX_SKILL_LEVEL);
		
		Debug.Log("set goalie skill to "+m_goalieSkill);
		Goalie.Instance.SetSkill(m_goalieSkill);
	}
	
	private IEnumerator CorResetTutorialChance() {
		// Waits half a second after the chance ends, then loads another chance if attempts remain,
		// or shows the stats view.
		yield return new WaitForSeconds(0.5f);
		if (m_stats.goalsAttempted < m_stats.maxAttempts) {
			if (m_viewStats != null) {
				m_viewStats.gameObject.SetActive(false);
			}
			LoadTutorialChance();
		}
		else {
			if (m_viewStats != null) {
				m_viewStats.SetStats(m_stats);
				m_viewStats.gameObject.SetActive(true);
			}
		}
	}
	
	public void LoadTutorialChance() {
		// Every chance reloads the same named tutorial chance.
		LoadTutorialChance("TUT_Warmup_Penalty");
	}
	
	public void QuitTutorialChance() {
		Application.LoadLevel("MainMenu");
	}
	
	private void LoadTutorialChance(string chance_name) {
		BackgroundMask.MaskBackground(0.5f, null);
		
		// The import waits 0.6 seconds, longer than the 0.5-second mask fade, so the chance
		// changes behind a fully masked screen.
		LeanTween.delayedCall(0.6f, ()=>{
			var tutorialChance = GameData.Instance.GetTutorialChanceDataByName(chance_name);
			m_matchChanceManager.m_is_tutorial = true;
			m_matchChanceManager.ImportMatchChance(tutorialChance);
		});
	}
	
	private void MatchEventOccuredHandler(MatchStateController.MatchEvent matchEvent, float minute, params object[] args) {
		switch (matchEvent)
		{
		case MatchStateController.MatchEvent.GoalScored:
			break;
		case MatchStateController.MatchEvent.MatchChance:
			break;
		case MatchStateController.MatchEvent.GoalMissed:
			break;
		default:
			break;
		}
	}
	
	private void PlayChance() {
		m_matchChanceManager.PlayChance();	
		
		// The window tutorial pauses play one second after the chance starts, until it is
		// complete.
		if (!m_tutorial_window.IsComplete) {
			LeanTween.delayedCall(1.0f, ()=>{
				PauseChance();
				MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_tutorial_window, ResumeChance);
			});
		}
	}
}
