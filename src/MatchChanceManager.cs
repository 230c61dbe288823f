/*
 * Runs one scripted scoring chance in a Unity scene. Start subscribes to flick-control, ball,
 * goal-trigger and ball-manager events, loads the stadium scene additively and preloads team
 * players. PlayChance then resets per-chance state, gathers the player list, switches to the human
 * player's first-person camera and starts the player paths and the ball. During play, the
 * shoot-window handlers hand control to the flick shot, and the kick, trajectory, goal and
 * ball-stop handlers all lead into ChanceFinished, which runs once per chance. ImportMatchChance
 * rebuilds both teams, the ball path and the goalkeeper from JSON, and m_is_ready_to_play stays
 * false from PlayChance until ChanceFinished completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Boomlagoon.JSON;

/// <summary>
/// Unity callbacks also run in the editor, which is why OnEnable, OnDestroy and Start return early
/// unless the application is playing; OnDisable needs no check because removing a handler that was
/// never added does nothing in C#.
/// </summary>
[ExecuteInEditMode]
public class MatchChanceManager : MonoBehaviour
{
    #region Constants
    private const float CHANCE_TOOLS_VERSION_NUMBER = 1.0f;
    /// <summary>
    /// Key of the ball path section in the chance JSON, handed to BallManager.ImportData.
    /// </summary>
    private const string BALL_MANAGER_DATA_KEY = "BALLPATH_DATA";
    private const string BALL_MANAGER_DATA_KEY_DEBUG = "BALLPATH_DEBUG_DATA";
    public const float PLAYER_CAMERA_NEAR_PLANE_DISTANCE = 0.09f;
    public const float PLAYER_CAMERA_FOV = 100.0f;
    public const string MATCH_CHANCE_RESOURCES_FOLDER_PATH = "ChanceJSONFiles";

    public const string TUTORIAL_CHANCE_RESOURCES_FOLDER_PATH = "TutorialChanceJSONFiles";
    public const string TUTORIAL_CHANCE_DEBUG_FOLDER_PATH = "TutorialChanceDebugJSON/";
    public const string TUTORIAL_CHANCE_DATA_DIR = "/Resources/TutorialChanceJSONFiles/";
    #endregion

    #region Serialized Editor Variables
    [SerializeField]
    private Transform m_transform;
    #endregion

    public string m_chance_name = "Chance Name";
    public MatchTeam m_attacking_team;
    public MatchTeam m_defending_team;
    public PlayerData m_human_player;
    public BallManager m_ball_manager;
    public FlickControlSystemTom m_flick_controller;
    public Goalie m_goalkeeper;
    public GoalTrigger m_goal_trigger;
    protected PlayerData m_supporting_player;

    [SerializeField]
    private TweenPosition m_support_player_stats_tween;

    [SerializeField]
    private TweenPosition m_human_player_stats_tween;

    [SerializeField]
    private GameObject m_sample_pitch;

    [SerializeField]
    private Camera m_overlayCamera;

    public bool m_simulate_match_sequencing;

    [SerializeField]
    private bool m_debug_scene_mode;

    /// <summary>
    /// PlayChance clears this and the last step of ChanceFinished sets it again; GoalScored ignores
    /// goals while it is true, and ProcessMatchChanceEvent throws while it is false.
    /// </summary>
    protected bool m_is_ready_to_play = true;
    /// <summary>
    /// Rebuilt by PlayChance, HideAllPlayersInScene and ImportMatchChance; OnBallShoot and
    /// StartChanceComponents iterate it, so one of those must have run first.
    /// </summary>
    private List<MatchPlayer> m_players;

    /// <summary>
    /// Becomes true only after PreloadMatchPlayers has finished every team it loads.
    /// </summary>
    private bool m_players_preloaded;
    /// <summary>
    /// Guards ChanceFinished so the miss reactions, fade and finished event happen once per chance
    /// even when several handlers start it.
    /// </summary>
    private bool m_chance_finished;
    /// <summary>
    /// Set by BallKicked so BallOffParabola only checks the trajectory after a real kick.
    /// </summary>
    private bool m_shot_taken;
    public bool m_goal_scored;
    public bool m_is_tutorial;
    /// <summary>
    /// Set by ImportMatchChance when the JSON carries is_tutorial; it suppresses the cheering and
    /// booing sounds.
    /// </summary>
    protected bool m_is_crowd_disabled;

    public LookTargetList lookTargetList;

    /// <summary>
    /// Assigned in OnEnable in play mode and never cleared, so it refers to the most recently
    /// enabled component.
    /// </summary>
    public static MatchChanceManager Instance { get { return m_instance; } }
    private static MatchChanceManager m_instance;

    public PlayerData SupportingPlayer { get { return m_supporting_player; } }

    public bool PlayersPreloaded { get { return m_players_preloaded; } }

	#region Match Events
	public Action GoalScoredEvent { get; set; }
    public Action MatchChanceLoaded { get; set; }
	public Action MatchChanceStarted { get; set; }
	public Action<bool> MatchChanceFinished { get; set; }
	#endregion

	#region Unity Calls
	private void OnEnable()
    {
        if (!Application.isPlaying) return;
        MatchStateController.MatchEventOccured += HandleMatchEventOccured;

        m_instance = this;
        // The sample pitch is removed once play starts, because the real stadium is loaded
        // additively by LoadStadiumLevel.
        if (m_sample_pitch != null)
            Destroy(m_sample_pitch);
    }

    private void OnDisable()
    {
        MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
    }

    private void OnDestroy()
    {
        if (!Application.isPlaying) return;
        // The teams' kit textures are destroyed along with this component.
        Destroy(m_attacking_team.KitTexture);
        Destroy(m_defending_team.KitTexture);
        // Undoes each subscription made in Start, in the same order.
        FlickControlSystemTom.Instance.m_OnShootTimerEnded -= BallStopped;
        FlickControlSystemTom.Instance.m_OnShootEvent -= OnBallShoot;
        FlickControlSystemTom.Ball.BallKickFinished -= BallStopped;
        FlickControlSystemTom.Ball.BallKicked -= BallKicked;
        FlickControlSystemTom.Ball.BallOffParabola -= BallOffParabola;
        m_goal_trigger.OnGoalTrigger -= GoalScored;
        m_ball_manager.ShootingWindowEnteredEvent -= ShootWindowEntered;
        m_ball_manager.ShootingWindowIntroEvent -= ShootWindowLeadIn;
        GameData.SaveActionInputsToPrefs();
    }

	private void Start()
	{
		if (!Application.isPlaying)
			return;
		GameData.SetToLowerRes();
        m_goalkeeper.SetActive(false);

        GameData.CheckInstance();

        // BallStopped is hooked to both the shot timer ending and the ball kick finishing, so
        // either one can end the chance.
        FlickControlSystemTom.Instance.m_OnShootTimerEnded += BallStopped;
        FlickControlSystemTom.Instance.m_OnShootEvent += OnBallShoot;
        FlickControlSystemTom.Ball.BallKickFinished += BallStopped;
        FlickControlSystemTom.Ball.BallKicked += BallKicked;
        FlickControlSystemTom.Ball.BallOffParabola += BallOffParabola;
        m_goal_trigger.OnGoalTrigger += GoalScored;
        m_ball_manager.ShootingWindowEnteredEvent += ShootWindowEntered;
        m_ball_manager.ShootingWindowIntroEvent += ShootWindowLeadIn;
        StartCoroutine(LoadStadiumLevel(GameData.StadiumID));
        // Debug mode skips team setup and preloading: it either runs the full match sequence or
        // calls PlayChance directly, and in debug scene mode outside a tutorial nothing starts
        // here.
        if (GameData.IsDebugMode)
        {
            if (m_simulate_match_sequencing)
            	MonoSingleton<MatchStateController>.Instance.FadeToWalkOnPitch();
            else if (!m_debug_scene_mode || m_is_tutorial)
                PlayChance();
        }
        else if (m_is_tutorial)
        {
            // In a tutorial both sides use the active team, and PreloadMatchPlayers loads only the
            // attacking side.
            m_attacking_team.SetupTeam(TeamManager.ActiveTeam);
            m_defending_team.SetupTeam(TeamManager.ActiveTeam);
            StartCoroutine(PreloadMatchPlayers());
        }
        else
        {
            m_attacking_team.SetupTeam(TeamManager.ActiveTeam);
            m_defending_team.SetupTeam(TeamManager.PassiveTeam);
            StartCoroutine(PreloadMatchPlayers());
        }

        // The keeper model comes from the active team in a tutorial and from the passive team
        // otherwise; its kit colour always comes from the defending team.
        if (!m_goalkeeper.HasModelLoaded)
        {
            if (m_is_tutorial)
            m_goalkeeper.SetModelReference(PlayerManager.LoadMatchPlayer(TeamManager.ActiveTeam.MatchGK.PlayerModelID));
            else
            m_goalkeeper.SetModelReference(PlayerManager.LoadMatchPlayer(TeamManager.PassiveTeam.MatchGK.PlayerModelID));

            m_goalkeeper.SetupKit(m_defending_team.KitNumberColour);
        }

        if (!GameData.IsDebugMode)
        {
            FlickControlSystemTom.Instance.MethodCacheFlickBall();
            Goalie.Instance.MethodCacheOnGoalShot();
        }

        // Fallback when no LookTargetList is assigned: it reuses one found in the scene, or else
        // creates an empty object to hold a new one.
        if(lookTargetList == null)
        {
            Debug.LogWarning("Target list is created dynamically in scene " + Application.loadedLevelName +
                "it should be manually assigned");

            lookTargetList = GameObject.FindObjectOfType<LookTargetList>();
            if(lookTargetList == null)
            {
                GameObject targetListGO = new GameObject("TargetList");
                lookTargetList = targetListGO.AddComponent<LookTargetList>();
            }
        }

        // Keeps the device screen awake for the whole match scene.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private System.Collections.IEnumerator PreloadMatchPlayers()
    {
        // Teams load one after the other, attacking team first, each with its own name prefix.
        yield return StartCoroutine(PreloadTeamPlayers(m_attacking_team, "A_"));

        if (!m_is_tutorial)
            yield return StartCoroutine(PreloadTeamPlayers(m_defending_team, "D_"));

        m_players_preloaded = true; 
    }

    private System.Collections.IEnumerator PreloadTeamPlayers(MatchTeam team, string player_prefix)
    {
        // For each outfield player, a missing MatchPlayer is created under m_transform and then
        // deactivated until the chance starts; yielding a non-instruction value waits one frame,
        // so the load is spread at one player per frame.
        foreach (var player_data in team.OutfieldPlayers)
        {
            var match_player = player_data.MatchPlayer;
            if (match_player == null)
                match_player = team.AddTeamPlayer(player_data, player_prefix, m_transform);
            match_player.GameObject.SetActive(false);
            yield return false;
        }
    }

    private System.Collections.IEnumerator LoadStadiumLevel(MATCH_STADIUM stadium)
    {
        var level_name = GameData.Instance.GetStadiumSceneName(stadium);
        // Polls once per frame until the stadium scene can be streamed, then waits for the
        // additive load to complete before the background fades in over 1.5 seconds.
        while (!Application.CanStreamedLevelBeLoaded(level_name))
            yield return false;

        yield return Application.LoadLevelAdditiveAsync(level_name);

		if (!m_debug_scene_mode)
            BackgroundMask.UnmaskBackground(1.5f);
        yield return true;
    }
	#endregion

	#region Match Chance Stages
	/// <summary>
	/// The camera transition is delayed by the lead-in offset; meanwhile breathing and heartbeat go
	/// to full volume and the generic crowd drops to 0.2.
	/// </summary>
	private void ShootWindowLeadIn(float lead_in_camera_offset_time)
	{
        StartCoroutine(StartShootCamTransitionAfterDelay(lead_in_camera_offset_time));
        MasterAudio.SetGroupVolume("Breathing", 1.0f);
        MasterAudio.SetGroupVolume("Heartbeat", 1.0f);
        MasterAudio.SetGroupVolume("CrowdGeneric", 0.2f);
    }

    private System.Collections.IEnumerator StartShootCamTransitionAfterDelay(float delay)
    {
        float timer = 0;
        float old_time = Time.realtimeSinceStartup;
        while (timer < delay)
        {
            // Accumulates real-time deltas instead of Time.deltaTime, so the delay is counted in
            // real seconds even when Time.timeScale is slowed or zero.
            timer += (Time.realtimeSinceStartup - old_time);
            old_time = Time.realtimeSinceStartup;
            yield return false;
        }

        m_flick_controller.StartShootCameraTransition();
        // The human player's body is fully hidden once the shoot camera takes over.
        m_human_player.MatchPlayer.SetPlayerVisiblity(PLAYER_VISIBILITY.NONE);
    }

    private void ShootWindowEntered(float duration_real_time)
    {
        // The flick shot always gets a 2 second goal duration; skill is fixed at 0.5 in debug mode
        // and otherwise comes from the human player.
        float goal_duration = 2.0f;

        if (GameData.IsDebugMode)
            m_flick_controller.EnableFlickShot(goal_duration, 0.5f);
        else if (m_human_player != null)
            m_flick_controller.EnableFlickShot(goal_duration, m_human_player.Skill);

        m_human_player.MatchPlayer.SetPlayerVisiblity(PLAYER_VISIBILITY.NONE);
    }

    private void OnBallShoot()
    {
        // Turns colliders back on for every player except the human one, after PlayChance switched
        // them all off.
        foreach (var player in m_players)
        {
            if (player != m_human_player.MatchPlayer)
                player.SetColliders(true);
        }
    }

    public void PlayChance()
    {
        // Marks the chance as running before anything else, so ProcessMatchChanceEvent throws on
        // an overlapping chance.
        m_is_ready_to_play = false;

        m_flick_controller.Reset();
        m_goalkeeper.Reset();
        m_ball_manager.ResetBall();
        // Clears the goal, finished and shot flags for the new chance.
        Reset();
        if(m_human_player!=null)
             m_human_player.MatchPlayer.SetAsHumanPlayer(true);

        // The list starts from the attacking team's players and adds the defending team's; in a
        // tutorial the human player's MatchPlayer is also appended.
        if (m_attacking_team != null)
            m_players = m_attacking_team.GetAllPlayers();
        if (m_defending_team != null)
            m_players.AddRange(m_defending_team.GetAllPlayers());

        if (m_is_tutorial && m_human_player != null)
            m_players.Add(m_human_player.MatchPlayer);

        foreach (var player in m_players)
        {
            player.SetColliders(false);
        }

        if (m_human_player != null)
        {
            // The head camera is reset and the body is drawn headless before the camera manager
            // switches to that camera for the first-person view.
            m_human_player.MatchPlayer.ResetHeadCamera();
            m_human_player.MatchPlayer.SetPlayerVisiblity(PLAYER_VISIBILITY.HEADLESS);
            CameraManager.SetPlayerCameraReference(m_human_player.MatchPlayer.HeadCamera);
            CameraManager.SwitchCamera(CameraType.FirstPersonPlayer);
        }

		// Records the device name, chance name and local time; ChanceFinished saves this record
		// through SaveCurrentActionInput.
		var user_action_data = new UserActionInput()
		{
		    m_userDeviceName = SystemInfo.deviceName,
		    m_matchChanceId = m_chance_name,
		    m_timeStamp = System.DateTime.Now.ToString()
		};

		GameData.InitCurrentActionInput(user_action_data);

		if (!m_debug_scene_mode)
            BackgroundMask.UnmaskBackground(1.0f);
		// Tutorials get a 0.1 second intro pause; other chances start their components at once.
		if (m_is_tutorial)
			StartCoroutine(StartChanceComponents(0.1f));
		else
			StartCoroutine(StartChanceComponents());
	}

    private System.Collections.IEnumerator StartChanceComponents(float start_intro_delay = 0)
    {
        foreach (var player in m_players)
        {
            player.SetStartState();
        }

        // If there is a countdown before the match chance starts then this is where it should occur
        if (start_intro_delay > 0)
        {
            // Update the players so they show their first frame and are ready for animated
            foreach (var player in m_players)
            {
                player.SetToFirstAnimFrame();
            }

            float timer = 0;
            while (timer < start_intro_delay)
            {
                timer += Time.deltaTime;
                yield return false;
            }
        }

        foreach (var player in m_players)
        {
            player.PlayPath();
        }

        // The tutorial's human player is activated only after every path has started.
        if (m_is_tutorial)
            m_human_player.MatchPlayer.gameObject.SetActive(true);
        m_ball_manager.Play();
		if (MatchChanceStarted != null)
			MatchChanceStarted.Invoke();

		PlayPlayerSounds();
    }

    private void PlayPlayerSounds()
    {
        // Both loops play at 0.5 volume until BallKicked stops them.
        MasterAudio.PlaySoundAndForget("Breathing", 0.5f);
        MasterAudio.PlaySoundAndForget("Heartbeat", 0.5f);
    }

    public void HideAllPlayersInScene()
    {
        // Also replaces m_players as a side effect, so later iterations see both full teams.
        m_players = m_attacking_team.GetAllPlayers();
        m_players.AddRange(m_defending_team.GetAllPlayers());
        foreach (var player in m_players)
        {
            player.GameObject.SetActive(false);
        }
        m_goalkeeper.SetActive(false);
    }
	#endregion

	#region Saving & Loading
	public void ImportMatchChance(JSONObject json_data, JSONObject json_debug_data = null)
	{
        // SetHumanPlayer(null) only clears the human flag on the current player; the field keeps
        // its old value until an imported player matches the hash.
        SetSupportingPlayer(null);
        SetHumanPlayer(null);
        m_ball_manager.ImportData(json_data[BALL_MANAGER_DATA_KEY]);
        // A missing goalie_data section imports an empty object.
        m_goalkeeper.ImportData(json_data.Has("goalie_data") ? json_data["goalie_data"].Obj : new JSONObject());
        HideAllPlayersInScene();
        m_chance_name = json_data["chance_name"].Str;

        // The default of -1 means that when the key is absent, a player is only picked if it
        // carries that same hash.
        int human_player_hash = -1;
        int supporting_player_hash = -1;
        if (json_data.ContainsKey("human_player_hash"))
            human_player_hash = (int)json_data["human_player_hash"].Number;
        if (json_data.ContainsKey("supporting_player_hash"))
            supporting_player_hash = (int)json_data["supporting_player_hash"].Number;

        if (json_data.Has("is_tutorial"))
        {
            m_is_crowd_disabled = true;
            CrowdSoundManager.isMute = true;
        }
        else
        {
            m_is_crowd_disabled = false;
            CrowdSoundManager.isMute = false;
        }

        // Only attacking players can become the human or supporting player; the callback runs per
        // player, so if two players share a hash the last one imported wins.
        m_attacking_team.ImportData(json_data["attacking_team_players"], m_transform, "A_", (JSONObject player_data, PlayerData new_player_data) => 
        {
            if (player_data.ContainsKey("player_hash") && (int) player_data["player_hash"].Number == human_player_hash)
            {
                SetHumanPlayer(new_player_data);
            }

            if (player_data.ContainsKey("player_hash") && (int) player_data["player_hash"].Number == supporting_player_hash)
            {
                SetSupportingPlayer(new_player_data);
            }

        });
        m_defending_team.ImportData(json_data["defending_team_players"], m_transform, "D_");

        // After import the player list covers both teams, and the keeper is set idle and shown
        // before MatchChanceLoaded fires.
        m_players = m_attacking_team.GetAllPlayers();
        m_players.AddRange(m_defending_team.GetAllPlayers());       
        m_goalkeeper.SetIdle();
        m_goalkeeper.SetActive(true);
        if (MatchChanceLoaded != null)
            MatchChanceLoaded.Invoke();
    }

    /// <summary>
    /// Reads m_human_player.MatchPlayer before checking anything, so the field must already hold a
    /// PlayerData.
    /// </summary>
    public void SetHumanPlayer(PlayerData player)
    {
        if (m_human_player.MatchPlayer != null)
            m_human_player.MatchPlayer.SetAsHumanPlayer(false);

        if (player != null)
            m_human_player = player;
    }

    public void SetSupportingPlayer(PlayerData player)
    {
        m_supporting_player = player;
    }

    public void ClearSupportingPlayer(PlayerData player)
    {

        // Clears the supporting player only when the given player is the current one; passing
        // another player or null leaves it unchanged.
        if (player != null && m_supporting_player == player)
        {
            m_supporting_player = null;
        }
    }
	#endregion

	#region Match Event Processing
	private void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, object[] args)
	{
		if (matchEvent == MatchStateController.MatchEvent.MatchChance)
		{
			StartCoroutine(ProcessMatchChanceEvent());
		}
	}

	private System.Collections.IEnumerator ProcessMatchChanceEvent()
	{
        // Throws at once if the previous chance has not finished; otherwise it masks the
        // background over 0.2 seconds, waits that long and starts the chance.
        while (!m_is_ready_to_play)
        {
            //This should only happen if the game has skipped back to HALF TIME or some place similar where the match chance ui sequence resets before the match chance sequence is over
            throw new UnityException("MatchChanceManager WARNING:  match chances happened too close together, forced wait untill end of scene before starting the next chance");
        }

        BackgroundMask.MaskBackground(0.2f);
        yield return new WaitForSeconds(0.2f);
        PlayChance();
	}
	#endregion

	private void BallStopped()
    {
        // Starts ChanceFinished only if this chance has not already finished.
        if (!m_chance_finished)
        {
            StartCoroutine(ChanceFinished());
        }
    }

    private void BallKicked()
    {
        m_shot_taken = true;
        MasterAudio.StopAllOfSound("Breathing");
        MasterAudio.StopAllOfSound("Heartbeat");
    }

    private void BallOffParabola()
    {
        if (m_shot_taken && !m_goal_scored)
            StartCoroutine(CheckBallToGoalTrajectory());
    }

    private System.Collections.IEnumerator CheckBallToGoalTrajectory()
    {
        //Wait a physics step just to make sure that the velocity and angular velocity has been applied in full.
        yield return false;
        Vector3 ball_to_goal_dir_vec = GameData.GOAL_CENTER_BASE - FlickControlSystemTom.Ball.m_transform_reference.position;
        float dot_product_val = Vector3.Dot(FlickControlSystemTom.Ball.CachedRigidBody.velocity, ball_to_goal_dir_vec);
        // A negative dot product means the ball is moving away from the goal; for example, with
        // the ball at z 10, the goal at z 20 and velocity z -3, the dot is -30, so the chance ends
        // after 0.5 seconds with the faster fade.
        if (dot_product_val < 0)
        {
            StartCoroutine(ChanceFinished(0.5f, true));
        }
    }

    public void GoalScored()
    {
        // m_is_ready_to_play is true only between chances, so such a goal is only logged.
        if (m_is_ready_to_play)
        {
            Debug.LogWarning("MatchChanceManager - Goal scored whilst match chance wasn't running!");
            return;
        }
        if (!m_goal_scored)
        {
            m_goal_scored = true;
            if (!m_is_crowd_disabled)
                MasterAudio.PlaySoundAndForget("CrowdCheering");
            // A zero-delay finish sets m_chance_finished at once, so a delayed finish already
            // started by the trajectory check returns after its wait.
            if (!m_chance_finished)
            {
                StartCoroutine(ChanceFinished());
            }
            if (GoalScoredEvent != null)
                GoalScoredEvent.Invoke();

            foreach (var player in m_defending_team.GetAllPlayers())
            {
                player.StartGoalConcededReaction();
            }
            foreach (var player in m_attacking_team.GetAllPlayers())
            {
                player.StartGoalScoredReaction(Vector3.zero);
            }
        }
    }

    public System.Collections.IEnumerator ChanceFinished(float delay = 0, bool speed_exit = false)
    {
        // Checked again after the delay because another finish may have run in the meantime.
        if (m_chance_finished)
            yield break;

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
            if (m_chance_finished)
                yield break;
        }

        m_chance_finished = true;

		// The overlay camera is turned off only outside debug mode and tutorials.
		if (!GameData.IsDebugMode && !m_is_tutorial)
			m_overlayCamera.enabled = false;

        if (!m_goal_scored)
        {
            if (!m_is_crowd_disabled)
                MasterAudio.PlaySoundAndForget("CrowdBooing");
            foreach (var player in m_defending_team.GetAllPlayers())
            {
                player.StartGoalMissedReaction(Vector3.zero);
            }
            foreach (var player in m_attacking_team.GetAllPlayers())
            {
                player.StartGoalMissedReaction(Vector3.zero);
            }
        }

        // The fade to black runs only outside tutorials, and in debug mode only when match
        // sequencing is simulated; it takes 1 second on a speed exit and 2 otherwise, and the
        // coroutine waits until the mask is fully opaque.
        if (!GameData.IsDebugMode || m_simulate_match_sequencing)
        {
            if (!m_is_tutorial)
            {
                BackgroundMask.MaskBackground(speed_exit ? 1.0f : 2.0f);
                while (BackgroundMask.Opacity < 1.0f)
                    yield return null;
            }
        }

        Debug.LogWarning("CHANCE FINISHED - GOAL SCORE:" + m_goal_scored);

        if (!GameData.IsDebugMode || m_simulate_match_sequencing)
        {
            if (!m_is_tutorial)
            {
                // Players are hidden only behind the finished mask, under the same conditions as
                // the fade.
                HideAllPlayersInScene();
            }
        }

        if (MatchChanceFinished != null)
            MatchChanceFinished(m_goal_scored);

        // Ready is restored only at the very end, so a match chance event that arrives during the
        // fade still throws.
        m_is_ready_to_play = true;
		GameData.SaveCurrentActionInput();
    }

    /// <summary>
    /// Per-chance flags only; Unity also calls a method with this name in the editor when the
    /// component is added or reset.
    /// </summary>
    private void Reset()
    {
        m_goal_scored = false;
        m_chance_finished = false;
        m_shot_taken = false;
    }
}
