/*
 * Plays the chance cards through many simulated matches, turns the goal counts into a per-match
 * score and pushes the result to MatchStateSimView. For each draw, a card's goal chance comes from
 * MatchChanceOrganizer's table for the side the card affects.
 */
using UnityEngine;

public class MatchStateSimulator : MonoSingleton<MatchStateSimulator> 
{
	[SerializeField] private MatchStateSimView m_matchStateSimView;
	
	private int m_activeTeamScore;
	private int m_passiveTeamScore;
	
	public int ActiveTeamScore{get{return m_activeTeamScore;}}
	public int PassiveTeamScore{get{return m_passiveTeamScore;}}
	
	public int NumOfInitChances
	{
		get{return m_matchStateSimView.NumOfInitChances;}
	}	
	
	void Awake()
	{
		MatchStateSimulator.Instance = this;
	}
	
	public void SimulateScore(MatchStateManager.MatchChanceCard[] chanceCards, Team activeTeam, Team passiveTeam)
	{
		m_activeTeamScore = 0;
		m_passiveTeamScore = 0;
		
		// The match count is parsed from the view's input on every loop check.
		for(int j = 0; j < m_matchStateSimView.NumOfMatchesToPlay; j++)
		{
			foreach(var card in chanceCards)
			{
				// A uniform draw in 0–100 scores when it falls below the chance value, so a value
				// of 25 gives a goal about a quarter of the time.
				float goalDraw = Random.Range(0.0f, 100.0f);
							
				if(goalDraw < MatchChanceOrganizer.Instance.GetNextChanceByDifficultyTier(card.m_difficultyIndex, (card.m_affectedTeam == activeTeam) ? MatchChanceOrganizer.ChanceTableType.ActiveTeam : MatchChanceOrganizer.ChanceTableType.PassiveTeam).Value)				
				{
					if(card.m_affectedTeam == activeTeam)
					{
						m_activeTeamScore++;
					}
					else if(card.m_affectedTeam == passiveTeam)
					{
						m_passiveTeamScore++;
					}
				}
			}
		}
		
		// Integer division drops the remainder, so 7 goals over 3 matches gives 2.
		m_activeTeamScore /= m_matchStateSimView.NumOfMatchesToPlay;
		m_passiveTeamScore /= m_matchStateSimView.NumOfMatchesToPlay;		
		
		m_matchStateSimView.Init(chanceCards, activeTeam, passiveTeam, m_activeTeamScore, m_passiveTeamScore);
	}
}
