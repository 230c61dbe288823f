/*
 * Shows a team's reputation in a label. Start fills it once from the active or passive team chosen
 * by m_teamID, and SetReputation can refresh it later.
 */
using UnityEngine;

public class ReputationView : MonoBehaviour {	
	[SerializeField]
	private UILabel m_reputation;
	
	[SerializeField]
	private TeamManager.TeamID m_teamID;
	
	void Start()
	{
		if (MonoSingleton<TeamManager>.IsInitialized)
		{
			if (m_teamID == TeamManager.TeamID.Active)
			{			
				SetReputation(TeamManager.ActiveTeam);
			}
			else
			{
				SetReputation(TeamManager.PassiveTeam);
			}
		}
	}
	
	public void SetReputation(Team t)
	{
		m_reputation.text = "Reputation : "+t.Reputation;
	}
}
