/*
 * Fills name, position, age and skill labels for one player. It starts with a random outfield
 * player of the active team, then follows clicks on the team's player views.
 */
using UnityEngine;

public class PlayerStatView : MonoBehaviour {

	[SerializeField] private TeamView m_activeTeam;

	[SerializeField] private UILabel m_playerName;
	[SerializeField] private UILabel m_position;
	[SerializeField] private UILabel m_age;
    [SerializeField] private UILabel m_skill;

	private void Start () 
	{
		SetStats(TeamManager.ActiveTeam.RandomOutfieldPlayer);
		
		foreach( PlayerView pv in m_activeTeam.PlayerViews )
		{
			pv.PlayerOnClick += HandlePlayerSelected;
		}
	}

	private void HandlePlayerSelected (Player p)
	{
		// Clicks only change the stats while the main menu shows the Squad screen.
		if(MonoSingleton<MainMenuManager>.Instance.CurrentScreen == MainMenuManager.MainMenuScreens.Squad)
			SetStats(p);
	}

	public void SetStats(Player p)
	{	
		m_playerName.text = "Name: " + p.Name;
		m_position.text = "Pos: " + p.Position.ToString();
		m_age.text = "Age: " + p.Age.ToString();
        m_skill.text = "Skill: " + ((int)p.Skill).ToString();
	}

	private void OnDestroy () 
	{
		foreach( PlayerView pv in m_activeTeam.PlayerViews )
		{
			// Removes the handlers added in Start.
			pv.PlayerOnClick -= HandlePlayerSelected;
		}
	}
}
