/*
 * Shows one player's name, position initial, base skill, modified skill and potential in NGUI
 * widgets, and tints the modified skill by fitness. MatchStateTeamView calls Init once for each
 * match-day player. Start hooks the two input fields' change events, and OnDestroy unhooks them so
 * no handler outlives the component.
 */
using UnityEngine;

public class MatchStatePlayerView : MonoBehaviour
{
	[SerializeField] private UILabel m_playerName;
	[SerializeField] private UILabel m_position;

	[SerializeField] private UILabel m_skillWithFitness;
	[SerializeField] private UIInput m_rawSkill;
		
	[SerializeField] private UIInput m_potential;

	private Player m_player;
	public System.Action SkillChanged;
	
	public UIInput RawSkill{
		get{return m_rawSkill;}
	}
	
	void Start()
	{
		EventDelegate.Add(m_rawSkill.onChange, HandleSkillChange);
		EventDelegate.Add(m_potential.onChange, HandlePotentialChange);
	}

	void OnDestroy()
	{
		EventDelegate.Remove(m_rawSkill.onChange, HandleSkillChange);
		EventDelegate.Remove(m_potential.onChange, HandlePotentialChange);
	}
	
	private void HandlePotentialChange ()
	{
	}

	private void HandleSkillChange ()
	{
	}

	public void Init(Player p)
	{
		m_player = p;

		m_playerName.text = p.Name;
		// Keeps only the first character of the position enum's name, so a value named Midfielder
		// shows as "M".
		m_position.text = p.Position.ToString().Substring(0, 1);
		
		m_rawSkill.label.text = p.Skill.ToString();
		
		// The modified skill is asked of TeamManager's active team, not of p, so it uses that
		// team's modifiers whichever team p is in.
		m_skillWithFitness.text = TeamManager.ActiveTeam.GetPlayerSkillWithModifiers(p).ToString();
		FormatSkillWithFitnessText(p.CurrentFitnessState);

		m_potential.label.text = p.Potential.ToString();
	}

	void FormatSkillWithFitnessText(Player.FitnessState fitnessState)
	{
		Color c = Color.white;
		// A fitness state not listed here keeps the white default; the listed states run from
		// green for InForm to red for ExtremelyTired.
		switch (fitnessState)
		{
			case Player.FitnessState.InForm: c = Color.green; break;
			case Player.FitnessState.Fit: c = new Color(0.5019608f, 1f, 0f); break;
			case Player.FitnessState.OK: c = Color.yellow; break;
			case Player.FitnessState.Tired: c = new Color(1f, 0.2f, 0f); break;
			case Player.FitnessState.ExtremelyTired: c = Color.red; break;
		}
		
		m_skillWithFitness.color = c;
	}
}
