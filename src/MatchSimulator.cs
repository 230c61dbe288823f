using UnityEngine;
using Random = System.Random;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Allows for the visualisation of the simulation frames created by the MatchSimulationRecorder.
/// 
/// Implementation alows for multiple phases to be chained together sequentially, with transitional phases.
/// This alows for a wider range of actions to be sequenced together.
/// 
/// Allows oneshot animation of phases, or looped frames which gives the impression of paused action.
/// 
/// Phases have a start and success call back to invoke codeblocks/external scripts when visualisation is guaranteed to have completed.
/// Frames have a call back aswell, meaning that code is assured to be called when any given frame has completed.
/// </summary>

public class MatchSimulator : MonoBehaviour
{
    /// <summary>
    /// Midfield phases are PHASE_IDX 8 to 13. The int Random.Range upper bound is exclusive, so 8
    /// plus 0..5 is drawn.
    /// </summary>
    private const int MIDFIELD_PHASE_COUNT = 6;
    /// <summary>
    /// Restored after each ordinary frame step, so any larger transition factor lasts only for the
    /// first step of a phase.
    /// </summary>
    private const float TIME_FRAME_FACTOR = 1.5f;

    /// ---PUBLIC DEBUG FIELDS--- ///
    public bool m_debug_simulation_speed;

    /// Frame individual settings
    [SerializeField]
    private bool m_changable = true;

    /// This is the numerator of the factor that will be multiplied against the given phase and or transition speed
    public float m_time_frame = 1.0f;

    /// This is the factor to multiply the transition time by... transition frame
    public float m_phase_transition_time_factor = 2.0f;

    /// <summary>
    /// World distance a wandering player covers per custom frame.
    /// </summary>
    private float m_speedForWandering = 5f;

    [SerializeField]
    private float m_wanderingRegion = 5f;

    public BlobPlayer m_blob_player_prefab;

    /// <summary>
    /// Each phase represents either a change in camera info or set of simulation frames that render the simulation
    /// </summary>
    public List<MatchSimulationPhase> m_phases;
    public int m_debug_phase;
    public int m_debug_frame;


    public int m_max_custom_frame_count = 20;

    public Material m_blob_kit_material;

    public Color m_home_kit_colour = Color.white;
    public Color m_away_kit_colour = Color.white;

    /// ---PUBLIC HIDDEN FIELDS --- ///

    [HideInInspector]
    public GUIStyle m_primary_team_label_styles;
    [HideInInspector]
    public GUIStyle m_secondary_team_label_styles;

    /// ---PRIVATE HIDDEN FIELDS--- ///

    private Transform[] m_players;
    private Transform[] m_pitchZones;

    private float m_time_frame_factor = TIME_FRAME_FACTOR; // This is the denominator of the factor that will be multiplied against the frame speed

    private int m_frame_idx;
    private float m_timer;

    private bool m_playing;
    private MATCH_SIMULATION_PLAY_MODE m_play_mode;

    private Vector3[] player_positions;

    /// <summary>
    /// Current Possession is the team that currently has it
    /// Play Location is the team that the play is currently in
    /// 
    /// Owner is the team to start a possession
    /// </summary>
    private MatchStateController.PitchArea m_currentBallArea;

    private int m_current_possession = 0;
    private int m_play_location = 0;

    private MatchSimulationPhase m_current_phase;
    private MatchSimulatorFrame m_current_frame;
    private MatchSimulatorFrame m_transitionFrame;
    private MatchSimulatorFrame m_next_frame;

    private MatchSimulatorFrame[] m_custom_frames;
    private int m_custom_frame_idx = -1;
    private System.Action m_frame_ended_callback;
    private System.Action m_phase_ended_callback;
    private System.Action m_phase_starting_callback;

    private MatchStateController.PitchZone CurrentBallZone { get; set; }
    /// <summary>
    /// Fallback pitch corners. They are used until CalculatePitchCornerPositions finds the zones,
    /// and they bound every random wander point.
    /// </summary>
    private Vector3 m_pitchBottomLeft = new Vector3(-51.97906f, 0f, -33.83905f);
    private Vector3 m_pitchTopRight = new Vector3(51.97906f, 0f, 33.83905f);


