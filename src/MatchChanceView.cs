using UnityEngine;

/// <summary>
/// Pushes the letterbox in when a match chance starts, pushes it out once shooting is enabled, and
/// plays the goal text when a goal is scored.
/// </summary>
public class MatchChanceView : MonoBehaviour {
	[SerializeField]
	private LetterboxView m_letterBoxView;

	[SerializeField]
	private EffectManager m_goal_scored_text;

	// Use this for initialization
	void Start () {
		FlickControlSystemTom.Instance.m_OnShootEnabled += HandleShotEnabled;
		MatchChanceManager.Instance.GoalScoredEvent += HandleGoalScored;
		MatchChanceManager.Instance.MatchChanceStarted += Reset;
	}

	private void HandleShotEnabled ()
	{
		m_letterBoxView.PushOut();
	}

	private void HandleGoalScored () {
		m_goal_scored_text.SetText("GOAL!!!", false);
		m_goal_scored_text.PlayAnimation(0);
	}

	private void Reset () {
		m_letterBoxView.PushIn();
	}

	/// <summary>
	/// Detaches the same three handlers attached in Start, once the view is gone, so they still
	/// answer after the view is switched off and on again.
	/// </summary>
	private void OnDestroy() {
		FlickControlSystemTom.Instance.m_OnShootEnabled -= HandleShotEnabled;
		MatchChanceManager.Instance.MatchChanceStarted -= Reset;
		MatchChanceManager.Instance.GoalScoredEvent -= HandleGoalScored;
	}
	
}
