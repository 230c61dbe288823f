using System;
using System.Collections;
using UnityEngine;

/**
 * @file TeamView.cs
 */

/**
 * @brief This component is responsible for initialising the player views with their appropriate player data and
 *  positioning them in the necessary grids
 */
public class TeamView : MonoBehaviour
{
    public delegate void SwapPlayersHandler();

    public event SwapPlayersHandler OnSwapPlayersComplete;
    /**
     * @brief Array containing the player views controlled by the TeamView
     */
    [SerializeField] PlayerView[] m_playerViews;
    /**
     * @brief Grid for positioning the defenders
     */
    [SerializeField] GridPositioner m_defenders;
    /**
     * @brief Grid for positioning the midfielders
     */
    [SerializeField] GridPositioner m_midfielders;
    /**
     * @brief Grid for positioning the forwards
     */
    [SerializeField] GridPositioner m_forwards;
    /**
     * @brief If m_teamID is 0, then this TeamView will represent the user's team, otherwise, it'll represent the
     *  opposition team
     */
    [SerializeField] TeamManager.TeamID m_teamID;
    /**
     *  @brief True if this team view is to be used in fitness
     */
    [SerializeField] bool m_PlayFitnessAnimations;
    /**
     * @brief The kit assigner for the team view
     * 
     */
    [SerializeField] KitAssigner m_kitAssigner;

    [SerializeField] PlayerModelTeamView playerModelTeamView;

    private Player m_firstPlayerSelected;
    private Player m_secondPlayerSelected;
    private bool m_isSwapping;
    private Team m_team;

    public PlayerView[] PlayerViews
    {
        get { return m_playerViews; }
    }

    public bool IsSwapping
    {
        get { return m_isSwapping; }
    }

    void Start()
    {
        // Attach callbacks for server time changed [ My Team ]
        if (ParseManager.IsInitialized && m_teamID == TeamManager.TeamID.Active)
        {
            // Only the user's team listens for server time, since only it resolves healing timers.
            ParseManager.Instance.CurrentServerTimeRefreshed += ResolveTimers;
        }
        // The drag and formation handlers are only attached when TeamManager is ready. Removing a
        // handler that was never added is a no-op in C#, so OnDestroy can mirror this.
        if (TeamManager.IsInitialized)
        {
            StartCoroutine(InitPlayerViews());

            foreach(PlayerView playerView in m_playerViews)
            {
                playerView.PlayerOnDragStart    += HandlePlayerOnDragStart;
                playerView.PlayerOnDrop         += HandlePlayerOnDrop;
                playerView.PlayerOnDragOver     += HandlePlayerOnDragOver;
                playerView.PlayerOnDragOut      += HandlePlayerOnDragOut;
                playerView.PlayerOnDragEnd      += HandlePlayerOnDragEnd;
            }

            TeamManager.ActiveTeam.FormationChanged += HandleFormationChanged;
            TeamManager.Instance.TeamLoaded += HandleTeamLoaded;
        }
        if (MainMenuManager.Instance != null)
        {
            MainMenuManager.Instance.MainMenuScreenChanged  += HandleMainMenuScreenChanged;
        }
    }
    void OnDestroy()
    {
        // Detach callbacks for server time changed
        if (ParseManager.IsInitialized && m_teamID == TeamManager.TeamID.Active)
        {
            ParseManager.Instance.CurrentServerTimeRefreshed -= ResolveTimers;
        }
        if (TeamManager.IsInitialized)
        {
            foreach (PlayerView playerView in m_playerViews)
            {
                playerView.PlayerOnDragStart    -= HandlePlayerOnDragStart;
                playerView.PlayerOnDrop         -= HandlePlayerOnDrop;
                playerView.PlayerOnDragOver     -= HandlePlayerOnDragOver;
                playerView.PlayerOnDragOut      -= HandlePlayerOnDragOut;
                playerView.PlayerOnDragEnd      -= HandlePlayerOnDragEnd;
            }

            TeamManager.ActiveTeam.FormationChanged -= HandleFormationChanged;
            TeamManager.Instance.TeamLoaded -= HandleTeamLoaded;
        }
        if(MainMenuManager.Instance != null)
        {
            MainMenuManager.Instance.MainMenuScreenChanged -= HandleMainMenuScreenChanged;
        }
    }