    public int CurrentPossession
    {
        get { return m_current_possession; }
        set { m_current_possession = value; }
    }
    public int PlayLocation
    {
        get { return m_play_location; }
        set { m_play_location = value; }
    }
    public bool Playing
    {
        get { return m_playing; }
        set { m_playing = value; }
    }

    private BlobPlayer[] blobPlayers;
    private Vector3 BLOB_PLAYER_GIZMO_SCALE = new Vector3(0.3f, 1.74f, 0.3f);

    /// <summary>
    /// Each team gets its own copy of the kit material so colour changes don't touch the shared
    /// prefab material.
    /// </summary>
    private void Start()
    {   
        Material activeTeamKit = new Material(m_blob_kit_material);
        Material passiveTeamKit = new Material(m_blob_kit_material);
        Material refereeKit = new Material(m_blob_kit_material);

        //This is for setting the correct HOME and AWAY colors for the players for this set of simulator. Just added as part of High Risk Coin Flip mode
        if (MonoSingleton<TeamManager>.Instance != null)
        {
            activeTeamKit.SetColor("_Color", TeamManager.ActiveTeam.KitShirtColor);
            passiveTeamKit.SetColor("_Color", TeamManager.PassiveTeam.KitShirtColor);
        }
        else
        {
            //This is used when creating and testing the match simulation prefab visuals/scaling/formation etc
            activeTeamKit.SetColor("_Color", Color.red);
            passiveTeamKit.SetColor("_Color", Color.blue);
        }

        refereeKit.SetColor("_Color", Color.yellow);
        

        m_players = new Transform[22];
        blobPlayers = new BlobPlayer[22];

        /// setup blob players
        BlobPlayer bp;

        var blob_player_parent = new GameObject("BlobPlayers").transform;

        for (int i = 0; i < 22; ++i)
        {
            bp = Instantiate(m_blob_player_prefab);
            bp.CachedTransform.parent = blob_player_parent;
            // Slots 0 and 11 take the yellow kit. Slots 1-10 use the active kit and 12-21 the
            // passive kit.
            if(i % 11 != 0)
            {     
                bp.SetupBlobPlayer( i < 11 ? activeTeamKit : passiveTeamKit, blob_player_parent);                
            }
            else
            {
                bp.SetupBlobPlayer(refereeKit, blob_player_parent);
            }
            
            m_players[i] = bp.CachedTransform;
            blobPlayers[i] = bp;
            // Players stay hidden until WalkOnPitch, PlaySim or ResumeMatch shows them.
            bp.SetIsActive(false);
        }

        //setting the transition time from prefs, if we have it
        m_time_frame = PlayerPrefs.GetFloat("m_time_frame", 0.1f);

        // The event is static, so OnDestroy must unsubscribe or a destroyed simulator keeps
        // receiving events.
        MatchStateController.MatchEventOccured += HandleMatchEventOccured;
    }

    /// <summary>
    /// Mega hack to get the corners of the pitch, given that the pitch is inside the zones.
    /// 
    /// Will break if the pitch zones underneath the pitch changes, and wont work if there is rotation
    /// </summary>
    private void CalculatePitchCornerPositions()
    {
        //If we dont have pitch zones, we have something wrong, therefor no corners
        if (m_pitchZones != null && m_pitchZones.Length == 9 && m_pitchZones[2] != null && m_pitchZones[6] != null)
        {
            Transform zoneTransform = m_pitchZones[2];
            m_pitchBottomLeft = new Vector3(zoneTransform.position.x - (zoneTransform.localScale.x * 0.5f), 0.0f, zoneTransform.position.z - (zoneTransform.localScale.y * 0.5f));

            zoneTransform = m_pitchZones[6];
            m_pitchTopRight = new Vector3(zoneTransform.position.x + (zoneTransform.localScale.x * 0.5f), 0.0f, zoneTransform.position.z + (zoneTransform.localScale.y * 0.5f));
        }
    }

