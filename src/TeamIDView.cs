/*
 * Shows one team's name and badge. Init() chooses the active or passive team by m_teamID, copies
 * its name and badge and subscribes to its change events; OnDestroy removes the same pair. It does
 * nothing if the TeamManager singleton is not initialized or, for the passive side, if there is no
 * passive team. Init(Team) sets the display once without subscribing.
 */
using UnityEngine;

public class TeamIDView : MonoBehaviour
{
	[SerializeField] UILabel m_teamName;
	[SerializeField] UISprite m_badge;
	[SerializeField] TeamManager.TeamID m_teamID = TeamManager.TeamID.Active;
	/// <summary>
	/// Set this to false when a caller fills the view through Init(Team) instead.
	/// </summary>
	[SerializeField] bool m_initOnStart = true;

	void Start()
	{
		if( m_initOnStart ) 
		{
			Init();
		}
	}

	public void Init()
	{
		// Without an initialized TeamManager, the label and sprite keep their serialized content.
		if( MonoSingleton<TeamManager>.IsInitialized ) 
		{
			if( m_teamID == TeamManager.TeamID.Active )
			{
				TeamManager.ActiveTeam.TeamNameChanged += HandleActiveTeamNameChanged;
				TeamManager.ActiveTeam.TeamBadgeChanged += HandleActiveTeamBadgeChanged;
				SetBadge( TeamManager.ActiveTeam.TeamBadge );
				SetTeamName( TeamManager.ActiveTeam.Name );
			}
			else if( TeamManager.PassiveTeam != null )
			{
				TeamManager.PassiveTeam.TeamNameChanged += HandlePassiveTeamNameChanged;
				TeamManager.PassiveTeam.TeamBadgeChanged += HandlePassiveTeamBadgeChanged;
				SetBadge( TeamManager.PassiveTeam.TeamBadge );
				SetTeamName( TeamManager.PassiveTeam.Name );
			}
		}
	}

	/// <summary>
	/// One-off display: later changes to t are not reflected.
	/// </summary>
	public void Init( Team t )
	{
		SetBadge( t.TeamBadge );
		SetTeamName( t.Name );
	}

	public void SetTeamName( string name )
	{
		m_teamName.text = name;
	}

	void HandleActiveTeamNameChanged( string name )
	{
		// Each handler re-checks m_teamID, so updates for the other side never overwrite this
		// view.
		if( m_teamID == TeamManager.TeamID.Active )
		{
			SetTeamName( name );
		}
	}

	void HandlePassiveTeamNameChanged( string name )
	{
		if( m_teamID == TeamManager.TeamID.Passive )
		{
			SetTeamName( name );
		}
	}

	public void SetBadge( Team.Badge badge )
	{
		// The badge's m_id is used as the sprite name, and m_color tints it.
		m_badge.spriteName = badge.m_id;
		m_badge.color = badge.m_color;
	}

	void HandleActiveTeamBadgeChanged( Team.Badge badge )
	{
		if( m_teamID == TeamManager.TeamID.Active )
		{
			SetBadge( badge );
		}
	}

	void HandlePassiveTeamBadgeChanged( Team.Badge badge )
	{
		if( m_teamID == TeamManager.TeamID.Passive )
		{
			SetBadge( badge );
		}
	}

	void OnDestroy()
	{
		// Mirrors Init's branching, so it removes the handlers from the team they were added to.
		if( MonoSingleton<TeamManager>.IsInitialized ) 
		{
			if( m_teamID == TeamManager.TeamID.Active )
			{
				TeamManager.ActiveTeam.TeamNameChanged -= HandleActiveTeamNameChanged;
				TeamManager.ActiveTeam.TeamBadgeChanged -= HandleActiveTeamBadgeChanged;
			}
			else if( TeamManager.PassiveTeam != null )
			{
				TeamManager.PassiveTeam.TeamNameChanged -= HandlePassiveTeamNameChanged;
				TeamManager.PassiveTeam.TeamBadgeChanged -= HandlePassiveTeamBadgeChanged;
			}
		}
	}
}
