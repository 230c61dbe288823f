/*
 * Shows a team's name and its defence, midfield and attack skill totals, and hands each match-day
 * player to the MatchStatePlayerView at the same index. The totals are recomputed whenever a
 * player view raises SkillChanged, which needs Init to have set m_team first.
 */
using UnityEngine;

public class MatchStateTeamView : MonoBehaviour 
{
	[SerializeField]private UILabel m_teamName;
	[SerializeField]private UILabel m_defenceSkillStat;
	[SerializeField]private UILabel m_midfieldSkillStat;
	[SerializeField]private UILabel m_forwardSkillStat;

	[SerializeField]private MatchStatePlayerView[] m_playerViews;

	private Team m_team;
	
	void Start()
	{
		foreach(MatchStatePlayerView v in m_playerViews)
		{
			v.SkillChanged += UpdateStats;
		}
	}

	void OnDestroy()
	{
		foreach(MatchStatePlayerView v in m_playerViews)
		{
			v.SkillChanged -= UpdateStats;
		}		
	}

	public void Init(Team t)
	{
		m_team = t;
		m_teamName.text = t.Name;
		
		UpdateStats();
		
		// Players go to views by index, so m_playerViews must hold at least MatchDayPlayers.Count
		// entries. Any extra views keep what they showed before.
		for (int i = 0; i < t.MatchDayPlayers.Count; i++) 
		{
			Player p = t.MatchDayPlayers[i];
			m_playerViews[i].Init(p);
		}
	}
	
	private void UpdateStats()
	{
		m_defenceSkillStat.text = "Defence Skill: " + m_team.TotalSkillInFormationArea(Team.FormationArea.Defence);
		m_midfieldSkillStat.text = "Midfield Skill: " + m_team.TotalSkillInFormationArea(Team.FormationArea.Midfield);
		m_forwardSkillStat.text = "Attack Skill: " + m_team.TotalSkillInFormationArea(Team.FormationArea.Forward);
	}
}