    private bool m_loopPlay = true;
    /// <summary>
    /// Each event expects a fixed argument layout, and casts throw on other types. WalkOnPitch
    /// takes an Action at 0. MatchStart takes a Transform[] at 2. ReKickOff takes an Action at 0
    /// and a float at 1. KickOff takes an optional Action at 2. CounterAttack takes a zone int at
    /// 1. BallZoneChanged takes a zone int at 0.
    /// </summary>
    private void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
    {
        switch (matchEvent)
        {
            case MatchStateController.MatchEvent.WalkOnPitch:
                foreach (BlobPlayer bp in blobPlayers)
                    bp.SetIsActive(true);
                m_phase_ended_callback = (Action)args[0];
                PlayPhase(PHASE_IDX.PHASE_IDX_WALKONPITCH);
                // With looping off, walk-on holds its last frame after the callback fires. Every
                // later single-phase play then also runs once.
                m_loopPlay = false;
                break;

            case MatchStateController.MatchEvent.MatchStart:
                m_pitchZones = (Transform[])args[2];
                CalculatePitchCornerPositions();
                
                PlaySim();
                break;

            case MatchStateController.MatchEvent.ReKickOff:
                m_phase_starting_callback = (Action)args[0];
                // SetupPhase returns early while custom frames run, so the index is cleared first.
                // Setting m_changable false then blocks further phase changes and zone play until
                // ResumeMatch.
                m_custom_frame_idx = -1;
                SetupPhase(PHASE_IDX.PHASE_IDX_KICKOFF_ATTACK, (float)args[1]);
                m_changable = false;
                break;

            case MatchStateController.MatchEvent.KickOff:
                if(args.Length == 3)
                {
                    m_phase_starting_callback = args[2] as Action;
                }
                PlaySim();
                break;

            case MatchStateController.MatchEvent.ResumeMatch:
                foreach (BlobPlayer bp in blobPlayers)
                    bp.SetIsActive(true);
                m_playing = true;
                m_changable = true;
                break;

            case MatchStateController.MatchEvent.PauseMatch:
                m_playing = false;
                break;

            case MatchStateController.MatchEvent.MatchChance:
                StopSim(0f);
                break;

            case MatchStateController.MatchEvent.CounterAttack:

                if (args.Length == 2)
                {

                    m_custom_frame_idx = -1;
                    // Zone / 3 gives the area: zones 0-2 map to 0, 3-5 to 1 and 6-8 to 2.
                    // Possession 1 plays frames flipped.
                    m_current_possession = ((int)args[1] / 3 == 0) ? 1 : 0;
                    CurrentBallZone = (MatchStateController.PitchZone)args[1];
                    m_currentBallArea = (MatchStateController.PitchArea)((int)args[1] / 3);
                    SetupPhase(PHASE_IDX.PHASE_IDX_COUNTERATTACK,5f);
                }
                break;


            case MatchStateController.MatchEvent.MatchEnded:
                m_current_possession = 0;
                m_custom_frame_idx = -1;
                SetupPhase(PHASE_IDX.PHASE_IDX_MATCHEND,1.0f);
                break;

            case MatchStateController.MatchEvent.BallZoneChanged:

                //Debug purposing since the given result is not playble by the visualisation (due to clock restart)
                if(args.Length == 0)
                {

                    break;
                }

                m_custom_frame_idx = -1;

                m_currentBallArea = (MatchStateController.PitchArea)((int)args[0] / 3);

                // "from current ball zone to next pitch area will the area jumps to the other end of the pitch area".
                // Since the ball and players jumps to the other end of the pitch zone, so `Generating the custom frame to handle such cases
                if (Mathf.Abs(((int)CurrentBallZone / 3) - ((int)args[0]/3)) == 2) 
                {

                    m_current_possession = (m_currentBallArea == MatchStateController.PitchArea.Left) ? 1 : 0;
                    
                    SetupPhase(PHASE_IDX.PHASE_IDX_COUNTERATTACK, 5f);
                    
                }

                //Better to handle creating custom frames by all the backend rules & conditions except the counter-attack (this is a different scenatio)
                // will be much cleaner when setting up the visualisation.
                //Here, we have a check to see that whether the current ball zone is equal to the next possible conditions
                // a) If the given result is between the region -> play inside the region (Custom frames)
                else if (((int)CurrentBallZone / 3) == ((int)args[0] / 3))
                {       
                    PlayInPitchZone((MatchStateController.PitchZone)args[0]);
                }
                else if (m_currentBallArea == MatchStateController.PitchArea.Center)//Changes to another section other than center possession
                {
                    m_current_possession = 0;//Centre possession
                    SetupPhase(PHASE_IDX.PHASE_IDX_MIDFIELD1 + UnityEngine.Random.Range(0, MIDFIELD_PHASE_COUNT), -1.0f);
                }
                else if (m_currentBallArea == MatchStateController.PitchArea.Left)//possession went to left
                {
                    // The condition holds on this branch, so possession is 1. Left and right both
                    // pick either inbuild phase, and the flip sets the direction.
                    m_current_possession = (m_currentBallArea == MatchStateController.PitchArea.Left) ? 1 : 0;
                    SetupPhase((UnityEngine.Random.Range(0, 2) == 0) ? PHASE_IDX.PHASE_IDX_INBUILD_LEFT1 : PHASE_IDX.PHASE_IDX_INBUILD_RIGHT1, 5f);
                }
                else//possession went to right
                {
                    m_current_possession = (m_currentBallArea == MatchStateController.PitchArea.Right) ? 0 : 1;
                    SetupPhase((UnityEngine.Random.Range(0, 2) == 0) ? PHASE_IDX.PHASE_IDX_INBUILD_LEFT1 : PHASE_IDX.PHASE_IDX_INBUILD_RIGHT1, 5f);
                }

                // Stored only after the comparisons above, since they need the previous zone.
                CurrentBallZone = (MatchStateController.PitchZone)args[0];//set the new zone

                    //There had been scenarios (bug - 2280-5295)
                    // one have the ball then suddenly they are attacking.. so just to handle such scenarios since there aren't any visualisation
                    // animations/frames available
                    if (m_current_possession == 0 && (m_currentBallArea == MatchStateController.PitchArea.Left
                    || m_currentBallArea == MatchStateController.PitchArea.Center))
                {   // the left posession, the ball is could be left or center area
                    m_current_possession = 0;
                }
                else if (m_current_possession == 1 && (m_currentBallArea == MatchStateController.PitchArea.Center
                    || m_currentBallArea == MatchStateController.PitchArea.Right))
                {
                    // the right posession, the ball is could be right or center area
                    m_current_possession = 1;
                }


                break;

        }
    }

