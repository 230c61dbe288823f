/*
 * Stadium scoreboard. Start shows the active and passive team names and subscribes to the static
 * MatchEventOccured; on GoalScored it shows args[2] and args[3] as "a - b".
 */
using UnityEngine;

public class StadiumScoreboardView : MonoBehaviour
{
	[SerializeField] EffectManager m_activeTeamName;
	[SerializeField] EffectManager m_passiveTeamName;
	[SerializeField] EffectManager m_score;

	void Start()
	{
		MatchStateController.MatchEventOccured += HandleMatchEventOccured;

		m_activeTeamName.Text = TeamManager.ActiveTeam.Name;
		m_passiveTeamName.Text = TeamManager.PassiveTeam.Name;
	}

	void OnDestroy()
	{
		// The event is static, so it must be unsubscribed here.
		MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
	}

	void HandleMatchEventOccured( MatchStateController.MatchEvent matchEvent, float minute, object[] args )
	{
		if( matchEvent == MatchStateController.MatchEvent.GoalScored )
		{
			// Expects goal events to carry at least four args; other events are ignored.
			m_score.Text = args[2].ToString() + " - " + args[3].ToString();
		}
	}
}
