/*
 * Fills the match simulation screen with per-area skill totals for both teams, the differences
 * that set one side's attack against the other's defence, each team's chance-card difficulty
 * indices and the averaged score. MatchStateSimulator calls Init after each run and reads the two
 * count properties from here. The simulate button passes control to
 * MatchStateManager.ResolveMatch.
 */
using UnityEngine;

public class MatchStateSimView : MonoBehaviour 
{
	[SerializeField] private UILabel m_activeDefenceSkill;
	[SerializeField] private UILabel m_passiveDefenceSkill;

	[SerializeField] private UILabel m_activeMidfieldSkill;
	[SerializeField] private UILabel m_passiveMidfieldSkill;

	[SerializeField] private UILabel m_activeForwardSkill;
	[SerializeField] private UILabel m_passiveFowardSkill;

	[SerializeField] private UILabel m_midfieldDiff;
	[SerializeField] private UILabel m_activeAttackPassiveDefenceDiff;
	[SerializeField] private UILabel m_passiveAttackActiveDefenceDiff;

	[SerializeField] private UILabel  m_activeChances;
	[SerializeField] private UILabel  m_PassiveChances;

	[SerializeField] private UILabel m_activeTeamScore;
	[SerializeField] private UILabel m_passiveTeamScore;

	[SerializeField] private UIButton m_simulateMatchButton;
	[SerializeField] private UIInput m_numOfGamesToPlay;

	[SerializeField] private UIInput m_initChances;
		
	/// <summary>
	/// The value is parsed from the input text on every read, and int.Parse throws a
	/// FormatException if the field holds anything but an integer.
	/// </summary>
	public int NumOfMatchesToPlay
	{
		get
		{
			return int.Parse(m_numOfGamesToPlay.value);
		}
	}
	
	/// <summary>
	/// MatchStateSimulator.NumOfInitChances reads this. It is parsed the same way as
	/// NumOfMatchesToPlay, so the field must hold an integer.
	/// </summary>
	public int NumOfInitChances
	{
		get
		{
			return int.Parse(m_initChances.value);
		}
	}
	
	void Start()
	{
		EventDelegate.Add(m_simulateMatchButton.onClick, HandleSimulateMatchButtonClicked);
	}
	
	void OnDestroy()
	{
		EventDelegate.Remove(m_simulateMatchButton.onClick, HandleSimulateMatchButtonClicked);
	}
	
	private void HandleSimulateMatchButtonClicked ()
	{
		MatchStateManager.Instance.ResolveMatch();
	}
	
	public void Init(MatchStateManager.MatchChanceCard[] cards, Team activeTeam, Team passiveTeam, int activeTeamScore, int passiveTeamScore)
	{
		// calc skills
		m_activeDefenceSkill.text = "Defence Skill: " + activeTeam.TotalSkillInFormationArea(Team.FormationArea.Defence);
		m_passiveDefenceSkill.text = "Defence Skill: " +  passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Defence);

		m_activeMidfieldSkill.text = "Midfield Skill: " +  activeTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield);
		m_passiveMidfieldSkill.text = "Midfield Skill: " +  passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield);

		m_activeForwardSkill.text = "Forward Skill: " +  activeTeam.TotalSkillInFormationArea(Team.FormationArea.Forward);
		m_passiveFowardSkill.text = "Forward Skill: " +  passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Forward);

		// calc diff
		m_midfieldDiff.text = MatchStateManager.Instance.MidfieldDifference.ToString();

		// This is the active forward total minus the passive defence total. For example, 320
		// against 280 shows 40, and a positive value means the active attack outweighs the passive
		// defence.
		m_activeAttackPassiveDefenceDiff.text = (activeTeam.TotalSkillInFormationArea(Team.FormationArea.Forward) - passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Defence)).ToString();

		// This is the active defence total minus the passive forward total, so a positive value
		// means the active defence outweighs the passive attack.
		m_passiveAttackActiveDefenceDiff.text = (activeTeam.TotalSkillInFormationArea(Team.FormationArea.Defence) - passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Forward)).ToString();

		// display chances
		m_activeChances.text = string.Empty;
		// Both labels are cleared first because the loop below only appends.
		m_PassiveChances.text = string.Empty;
		
		// Cards are matched to a team with ==, and a card for neither shown team is left out. Each
		// index is followed by ", ", so indices 2 and 5 show as "2, 5, ".
		foreach(var card in cards)
		{
			if(card.m_affectedTeam == activeTeam)
			{
				m_activeChances.text += card.m_difficultyIndex + ", ";
			}
			else if(card.m_affectedTeam == passiveTeam)
			{
				m_PassiveChances.text += card.m_difficultyIndex + ", ";
			}
		}
		
		// display scores
		m_activeTeamScore.text = activeTeamScore.ToString();
		m_passiveTeamScore.text = passiveTeamScore.ToString();
	}
}