    void Update()
    {          
        if (m_playing)
        {
            if (m_play_mode == MATCH_SIMULATION_PLAY_MODE.SINGLE_PHASE)
                UpdatePhase(Time.deltaTime, m_loopPlay);

            else
                UpdateMatch(Time.deltaTime);
        }
    }

    #region EXTERNAL CONTROLLABLE PLAY CONTROLLERS
    // This will be the function that is called from outside to play a given phase
    public void PlayPhase(PHASE_IDX phase_idx, float transition_time_factor = -1)
    {
        m_playing = true;
        m_play_mode = MATCH_SIMULATION_PLAY_MODE.SINGLE_PHASE;

        // The transition path in SetupPhase reads this buffer, so it must exist first.
        if (player_positions == null || player_positions.Length < 22)
            player_positions = new Vector3[22];

		// Clearing both frames makes SetupPhase start cleanly from frames 0 and 1 instead of
		// blending from where players stand.
		m_current_frame = null;
        m_next_frame = null;

        SetupPhase(phase_idx, transition_time_factor);// So that we dont get an incredibly fast transition
    }

    public void PlaySim(bool clear = false)
    {
        if (Application.isPlaying)
            foreach (BlobPlayer bp in blobPlayers)
                bp.SetIsActive(true);
        
        m_playing = true;
        m_play_mode = MATCH_SIMULATION_PLAY_MODE.MATCH;

        m_current_possession = 0;
        m_time_frame_factor = TIME_FRAME_FACTOR;

        CurrentBallZone = MatchStateController.PitchZone.Center;
        m_currentBallArea = MatchStateController.PitchArea.Center;

        if (player_positions == null || player_positions.Length < 22)
            player_positions = new Vector3[22];

        // Without clear, the next frame is kept, so the kick-off blends in from the players'
        // current positions.
        if (clear)
        {
            m_current_frame = null;
            m_next_frame = null;
        }

        // it is just for the fault respectively free kick
        // here the transition takes the value that has been defined in the scriptable object
        SetupPhase(PHASE_IDX.PHASE_IDX_KICKOFF_ATTACK, -1); 
    }

