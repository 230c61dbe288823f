/*
 * Spawns a 3D model for each match-day player of the active or passive team and lays them out in a
 * goalkeeper slot and three formation grids. It dresses the models in kits and runs an endless
 * ball-passing animation among idle players. Start caches the ball and spawns the models, and
 * OnEnable schedules StartPassingBall. StartPassingBall picks a passer, receiver and follow-up
 * player, then starts PassBall. PassBall moves the ball and hands the chain on by starting itself
 * again for the receiver. The view list, the three player slots and the running coroutines are
 * shared state. PositionPlayers, SwapPlayers and DestroyPlayerModels stop or hide this animation.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PlayerModelTeamView : MonoBehaviour
{
    public delegate void PlayerModelTeamViewChangedHandler();
	
    /// <summary>
    /// Run speed in world units per second for SwapPlayers, so two players 0.8 apart take 0.8 / 0.4
    /// = 2 s to trade places.
    /// </summary>
    private const float PLAYER_SPEED_FOR_SWAPPING = 0.4f;
	
    [SerializeField]
    private Transform m_goalKeeperTrans;

    [SerializeField]
    private GridPositioner m_defendersGrid;

    [SerializeField]
    private GridPositioner m_midfieldersGrid;

    [SerializeField]
    private GridPositioner m_forwardsGrid;
	
    [SerializeField]
    private TeamManager.TeamID m_teamID;
	
    [SerializeField]
    private KitAssigner m_kitAssigner;
    
    [SerializeField]
    private GameObject m_ball;
    private Transform m_ballTransform;
    [SerializeField]
    private AnimationCurve m_ballMovementY;
    [SerializeField]
    private AnimationCurve m_ballLobbingCurve;
    [SerializeField]
    private AnimationCurve m_ballBouncingCurve;
    [SerializeField]
    private AnimationCurve m_ballLobbingBouncingCurve;

    [SerializeField]
    private TutorialMainMenuViewManager m_tutorialManager;

    /// <summary>
    /// LOD1 body renderers of the spawned models, rebuilt by SpawnPlayerModels and handed to the
    /// kit assigner.
    /// </summary>
    private List<SkinnedMeshRenderer> skinnedMeshRenderers;
    /// <summary>
    /// Holds one view per match-day player in the same order, so index 0 is the goalkeeper;
    /// SwapPlayers exchanges entries when players trade places.
    /// </summary>
    private List<MainMenu3DPlayerView> m_3DPlayerViews = new List<MainMenu3DPlayerView>();
    /// <summary>
    /// Passer, receiver and the player after the receiver; each finished pass shifts them one step
    /// along the chain.
    /// </summary>
    private int m_currentPlayerIndex, m_nextPlayerIndex, m_nextNextPlayerIndex;
    private MainMenu3DPlayerView m_currentPlayer, m_nextPlayer, m_nextNextPlayer;

    /// <summary>
    /// True once the view count equals the selected team's match-day player count.
    /// </summary>
    public bool HaveModelsBeenLoaded 
    { 
        get 
        { 
            return m_teamID == TeamManager.TeamID.Active ? 
                (m_3DPlayerViews.Count == TeamManager.ActiveTeam.MatchDayPlayers.Count) :
                (m_3DPlayerViews.Count == TeamManager.PassiveTeam.MatchDayPlayers.Count);
        } 
    }

    /// <summary>
    /// OnEnable runs before Start, so the first pass waits 1 to 3 s; StartPassingBall also returns
    /// early while no models exist.
    /// </summary>
    void OnEnable()
    {
        Invoke("StartPassingBall", UnityEngine.Random.Range(1f, 3f));
		
        if(m_tutorialManager != null)
            m_tutorialManager.ShowTutorials();
    }

    void OnDisable()
    {
        // Ends any PassBall chain or SwapPlayers coroutine; a pending StartPassingBall Invoke is
        // not cancelled here.
        StopAllCoroutines();
        m_ball.SetActive(false);
    }
	
    private void Start()
    {
        m_ballTransform = m_ball.transform;
        SpawnPlayerModels();
    }
	
    /// <summary>
    /// Views are appended and then positioned by index, so the list is expected to be empty, as
    /// DestroyPlayerModels leaves it; RefreshPlayerModels does both in that order.
    /// </summary>
    public void SpawnPlayerModels()
    {
        Team t = m_teamID == TeamManager.TeamID.Active ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;
		
        skinnedMeshRenderers = new List<SkinnedMeshRenderer>();

        //Create player prefabs and assign skins
        for(int i=0; i<t.MatchDayPlayers.Count; i++)
        {
            Player p = t.MatchDayPlayers[i];
            MainMenu3DPlayerView playerView = SpawnPlayerModel( p );
			
            //Turn on gloves for the keeper
            if(i == 0)
                playerView.ToggleGloves( true );
        }
        PositionPlayers();
        foreach(MainMenu3DPlayerView playerRef in m_3DPlayerViews)
        {
            skinnedMeshRenderers.Add(playerRef.BodyRendererLOD1);
        }
        // Renderers are collected after positioning, then kits are applied without a forced
        // rebake.
        RefreshKits( false );
    }

    public void PositionPlayers(bool repositionGrids = false, bool resetBall = false)
    {
        // Only a reset stops the passing coroutines and schedules a new passing sequence at the
        // end; the ball is hidden either way.
        if(resetBall)
            StopAllCoroutines();
        m_ball.SetActive(false);
        Team t = m_teamID == TeamManager.TeamID.Active ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;
        for(int i=0;i<t.MatchDayPlayers.Count;i++)
        {
            m_3DPlayerViews[i].SetToIdleAnimation();
            int[] formAsArr = m_teamID == TeamManager.TeamID.Active ? TeamManager.ActiveTeam.GetCurrentFormationAsArray() : TeamManager.PassiveTeam.GetCurrentFormationAsArray();
            if(i == 0)
            {
                PositionPlayer( m_3DPlayerViews[i].CachedTransform, Player.PlayerPosition.Goalkeeper );
            }
            else
            {
                // Walks the formation counts to find the player's group: with a 4-4-2 array, i = 5
                // fails the first group (4 > 4 is false), drops checkIndex to 1, and lands in the
                // second group (4 > 0). Indexes beyond 1 plus the sum of the three counts get no
                // placement.
                int checkIndex = i;
				
                for(int j=0;j<3;j++)
                {
                    if(formAsArr[j] > checkIndex - 1)
                    {
                        // The first formation group maps to enum value 2, the second to 1 and the
                        // third to 0.
                        PositionPlayer( m_3DPlayerViews[i].CachedTransform, (Player.PlayerPosition) (2-j) );
                        break;
                    }
                    else
                    {
                        checkIndex -= formAsArr[j];
                    }
                }
            }
        }
        if(repositionGrids)
            RepositionGrids();
        
        // Plinths are moved after the players so they follow the new grid spots.
        RepositionPlinths();

        if(resetBall)
            Invoke("StartPassingBall", UnityEngine.Random.Range(1f, 3f));
    }
	
    private void RepositionPlinths()
    {
        Team t = m_teamID == TeamManager.TeamID.Active ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;
        for(int i=0; i<t.MatchDayPlayers.Count; i++)
        {
            m_3DPlayerViews[i].RepositionPlinth();
        }
    }
	
    public MainMenu3DPlayerView GetPlayerModel(int teamIndex)
    {
        return m_3DPlayerViews[teamIndex];
    }
	
    public void PositionPlayer(Transform playerTrans, Player.PlayerPosition pos)
    {
        //Set scale and rotation
        playerTrans.localScale = new Vector3(0.1532f, 0.1532f, 0.1532f);
        // Every model gets the same fixed scale and a 180-degree yaw before being placed.
        playerTrans.rotation = Quaternion.Euler( new Vector3(0, 180, 0) );
		
        switch(pos)
        {
            default:
                break;
            case Player.PlayerPosition.Goalkeeper:
                playerTrans.position = m_goalKeeperTrans.position;
                // The keeper copies the anchor's world position and is parented to it, while
                // outfield players are handed to their grid.
                playerTrans.parent = m_goalKeeperTrans;
                break;
            case Player.PlayerPosition.Defence:
                m_defendersGrid.AddChild(playerTrans);
                break;
            case Player.PlayerPosition.Midfield:
                m_midfieldersGrid.AddChild(playerTrans);
                break;
            case Player.PlayerPosition.Attack:
                m_forwardsGrid.AddChild(playerTrans);
                break;
        }
        // Outfield players keep the x and y their grid gives them but sit at local z 0 in the
        // grid's space.
        if(pos != Player.PlayerPosition.Goalkeeper)
            playerTrans.localPosition = new Vector3(playerTrans.localPosition.x, playerTrans.localPosition.y, 0);
    }
	
    public void DestroyPlayerModels()
    {
        foreach(MainMenu3DPlayerView playerRef in m_3DPlayerViews)
        {
            // Plinths are destroyed separately from the player objects.
            NGUITools.Destroy(playerRef.PlayerPlinth.gameObject);
            NGUITools.Destroy(playerRef.gameObject);
        }
        m_3DPlayerViews.Clear();
        // Unloading after the views are destroyed lets the freed model assets be released.
        Resources.UnloadUnusedAssets();
		
        StopAllCoroutines();
        m_ball.SetActive(false);
    }
	
    private MainMenu3DPlayerView SpawnPlayerModel(Player p)
    {
        MainMenu3DPlayerView playerView = PlayerManager.LoadFrontEndPlayer(p.PlayerModelID);
		
        //add it to the list
        m_3DPlayerViews.Add(playerView);
		
        return playerView;
    }
	
    public void RepositionGrids()
    {
        m_defendersGrid.Reposition();
        m_midfieldersGrid.Reposition();
        m_forwardsGrid.Reposition();
    }
	
    public void RefreshPlayerModels()
    {
        DestroyPlayerModels();
        SpawnPlayerModels();
    }
	
    public void RefreshKits( bool forceRebake )
    {
        // A rebake is requested only when this view shows the active team and forceRebake is true.
        m_kitAssigner.SetKits( skinnedMeshRenderers, m_teamID == TeamManager.TeamID.Active, m_teamID == TeamManager.TeamID.Active && forceRebake );
    }
	
    public IEnumerator SwapPlayers(int playerIndex1, int playerIndex2, Action finished = null)
    {
        m_ball.SetActive(false);
        StopAllCoroutines();
        Team t = m_teamID == TeamManager.TeamID.Active ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;

        int i = 0;
        while (i < t.MatchDayPlayers.Count)
        {
            m_3DPlayerViews[i].CachedTransform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            m_3DPlayerViews[i].SetToIdleAnimation();
            i++;
        }

        // Entries are swapped before the run starts, so the list already matches the new order
        // while the players move.
        MainMenu3DPlayerView p1 = m_3DPlayerViews[playerIndex1];
        MainMenu3DPlayerView p2 = m_3DPlayerViews[playerIndex2];
        m_3DPlayerViews[playerIndex1] = p2;
        m_3DPlayerViews[playerIndex2] = p1;
        // Both players run the same distance, so one duration fits both: 1.2 units apart gives 1.2
        // / 0.4 = 3 s.
        float duration = (p2.CachedTransform.position - p1.CachedTransform.position).magnitude / PLAYER_SPEED_FOR_SWAPPING;
        p1.RunToPosition(p2.CachedTransform.position, duration);
        p2.RunToPosition(p1.CachedTransform.position, duration);

        // Passing resumes when the run ends; the finished callback fires after the same wait.
        Invoke("StartPassingBall", duration);
        yield return new WaitForSeconds(duration);
        if(finished != null) finished();
    }
    
    /// <summary>
    /// Snaps each player onto the other's plinth and clears their running flags without touching
    /// the list order.
    /// </summary>
    public void ForceSwapPlayers(MainMenu3DPlayerView p1, MainMenu3DPlayerView p2)
    {
        p1.CachedTransform.position = p2.PlayerPlinth.transform.position;
        p2.CachedTransform.position = p1.PlayerPlinth.transform.position;
        p1.IsRunning = false;
        p2.IsRunning = false;
    }

    private bool CollisionDetection(MainMenu3DPlayerView view1, MainMenu3DPlayerView view2, float radius = 0.08f)
    {
        // Tests whether any third player stands in front of view1 within radius of the line toward
        // view2, working on squared distances.
        float radiusSqr = radius * radius;
        Vector3 playerOnePos = view1.CachedTransform.position;
        Vector3 playerTwoPos = view2.CachedTransform.position;
        Vector3 direction = (playerTwoPos - playerOnePos).normalized;
        foreach(MainMenu3DPlayerView playerView in m_3DPlayerViews)
        {
            //Ignore the 2 players
            if(playerView == view1 || playerView == view2) continue;
            Vector3 playerPos = playerView.CachedTransform.position;
            Vector3 toPlayerVector = playerPos - playerOnePos;
            float distanceToPlayer = toPlayerVector.magnitude;
            // Length of the player's projection onto the pass direction; values of 0 or less mean
            // the player is behind the passer and is ignored.
            float distanceToPlayerFromApex = Vector3.Dot(toPlayerVector.normalized, direction) * distanceToPlayer;
            if(distanceToPlayerFromApex > 0)
            {
                // When the projection equals the full distance, the player lies on the line, and
                // only counts if the receiver is farther away than that player.
                if(Mathf.Abs(distanceToPlayerFromApex - distanceToPlayer) < 0.001f)
                {
                    //Essentially the same position
                    Vector3 v = playerTwoPos - playerOnePos;
                    if(v.magnitude > distanceToPlayer)
                        return true;
                }
                else
                {
                    // Squared perpendicular distance from the line by Pythagoras: projection 0.5
                    // and perpendicular 0.05 give 0.0025, under 0.08² = 0.0064, so the pass is
                    // blocked.
                    float distanceToPlayerSqr = Vector3.Distance(playerPos, playerOnePos) * 
                        Vector3.Distance(playerPos, playerOnePos);
                    float distanceFromDirectionSqr = distanceToPlayerFromApex * distanceToPlayerFromApex;
                    float offSet = distanceToPlayerSqr - distanceFromDirectionSqr;
                    if(offSet <= radiusSqr)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shifts the follow-up player into the receiver slot, then draws a new follow-up player.
    /// </summary>
    private void GetTheNextRandomPlayer()
    {
        m_nextPlayerIndex = m_nextNextPlayerIndex;
        m_nextPlayer = m_nextNextPlayer;
        // The integer Range excludes its maximum, so any index in the list can be drawn.
        m_nextNextPlayerIndex = UnityEngine.Random.Range(0, m_3DPlayerViews.Count);
        while(true)
        {
            int i = 0;
            foreach(MainMenu3DPlayerView playerView in m_3DPlayerViews)
            {
                if(i == m_nextNextPlayerIndex)
                {
                    m_nextNextPlayer = playerView;
                    break;
                }
                ++i;
            }
            
            // A candidate must be idle and not the new receiver; the current passer is not
            // excluded, so the ball may come straight back.
            if(!m_nextNextPlayer.IsRunning && m_nextPlayerIndex != m_nextNextPlayerIndex)
            {
                break;
            }
            else
            {
                // A rejected candidate moves on to the next index, wrapping to 0 at the end of the
                // list.
                m_nextNextPlayerIndex = (m_nextNextPlayerIndex + 1) % m_3DPlayerViews.Count;
            }
        }
    }

    public void StartPassingBall()
    {
        // Cancels a pending scheduled call and any running chain so only one passing sequence
        // exists.
        CancelInvoke("StartPassingBall");
        StopAllCoroutines();
        if(m_3DPlayerViews.Count == 0)
            return;
        //Get next goal keeper
        m_currentPlayerIndex = UnityEngine.Random.Range(0, m_3DPlayerViews.Count);
        // Passing starts from index 0, the goalkeeper, and moves to later indexes while the chosen
        // player is running.
        m_currentPlayerIndex = 0;
        while(true)
        {
            int i = 0;
            foreach(MainMenu3DPlayerView playerView in m_3DPlayerViews)
            {
                if(i == m_currentPlayerIndex)
                {
                    m_currentPlayer = playerView;
                    break;
                }
                ++i;
            }
            
            if(!m_currentPlayer.IsRunning)
            {
                break;
            }
            else
            {
                m_currentPlayerIndex = (m_currentPlayerIndex + 1) % m_3DPlayerViews.Count;
            }
        }

        //Get the third random player (for orientation only)
        m_nextNextPlayerIndex = UnityEngine.Random.Range(6, 9);
        while(true)
        {
            int i = 0;
            foreach(MainMenu3DPlayerView playerView in m_3DPlayerViews)
            {
                if(i == m_nextNextPlayerIndex)
                {
                    m_nextNextPlayer = playerView;
                    break;
                }
                ++i;
            }
            
            if(!m_nextNextPlayer.IsRunning && m_currentPlayerIndex != m_nextNextPlayerIndex)
            {
                break;
            }
            else
            {
                m_nextNextPlayerIndex = (m_nextNextPlayerIndex + 1) % m_3DPlayerViews.Count;
            }
        }

        // The index 6 to 8 pick becomes the first receiver, and a fresh follow-up player is drawn.
        GetTheNextRandomPlayer();

        if(gameObject.activeInHierarchy)
            StartCoroutine(PassBall(0, 1));
    }

    /// <summary>
    /// Animates one pass: it starts the passer's action, waits, moves the ball, cues the receiver's
    /// next action on the way, and on arrival starts the next pass.
    /// </summary>
    private IEnumerator PassBall(float turningDuration = 0.2f, float passingDuration = 1f)
    {
        Transform currentPlayerTransform = m_currentPlayer.transform;
        Transform nextPlayerTransform = m_nextPlayer.transform;
        Transform nextNextPlayerTransform = m_nextNextPlayer.transform;

        float minimumLobDistance = 1.1f;

        bool isKeeper = m_currentPlayerIndex == 0;
        // Keeper throws are always lobbed; outfield passes lob when the receiver is more than 1.1
        // units away.
        bool lob = isKeeper ? true : Vector3.Magnitude(nextPlayerTransform.position - currentPlayerTransform.position) > minimumLobDistance;
        // A pass counts as blocked when another player is near the line or when the receiver is
        // the keeper.
        bool collided = CollisionDetection(m_currentPlayer, m_nextPlayer) || m_nextPlayerIndex == 0;

        // Blocked passes use the lobbing curve and long passes the lobbing-bouncing curve; other
        // passes stay flat.
        if(collided)
            m_ballMovementY = m_ballLobbingCurve;
        else if(lob)
            m_ballMovementY = m_ballLobbingBouncingCurve;
        else
            m_ballMovementY = null;

        // Chained outfield passes run with (0, 0), because the receiver's pass action was already
        // started during the trap step below.
        if(turningDuration != 0 || passingDuration != 0)
        {
            if(isKeeper)
            {
                m_ball.SetActive(true);
                // Only the keeper's throw shows the ball here, and it passes 0.45 or 0.65
                // depending on whether a turn is requested.
                m_currentPlayer.StartAction(MainMenu3DPlayerView.Action.Throw, nextPlayerTransform.position, turningDuration, passingDuration,
                                            turningDuration == 0 ? 0.45f : 0.65f, true, m_ballTransform);
            }
            else
            {
                m_currentPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextPlayerTransform.position, turningDuration, passingDuration, 0, lob || collided);
            }
        }

        //INITIAL WAIT
        float startingTime = Time.fixedTime;
        // Waits passingDuration seconds of fixed time, and always at least one frame.
        bool toTrap = true;
        while (true)
        {
            yield return null;
            if(Time.fixedTime - startingTime >= passingDuration)
                break;
        }
        Vector3 currentPlayerForward = (nextPlayerTransform.position - currentPlayerTransform.position).normalized;
        Vector3 ballStartingPos = m_ballTransform.position;
        Vector3 nextPlayerForward = isKeeper ? (nextNextPlayerTransform.position - nextPlayerTransform.position).normalized :
            ((nextNextPlayerTransform.position - nextPlayerTransform.position).normalized);
        Vector3 nextPlayerRight = Vector3.Cross(nextPlayerTransform.up, nextPlayerForward);
        // An outfield receiver gets the ball 0.08 ahead toward the follow-up player and 0.04 to
        // the side; a keeper receiver gets it 0.18 up and 0.04 back toward the passer.
        Vector3 ballEndingPos = isKeeper ? nextPlayerTransform.position + nextPlayerForward * 0.08f + nextPlayerRight * 0.04f :
            (m_nextPlayerIndex != 0 ? nextPlayerTransform.position + nextPlayerForward * 0.08f + nextPlayerRight * 0.04f : 
             nextPlayerTransform.position + new Vector3(0, 0.18f, 0) + currentPlayerForward * -0.04f);

        float distance = (ballEndingPos - ballStartingPos).magnitude;
        // Lobbed, blocked and keeper passes take distance / 1.1 as speed, so they always last 1.1
        // s; flat passes move 0.5 units/s, so 0.6 units take 1.2 s.
        float speed = isKeeper ? distance / minimumLobDistance : ((lob || collided) ? distance / minimumLobDistance : 0.5f);
        float totalTime = distance / speed;
    
        float nextPlayerPassingDuration = 0.8f;
        float nextPlayerTurningDuration = 0.5f;

        //Rotation fix
        Vector3 originalRight = currentPlayerTransform.right;
        Vector3 direction = (ballEndingPos - ballStartingPos).normalized;
        m_ballTransform.position = ballStartingPos;
        m_ballTransform.rotation = Quaternion.AngleAxis(Time.fixedTime, originalRight);
        // The follow-up player waves toward the receiver when the next pass will be a long one.
        bool nextLob = Vector3.Magnitude(nextNextPlayerTransform.position - nextPlayerTransform.position) > minimumLobDistance;
        if(nextLob)
            m_nextNextPlayer.StartAction(MainMenu3DPlayerView.Action.Wave, nextPlayerTransform.position, 0.5f, 1, 0, false );

        bool nextCollided = CollisionDetection(m_nextPlayer, m_nextNextPlayer);

        startingTime = Time.fixedTime;
        while(true)
        {
            yield return null;
            float deltaTime = Time.fixedTime - startingTime;
            float t = deltaTime * speed;

            //Trap the before players gets to the ball
            if(toTrap)
            {
                // Receiver actions last 0.5 s turning plus 0.8 s; for a 2 s pass the receiver
                // starts acting 0.7 s in, so the action finishes as the ball arrives.
                if(totalTime > nextPlayerPassingDuration + nextPlayerTurningDuration)
                {
                    if(deltaTime > (totalTime - nextPlayerPassingDuration - nextPlayerTurningDuration))
                    {
                        toTrap = false;
                        if(m_nextPlayerIndex != 0)
                            m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextNextPlayerTransform.position, nextPlayerTurningDuration, 1, 0, nextLob || nextCollided );
                        else
                            m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Catch, currentPlayerTransform.position, nextPlayerTurningDuration, 1, 0, false, m_ballTransform );
                    }
                }
                else if(totalTime > nextPlayerPassingDuration)
                {
                    // Passes between 0.8 and 1.3 s, including every 1.1 s lob, start the receiver
                    // at once with a shortened turn, such as 1.1 − 0.8 = 0.3 s.
                    toTrap = false;
                    if(m_nextPlayerIndex != 0)
                        m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextNextPlayerTransform.position, totalTime - nextPlayerPassingDuration, 1, 0, nextLob || nextCollided );
                    else
                        m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Catch, currentPlayerTransform.position, totalTime - 0.2f, nextPlayerPassingDuration, 0, false, m_ballTransform );
                }
                else
                {
                    // Passes of 0.8 s or less start the receiver without turning and pass 0.8 −
                    // totalTime as the fifth argument, for example 0.2 for a 0.6 s pass.
                    toTrap = false;
                    if(m_nextPlayerIndex != 0)
                        m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextNextPlayerTransform.position, 0, 1, nextPlayerPassingDuration - totalTime, nextLob || nextCollided );
                    else
                        m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Catch, currentPlayerTransform.position, 0, 1, nextPlayerPassingDuration - totalTime, false, m_ballTransform );
                }
            }

            if(t <= distance)
            {
                // t is distance travelled, so the ball moves along the straight line and t /
                // distance, from 0 to 1, samples the height curve.
                m_ballTransform.position = t * direction + ballStartingPos + (m_ballMovementY != null ? new Vector3(0, m_ballMovementY.Evaluate(t / distance), 0) : new Vector3(0, 0, 0));
                // The spin rate scales with ball speed.
                m_ballTransform.rotation = Quaternion.AngleAxis(Time.fixedTime * 360f * speed * 5f, originalRight);
            }
            else
            {
                //Finalise position and rotation
                m_ballTransform.position = ballEndingPos + (m_ballMovementY != null ? new Vector3(0, m_ballMovementY.Evaluate(1), 0) : new Vector3(0, 0, 0));
                m_ballTransform.rotation = Quaternion.AngleAxis(Time.fixedTime, originalRight);
                // The receiver becomes the passer, and the chain moves on one player.
                m_currentPlayerIndex = m_nextPlayerIndex;
                m_currentPlayer = m_nextPlayer;
                GetTheNextRandomPlayer();
                // The keeper gets the default durations, so it waits a second after catching
                // before throwing.
                if(m_currentPlayerIndex != 0)
                    StartCoroutine(PassBall(0, 0));
                else
                    StartCoroutine(PassBall());
                break;
            }
        }
    }
}