    /**
    * @brief Initialises each player view with its appropriate player and then places them in the appropriate grids [Called in Start]
    */
    public IEnumerator InitPlayerViews()
    {
        // Cache which team to get player from
        m_team = m_teamID == TeamManager.TeamID.Active ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;

        // GetPlayerModel below needs the models, so setup waits frame by frame until they have
        // loaded.
        while (!playerModelTeamView.HaveModelsBeenLoaded)
        {
            yield return null;
        }

        // A one-time kit rebake per device. Only the key's presence matters; the stored 0 is never
        // read here.
        if (m_teamID == TeamManager.TeamID.Active && !PlayerPrefs.HasKey("ForceRebakeKit"))
        {
            MonoSingleton<MainMenuManager>.Instance.FitnessView.RefreshKits(true);
            PlayerPrefs.SetInt("ForceRebakeKit", 0);
        }

        int[] formationArray = m_teamID == TeamManager.TeamID.Active ? 
        TeamManager.ActiveTeam.GetCurrentFormationAsArray() : TeamManager.PassiveTeam.GetCurrentFormationAsArray();

        // First set the captain in his position
        m_playerViews[0].PlayerModelView = playerModelTeamView.GetPlayerModel(0);
        // Index 0 is the captain. The loop below starts at 1, so the captain is never placed in a
        // grid.
        m_playerViews[0].Init(m_team.MatchDayPlayers[0]);

        // Clear the grids
        ClearPlayerView();

        // Iterate through player teams and position them appropriate
        for (int i = 1; i < m_playerViews.Length; i++)
        {
            // View i is paired with model i and MatchDayPlayers[i], so MatchDayPlayers needs at
            // least as many entries as m_playerViews.
            m_playerViews[i].PlayerModelView = playerModelTeamView.GetPlayerModel(i);
            m_playerViews[i].Init(m_team.MatchDayPlayers[i]);

            int k = i;
            // Walks the three formation counts, and count j maps to position 2 - j. With {4,4,2}:
            // views 1-4 get position 2, views 5-8 get 1, and views 9-10 get 0.
            for (int j = 0; j < 3; j++)
            {
                if (formationArray[j] > k - 1)
                {
                    PositionPlayerView(m_playerViews[i].transform, (Player.PlayerPosition)(2 - j));
                    break;
                }

                k -= formationArray[j];
            }
        }
    }
    /**
     * @brief Positions a player view in the requested position grid
     * @param playerViewTrans Transform component of the player view that is to be added to the position grid
     * @param pos The position grid that the player view is to be added to
     */
    public void PositionPlayerView(Transform playerViewTrans, Player.PlayerPosition pos)
    {
        // Any other position value is not added to a grid.
        switch (pos)
        {
            case Player.PlayerPosition.Defence:
                m_defenders.AddChild(playerViewTrans);
                break;
            case Player.PlayerPosition.Midfield:
                m_midfielders.AddChild(playerViewTrans);
                break;
            case Player.PlayerPosition.Attack:
                m_forwards.AddChild(playerViewTrans);
                break;
        }
    }
    /// <summary>
    /// Give playerATeamIndex the stats of player B
    /// Give playerBTeamIndex the stats of player A
    /// Resolve their healing timers
    /// </summary>
    public void SwapPlayers(int playerATeamIndex, int playerBTeamIndex)
    {
        // Remaining times are read before ResetTimer clears them. Each view then takes the other's
        // time, so a healing timer moves with its player.
        TimeSpan timeA = m_playerViews[playerATeamIndex].TimeRemaining;
        TimeSpan timeB = m_playerViews[playerBTeamIndex].TimeRemaining;

        m_playerViews[playerATeamIndex].ResetTimer();
        m_playerViews[playerBTeamIndex].ResetTimer();

        // The team data must already be swapped here, so Init loads the new occupant of each slot.
        m_playerViews[playerATeamIndex].Init(m_team.MatchDayPlayers[playerATeamIndex]);
        m_playerViews[playerBTeamIndex].Init(m_team.MatchDayPlayers[playerBTeamIndex]);

        m_playerViews[playerATeamIndex].ResolveTimer(timeB);
        m_playerViews[playerBTeamIndex].ResolveTimer(timeA);

        if (OnSwapPlayersComplete != null) OnSwapPlayersComplete();
    }