    public void StopSim(float delay = 0)
    {
        StartCoroutine(StopSimAfterDelay(delay));
    }

    IEnumerator StopSimAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        foreach (BlobPlayer bp in blobPlayers)
            bp.SetIsActive(false);

        m_playing = false;
    }
    #endregion

    #region PHASE FUNCTIONS

    /// <summary>
    /// Sets up the phase to be ran. Should be called before any call to RunPhaseUpadte is made.
    /// </summary>
    /// <param name="phase_idx">Index of the phase that is to be setup</param>
    /// <param name="transition_time_factor">The time factor that will effect the time taken to make the transition. a value 
    /// of -1 will use the default 'm_time_frame_factor'</param>

    private void SetupPhase(PHASE_IDX phase_idx, float transition_time_factor = -1)
    {
        //If we are currently in a custom frame do not call anymore frames to pass.
        if (m_custom_frame_idx >= 0 || !m_changable)
            return;
        m_current_phase = m_phases[(int)phase_idx];
        // Fresh start: play frames 0 to 1 directly, leaving the time factor as it is.
        if (m_next_frame == null){
            m_current_frame = m_current_phase.m_frames[0];
            m_current_frame.m_flipped = (m_current_possession == 1);
            m_next_frame = m_current_phase.m_frames[1];
            m_next_frame.m_flipped = (m_current_possession == 1);

            m_frame_idx = 1;
        }
        else  {
            // the player may not be at the default position when the play location is changed.
            m_transitionFrame = new MatchSimulatorFrame();
            m_transitionFrame.ResetFrame();
                           //player pos refered while setting up all the phases
            for (int i = 0; i < 22; i++) {
                // The home flag adds no offset, so i addresses all 22 slots directly.
                m_transitionFrame.SetPlayerPos((PLAYER_POSITIONS)i, true, player_positions[i]);//player_positions refers to the player positions when on the ground.
            }

            m_next_frame = m_current_phase.m_frames[0];
            m_next_frame.m_flipped = (m_current_possession == 1);

            // Index 0 makes UpdatePhase advance to 1 once the blend reaches frame 0.
            m_frame_idx = 0;
            //the phase transition if the transition time factor is not given then take from the m_phase_transition_time_factor parameter
            if (transition_time_factor < 0)
                m_time_frame_factor = m_phase_transition_time_factor;
            else
                m_time_frame_factor = transition_time_factor;
        }
        m_timer = 0.0f;
   }

    /// <summary>
    /// A prarely used function that allows for the transition to a frame that is not neccisarily contained in a phase
    /// </summary>
    /// <param name="frame">The frame to translate to</param>
    /// <param name="callback">The callback for when this frame has been reached</param>
    public void MoveToFrame(MatchSimulatorFrame frame, System.Action callback = null)
    {
        m_next_frame = frame;
        m_time_frame_factor = 20;
        m_frame_ended_callback = callback;
    }
    #endregion

    #region CUSTOM PLAY CONTROLLERS
    /// <summary>
    /// Clamps only x and z. y passes through unchanged.
    /// </summary>
    Vector3 ClampPosition(Vector3 position, Vector3 min, Vector3 max)
    {
        if (position.x < min.x)
            position.x = min.x;

        if (position.z < min.z)
            position.z = min.z;

        if (position.x > max.x)
            position.x = max.x;

        if (position.z > max.z)
            position.z = max.z;

        return position;
    }

    Vector3 GetRandomPointInRegion(Vector3 min, Vector3 max)
    {
        var position = new Vector3(UnityEngine.Random.Range(min.x, max.x), 0, UnityEngine.Random.Range(min.z, max.z));

        // Keeps targets on the pitch even when a wander box crosses its edge.
        return ClampPosition(position, m_pitchBottomLeft, m_pitchTopRight);
    }

    /// <summary>
    /// Fills player i's path across every custom frame. The player moves m_speedForWandering toward
    /// a random target. When within one step, it lands on the target and picks a new one. With
    /// speed 5 and distance 12, the steps are 5, 5, then 2 before retargeting.
    /// </summary>
    void RandomMovementInRegion(int i, Vector3 min, Vector3 max)
    {
        Vector3 random = GetRandomPointInRegion(min, max);
        Vector3 direction = random - player_positions[i];
        float distance = direction.magnitude;
        direction.Normalize();

        for (int j = 0; j < m_custom_frames.Length; j++)
        {
            if (distance > m_speedForWandering)
            {


                if (j == 0)
                    m_custom_frames[j].m_player_positions[i] = player_positions[i] + (direction * m_speedForWandering);


                else //if position hasnt steped outside, use previous position to calculate new position
                    m_custom_frames[j].m_player_positions[i] = m_custom_frames[j - 1].m_player_positions[i] + (direction * m_speedForWandering);
            }
            else
            {

                random = GetRandomPointInRegion(min, max);

                if (j == 0)
                {
                    //Use players actual position to calculate next direction and transition
                    m_custom_frames[j].m_player_positions[i] = player_positions[i] + (distance * direction);
                    direction = (random - m_custom_frames[j].m_player_positions[i]).normalized;
                }
                else
                {
                    //if position hasnt steped outside, use previous position to calculate new position
                    m_custom_frames[j].m_player_positions[i] = m_custom_frames[j - 1].m_player_positions[i] + (distance * direction);
                    direction = (random - m_custom_frames[j].m_player_positions[i]).normalized;
                }
            }
            distance = (random - m_custom_frames[j].m_player_positions[i]).magnitude;
        }
    }
    
    /// <summary>
    /// Simulates the match inside the given pitch zone; includes
    /// random numbers of players on the attacking and defending team
    /// randomly wonders around inside the pitch zone.
    /// </summary>
    /// <param name="pz"></param>
    public void PlayInPitchZone(MatchStateController.PitchZone pz)
    {

        var pitchZone = m_pitchZones[(int)pz];
        
        if (m_current_frame == null || !m_changable)
            return;

        // The int upper bound is exclusive, so the length is always m_max_custom_frame_count.
        m_custom_frames = new MatchSimulatorFrame[UnityEngine.Random.Range(m_max_custom_frame_count, m_max_custom_frame_count + 1)];

        for(int i= 0; i < m_custom_frames.Length; ++i)
        {
            m_custom_frames[i] = new MatchSimulatorFrame();
            m_custom_frames[i].ResetFrame();
        }
        // get all the references inside the
        List<PlayerDistanceRecord> distancesFromPitchZone = new List<PlayerDistanceRecord>();

        for (int i = 0; i < 22; i++)
        {
            distancesFromPitchZone.Add(new PlayerDistanceRecord());
            distancesFromPitchZone[i].index = i;
            distancesFromPitchZone[i].distance = (pitchZone.position - player_positions[i]).magnitude;
        }

        distancesFromPitchZone.Sort(new Comparer());

        // Draws 1 to 4 players per side.
        int randomDefendingSize = UnityEngine.Random.Range(1, 5);
        int randomAttackingSize = UnityEngine.Random.Range(1, 5);

        int countDefending = 0;
        int countAttacking = 0;

        //Loop through and check through each player with there distance.
        for (int i = 0; i < 22; i++)
        {
            int curPlayerIndex = distancesFromPitchZone[i].index;

            // Candidates come nearest first. Slots 0 and 11 are never picked for the zone and
            // always take the wander branch.
            if (((curPlayerIndex > 0 && curPlayerIndex < 11) && (randomDefendingSize != countDefending)) ||
                ((curPlayerIndex > 11) && (randomAttackingSize != countAttacking)))
            {
                //We have to make sure we havent got our quota of players in this section yet.
                if ((curPlayerIndex < 11) && (randomDefendingSize != countDefending))
                    countDefending++;
                else
                    countAttacking++;

                Vector3 min = new Vector3(pitchZone.position.x - (pitchZone.localScale.x * 0.5f), 0.0f, pitchZone.position.z - (pitchZone.localScale.y * 0.5f));
                Vector3 max = new Vector3(pitchZone.position.x + (pitchZone.localScale.x * 0.5f), 0.0f, pitchZone.position.z + (pitchZone.localScale.y * 0.5f));

                RandomMovementInRegion(curPlayerIndex, min, max);
            }

            else
            {
                //otherwise, all these players have been chosen as close to the ball, but have not been chosen to
                //giveh defensive cover/attacking support (outwith that specific zone).
                //In this case, we can move our idle players nearer to the ball (acting as cover or cutoff)
                Vector3 min = new Vector3(player_positions[curPlayerIndex].x - m_wanderingRegion, 0.0f, player_positions[curPlayerIndex].z - m_wanderingRegion);
                Vector3 max = new Vector3(player_positions[curPlayerIndex].x + m_wanderingRegion, 0.0f, player_positions[curPlayerIndex].z + m_wanderingRegion);
                RandomMovementInRegion(curPlayerIndex, min, max);
            }
        }
        //Reposition transition frame to players current position and set new destination and timer to start it.
        m_transitionFrame = new MatchSimulatorFrame();
        m_transitionFrame.ResetFrame();

        for (int transitionIndex = 0; transitionIndex < 22; ++transitionIndex) {
                m_transitionFrame.SetPlayerPos((PLAYER_POSITIONS)transitionIndex, true, player_positions[transitionIndex]);
        }

        m_next_frame = m_custom_frames[0];
        
        // A single custom frame needs no stepping. -1 means phase frames resume after it.
        m_custom_frame_idx = (m_custom_frames.Length == 1) ? -1 : 0;
        
        m_timer = 0;                
    }
    #endregion

    #region UPDATEING FUNCTIONS

    /// <summary>
    /// Use this function for a general update of each phase
    /// it act as an animation player
    /// </summary>
    /// <param name="delta">The delta time to update all the player movements/corrdinates</param>
    /// <param name="loop_play">To loop the current phase or to play the current phase only once</param>
    /// <returns></returns>
    public bool UpdatePhase(float delta, bool loop_play = true)
    {
        // Returns true once the phase's last frame is reached. Lerp takes at most one frame step
        // per call.
        m_timer += delta;

        float transitionTime;

        if (m_custom_frame_idx < 0)
        {
            // For example, 0.1 × 1.5 × 1.0 = 0.15 seconds per frame.
            transitionTime = m_time_frame * m_time_frame_factor * m_current_phase.m_phase_frame_time_factor;
        }
        else
            transitionTime = m_time_frame * m_time_frame_factor;

        if (m_timer > transitionTime)
        {
            if (m_phase_starting_callback != null)
            {
                m_phase_starting_callback();
                m_phase_starting_callback = null;
            }

            m_transitionFrame = null;

            // Carrying over the leftover time keeps frame timing from drifting.
            m_timer -= transitionTime;

            m_current_frame = m_next_frame;

            // Only reaching the expected phase frame advances the index. Transition, moved-to and
            // custom frames consume none.
            if (m_next_frame == m_current_phase.m_frames[m_frame_idx])
                m_frame_idx++;

            if (m_frame_idx >= m_current_phase.m_frames.Length)
            {
                if (loop_play)
                {
                    //If we have to loop the play, we just set the starting frame to the beginning and continue off
                    m_current_frame = m_current_phase.m_frames[0];
                    m_next_frame = m_current_phase.m_frames[1];
                    m_frame_idx = 1;
                }
                else
                    m_frame_idx = m_current_phase.m_frames.Length - 1;

                //Also, along with this if we have a callback that needs to be called when the phase has ended, we call it here.
                if (m_phase_ended_callback != null)
                {
                    m_phase_ended_callback();
                    m_phase_ended_callback = null;
                }

                return true;
            }
            else
            {
                m_time_frame_factor = TIME_FRAME_FACTOR;

                //Check if we are currently stepiing over our own custom frames, and if we are, use that instead.
                if (m_custom_frame_idx >= 0)
                {
                    // Pre-increment: the index moves on before it is read.
                    m_next_frame = m_custom_frames[m_custom_frame_idx += 1]; //This ++s it as well.

                    if(m_custom_frame_idx == m_custom_frames.Length - 1)//last frame reached, jumpt to 
                        m_custom_frame_idx = -1;
                }
                else
                {
                    m_next_frame = m_current_phase.m_frames[m_frame_idx];
                    m_next_frame.m_flipped = (m_current_possession == 1);
                }
            }

            if (m_frame_ended_callback != null)
            {
                m_frame_ended_callback();
                m_frame_ended_callback = null;
            }
        }

        //Lerp between the positions of the current frame and the next frame, and set the blob players transform positions to these positions
        for (int i = 0; i < 22; ++i) {
            if (m_transitionFrame == null) {
                // Flipped frames rotate 180° about y and swap the halves (i ↔ i±11), so one
                // recording serves either possession. Slot 3 reads recorded slot 14.
                player_positions[i] = Vector3.Lerp(
                (m_current_frame.m_flipped ? Quaternion.Euler(0, 180.0f, 0) : Quaternion.identity) * m_current_frame.m_player_positions[m_current_frame.m_flipped ? (i >= 11 ? i - 11 : i + 11) : i],
                (m_next_frame.m_flipped ? Quaternion.Euler(0, 180.0f, 0) : Quaternion.identity) * m_next_frame.m_player_positions[m_next_frame.m_flipped ? (i >= 11 ? i - 11 : i + 11) : i],
                m_timer / transitionTime);
            }
            else {
                // Transition frames already hold world positions, so they are neither rotated nor
                // swapped.
                player_positions[i] = Vector3.Lerp(
                // this is when we have a transition frame
                // then just the last frame with the main frame
                m_transitionFrame.m_player_positions[i],
                (m_next_frame.m_flipped ? Quaternion.Euler(0, 180.0f, 0) : Quaternion.identity) * m_next_frame.m_player_positions[m_next_frame.m_flipped ? (i >= 11 ? i - 11 : i + 11) : i],
                m_timer / transitionTime);
            }

            if (m_players != null && m_players.Length > 0)
                m_players[i].position = player_positions[i];
        }

        return false;
    }

    /// <summary>
    /// MATCH Mode
    /// Use this function for a match simulation mode update
    /// except of handling animation, it handles the PKs when 6 phases are over
    /// </summary>
    /// <param name="delta">The delta time to update all the player movements/corrdinates</param>
    public void UpdateMatch(float delta)
    {
        // Phase 6 ends the simulation. Otherwise a random next phase is chosen by ball area, using
        // m_phase_transition_time_factor.
        if(UpdatePhase(delta, false))
        {
            if(m_current_phase == m_phases[(int)PHASE_IDX.PHASE_IDX_MATCHEND])
            {
                StopSim();
                return;
            }

            if (m_currentBallArea == MatchStateController.PitchArea.Center)
            {
                SetupPhase(PHASE_IDX.PHASE_IDX_MIDFIELD1 + UnityEngine.Random.Range(0, MIDFIELD_PHASE_COUNT), -1.0f);
            }
            else
                SetupPhase((UnityEngine.Random.value < 0.5f) ? PHASE_IDX.PHASE_IDX_INBUILD_LEFT1 : PHASE_IDX.PHASE_IDX_INBUILD_RIGHT1, -1.0f);
        }

    }
    #endregion

    private void OnDestroy()
    {
        MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
    }

    public class PlayerDistanceRecord
    {
        public int index;
        public float distance = 999999;
    }


    /// <summary>
    /// Sorts ascending by distance. List.Sort is unstable, so equal distances come out in no fixed
    /// order.
    /// </summary>
    public class Comparer : IComparer<PlayerDistanceRecord>
    {
        public int Compare(PlayerDistanceRecord x, PlayerDistanceRecord y)
        {
            if (x.distance < y.distance)
            {
                return -1;
            }
            else if (x.distance > y.distance)
            {
                return 1;
            }

            return 0;
        }
    }
}
