/*
 * Squad list screen. OnEnable builds one SquadEntryView per active-team player into the inherited
 * grid, hooks each row's toggle and registers SortList as the grid's custom sort; OnDisable undoes
 * all of this. Column buttons pick the sort column, and a repeated click flips the direction. The
 * update button is enabled only with exactly 11 rows toggled and at least one of them not yet a
 * match-day player. Clicking it rewrites TeamIndex so the selected players come first, refreshes
 * the fitness views and saves the team.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SquadView : HubListView
{
	public enum ColumnID
	{
		/// <summary>
		/// HandleColumnButtonClicked casts a button's array index to this enum, so m_columnButtons
		/// must follow this order.
		/// </summary>
		Name, Pos, Skill, Age, InTeam
	};

	[SerializeField] UIButton[]						m_columnButtons;
	[SerializeField] UIButton m_updateSquadButton;
	[SerializeField] UILabel m_numInTeamLabel;
	[SerializeField] Color m_buttonSelectedColor;
	[SerializeField] Transform m_mainMenuAreaTrans;
	[SerializeField] UIWidget m_mainWidget;
	[SerializeField] TutorialState m_squadTutorial;
	[SerializeField] UnityEngine.Event m_customElement;
    ColumnID						m_currentColumnID = ColumnID.Pos;
	bool m_sortColumnAscending = true;

	/// <summary>
	/// Rows are kept in creation order, which is roster order, not grid order.
	/// </summary>
	List<SquadEntryView>			m_squadEntriesViews = new List<SquadEntryView>( 5 );

	/// <summary>
	/// Returns the first row created, or null when the list is empty.
	/// </summary>
	public SquadEntryView TopSquadEntryView                  { get { if( m_squadEntriesViews != null && m_squadEntriesViews.Count() > 0 ) { return m_squadEntriesViews[0]; } else { return null; } } }
	public List<Player> GetPlayerSquadEntriesInTeam          {
		get
		{
			// Rebuilt on every read, in creation order.
			List<Player> selectedPlayers = new List<Player>( 5 );
			foreach( SquadEntryView entry in m_squadEntriesViews )
			{
				if( entry.IsInTeam )
				{
					selectedPlayers.Add( entry.Player );
				}
			}

			return selectedPlayers;
		}
	}

	void OnEnable()
	{
		for( int i = 0 ; i < TeamManager.ActiveTeam.Players.Count ; ++i )
		{
			var newEntryView = Instantiate( m_entryViewPrefab ).GetComponent<SquadEntryView>();
			AddToGrid( newEntryView.transform );
			newEntryView.Init( TeamManager.ActiveTeam.Players[i], m_mainMenuAreaTrans );
			m_squadEntriesViews.Add( newEntryView );
		}

		foreach( SquadEntryView view in m_squadEntriesViews )
		{
			EventDelegate.Add( view.InTeamToggle.onChange, HandleInTeamToggleChanged );
		}

		if( m_grid )
		{
			m_grid.onCustomSort += SortList;
		}

		// Starts the squad tutorial each time the screen is enabled, until it is complete.
		if ( m_squadTutorial && !m_squadTutorial.IsComplete )
		{
			MonoSingleton<TutorialManager>.Instance.SetTutorialState( m_squadTutorial, null );
		}
	}

	void OnDisable()
	{
		foreach( SquadEntryView view in m_squadEntriesViews )
		{
			EventDelegate.Remove( view.InTeamToggle.onChange, HandleInTeamToggleChanged );
		}

		if( m_grid )
		{
			m_grid.onCustomSort -= SortList;
		}

		// Restores full alpha in case the detail view left the list dimmed.
		m_mainWidget.alpha = 1.0f;

		if( m_squadEntriesViews.Count != 0 )
		{
			m_squadEntriesViews.Clear();
		}

		ClearList();

		// Direction is reset to ascending, but the chosen column is kept.
		m_sortColumnAscending = true;

		if( m_updateSquadButton != null )
		{
			m_updateSquadButton.isEnabled = false;
		}
	}

	void Start()
	{
		for( int i = 0 ; i < m_columnButtons.Length ; ++i )
		{
			EventDelegate.Add( m_columnButtons[i].onClick, HandleColumnButtonClicked );
		}

		EventDelegate.Add( m_updateSquadButton.onClick, HandleUpdateSquadButtonClicked );

		if( MonoSingleton<PlayerDetailView>.IsInitialized )
		{
			MonoSingleton<PlayerDetailView>.Instance.PlayerDetailViewDisplayed += HandlePlayerDetailViewDisplayed;
		}
	}

	void OnDestroy()
	{
		for( int i = 0 ; i < m_columnButtons.Length ; ++i )
		{
			EventDelegate.Remove( m_columnButtons[i].onClick, HandleColumnButtonClicked );
		}

		EventDelegate.Remove( m_updateSquadButton.onClick, HandleUpdateSquadButtonClicked );

		if( MonoSingleton<PlayerDetailView>.IsInitialized )
		{
			MonoSingleton<PlayerDetailView>.Instance.PlayerDetailViewDisplayed -= HandlePlayerDetailViewDisplayed;
		}
	}

	int SortList( Transform a, Transform b )
	{
		Player p1 = a.GetComponent<SquadEntryView>().Player;
		Player p2 = b.GetComponent<SquadEntryView>().Player;

		// Descending order is done by swapping the operands, not by negating each result.
		if( !m_sortColumnAscending )
		{
			Player temp = p1;
			p1 = p2;
			p2 = temp;
		}

		switch( m_currentColumnID ) {
			case ColumnID.Name:
				return p1.Name.CompareTo( p2.Name );
			case ColumnID.Pos:
				// Operands are reversed here, so ascending puts higher Position values first.
				return p2.Position.CompareTo( p1.Position );
			case ColumnID.Skill:
				return p1.Skill.CompareTo( p2.Skill );
			case ColumnID.Age:
				return p1.Age.CompareTo( p2.Age );
			default:
				// InTeam, and any value not listed above, sorts by index in ActiveTeam.Players.
				return TeamManager.ActiveTeam.Players.IndexOf( p1 ).CompareTo( TeamManager.ActiveTeam.Players.IndexOf( p2 ) );
		}
	}

	void HandleColumnButtonClicked()
	{
		ColumnID newColumnID = ( ColumnID )Array.IndexOf( m_columnButtons, UIButton.current );

		foreach( var columnButton in m_columnButtons )
		{
			columnButton.defaultColor = ( UIButton.current != columnButton ) ? Color.black : m_buttonSelectedColor;
		}

		// Clicking Age twice sorts ascending, then descending. Clicking a different column always
		// starts ascending.
		m_sortColumnAscending = ( m_currentColumnID == newColumnID ) ? !m_sortColumnAscending : true;
		m_currentColumnID = newColumnID;
		m_grid.Reposition();
	}

	/// <summary>
	/// Lets other code set the sort without a button click; the column highlight is left unchanged.
	/// </summary>
	public void SortByColumnID( ColumnID columnID, bool isAscending )
	{
		m_sortColumnAscending = isAscending;
		m_currentColumnID = columnID;
		m_grid.Reposition();
	}

	void HandleInTeamToggleChanged()
	{
		int numInTeam = GetPlayerSquadEntriesInTeam.Count;
		bool changedPlayer = false;

		foreach(var squadEntryView in m_squadEntriesViews)
		{
			if( squadEntryView.IsInTeam && !TeamManager.ActiveTeam.MatchDayPlayers.Contains( squadEntryView.Player ) )
			{
				changedPlayer = true;
			}
		}

		// If all 11 selected players are already match-day players, the button stays off, so
		// re-picking the current lineup does nothing.
		m_updateSquadButton.isEnabled = numInTeam == 11 && changedPlayer;
		// The count label is visible whenever the selection is not exactly 11.
		NGUITools.SetActiveSelf( m_numInTeamLabel.cachedGameObject, numInTeam != 11 );
	}

	void HandleUpdateSquadButtonClicked()
	{
		List<Player> playerSquadEntries = GetPlayerSquadEntriesInTeam;

		if( playerSquadEntries.Count == 11 )
		{
			// Disabled while the save runs; the failure branch turns it back on.
			m_updateSquadButton.isEnabled = false;

			// create list containing players not in man of the match, and the other sorted by positioning
			List<Player> playersOutsideOfManOfTheMatch = TeamManager.ActiveTeam.Players.Where( p => !playerSquadEntries.Any( p2 => p2 == p ) ).ToList();
			List<Player> playersInsideOfManOfTheMatch = TeamManager.ActiveTeam.Players.Where( p => playerSquadEntries.Any( p2 => p2 == p ) ).ToList();
			// Selected players sorted by Position, highest first, the same ordering as SortList's
			// Pos column.
			playerSquadEntries.Sort( ( p1, p2 ) => p2.Position.CompareTo( p1.Position ) );

			// add the other players back into the remaining spaces of the match day roster
			for( int i = 0 ; i < playersOutsideOfManOfTheMatch.Count ; ++i )
			{
				// Appended after the 11 selected players, so the selected ones take indexes 0 to
				// 10 and the rest 11 onward.
				playerSquadEntries.Add( playersOutsideOfManOfTheMatch[i] );
			}

			// set the team Indexes based on position in the array
			for( int i = 0 ; i < playerSquadEntries.Count ; ++i )
			{
				playerSquadEntries[i].TeamIndex = i;
			}

			// update the team indexes in the player file in concordance with the new available players.
			foreach( var player in TeamManager.ActiveTeam.Players )
			{
				foreach( var matchDayPlayer in playerSquadEntries )
				{
					if( player == matchDayPlayer )
					{
						if( player.TeamIndex != matchDayPlayer.TeamIndex )
						{
							player.TeamIndex = matchDayPlayer.TeamIndex;
						}
					}
				}
			}

			// refresh the fitness models based on the newly sorted team
			MonoSingleton<MainMenuManager>.Instance.FitnessView.Refresh3DPlayerViews();
			StartCoroutine( MonoSingleton<MainMenuManager>.Instance.FitnessView.InitPlayerViews() );

			// refresh the sort order of the squad view to accomodate for the team and change
			// save this new team to team manager
			StartCoroutine( MonoSingleton<TeamManager>.Instance.SaveActiveTeam( delegate( bool isSuccessful ) {
				if( isSuccessful )
				{
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget( "HealFE" );
					m_currentColumnID = ColumnID.InTeam;
					m_sortColumnAscending = true;
					m_grid.Reposition();
					m_scrollView.ResetPosition();
				}
				else
				{
					m_updateSquadButton.isEnabled = true;
				}
			} ) );
		}
	}

	/// <summary>
	/// Scans grid children from index onward and returns the first row whose player has a price of
	/// 0. Returns null if there is none or if index is past the end.
	/// </summary>
	public SquadEntryView GetSquadEntryViewAt( int index )
	{
		List<Transform> gridList = m_grid.GetChildList();

		for( int i = index ; i < gridList.Count ; ++i )
		{
			Transform child = gridList[i];

			if( child != null )
			{
				SquadEntryView entryView = child.gameObject.transform.GetComponent<SquadEntryView>();

				if( entryView != null && entryView.Player != null && entryView.Player.Price == 0)
				{
					return entryView;
				}
			}
		}

		return null;
	}

	private void HandlePlayerDetailViewDisplayed( bool isDisplayed )
	{
		// Dims the list to 0.2 alpha while the player detail view is shown and restores it to 1
		// when hidden.
		TweenAlpha.Begin( m_mainWidget.cachedGameObject, 0.5f, isDisplayed ? 0.2f : 1.0f );
	}
}
