/*
 * Updates the home and away score labels whenever the match controller's static event reports a
 * goal.
 */
using UnityEngine;

public class ScoreView : MonoBehaviour
{
	[SerializeField]
	private UILabel homeTeamScore;
	[SerializeField]
	private UILabel awayTeamScore;
	
	void Start() 
	{
		// The event is static, so OnDestroy must remove this handler.
		MatchStateController.MatchEventOccured += HandleMatchEventOccured;	
	}
	
	void HandleMatchEventOccured (MatchStateController.MatchEvent matchEvent, float minute, object[] args)
	{
		if (matchEvent == MatchStateController.MatchEvent.GoalScored)
		{			
			// For GoalScored, args[2] and args[3] carry the two scores.
			this.homeTeamScore.text = args[2].ToString();
			this.awayTeamScore.text = args[3].ToString();
		}
	}
	
	void OnDestroy()
	{
		MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
	}
}