    #region EVENT_HANDLERS
    /**
     * @brief Called when main menu screens change [Registered in Start()]
     * @param currentScreen Screen that has loaded
     * @param previousScreen Screen that has left
     */
    private void HandleMainMenuScreenChanged(MainMenuManager.MainMenuScreens previousScreen, MainMenuManager.MainMenuScreens currentScreen)
    {
        if(AOEManager.IsInitialized)
        {
            // Effects turn on when entering the Team screen and off when leaving it. Other screen
            // changes leave them alone.
            if (currentScreen == MainMenuManager.MainMenuScreens.Team)
            {
                AOEManager.Instance.ToggleAOEs(true);
            }
            else if (previousScreen == MainMenuManager.MainMenuScreens.Team)
            {
                AOEManager.Instance.ToggleAOEs(false);
            }
        }

        // Reset the swapping state
        m_isSwapping = false;
    }
    /**
     * @brief Called at the start of a drag op on one of the player views [Registered in Start()]
     * @param p Player data that the player view that is being dragged has
     */
    void HandlePlayerOnDragStart(Player p)
    {
        // A drag that starts during a swap does not replace the first selection.
        if(!m_isSwapping)
        {
            m_firstPlayerSelected   = p;
            int firstPlayerIndex    = m_firstPlayerSelected.TeamIndex;
        }
    }
    /**
     * @brief Called when a player is dragged over a player view different to the initial one once drag is complete [Registered in Start()]
     * @param p Player data that the player view that is being dragged has
     */
    private void HandlePlayerOnDragOver(Player p)
    {
        // Hovering a different player moves the move effect onto that player's model.
        if (m_firstPlayerSelected != null && p != m_firstPlayerSelected)
        {
            int playerIndex = p.TeamIndex;
            AOEManager.Instance.PlayAOEEffect(AOEManager.EffectType.Move, 
                playerModelTeamView.GetPlayerModel(playerIndex).CachedTransform.position, 0);
        }
    }
    /**
     * @brief Called when you drag out of a player view [Registered in Start()]
     * @param p Player data that the player view that is being dragged has
     */
    private void HandlePlayerOnDragOut(Player p)
    {
        // Move the effect back to the player initially dragged
        if (m_firstPlayerSelected != null)
        {
            int playerIndex = m_firstPlayerSelected.TeamIndex;
            AOEManager.Instance.StopAOEEffect(AOEManager.EffectType.Move);
            AOEManager.Instance.PlayAOEEffect(AOEManager.EffectType.Move, 
                playerModelTeamView.GetPlayerModel(playerIndex).CachedTransform.position, 
                0);
        }        
    }
    /**
     * @brief Called when a drag op on a player view has ended [Registered in Start()]
     * @param p Player data that the player view that is being dragged has
     */
    void HandlePlayerOnDragEnd(Player p)
    {
        // Only the drag that began the selection stops the effect.
        if(p == m_firstPlayerSelected)
        {
            AOEManager.Instance.StopAOEEffect(AOEManager.EffectType.Move);
        }
    }
    /**
     * @brief Called when a drag op on a player view ends with a player that wasn't the one initially being dragged [Registered in Start()]
     * @param p Player data that the player view that has had another player dropped on it
     */
    void HandlePlayerOnDrop(Player p)
    {
        // Check if it's a legal drop :)
        if(m_firstPlayerSelected != null && m_firstPlayerSelected != p && !m_isSwapping)
        {
            // Don't allow any more swaps
            m_isSwapping = true;

            // Cache indices in the teams
            int firstPlayerIndex    = m_firstPlayerSelected.TeamIndex;
            int secondPlayerIndex   = p.TeamIndex;
            // Both views stay non-interactive until the swap animation's callback re-enables them.
            m_playerViews[firstPlayerIndex].IsInteractive = !m_isSwapping;
            m_playerViews[secondPlayerIndex].IsInteractive = !m_isSwapping;

            // First, lerp the player transform components, then actually swap the players and reset the values
            StartCoroutine(playerModelTeamView.SwapPlayers(firstPlayerIndex, secondPlayerIndex,
                () =>
                {
                    // Data is swapped before SwapPlayers re-initialises the views, so the views
                    // read the new order.
                    m_team.SwapPlayers(firstPlayerIndex, secondPlayerIndex);
                    SwapPlayers(firstPlayerIndex, 
                        secondPlayerIndex);
                    AOEManager.Instance.StopAOEEffect(AOEManager.EffectType.Move);

                    // Allow another swap if user requests it
                    m_isSwapping = false;
                    m_playerViews[firstPlayerIndex].IsInteractive = !m_isSwapping;
                    m_playerViews[secondPlayerIndex].IsInteractive = !m_isSwapping;
                }));
        }
    }
    #endregion
    /**
     * @brief Resolves the healing timers of all the players given a specific heal time
     * @param didReceiveTime If false, there's no internet connection and nothing should happen
     * @param currentServerTime Latest server time
     */
    public void ResolveTimers(bool didReceiveTime, DateTime currentServerTime)
    {
        // Only called by the user's team
        if(didReceiveTime)
        {
            // When no server time was received, timers are left untouched.
            for(int i=0; i<m_playerViews.Length; i++)
            {
                m_playerViews[i].ResolveTimer(currentServerTime);
            }
        }
    }
    /**
     * @brief Refresh the 3D player model views
     */
    public void Refresh3DPlayerViews()
    {
        playerModelTeamView.DestroyPlayerModels();
        playerModelTeamView.SpawnPlayerModels();

        // Called by method name after 1 s, so renaming StartPassingBall on PlayerModelTeamView
        // breaks this silently.
        playerModelTeamView.Invoke("StartPassingBall", 1f);
    }
    /**
     * @brief Refresh the 3D player model view kits
     * 
     * @param forceRebake Should we force rebake the kits?
     */
    public void RefreshKits(bool forceRebake)
    {
        playerModelTeamView.RefreshKits(forceRebake);
    }
    /**
     * @brief Gets the player view for a player
     * @param p The player that you'd like to get the player view for
     * @return The player view representing the player
     */
    public PlayerView GetPlayerView(Player p)
    {
        // Team indices 11 and above have no view and return null. m_playerViews needs at least 11
        // entries.
        if(p.TeamIndex < 11)
            return m_playerViews[p.TeamIndex];
        else
            return null;
    }

    /**
     * @brief Clears all player views from the 3 grids they reside in
     */
    public void ClearPlayerView()
    {
        Transform positionGridTrans = m_defenders.transform;
        int childCount              = positionGridTrans.childCount;
        // The count is taken first, and child 0 is always moved, because reparenting removes each
        // child from the grid. The views end up under the grid's parent.
        for (int j = 0; j < childCount; j++)
        {
            Transform child     = positionGridTrans.GetChild(0);
            child.parent        = positionGridTrans.parent;
        }
        positionGridTrans   = m_midfielders.transform;
        childCount          = positionGridTrans.childCount;
        for (int j = 0; j < childCount; j++)
        {
            Transform child     = positionGridTrans.GetChild(0);
            child.parent        = positionGridTrans.parent;
        }
        positionGridTrans   = m_forwards.transform;
        childCount          = positionGridTrans.childCount;
        for (int j = 0; j < childCount; j++)
        {
            Transform child     = positionGridTrans.GetChild(0);
            child.parent        = positionGridTrans.parent;
        }
    }
    /**
     * @brief Heals all of the player views  
     */
    public void HealAll()
    {
        foreach (PlayerView pView in m_playerViews)
        {
            pView.Heal(true);
        }
    }

    /// <summary>
    /// A reloaded team (after a transfer) holds new player objects, so the formation handler and
    /// the user's player views move on to it. The views may be hidden, so the team manager runs it.
    /// </summary>
    private void HandleTeamLoaded()
    {
        TeamManager.ActiveTeam.FormationChanged += HandleFormationChanged;
        if (m_teamID == TeamManager.TeamID.Active)
        {
            TeamManager.Instance.StartCoroutine(InitPlayerViews());
        }
    }

    private void HandleFormationChanged(string formation)
    {
        // Move the player models
        if (m_teamID == TeamManager.TeamID.Active)
        {
            // Only the user's team reacts. Views are rebuilt into the grids for the new formation.
            playerModelTeamView.PositionPlayers(true, true);
            StartCoroutine(InitPlayerViews());
        }
    }
}
