/*
 * Drives a goalkeeper: while the ball is in play it shuffles along an arc in front of the goal
 * toward the ball, and when the ball's BallKicked event fires it scores each predicted ball path
 * point against every save option to pick a dive or catch. OnGoalShot fills the shared plan fields
 * (m_current_anim, m_current_save, m_ball_hit_time, m_anim_start_time, target position and the two
 * speed handicaps), and LateUpdate reads them in a GOALIE_STATE machine: tracking, save
 * positioning, save action, then get-up, clearance throw or post-save reaction. Reset must run
 * before each shot to restore flags, colliders and the reaction delay. Skill level feeds shuffle
 * speed, animation speed, flex ranges and reaction delay.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Boomlagoon.JSON;


/// <summary>
/// Exposes itself as a static singleton through m_instance, which the most recent Awake overwrites.
/// </summary>
public class Goalie : MonoBehaviour , IEditorPositionCheckable {
	
	/// <summary>
	/// Chooses how SetToStartPosition places the goalie: AUTO_PLACING puts it on the tracking arc
	/// facing the ball, CUSTOM_POSITION uses m_customStartPosition and m_customStartRotation.
	/// </summary>
	public enum GK_START_POSITION_MODE
	{
		AUTO_PLACING,
		CUSTOM_POSITION
	}
	
	/// <summary>
	/// Clip names passed to Animation.CrossFade and used as indexers on the Animation component.
	/// For left dives the get-up ids get "_m" appended, so both variants must exist on the model.
	/// </summary>
	private const string m_directingAnimId = "directing";
	private const string m_celebrating1AnimId = "reaction_celebrate_1";
	private const string m_celebrating2AnimId = "reaction_celebrate_2";
	private const string m_angryAnimId = "pissed_01";
	private const string m_celebrationAnimId = "cheer_2_arms_above_head";
	private const string m_idleAlertAnimId = "idle_alert";
	private const string m_clearanceThrowAnimId = "overHand_throw_01";
	private const string m_protest1AnimId = "reaction_protest_no_01";
	private const string m_protest2AnimId = "reaction_protest_no_02";
	private const string m_nooooooAnimId = "reaction_noooooo";
	private const string m_sadWalkAnimId = "reaction_sad_walk";
	private const string m_getUpQuicklyAnimId = "getUp-quickly";
	private const string m_getUpAnimId = "getUp-normal";
	private const string m_getUpCatchAnimId = "getUp-catch";

	/// <summary>
	/// Both hand pads (each shifted by m_handBallCatchOffset) must be closer to the ball than this
	/// distance for the proximity catch in SAVE_ACTION.
	/// </summary>
	[SerializeField] private float m_handBallCatchRadius = 0.1f;
	private float m_handBallCatchOffset_gizmoscale = 0.11f;
	/// <summary>
	/// Exposed in the inspector; the shown code here does not read it.
	/// </summary>
	public float m_ball_catch_hand_radius = 0.5f;
	/// <summary>
	/// Centre of the tracking arc; CalculateTrackingPosition places the goalie
	/// m_covering_distance_offset from it, toward the ball.
	/// </summary>
	public Vector3 m_goal_covering_base_point = new Vector3(53.80f, 0.0f,0.0f);
	public float m_covering_distance_offset = 1f;
	public Vector3 m_goalie_save_sphere_center = new Vector3(53.80f, 0.0f, 0.0f);
	public float m_goalie_save_sphere_radius = 3.0f;
	public float m_reached_save_target_radius = 0.1f;
	/// <summary>
	/// Distance to the dive start point under which the goalie stops shuffling; OnGoalShot also
	/// subtracts it from the walk distance when timing the save.
	/// </summary>
	public float WITHIN_RANGE_OF_DIVE_ACTION_OFFSET = 0.1f;
	public float m_max_dive_overrun_time = 0.1f;
	public float m_save_sphere_collision_accuracy_threshold = 0.01f;
	private const float SHUFFLE_ANIMATION_SPEED_BALL_TRACKING = 0.5f;
	private const float SHUFFLE_ANIMATION_SPEED_DIVE_POSITIONING = 2.0f;
	/// <summary>
	/// ShuffleSpeed lerps between these two by SkillProgress; for example skill 50 gives 0.5 + 0.5
	/// * (4.0 - 0.5) = 2.25 units per second.
	/// </summary>
	public float m_min_shuffle_speed = 0.5f;
	public float m_max_shuffle_speed = 4.0f;
	private Transform m_bipTransform;
	
	/// <summary>
	/// Throw impulse in the goalie's local frame: it is rotated by the root rotation and applied
	/// with m_goalie_throw_ball_force_mode when the clearance throw reaches its release time.
	/// </summary>
	public Vector3 m_goalie_throw_ball_force = new Vector3(-10,3,0);
	/// <summary>
	/// Clearance throw animation time, in seconds, at which the ball stops being pinned to the hand
	/// and is thrown.
	/// </summary>
	private const float BALL_THROW_ANIM_BALL_RELEASE_TIME = 1.47f;

	/// <summary>
	/// Divisor that turns m_skill_level into a 0..1 progress value; SetSkill clamps to it.
	/// </summary>
	public const int MAX_SKILL_LEVEL = 100;

	[SerializeField] private GameObject m_gameObject;
	
	public SoccerBall m_ball;

	public Transform m_goalie_covering_sphere;
	public Transform m_goalie_save_sphere;
	public bool m_debug_goalie_spheres;

	[SerializeField] private PlayerModelReferences m_model_references;
	[SerializeField] private GoalieShuffleControl m_shuffle_anim_controller;
	[SerializeField] private BallManager m_ball_manager;
 
	public float m_skill_level = 0;
	
	public ForceMode m_goalie_throw_ball_force_mode;
	

	/// <summary>
	/// World points that OnBallCollision aims the ball at for BASIC_DEFLECTION saves, the right or
	/// left one chosen by the save's DivingRight.
	/// </summary>
	public Vector3 m_ball_basic_deflection_target_left;
	public Vector3 m_ball_basic_deflection_target_right;
	
	/// <summary>
	/// Same as the basic targets but used for POSTS_DEFLECTION saves.
	/// </summary>
	public Vector3 m_ball_posts_deflection_target_left;
	public Vector3 m_ball_posts_deflection_target_right;
	
	/// <summary>
	/// Only x and y are read: x sets the plane where the ball's horizontal path is extended to, y
	/// the height it is redirected to.
	/// </summary>
	public Vector3 m_ball_deflection_target_over_bar;

	public GK_START_POSITION_MODE m_start_position_mode = GK_START_POSITION_MODE.AUTO_PLACING;
	public Vector3 m_customStartPosition;
	public Vector3 m_customStartRotation;
	
	/// <summary>
	/// Every save option of every animation here is a candidate in OnGoalShot; SaveOptionList
	/// stores indices into this list, and cache mode uses element [0] and its first option, so it
	/// must not be empty then.
	/// </summary>
	[HideInInspector][SerializeField] private List<GoalieAnimation> m_goalie_animations;

	/// <summary>
	/// Passed to the ball's GetPathPointsPreceedingTime; each returned path point is evaluated as a
	/// separate candidate save target.
	/// </summary>
	public float ball_path_analysis_window_distance = 2.0f;
	public float ball_path_analysis_start_offset_distance = 0.5f;
	public int num_ball_path_points_analysed = 10;

	/// <summary>
	/// When false, Reset sets the idle pose instead of shuffling, and LateUpdate tracking only
	/// moves the goalie once the player has kicked the ball.
	/// </summary>
	public bool m_trackBallInPlay = true;
	
	/// <summary>
	/// Key is a time offset that OnGoalShot adds to Time.time, value is the ball position at that
	/// time.
	/// </summary>
	private List<KeyValuePair<float,Vector3>> ball_path_position_data = new List<KeyValuePair<float, Vector3>>();
	
	/// <summary>
	/// Root transform that all goalie movement and rotation is applied to; CachedTransform returns
	/// it.
	/// </summary>
	[SerializeField] private Transform m_tranform;

	/// <summary>
	/// Local offset, rotated by a hand pad's rotation and added to its position, giving the point
	/// where a caught ball is held.
	/// </summary>
	[SerializeField] private Vector3 m_handBallCatchOffset;
	[SerializeField] private Texture m_kitTexture;

	private static Goalie m_instance;
	public static Goalie Instance { get { return m_instance; } }
	
	public bool HasModelLoaded { get { return m_model_references != null; } }
	public GameObject ModelBaseGameObject { get { return m_model_references != null ? m_model_references.m_model_base_gameobject : null; } }
	public GOALIE_STATE GoalieState	{ get {	return m_goalie_state; } }
	public Transform CachedTransform { get { return m_tranform; } }

	/// <summary>
	/// Candidate path point currently being evaluated, and after OnGoalShot the point chosen for
	/// the save.
	/// </summary>
	Vector3 m_ball_shot_target;
	/// <summary>
	/// Ground projection (y = 0) of m_ball_shot_target; dive start positions and dive side are
	/// computed from it.
	/// </summary>
	Vector3 m_ball_shot_target_base;
	/// <summary>
	/// Horizontal direction from the candidate point toward the ball's final target, used by the
	/// BALL_DIR_OFFSET angle restriction.
	/// </summary>
	Vector3 m_ball_approach_dir_vec;
	GoalieAnimation m_current_anim;
	GoalieAnimSettingsBase m_current_save;
	/// <summary>
	/// Dive start time and rotation are the lerp origin for turning the goalie over
	/// TotalTimeToExecute during SAVE_ACTION.
	/// </summary>
	float m_dive_start_time;
	/// <summary>
	/// Absolute game time at which the ball reaches the chosen point, already reduced by the cached
	/// reaction delay.
	/// </summary>
	float m_ball_hit_time;
	Quaternion m_dive_start_rotation;
	
	/// <summary>
	/// Multiplier on ShuffleSpeed while moving; OnGoalShot lowers it when there is spare time and
	/// Reset sets it back to 1.
	/// </summary>
	private float m_shuffle_speed_handicap = 1.0f;
	/// <summary>
	/// Multiplier on the save animation speed so a save with time to spare plays slower; Reset sets
	/// it back to 1.
	/// </summary>
	private float m_save_anim_speed_handicap = 1.0f;
	/// <summary>
	/// Seconds since the planned animation start; zero or more means the dive must begin now.
	/// </summary>
	private float time_overlap;
	Vector3 target_dive_start_point;
	
	Vector3 m_target_goalie_position;
	Quaternion m_target_goalie_rotation;

	/// <summary>
	/// Read each LateUpdate to pick the behaviour branch; states without a branch (such as IDLE)
	/// leave only the head look-at running.
	/// </summary>
	GOALIE_STATE m_goalie_state;

	float walk_distance_from_target;
	bool move_goalie;

	AnimationState m_current_animation_state;

	/// <summary>
	/// Makes CatchBall run once per shot; Reset clears it.
	/// </summary>
	bool m_ball_caught = false;
	
	/// <summary>
	/// Lerp factor that moves a caught ball toward the hand; it grows by
	/// m_ball_caught_lerp_inc_rate each frame and Reset starts it at that rate.
	/// </summary>
	float m_ball_caught_pos_lerp_progress = 0.1f;
	[SerializeField] private float m_ball_caught_lerp_inc_rate = 0.1f;

	/// <summary>
	/// Reused buffer of (animation, option) index pairs that pass the height filter for one path
	/// point.
	/// </summary>
	SaveOptionList m_save_option_list;
	/// <summary>
	/// Absolute time at which the save animation must start so its contact frame coincides with
	/// m_ball_hit_time.
	/// </summary>
	float m_anim_start_time;
	/// <summary>
	/// True when the chosen save reaches the ball by timing alone; LateUpdate then forces the catch
	/// or deflection at m_ball_hit_time instead of waiting for body triggers.
	/// </summary>
	bool m_save_in_range = false;
	
	public bool CatchingBall {
		get { return m_current_save != null && m_current_save.m_ball_catch; }
	}

	Vector2 current_flex_offset;

	float m_chosen_horizontal_flex;
	float m_chosen_vertical_flex;

	/// <summary>
	/// Ball simulation time at which a predictive collision ended, so a trigger at that same time
	/// is ignored; -1 means none.
	/// </summary>
	float m_predictive_collision_ended_ball_sim_time = -1;
	/// <summary>
	/// Ensures the body-trigger deflection runs at most once per shot; Reset clears it.
	/// </summary>
	bool m_ball_collision_detected = false;
	
	public Vector3 m_ball_look_at_offset = new Vector3(0,1,0);

	/// <summary>
	/// Smoothed head forward in the goalie's local space; it eases 10% per frame toward the true
	/// look direction.
	/// </summary>
	Vector3 m_current_head_forward = Vector3.forward;
	Vector3 m_head_look_direction;
	/// <summary>
	/// Per-axis bounds for the head forward vector before it is turned into a rotation, limiting
	/// how far the head can turn or tilt.
	/// </summary>
	static Vector3 m_head_rotation_min = new Vector3(-0.45f,-0.30f,0.2f);
	static Vector3 m_head_rotation_max = new Vector3(0.45f,0.30f,1);

	/// <summary>
	/// Target the head looks at (the ball after SetupGoalie); set to null to stop head tracking.
	/// </summary>
	[NonSerialized] protected Transform m_look_at_transform;
	Quaternion m_head_look_rotation;

	public AnimationCurve reaction_delay_curve;

	/// <summary>
	/// Cached delay is subtracted from every candidate hit time; the temp copy is the pending delay
	/// before the first analysis and is zeroed once ReactionDelay has waited it out.
	/// </summary>
	private float m_reaction_delay_cached = 0.4f;
	private float m_reaction_delay_temp = 0.4f;
	/// <summary>
	/// Reset overwrites both with config values when ConfigData is initialized and then derives the
	/// cached delay from them.
	/// </summary>
	public float reaction_delay_base = 0.4f;
	public float reaction_delay_exponent = 2f;

	/// <summary>
	/// Time.time of the previous SAVE_ACTION frame, so the hit moment is detected on exactly the
	/// frame that crosses m_ball_hit_time.
	/// </summary>
	private float old_time;
	
	/// <summary>
	/// Skill as 0..1; for example 150 clamps to 1 and a negative level clamps to 0.
	/// </summary>
	public float SkillProgress {
		get {
			return Mathf.Clamp(m_skill_level / MAX_SKILL_LEVEL, 0, 1);
		}
	}

	public float ShuffleSpeed {
		get {
			return Mathf.Lerp(m_min_shuffle_speed, m_max_shuffle_speed, SkillProgress);
		}
	}
	
	/// <summary>
	/// Set by onBallInGoal and cleared by Reset and OnGoalShot; MatchChanceManager's flag takes
	/// priority when that manager exists.
	/// </summary>
	public bool m_is_ball_in_goal = false;
	
	void Awake()
	{
		m_instance = this;
	}
	
	public void SetActive(bool b)
	{
		m_gameObject.SetActive(b);
	}
	
	/// <summary>
	/// LateUpdate has no IDLE branch, so the goalie stops moving and only the head look-at keeps
	/// running.
	/// </summary>
	public void SetIdle()
	{
		m_goalie_state = GOALIE_STATE.IDLE;
	}
	
	public void OnEditorPositionChanged()
	{

	}
	
	/// <summary>
	/// Takes the skill from the passive team's first match day player, then builds the option
	/// buffer and precomputes every save option for that skill before wiring up the ball and the
	/// model.
	/// </summary>
	void Start () {
		if (TeamManager.IsInitialized && TeamManager.PassiveTeam != null)
			m_skill_level = TeamManager.PassiveTeam.GetPlayerSkillWithModifiers( TeamManager.PassiveTeam.MatchDayPlayers[0]);
		
		m_save_option_list = new SaveOptionList(m_goalie_animations);

		foreach (GoalieAnimation goalie_animation in m_goalie_animations)
		{
			foreach (GoalieAnimSettingsBase anim_settings in goalie_animation.m_save_options)
				anim_settings.PrecalculateVariables(goalie_animation, m_skill_level);
		}
		
		SetupGoalie();
		
		if (m_model_references != null)
			SetModelReference(m_model_references);
		else 
		{
			// Without an assigned model, only debug mode loads one, with an empty player id;
			// otherwise the goalie runs with no model.
			if (GameData.IsDebugMode)
				SetModelReference(PlayerManager.LoadMatchPlayer(string.Empty));
		}
	}
	
	/// <summary>
	/// Builds one new material per body renderer from its first material (the instance material in
	/// play mode, the shared one in the editor), so the shared asset is not altered. Each gets the
	/// kit texture, the kit number texture for number 1 and the given colour, then the renderer is
	/// set to that material plus the skin material.
	/// </summary>
	public void SetupKit(Color numberColour)
	{
		SkinnedMeshRenderer[] meshRenderers = m_model_references.m_body_mesh_renderers;
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			Material mat = new Material(Application.isPlaying ? meshRenderers[i].materials[0] : meshRenderers[i].sharedMaterials[0]);
			mat.SetTexture("_MainTex", m_kitTexture);
			mat.SetTexture("_Number", KitManager.LoadKitNumber(1));
			mat.SetColor("_NumberC", numberColour);
			
			meshRenderers[i].materials = new[] { mat, m_model_references.m_skin_material_reference };
		}

	}
	
	/// <summary>
	/// Clamps to 0..MAX_SKILL_LEVEL and recomputes each option's precalculated values; the reaction
	/// delay only picks up the new skill at the next Reset.
	/// </summary>
	public void SetSkill(float skill_level)
	{
		m_skill_level = Mathf.Clamp(skill_level,0,MAX_SKILL_LEVEL);
		
		foreach (GoalieAnimation goalie_animation in m_goalie_animations)
		{
			foreach (GoalieAnimSettingsBase anim_settings in goalie_animation.m_save_options)
				anim_settings.PrecalculateVariables(goalie_animation, m_skill_level);
		}
	}
	
	/// <summary>
	/// Parents the model under the goalie root with identity local transform, hooks its body
	/// trigger, enables colliders and gloves, caches the "Bip" child for SetAtBipPosition and hands
	/// the Animation component to the shuffle controller.
	/// </summary>
	public void SetModelReference(PlayerModelReferences model_reference)
	{
		model_reference.m_model_base_transform.parent = CachedTransform;
		model_reference.m_model_base_transform.localPosition = Vector3.zero;
		model_reference.m_model_base_transform.localRotation = Quaternion.Euler(Vector3.zero);
		model_reference.m_model_base_transform.localScale = Vector3.one;
		
		m_model_references = model_reference;
		
		m_model_references.OnBodyTriggerEnter += OnBodyTriggerEnter;
		
		m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.COLLIDER);

		m_model_references.m_goalie_gloves.SetActive(true);

		// FindChild searches only direct children of the model base, so "Bip" must sit directly
		// under it.
		m_bipTransform = m_model_references.m_model_base_transform.FindChild("Bip").transform;
		
		m_shuffle_anim_controller.SetAnimationReference(m_model_references.m_animation);
	}
	
	/// <summary>
	/// Only the ball's trigger matters. The first trigger during a predictive collision just ends
	/// that mode and records the simulation time; a later trigger at a different simulation time,
	/// before any collision this shot, deflects the ball and tells MatchChanceManager to finish the
	/// chance after 0.5 seconds.
	/// </summary>
	void OnBodyTriggerEnter(Collider c)
	{
		if (c.gameObject.Equals(m_ball.gameObject))
		{
			if (m_ball.IsPredictiveCollisioning)
			{
				m_ball.IsPredictiveCollisioning = false;

				// Set the time this predictive collision ended. Solves problem where you would run into ball rigidbody after it has finished simulation
				m_predictive_collision_ended_ball_sim_time = m_ball.CurrentSimulationTime;
			}
			else if (m_ball.CurrentSimulationTime != m_predictive_collision_ended_ball_sim_time && !m_ball_collision_detected)
			{
				m_ball_collision_detected = true;
				OnBallCollision(false);
				
				if (MatchChanceManager.Instance != null)
				{
					StartCoroutine(MatchChanceManager.Instance.ChanceFinished(0.5f, true));
				}
			}


		}
	}
	
	/// <summary>
	/// Redirects the ball after a body or timed contact: the direction comes from the current
	/// save's deflection type and DivingRight, the strength from the ball's current speed.
	/// </summary>
	void OnBallCollision(bool is_a_hand)
	{
		#region PROBLEM
		Vector3 target = Vector3.zero;
		
		if (m_current_save.m_deflection_type == DEFLECTION_TYPE.POSTS_DEFLECTION)
		{
			target = ((m_current_save.DivingRight ? m_ball_posts_deflection_target_right : m_ball_posts_deflection_target_left) - m_ball.m_transform_reference.position).normalized;
		}
		else if (m_current_save.m_deflection_type == DEFLECTION_TYPE.BASIC_DEFLECTION)
		{
			target = ((m_current_save.DivingRight ? m_ball_basic_deflection_target_right : m_ball_basic_deflection_target_left) - m_ball.m_transform_reference.position).normalized;
		}
		else // Over the bar
		{
			// Extends the ball's horizontal path to the x plane of the over-bar target. For
			// example, ball at x 50 moving (0.8, 0, 0.6) toward target x 54 gives distance 5 and a
			// crossing point 4 further in x and 3 in z, with its height raised to the target's y.
			Vector3 direction = m_ball.GetDirection();
			direction.y = 0;
			float distance = (m_ball_deflection_target_over_bar.x - m_ball.m_transform_reference.position.x) / direction.x;

			Vector3 estimated_ball_goal_cross_point = m_ball.m_transform_reference.position + direction * distance;
			estimated_ball_goal_cross_point.y = m_ball_deflection_target_over_bar.y;

			target = (estimated_ball_goal_cross_point - m_ball.m_transform_reference.position).normalized;
		}

		// Impulse size is one third of the ball speed; a ball at 24 units per second gets an
		// impulse of 8 along the chosen direction.
		target *= (m_ball.GetCurrentSpeed() / 3);
		
		m_ball.StopFollowing();
		
		// Velocity is zeroed first so the resulting motion comes from the impulse alone, not from
		// the incoming shot.
		m_ball.CachedRigidBody.velocity = Vector3.zero;
		m_ball.CachedRigidBody.AddForce(target, ForceMode.Impulse);

		// Body colliders are turned off so the ball cannot touch the goalie a second time on its
		// way out.
		if (HasModelLoaded)
			m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.DISABLED);

		#endregion

		// Plays at volume 0.4 with a random pitch between 0.8 and 1.2.
		MasterAudio.PlaySound3DAtVector3AndForget("ImpactHumanBody", Instance.m_ball.m_transform_reference.position, 0.4f, (UnityEngine.Random.value * (1.2f - 0.8f) + 0.8f), 0, null);
	}

	/// <summary>
	/// Finds the ball in order: already assigned, from the ball manager, then any SoccerBall in the
	/// scene; when one is found, OnGoalShot is tied to its kick and the head looks at it.
	/// </summary>
	public void SetupGoalie()
	{
		if (m_ball == null && m_ball_manager)
		{
			m_ball = m_ball_manager.GetBall();
		}

		if (m_ball == null)
			m_ball = FindObjectOfType<SoccerBall>();

		if (m_ball != null)
		{
			// Ensure we don't add this twice
			m_ball.BallKicked -= OnGoalShot;
			m_ball.BallKicked += OnGoalShot;

			m_look_at_transform = m_ball.m_transform_reference;
		}
	}

	/// <summary>
	/// Takes the delegate by ref so the subscription lands in the caller's own event field rather
	/// than a copy.
	/// </summary>
	public void AddResetCallbackEvent(ref Action event_call)
	{
		event_call += Reset;
	}

	/// <summary>
	/// Places the goalie on the tracking arc at once instead of shuffling there over several
	/// frames.
	/// </summary>
	public void SnapToOptimalTrackingPosition()
	{
		CalculateTrackingPosition(m_ball.m_transform_reference.position);
		m_tranform.position = m_target_goalie_position;
		m_tranform.rotation = m_target_goalie_rotation;
	}

	public void SetToStartPosition()
	{
		// Auto placing uses the ball manager's transform when there is one, otherwise the ball
		// itself.
		if (m_start_position_mode == GK_START_POSITION_MODE.AUTO_PLACING)
			CalculateTrackingPosition(m_ball_manager != null ? m_ball_manager.Transform.position : m_ball.m_transform_reference.position);
		else
		{
			m_target_goalie_position = m_customStartPosition;
			m_target_goalie_rotation = Quaternion.Euler(m_customStartRotation);
		}

		m_tranform.position = m_target_goalie_position;
		m_tranform.rotation = m_target_goalie_rotation;
	}
	
	/// <summary>
	/// Runs the analysis with the cache-mode flag set, at once even if a reaction delay is
	/// pending.
	/// </summary>
	public void MethodCacheOnGoalShot()
	{
		// While this flag is set OnGoalShot skips the reaction delay, never rejects a path point
		// for having no options, skips the backline and best-option bookkeeping, forces the first
		// option and leaves state and colliders untouched.
		GameData.IS_METHOD_CACHE_MODE = true;

		if (m_save_option_list == null)
			m_save_option_list = new SaveOptionList(m_goalie_animations);
			
		OnGoalShot();
		
		GameData.IS_METHOD_CACHE_MODE = false;
	}
	
	// Emulates a certain amount of humanesque reaction delay
	IEnumerator ReactionDelay()
	{
		// One frame's deltaTime is taken off the wait and the result floored at 0; a 0.49 second
		// delay at 0.016 per frame waits 0.474 seconds.
		float waitTime = m_reaction_delay_temp - Time.deltaTime;
		
		if (waitTime < 0.0f)
			waitTime = 0.0f;
		
		yield return new WaitForSeconds(waitTime);
		// Zeroing the pending delay makes the next OnGoalShot run the analysis instead of starting
		// another coroutine.
		m_reaction_delay_temp = 0.0f;
		

		
		OnGoalShot();
		
		yield return null;
	}
	
	void OnGoalShot()
	{
		// The first kick after a reset is deferred through ReactionDelay and comes back here once
		// the delay has run. A cache pass runs at once and leaves the delay pending.
		if (m_reaction_delay_temp > 0.0f && !GameData.IS_METHOD_CACHE_MODE)
		{
			StartCoroutine (ReactionDelay());
			return;
		}
		
		Debug.Log("OnGoalShot");
		// Clears the previous plan so a shot with no valid save leaves m_current_anim null and
		// falls back to tracking.
		m_current_anim = null;
		m_current_save = null;
		m_is_ball_in_goal = false;


		// If we are starting our analysis with an offset along the ball path, we need to 
		// move the HitTime earlier, depending on this offest
		m_ball_hit_time = m_ball.HitTime;
		// The real final target is kept so the approach direction toward it can be measured from
		// each earlier path point.
		Vector3 actual_final_ball_target = m_ball.Target;
		m_ball_shot_target = m_ball.Target;
		
		ball_path_position_data.Clear();
		ball_path_position_data = m_ball.GetPathPointsPreceedingTime(m_ball_hit_time,ball_path_analysis_start_offset_distance, ball_path_analysis_window_distance, num_ball_path_points_analysed);

		// Starts at -100 so the first option that passes the backline check wins even with a
		// negative time margin; a later one must have a strictly larger InRangeValue.
		float best_in_range_val = -100.0f;
		Vector3 best_in_range_val_target = Vector3.zero;
		
		int total_iterations = 0;
		int best_option_iteration = 0;
		float best_save_hit_time = 0.0f;

		m_save_in_range = false;
		
		// Each path point is treated as if the goalie were saving the ball there, with its own hit
		// time.
		foreach (KeyValuePair<float, Vector3> path_data in ball_path_position_data)
		{
			m_ball_shot_target = path_data.Value;
			m_ball_hit_time = path_data.Key;
			
			m_ball_approach_dir_vec = (actual_final_ball_target - m_ball_shot_target).normalized;
			m_ball_approach_dir_vec.y = 0;
			
			// Converts the relative key into absolute time, then removes the reaction delay from
			// the time available: key 0.8 at Time.time 10 with a 0.3 delay gives 10.5.
			m_ball_hit_time = Time.time + m_ball_hit_time;
			m_ball_hit_time -= m_reaction_delay_cached;
			
			m_save_option_list.ResetList();

			// Keeps options whose height band, widened by the vertical flex reachable at the
			// option's execution time, contains the point. With band top 2.0, height 1.0 and flex
			// range (0.2, 0.3), heights from 0.8 to 2.3 pass.
			for (int i = 0; i < m_goalie_animations.Count; i++)
			{
				GoalieAnimation anim = m_goalie_animations[i];
				
				for (int j = 0; j < anim.m_save_options.Count; j++)
				{
					GoalieAnimSettingsBase anim_setting = anim.m_save_options[j];
					Vector2 flexibility_range = GetMinMaxDiveFlexOffset(anim, anim.m_start_time_offset + anim_setting.m_time_to_execute, m_skill_level, FLEX_DIRECTION.VERTICAL);
					
					if (m_ball_shot_target.y <= anim_setting.m_target_band_top_y + flexibility_range.y && m_ball_shot_target.y >= anim_setting.m_target_band_top_y - anim_setting.m_target_band_height - flexibility_range.x)
					{
						anim_setting.Index = j;
						m_save_option_list.AddSave(i, j);
					}
				}
			}
			
			// A point with no height-matching option is skipped outside cache mode.
			if (!GameData.IS_METHOD_CACHE_MODE && m_save_option_list.ListSize == 0)
			{
				total_iterations++;
			}
			else
			{
				int best_option_index = PickBestDiveOption(m_save_option_list);
				
				if (!GameData.IS_METHOD_CACHE_MODE)
				{
					GoalieAnimation temp_anim = m_save_option_list.GetAnimation(best_option_index);
					GoalieAnimSettingsBase temp_save = m_save_option_list.GetSaveSetup(best_option_index);

					// Casts from the dive start along the dive's end offset (x mirrored for left
					// dives, rotated by the dive yaw); any hit on the "goalie_obstacle" layer
					// within that length discards this path point.
					if (temp_anim.m_check_for_backline_collisions)
					{
						Vector3 temp_direction = new Vector3((temp_anim.m_backline_end_point.x + temp_save.HorizontalFlex) * (temp_save.DivingRight ? 1 : -1),0,temp_anim.m_backline_end_point.y);
						Ray temp_r = new Ray(temp_save.DiveStartPosition, Quaternion.Euler(0,-90 - temp_save.DiveRotationAngle, 0) * temp_direction);
						RaycastHit hit;

						if (Physics.Raycast(temp_r, out hit, temp_direction.magnitude, 1 << LayerMask.NameToLayer("goalie_obstacle")))
						{
							total_iterations++;
							continue;
						}
					}
					
					// Keeps the path point whose chosen option leaves the most spare time; ties
					// keep the earlier point.
					if (temp_save.InRangeValue > best_in_range_val)
					{
						m_current_anim = temp_anim;
						m_current_save = temp_save;
						m_save_in_range = m_current_save.m_in_range;
						best_in_range_val_target = m_ball_shot_target;
						best_option_iteration = total_iterations;
						// The same settings objects are overwritten while later points are scored,
						// so the winner's values are snapshotted here and restored after the loop.
						m_current_save.CachedSaveVariables();
						best_save_hit_time = m_ball_hit_time;
						
						best_in_range_val = m_current_save.InRangeValue;
					}
				}
				
				total_iterations++;
			}
		}
		

		

		// Cache mode has no chosen option, so the first one is forced to let the timing code below
		// run on real objects.
		if (GameData.IS_METHOD_CACHE_MODE)
		{
			m_current_anim		= m_goalie_animations[0];
			m_current_save	= m_current_anim.m_save_options [0];
		}
		else
		{
			// No path point produced a usable save, so the goalie goes back to tracking the ball.
			if (m_current_anim == null)
			{
				m_goalie_state = GOALIE_STATE.TRACKING_BALL_IN_PLAY;
				m_shuffle_anim_controller.EnableShuffling();
				return;
			}
		}
		
		m_ball_shot_target = best_in_range_val_target;
		m_ball_shot_target_base = m_ball_shot_target;
		m_ball_shot_target_base.y = 0;
		
		m_current_save.RestoreCachedVariables();
		m_ball_hit_time = best_save_hit_time;
		
		m_dive_start_time = Time.time;
		m_dive_start_rotation = m_tranform.rotation;

		// Target Location
		m_target_goalie_position = m_current_save.DiveStartPosition;
		
		// An in-range save is resolved by the timed check in LateUpdate, so colliders are turned
		// off; otherwise body triggers decide contact, with the hand colliders off for catch
		// saves.
		if (!GameData.IS_METHOD_CACHE_MODE)
		{
			if (m_save_in_range)
				m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.DISABLED);
			else 
			{
				// Also need to check if we are going to hit with a hand or a body
				m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.TRIGGER);
				m_model_references.m_right_hand_collider.enabled = !m_current_save.m_ball_catch;
				m_model_references.m_left_hand_collider.enabled = !m_current_save.m_ball_catch;
			}
		}
		// Time left before the hit, versus the save animation length at current skill and at skill
		// 0.
		float ball_hit_time_to_current_time = m_ball_hit_time - Time.time;

		float anim_duration = m_current_save.m_time_to_execute / m_current_anim.GetAnimSpeed(SkillProgress);
		float anim_duration_slowest = m_current_save.m_time_to_execute / m_current_anim.GetAnimSpeed(0);
		
		m_dive_start_time = Time.time;
		
		Vector3 		to_dive_start = m_target_goalie_position - m_tranform.position;
		float distance = to_dive_start.magnitude - WITHIN_RANGE_OF_DIVE_ACTION_OFFSET;
		float time_to_walk_at_full_speed = distance / (ShuffleSpeed * m_current_save.ShuffleSpeedFactor);
		
		// a = velocity b = dist
		// v = b/a a = b/v
		
		float limited_time = ball_hit_time_to_current_time - time_to_walk_at_full_speed;

		float current_time_to_execute = limited_time;
		
		m_shuffle_speed_handicap = m_current_save.ShuffleSpeedFactor;
		
		// The time left after walking is clamped between the two animation lengths. With time to
		// execute 1.0, speed 1.25 at current skill and 1.0 at skill 0, the lengths are 0.8 and
		// 1.0; 2.0 seconds left and 0.5 spent walking gives 1.5, clamped to 1.0.
		if (limited_time > anim_duration_slowest)
		{
			current_time_to_execute = anim_duration_slowest;
		}
		else if (limited_time < anim_duration)
		{
			current_time_to_execute = anim_duration;
		}
		
		float handicapped_anim_time_to_execute = anim_duration;
		
		// The animation is slowed a quarter of the way toward the available time: Lerp(1.0, 0.8,
		// 0.25) = 0.95, speed 1/0.95 ≈ 1.053, so the handicap is 1.053 / 1.25 ≈ 0.84.
		if (current_time_to_execute != anim_duration)
		{
			handicapped_anim_time_to_execute = Mathf.Lerp(current_time_to_execute, anim_duration, 0.25f);
			float current_anim_speed = m_current_save.m_time_to_execute / handicapped_anim_time_to_execute;
			m_save_anim_speed_handicap = current_anim_speed / m_current_anim.GetAnimSpeed(SkillProgress);
		}


		// When the goalie could arrive early, shuffling is slowed to just cover the distance in
		// the time left plus 0.1. Distance 1.0 with 2.0 seconds left needs 0.6; at ShuffleSpeed
		// 2.25 and factor 1 the handicap becomes 0.6 / 2.25 ≈ 0.27.
		float new_ball_hit_time_to_current_time = m_ball_hit_time - Time.time - handicapped_anim_time_to_execute;
		float required_speed_shuffle = (distance) / new_ball_hit_time_to_current_time + 0.1f;
		
		if (required_speed_shuffle < ShuffleSpeed * m_current_save.ShuffleSpeedFactor)
		{
			m_shuffle_speed_handicap *= required_speed_shuffle / ShuffleSpeed;
		}


		if (!GameData.IS_METHOD_CACHE_MODE)
			m_goalie_state = GOALIE_STATE.SAVE_POSITIONING;
		
		// Start time is the hit time minus the real animation length; hit at 12.0 with time to
		// execute 1.0 at a speed of 1.25 * 0.84 ≈ 1.05 starts at about 11.05.
		m_anim_start_time = m_ball_hit_time - m_current_save.m_time_to_execute / (m_current_anim.GetAnimSpeed(SkillProgress) * m_save_anim_speed_handicap);
	}

	/// <summary>
	/// Returns false in every case; no shot analysis is consulted.
	/// </summary>
	public bool CanCurrentShotBeSaved()
	{
		return false;
	}

	/// <summary>
	/// Scores every listed option and returns its list index, or -1 for an empty list. If any
	/// option is in range, the in-range option needing the least reach wins, and low-priority dives
	/// are only accepted on a second pass. Otherwise options are ranked by the gap between the ball
	/// distance and the reach they use.
	/// </summary>
	int PickBestDiveOption(SaveOptionList goalie_anim_options)
	{
		int chosen_option_index = -1;
		bool in_range = false;
		List<KeyValuePair<float, int>> best_options_sorted = new List<KeyValuePair<float, int>>();
		List<KeyValuePair<float, int>> best_options_movement_sorted = new List<KeyValuePair<float, int>>();

		GoalieAnimSettingsBase temp_anim_setting;
		GoalieAnimation temp_anim;

		// This ground projection is also read by GoalieAnimInRangeTime, so it must be set before
		// the loop.
		m_ball_shot_target_base = new Vector3(m_ball_shot_target.x, 0, m_ball_shot_target.z);
		float distance_to_ball = (m_ball_shot_target_base - m_tranform.position).magnitude;
		
		for (int i = 0; i < goalie_anim_options.ListSize; i++)
		{
			temp_anim = goalie_anim_options.GetAnimation(i);
			temp_anim_setting = goalie_anim_options.GetSaveSetup(i);

			Vector3 ballToPlayerDir = (m_tranform.position - m_ball_shot_target_base).normalized;
			Vector2 playerToBallDir = new Vector2(m_ball_shot_target_base.x - m_tranform.position.x, m_ball_shot_target_base.z - m_tranform.position.z);

			// Calculate animations in range time
			temp_anim_setting.InRangeValue = GoalieAnimInRangeTime(temp_anim, temp_anim_setting, ballToPlayerDir, playerToBallDir);

			// An option is in range when it is a catch or the ball is farther than its reach, and
			// its time margin is not negative.
			temp_anim_setting.m_in_range = (temp_anim_setting.m_ball_catch || distance_to_ball > temp_anim_setting.MovementMagnitudeUsed) && temp_anim_setting.InRangeValue >= 0;
			
			// DistTheyMove reflects how far they can move horizontally right now
			best_options_sorted.Add(new KeyValuePair<float, int>(distance_to_ball - temp_anim_setting.MovementMagnitudeUsed, i));
			best_options_movement_sorted.Add(new KeyValuePair<float, int>(temp_anim_setting.MovementMagnitudeUsed, i));


			if (temp_anim_setting.m_in_range)
				in_range = true;
		}


		if (!in_range)
		{
			if (best_options_sorted.Count > 0)
			{
				// Out of range: the smallest non-negative gap not marked must-be-in-range wins;
				// failing that, the scan runs from the largest gap down, and finally falls back to
				// the smallest gap.
				best_options_sorted.Sort((KeyValuePair<float, int> i1,KeyValuePair<float, int> i2) => {return i1.Key.CompareTo(i2.Key);});

				foreach (KeyValuePair<float, int> kvp in best_options_sorted)
				{
					if (kvp.Key >= 0 && (!goalie_anim_options.GetSaveSetup(kvp.Value).m_must_be_in_range))
					{
						chosen_option_index = kvp.Value;
						break;
					}
				}

				if (chosen_option_index < 0)
				{
					for (int i = best_options_sorted.Count - 1; i >= 0; i--)
					{
						if (!goalie_anim_options.GetSaveSetup(best_options_sorted[i].Value).m_must_be_in_range)
						{
							chosen_option_index = best_options_sorted[i].Value;
							break;
						}
					}

					if (chosen_option_index < 0)
						chosen_option_index = best_options_sorted[0].Value;
				}
			}
		}
		else
		{
			best_options_movement_sorted.Sort((KeyValuePair<float, int> i1,KeyValuePair<float, int> i2) => {return i1.Key.CompareTo(i2.Key);});
			
			bool is_first = true;
			
			// At least one option is in range on this path, and the second pass accepts
			// low-priority dives, so the loop ends by the second pass.
			while (chosen_option_index < 0)
			{
				foreach (KeyValuePair<float, int> kvp in best_options_movement_sorted)
					{
						if (goalie_anim_options.GetSaveSetup(kvp.Value).m_in_range && (!is_first || (!goalie_anim_options.GetSaveSetup(kvp.Value).m_low_priority_dive)))
						{
							chosen_option_index = kvp.Value;
							break;
						}
					}

				is_first = false;
			}
		}
		
		return chosen_option_index;
	}
	
	/// <summary>
	/// Points the goalie from the base point toward the target, flattened and with x capped at
	/// -0.45 so it always faces toward negative x. For a ball straight out at -x the goalie stands
	/// at base + (-1, 0, 0) * offset; for a ball straight to the side the vector becomes (-0.45, 0,
	/// 1).
	/// </summary>
	void CalculateTrackingPosition(Vector3 target_position)
	{
		Vector3 normalized_direction = (target_position - m_goal_covering_base_point).normalized;
		normalized_direction.y = 0f;
		
		if (normalized_direction.x > -0.45f)
			normalized_direction.x = -0.45f;
		
		m_target_goalie_position = m_goal_covering_base_point + (normalized_direction * m_covering_distance_offset);
		m_target_goalie_rotation = Quaternion.LookRotation(normalized_direction);
	}
	
	private void LateUpdate()
	{
		// While a chance is paused nothing moves, including the head look-at.
		if (GameData.isChancePaused)
			return;
		
		if (m_goalie_state == GOALIE_STATE.TRACKING_BALL_IN_PLAY)
		{
			// && binds tighter than ||, so tracking runs always when m_trackBallInPlay is set,
			// otherwise only once the player has kicked and the ball transform exists.
			if (m_trackBallInPlay || m_ball.PlayerKickedBall && m_ball.m_transform_reference)
			{
				CalculateTrackingPosition(m_ball.m_transform_reference.position);
				ShuffleGoalieTowardsTargetPoint();
			}
		}
		else if (m_goalie_state == GOALIE_STATE.SAVE_POSITIONING)
		{
			walk_distance_from_target = (m_target_goalie_position - m_tranform.position).magnitude;
			move_goalie = true;

			if (m_current_save !=  null)
			{
				time_overlap = Time.time - m_anim_start_time;
				
				// The goalie stops walking when close enough, but the dive only starts once the
				// planned start time arrives, so arriving early means standing still.
				if (walk_distance_from_target < WITHIN_RANGE_OF_DIVE_ACTION_OFFSET || time_overlap >= 0)
				{
					move_goalie = false;
					
					if (time_overlap >= 0)
					{
						m_shuffle_anim_controller.DisableShuffling();
						// Dive side is decided again here, from the goalie's position at dive
						// time, the same way GoalieAnimInRangeTime planned it.
						m_current_save.DivingRight = m_tranform.position.z < m_ball_shot_target_base.z;
						string saved_animation  = (m_current_save.DivingRight ? m_current_anim.m_animation_right : m_current_anim.m_animation_left).name;
						
						// Final facing for the dive: yaw -90 minus the save's DiveRotationAngle,
						// reached by the lerp at the end of this state.
						m_target_goalie_rotation = Quaternion.Euler(0, -90 - m_current_save.DiveRotationAngle, 0);
						
						float animation_speed = m_current_anim.GetAnimSpeed(SkillProgress) * m_save_anim_speed_handicap;

						m_model_references.m_animation.CrossFade(saved_animation, m_current_anim.m_anim_crossfade_time);
						m_current_animation_state = m_model_references.m_animation[saved_animation];
						m_current_animation_state.speed = animation_speed;
						// In-range saves skip ahead by the lateness so the contact frame still
						// meets the ball; other saves start at the animation's own offset.
						m_current_animation_state.time =  m_current_anim.m_start_time_offset + (m_current_save.m_in_range ? time_overlap : 0);
						
						// Keep the time above zero, as zero marks a finished animation.
						if (m_current_animation_state.time == 0f)
							m_current_animation_state.time = 0.00001f;
						
						m_goalie_state = GOALIE_STATE.SAVE_ACTION;
						
						// Vertical flex is 0 when the ball is inside the band and the scaled
						// excess when above it: top 2.0, ball 2.3 and factor 0.5 give 0.15. Below
						// the band the value is left as it was.
						if (m_ball_shot_target.y <= m_current_save.m_target_band_top_y && m_ball_shot_target.y >= m_current_save.m_target_band_top_y - m_current_save.m_target_band_height)
						{
							m_current_save.VerticalFlex = 0;
						}
						else if (m_ball_shot_target.y > m_current_save.m_target_band_top_y)
						{
							m_current_save.VerticalFlex = m_ball_shot_target.y - m_current_save.m_target_band_top_y;
							m_current_save.VerticalFlex *= m_current_save.FlexProgressionFactor;
						}
						
					}
				}
			}

			if (move_goalie)
				ShuffleGoalieTowardsTargetPoint();
		}
		else if (m_goalie_state == GOALIE_STATE.SAVE_ACTION)
		{
			// Fires on the single frame where Time.time passes the hit time; only in-range saves
			// act here, the rest rely on body triggers.
			if (old_time < m_ball_hit_time && Time.time >= m_ball_hit_time)
			{
				if (m_save_in_range)
				{
					if (m_current_save.m_ball_catch)
						CatchBall();
					else
						OnBallCollision(false);
				}
			}
			
			if (m_current_save.m_ball_catch)
			{
				if (m_ball_caught)
				{
					if(m_ball.BallCaughtByGoalie != null)
					{
						// Invoked on every frame while the ball is held, not once.
						m_ball.BallCaughtByGoalie();
					}
					
					// Lerp to the catching position
					if (m_current_anim.m_catch_hand == GOALIE_CATCH_HAND.LEFT)
					{
						m_ball.m_transform_reference.position = Vector3.Lerp( m_ball.m_transform_reference.position,
                                                                              m_model_references.m_left_hand_pad.position + m_model_references.m_left_hand_pad.rotation * m_handBallCatchOffset,
                                                                              m_ball_caught_pos_lerp_progress );
					}
					else
					{
						m_ball.m_transform_reference.position = Vector3.Lerp( m_ball.m_transform_reference.position,
                                                                              m_model_references.m_right_hand_pad.position + m_model_references.m_right_hand_pad.rotation * m_handBallCatchOffset,
                                                                              m_ball_caught_pos_lerp_progress );
					}
					// The factor grows each frame, so the ball closes in; with rate 0.1 it reaches
					// 1 after about ten frames and then sits on the hand point.
					m_ball_caught_pos_lerp_progress += m_ball_caught_lerp_inc_rate;

					if (!m_ball.CachedRigidBody.isKinematic)
						m_ball.CachedRigidBody.isKinematic = true;
					
					// Zero time marks the finished save; the goalie then crossfades to the throw
					// over 1.5 seconds, moves the model root to the body and turns to a random yaw
					// between 240 and 300 degrees.
					if (m_current_animation_state.time == 0f)
					{
						m_goalie_state = GOALIE_STATE.CLEARANCE_THROW;
						
						m_model_references.m_animation.CrossFade(m_clearanceThrowAnimId, 1.5f);
						m_current_animation_state = m_model_references.m_animation[m_clearanceThrowAnimId];

						StartCoroutine(SetAtBipPosition());

						m_target_goalie_rotation = Quaternion.Euler(0, UnityEngine.Random.Range(240.0f, 300.0f), 0);
						if(HasModelLoaded)
						{
							m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.DISABLED);
						}
					}
				}
				else
				{
					// Outside the timed event a catch save still grabs the ball when both hand
					// points are within the catch radius; the right hand is checked first.
					if ((m_ball.m_transform_reference.position - (m_model_references.m_right_hand_pad.position + m_model_references.m_right_hand_pad.rotation * m_handBallCatchOffset)).magnitude < m_handBallCatchRadius)
					{
						var dist = (m_ball.m_transform_reference.position - (m_model_references.m_left_hand_pad.position + m_model_references.m_left_hand_pad.rotation * m_handBallCatchOffset)).magnitude;
						if (dist < m_handBallCatchRadius)
						{
							CatchBall();
						}
					}
				}
			}
			else
			{
				// A non-catch save that has finished stops the head tracking, moves the root to
				// the body and moves to a get-up or a reaction.
				if (m_current_animation_state.time == 0f)
				{
					m_look_at_transform = null;

					StartCoroutine(SetAtBipPosition());

					if (m_current_anim.m_dynamic_get_up_anims)
					{
						// The chance manager's goal flag replaces the local one when the manager
						// exists; a goal picks the normal get-up, no goal the quick one.
						bool goal_scored = m_is_ball_in_goal;
						if (MatchChanceManager.Instance)
						{
							goal_scored = MatchChanceManager.Instance.m_goal_scored;
						}
						var anim = "";
						m_goalie_state = GOALIE_STATE.GET_UP;

						if (goal_scored)
						{
							if (m_current_save.DivingRight)
							{
								anim = m_getUpAnimId;
							} else
							{
								anim = m_getUpAnimId + "_m";
							}
						} else
						{

							if (m_current_save.DivingRight)
							{
								anim = m_getUpQuicklyAnimId;
							} else
							{
								anim = m_getUpQuicklyAnimId + "_m";
							}
						}

						m_model_references.m_animation.CrossFade(anim, 0.3f);

						m_current_animation_state = m_model_references.m_animation[anim];
					} else
					{
						StartReactionAnimation();
					}
				}
				
			}
			
			// Stored after the hit check so next frame compares against this frame's time.
			old_time = Time.time;
			
			// Quaternion.Lerp clamps t, so after TotalTimeToExecute the goalie holds the dive
			// facing.
			m_tranform.rotation = Quaternion.Lerp(m_dive_start_rotation, m_target_goalie_rotation, (Time.time - m_dive_start_time) / m_current_save.TotalTimeToExecute);
			
			// Flex shifts the model base inside the root; x is negated for right dives so the
			// shift follows the dive side.
			if (m_current_animation_state.time > 0)
			{
				current_flex_offset = GetDiveFlexOffset(m_current_anim, m_current_animation_state.time, m_current_save.HorizontalFlex, m_current_save.VerticalFlex);
				m_model_references.m_model_base_transform.localPosition = new Vector3(current_flex_offset.x  * (m_current_save.DivingRight ? -1 : 1), current_flex_offset.y, 0);
			}
		}
		else if (m_goalie_state == GOALIE_STATE.GET_UP)
		{
			if (m_current_animation_state.time == 0f)
			{
				StartReactionAnimation();
			}
		}
		else if (m_goalie_state == GOALIE_STATE.CLEARANCE_THROW)
		{
			// Attempting to throw ball
			if (m_current_animation_state.time >= 0f && m_current_animation_state.time < BALL_THROW_ANIM_BALL_RELEASE_TIME)
			{
				if (!m_ball.CachedRigidBody.isKinematic)
					m_ball.CachedRigidBody.isKinematic = true;

				m_ball.m_transform_reference.position = m_model_references.m_right_hand_pad.position + m_model_references.m_right_hand_pad.rotation * m_handBallCatchOffset;

				m_tranform.rotation = Quaternion.Lerp(m_tranform.rotation, m_target_goalie_rotation, 0.1f);
			}
			// Throw the ball
			else 
			{
				// The kinematic flag acts as a one-shot guard: the force is applied only on the
				// first frame after release.
				if (m_ball.CachedRigidBody.isKinematic)
				{
					m_ball.CachedRigidBody.isKinematic = false;
					m_ball.CachedRigidBody.AddForce(m_tranform.rotation * m_goalie_throw_ball_force, m_goalie_throw_ball_force_mode);
				}
			}
			
			if (m_current_animation_state.time == 0f)
			{
				AllAnimationsComplete();
			}
		}
		else if (m_goalie_state == GOALIE_STATE.POST_SAVE_REACTION)
		{
			if (m_current_animation_state.time == 0f)
			{
				AllAnimationsComplete();
			}
		}


		if (m_look_at_transform != null)
		{
			// Direction from the head bone to the target, both in the goalie root's local space.
			m_head_look_direction = (m_tranform.InverseTransformPoint(m_look_at_transform.position) - m_tranform.InverseTransformPoint(m_model_references.m_head_bone.position)).normalized;
			
			if (!m_current_head_forward.Equals (m_head_look_direction))
			{
				// Eases 10% per frame toward the new direction, then clamps it per axis before
				// building the rotation.
				m_current_head_forward = Vector3.Lerp(m_current_head_forward, m_head_look_direction, 0.1f);

				m_model_references.m_head_bone.localRotation = Quaternion.LookRotation(Helper.Vector3Clamp ( m_current_head_forward, m_head_rotation_min, m_head_rotation_max));
				
				// The bone rotation is remapped axis by axis into m_head_look_rotation, and that
				// remapped value is what ends up on the bone.
				m_head_look_rotation= Quaternion.Euler(-m_model_references.m_head_bone.localRotation.eulerAngles.y, m_model_references.m_head_bone.localRotation.eulerAngles.z, 
			                                       -m_model_references.m_head_bone.localRotation.eulerAngles.x);
			}
			// Written every LateUpdate, after animation has posed the bone, so the look-at is not
			// overwritten by the animation.
			m_model_references.m_head_bone.localRotation = m_head_look_rotation;
		}
	}
	
	/// <summary>
	/// Plays one reaction per shot (guarded by the state) unless in a tutorial. When the ball has
	/// not gone in and lies at a lower x than the goalie it stays alert; otherwise one of four
	/// clips is picked at random, from a protest set if a goal was scored, else a directing or
	/// celebration set.
	/// </summary>
	private void StartReactionAnimation()
	{
		if(MatchChanceManager.Instance && MatchChanceManager.Instance.m_is_tutorial)
			return;

		if (m_goalie_state != GOALIE_STATE.POST_SAVE_REACTION)
		{
			m_look_at_transform = null;

			bool goal_scored = m_is_ball_in_goal;
			
			if (MatchChanceManager.Instance)
			{
				goal_scored = MatchChanceManager.Instance.m_goal_scored;
			}
					
			var close_to_ball = !m_is_ball_in_goal && m_ball.transform.position.x < m_tranform.position.x;
			
			m_goalie_state = GOALIE_STATE.POST_SAVE_REACTION;
			if (close_to_ball)
			{
				m_model_references.m_animation.CrossFade(m_idleAlertAnimId, 1.5f);
				m_current_animation_state = m_model_references.m_animation[m_idleAlertAnimId];
			} else
			{
				// Random.Range with int bounds excludes the maximum, giving 0 to 3, one per case.
				var randomAnim = UnityEngine.Random.Range(0, 4);
				var anim = m_angryAnimId;
				if (goal_scored)
				{
					switch (randomAnim)
					{
						case 0:
							anim = m_protest1AnimId;
							break;
						case 1:
							anim = m_protest2AnimId;
							break;
						case 2:
							anim = m_sadWalkAnimId;
							break;
						case 3:
							anim = m_nooooooAnimId;
							break;
					}
				} else {
					switch (randomAnim)
					{
						case 0:
							anim = m_directingAnimId;
							break;
						case 1:
							anim = m_celebrating1AnimId;
							break;
						case 2:
							anim = m_celebrating2AnimId;
							break;
						case 3:
							anim = m_celebrationAnimId;
							break;
					}
					
				}

				m_model_references.m_animation.CrossFade(anim, 1.5f);
				m_current_animation_state = m_model_references.m_animation[anim];
			
				StartCoroutine(SetAtBipPosition());
			}
		}
	}

	void AllAnimationsComplete()
	{
	}

	/// <summary>
	/// The camera follows the left hand pad.
	/// </summary>
	public Transform GetCameraFocusPosition()
	{
		return m_model_references.m_left_hand_pad;
	}
	
	/// <summary>
	/// Runs once per shot: the ball stops following its path and becomes kinematic so LateUpdate
	/// can move it to the hand, head tracking stops, and colliders go back to normal.
	/// </summary>
	void CatchBall()
	{
		if (m_ball_caught)
			return;
		
		m_ball_caught = true;
		
		m_ball.StopFollowing();
		m_ball.CachedRigidBody.isKinematic = true;
		
		m_look_at_transform = null;
		if(HasModelLoaded)
		{
			m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.COLLIDER);
		}
		MasterAudio.PlaySound3DAtVector3AndForget("SoccerBallBeingCaught", m_ball.m_transform_reference.position, 1.0f, null, 0, null);
	}
	
	/// <summary>
	/// Plans one save option for the current candidate point: dive side, reach used, dive start
	/// position and yaw, shuffle factor and total execution time. It returns the spare time: hit at
	/// 12.0, now 10.0, a 1.0 walk at 2.25 (0.44 s) and 0.8 s of animation leave about 0.76; a
	/// negative result means too late.
	/// </summary>
	private float GoalieAnimInRangeTime(GoalieAnimation goalie_anim, GoalieAnimSettingsBase anim_settings, Vector3 ballToPlayerDir, Vector2 playerToBallDir)
	{
		anim_settings.ResetValues();
		
		// Allow the goalie to face the direction they will try to dive for this save
		anim_settings.DivingRight = m_tranform.position.z < m_ball_shot_target_base.z;

		Vector2 movement_vector = Vector2.zero;
		float magnitude = playerToBallDir.magnitude;

		// Allow the goalie to throw out their hands (don't dive)
		// Or (both horizontal min and max are set to zero) 
		if (goalie_anim.m_horizontal_flexibility_range_min == 0 && goalie_anim.m_horizontal_flexibility_range_max == 0)
		{
			anim_settings.MovementMagnitudeUsed = anim_settings.MovementMagnitude;
			movement_vector = anim_settings.MovementVector;
		}
		else if (magnitude >= anim_settings.MaxFlexMovementMagnitude)
		{
			anim_settings.MovementMagnitudeUsed = anim_settings.MaxFlexMovementMagnitude;
			movement_vector = anim_settings.MaxFlexMovementVector;
		}
		else if (magnitude <= anim_settings.MinFlexMovementMagnitude)
		{
			anim_settings.MovementMagnitudeUsed = anim_settings.MinFlexMovementMagnitude;
			movement_vector = anim_settings.MinFlexMovementVector;
		}
		else
		{
			// CIRC RADIUS AS FUNCTION OF FLEXIBILITY
			anim_settings.MovementMagnitudeUsed = magnitude;
			
			// Reach between the flex limits follows the ball distance on a circle with x fixed at
			// -m_movement_offset_z: distance 2 and offset 1.2 give (-1.2, 1.6).
			movement_vector = new Vector2(-anim_settings.m_movement_offset_z, Mathf.Sqrt( (magnitude * magnitude) - (anim_settings.m_movement_offset_z * anim_settings.m_movement_offset_z ) )	);
		}

		// Project out the angle of the anim from the animations dive vector.
		if (!anim_settings.DivingRight)
		{
			// Left dives mirror the sideways component.
			movement_vector.y *= -1;
		}
		
		float rotation_angle = 0;
		
		if (goalie_anim.m_ball_approach_angle_offset_restrictions == GK_ANIM_ANGLE_RESTRICTION_TYPE.BALL_DIR_OFFSET && Vector3.Angle(ballToPlayerDir, m_ball_approach_dir_vec) > goalie_anim.m_max_angle)
		{
			// When the ball comes in at more than the allowed angle to the goalie, the dive start
			// is placed at exactly that angle off the approach direction.
			anim_settings.DiveStartPosition = m_ball_shot_target_base + Quaternion.Euler(0, (anim_settings.DivingRight ? 1 : -1) * goalie_anim.m_max_angle, 0) * m_ball_approach_dir_vec * anim_settings.MovementMagnitudeUsed;
			anim_settings.DiveRotationAngle = Helper.AngleDiff(movement_vector, new Vector2(m_ball_shot_target_base.x - anim_settings.DiveStartPosition.x, m_ball_shot_target_base.z - anim_settings.DiveStartPosition.z), false);
		}
		else if (goalie_anim.m_ball_approach_angle_offset_restrictions == GK_ANIM_ANGLE_RESTRICTION_TYPE.MODEL_ROTATION && (rotation_angle = Helper.AngleDiff(playerToBallDir, movement_vector, false)) > goalie_anim.m_max_angle || rotation_angle < goalie_anim.m_min_angle)
		{
			// The angle is clamped to whichever limit was crossed, and the start is laid out from
			// the ball point at that angle and at the reach used.
			float angle = rotation_angle > goalie_anim.m_max_angle ? goalie_anim.m_max_angle : goalie_anim.m_min_angle;
			anim_settings.DiveStartPosition = m_ball_shot_target_base + Quaternion.Euler(0, angle, 0) * (anim_settings.DivingRight ? Vector3.back : Vector3.forward) * anim_settings.MovementMagnitudeUsed;
			anim_settings.DiveRotationAngle = Helper.AngleDiff(movement_vector, new Vector2(m_ball_shot_target_base.x - anim_settings.DiveStartPosition.x, m_ball_shot_target_base.z - anim_settings.DiveStartPosition.z), false);
		}
		else
		{
			// Default start lies on the line from the ball point toward the goalie, at the reach
			// used.
			anim_settings.DiveStartPosition = m_ball_shot_target_base + ballToPlayerDir * anim_settings.MovementMagnitudeUsed;
			anim_settings.DiveRotationAngle = Helper.AngleDiff(movement_vector, playerToBallDir, false);
		}

		// Pursue The Harder the closer to shot the shuffle
		float distance_to_shot = (anim_settings.DiveStartPosition - m_tranform.position).magnitude;
		// Within 0.65 of the dive start the option's own shuffle factor applies, otherwise full
		// speed.
		anim_settings.ShuffleSpeedFactor = distance_to_shot < 0.65f ? anim_settings.m_shuffle_speed_factor : 1.0f;

		// The actual time the movement takes to execute
		// Divide by the speed to get the true time it will take to execute
		anim_settings.TotalTimeToExecute = anim_settings.m_time_to_execute / goalie_anim.GetAnimSpeed(SkillProgress);
		
		

		// The amount of time it takes to get from your grounded position to the position you want to save at to perform the save (at full speed)
		float time_to_walk = distance_to_shot / (ShuffleSpeed * anim_settings.ShuffleSpeedFactor);
		
		// Calculate how much time we have left to complete this save
		return m_ball_hit_time - Time.time - time_to_walk - anim_settings.TotalTimeToExecute;
	}

	public void onBallInGoal()
	{
		m_is_ball_in_goal = true;
	}

	/// <summary>
	/// Waits for end of frame so the "Bip" bone has its animated pose, then moves the model base to
	/// the bone's x and z, keeping its height, so the root catches up with where the animated body
	/// lies.
	/// </summary>
	private IEnumerator SetAtBipPosition()
	{
		yield return new WaitForEndOfFrame();
		var targetPosition = new Vector3(m_bipTransform.position.x, m_model_references.m_model_base_transform.position.y, m_bipTransform.position.z);
		Debug.DrawLine(targetPosition, m_model_references.m_model_base_transform.position);
		m_model_references.m_model_base_transform.position = targetPosition; 
		yield return null;
	}
	
	/// <summary>
	/// Horizontal flex ramps from 0 at the start time to its full value at the end time and stays
	/// there (Lerp clamps), while vertical flex rises to the peak and falls back to 0. With start
	/// 0.2, peak 0.5, end 0.8 and vertical 0.3, time 0.35 gives 0.15 up and time 0.5 half the
	/// horizontal flex.
	/// </summary>
	public static Vector2 GetDiveFlexOffset(GoalieAnimation goalie_animation, float anim_time, float horizontal_flex, float vertical_flex)
	{
		Vector2 flex = Vector2.zero;
		
		if (anim_time > 0 && anim_time >= goalie_animation.m_flex_offset_start_time)
		{
			if (horizontal_flex != 0)
			{
				flex.x =  Mathf.Lerp(0, horizontal_flex, (anim_time - goalie_animation.m_flex_offset_start_time) / (goalie_animation.m_flex_offset_end_time - goalie_animation.m_flex_offset_start_time));
			}
			
			if (anim_time <= goalie_animation.m_flex_offset_peak_time)
			{
				flex.y = Mathf.Lerp(0, vertical_flex, (anim_time - goalie_animation.m_flex_offset_start_time) / (goalie_animation.m_flex_offset_peak_time - goalie_animation.m_flex_offset_start_time));
			}
			else if (anim_time <= goalie_animation.m_flex_offset_end_time)
			{
				flex.y =  Mathf.Lerp(vertical_flex, 0, (anim_time - goalie_animation.m_flex_offset_peak_time) / (goalie_animation.m_flex_offset_end_time - goalie_animation.m_flex_offset_peak_time));
			}
		}
		
		return flex;
	}
	
	public enum FLEX_DIRECTION
	{
		HORIZONTAL,
		VERTICAL
	}
	
	// Flex finder
	public static Vector2 GetMinMaxDiveFlexOffset(GoalieAnimation goalie_animation, float anim_time, float goalie_skill, FLEX_DIRECTION flex_direction)
	{
		Vector2 flex = Vector2.zero;
		
		if (anim_time >= goalie_animation.m_flex_offset_start_time)
		{
			if (anim_time <= goalie_animation.m_flex_offset_peak_time)
			{
				float time_anim_progress = (anim_time - goalie_animation.m_flex_offset_start_time) / (goalie_animation.m_flex_offset_peak_time - goalie_animation.m_flex_offset_start_time);
				
				float goalie_skill_progress = goalie_skill / MAX_SKILL_LEVEL;
				
				flex.x =  Mathf.Lerp(0, 
				                     flex_direction == FLEX_DIRECTION.VERTICAL ? 
				                                       Mathf.Lerp(goalie_animation.m_custom_base_vertical_flex_limits ? goalie_animation.m_base_vertical_flexibility_range_min : 0.0f,
				                                                  goalie_animation.m_vertical_flexibility_range_min,
				                                                  goalie_skill_progress) 
				                                                : 
				                                       Mathf.Lerp(goalie_animation.m_custom_base_horizontal_flex_limits ? goalie_animation.m_base_horizontal_flexibility_range_min : 0.0f, 
				                                                  goalie_animation.m_horizontal_flexibility_range_min, 
				                                                  goalie_skill_progress),
				                     time_anim_progress);
				
				flex.y = Mathf.Lerp(0, flex_direction == FLEX_DIRECTION.VERTICAL ?
				                                                Mathf.Lerp(goalie_animation.m_custom_base_vertical_flex_limits ? goalie_animation.m_base_vertical_flexibility_range_max : 0.0f, 
				                                                           goalie_animation.m_vertical_flexibility_range_max, 
				                                                           goalie_skill_progress) 
				                                                         : 
				                                                 Mathf.Lerp(goalie_animation.m_custom_base_horizontal_flex_limits ? goalie_animation.m_base_horizontal_flexibility_range_max : 0.0f, 
				                                                            goalie_animation.m_horizontal_flexibility_range_max, 
				                                                            goalie_skill_progress), 
				                    time_anim_progress);
			}
			else if (anim_time <= goalie_animation.m_flex_offset_end_time)
			{
				float time_anim_progress = (anim_time - goalie_animation.m_flex_offset_peak_time) / (goalie_animation.m_flex_offset_end_time - goalie_animation.m_flex_offset_peak_time);
				
				float goalie_skill_progress = goalie_skill / MAX_SKILL_LEVEL;
				
				// Easing must act in reverse
				flex.x = Mathf.Lerp( ( flex_direction == FLEX_DIRECTION.VERTICAL ? Mathf.Lerp(goalie_animation.m_custom_base_vertical_flex_limits ? goalie_animation.m_base_vertical_flexibility_range_min : 0.0f, 
				                                                                              goalie_animation.m_vertical_flexibility_range_min, 
				                                                                              goalie_skill_progress)
				                                                                : Mathf.Lerp(goalie_animation.m_custom_base_horizontal_flex_limits ? goalie_animation.m_base_horizontal_flexibility_range_min : 0.0f, 
				                                                                              goalie_animation.m_horizontal_flexibility_range_min, 
				                                                                              goalie_skill_progress)), 0, time_anim_progress);
				
				flex.y = Mathf.Lerp(( flex_direction == FLEX_DIRECTION.VERTICAL ? Mathf.Lerp(goalie_animation.m_custom_base_vertical_flex_limits ? goalie_animation.m_base_vertical_flexibility_range_max : 0.0f, 
				                                                                             goalie_animation.m_vertical_flexibility_range_max, 
				                                                                             goalie_skill_progress)
				                                                               : Mathf.Lerp(goalie_animation.m_custom_base_horizontal_flex_limits ? goalie_animation.m_base_horizontal_flexibility_range_max : 0.0f, 
				                                                                             goalie_animation.m_horizontal_flexibility_range_max, 
				                                                                             goalie_skill_progress)), 0, time_anim_progress);
			}
		}
		
		return flex;
	}
	
	/// <summary>
	/// Moves at shuffle speed times handicap per second, capped at the remaining distance so it
	/// never overshoots; at 2.25, handicap 1 and 0.02 s per frame that is 0.045 units. Rotation
	/// eases 10% per frame.
	/// </summary>
	private void ShuffleGoalieTowardsTargetPoint()
	{
		float mag = (m_target_goalie_position - m_tranform.position).magnitude;
		
		float dist_to_move = ShuffleSpeed * m_shuffle_speed_handicap * Time.deltaTime;
		
		if (dist_to_move > mag)
			dist_to_move = mag;
		
		m_tranform.position += (m_target_goalie_position - m_tranform.position).normalized * dist_to_move;
		m_tranform.rotation = Quaternion.Lerp(m_tranform.rotation, m_target_goalie_rotation, 0.1f);
	}
	
	/// <summary>
	/// Prepares the goalie for a new shot: start position, tracking state, reaction delay, shuffle
	/// mode, cleared per-shot flags and normal colliders with the model back at the root.
	/// </summary>
	public void Reset()
	{
		m_gameObject.SetActive(true);
		m_ball_shot_target = Vector3.zero;

		SetToStartPosition();
		
		m_goalie_state = GOALIE_STATE.TRACKING_BALL_IN_PLAY;
		
		float skill_progress = m_skill_level / MAX_SKILL_LEVEL;
		if (ConfigData.IsInitialized)
		{
			reaction_delay_exponent = ConfigData.GetMC<float>("goalieReactionDelayExponent", 2.5f);
			reaction_delay_base = ConfigData.GetMC<float>("goalieReactionDelayBase", 0.6f);
		}
		
		// Higher skill shortens the delay: progress 0.5 with exponent 2.5 and base 0.6 gives (1 -
		// 0.177) * 0.6 ≈ 0.49 seconds; full skill gives 0.
		m_reaction_delay_cached = 1 - Mathf.Pow(skill_progress, reaction_delay_exponent);
		
		m_reaction_delay_cached *= reaction_delay_base;
		m_reaction_delay_cached = Mathf.Max(0, m_reaction_delay_cached);
		
		m_reaction_delay_temp = m_reaction_delay_cached;

		Debug.Log("SET DELAY TO : " + m_reaction_delay_temp + " BASED ON GOALIE SKILL OF" + skill_progress);
		
		if (!m_trackBallInPlay)
			m_shuffle_anim_controller.SetIdlePose();
		else
			m_shuffle_anim_controller.EnableShuffling();
		
		m_ball_collision_detected = false;
		m_is_ball_in_goal = false;
		
		m_shuffle_speed_handicap = 1.0f;
		m_save_anim_speed_handicap = 1.0f;

		// This helps us figure out if we actually hit the ball as a predictive collision, then follow later on as it returns to normal position
		m_predictive_collision_ended_ball_sim_time = -1;
		
		m_ball_caught = false;
		// The catch lerp restarts at one step's rate rather than 0.
		m_ball_caught_pos_lerp_progress = m_ball_caught_lerp_inc_rate;
		
		if (HasModelLoaded)
		{
			m_model_references.SetColliders(PlayerModelReferences.COLLIDER_STATE.COLLIDER);
			m_model_references.m_model_base_transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Snapshots pose, skill and targets into the input record; ImportGoalieState restores pose and
	/// targets but not skill.
	/// </summary>
	public void ExportGoalieState(UserActionInput action_input_data)
	{
		action_input_data.m_goaliePosition = CachedTransform.position;
		action_input_data.m_goalieRotation = CachedTransform.rotation;
		action_input_data.m_goalieSkill = m_skill_level;
		
		action_input_data.m_goalieTargetPosition = m_target_goalie_position;
		action_input_data.m_goalieTargetRotation = m_target_goalie_rotation;
	}
	
	public void ImportGoalieState(UserActionInput action_input_data)
	{
		CachedTransform.position = action_input_data.m_goaliePosition;
		CachedTransform.rotation = action_input_data.m_goalieRotation;
		
		m_target_goalie_position = action_input_data.m_goalieTargetPosition;
		m_target_goalie_rotation = action_input_data.m_goalieTargetRotation;
	}
	
	/// <summary>
	/// Missing keys fall back to AUTO_PLACING, zero vectors and tracking on; the goalie is placed
	/// at once with the new settings.
	/// </summary>
	public void ImportData(JSONObject json_data)
	{
		m_start_position_mode = (GK_START_POSITION_MODE) (json_data.Has("StartPositionMode") ? (int) json_data["StartPositionMode"].Number : 0);
		m_customStartPosition = json_data.Has ("CustomStartPosition") ? Helper.ToVector3 (json_data ["CustomStartPosition"]) : Vector3.zero;
		m_customStartRotation = json_data.Has ("CustomStartRotation") ? Helper.ToVector3 (json_data ["CustomStartRotation"]) : Vector3.zero;
		
		m_trackBallInPlay = json_data.Has("TrackBallInPlay") ? json_data["TrackBallInPlay"].Boolean : true;
		
		SetToStartPosition();
	}
	
	/// <summary>
	/// Writes the same four keys ImportData reads, so the two round-trip.
	/// </summary>
	public JSONValue ExportData()
	{
		JSONObject json_data = new JSONObject();
		json_data["StartPositionMode"] = (JSONValue)(int) m_start_position_mode;
		json_data["CustomStartPosition"] = Helper.ToJSON(m_customStartPosition);
		json_data["CustomStartRotation"] = Helper.ToJSON(m_customStartRotation);
		json_data["TrackBallInPlay"] = (JSONValue)m_trackBallInPlay;
		return new JSONValue( json_data );
	}
	
	public List<GoalieAnimation> GoalieAnimations
	{
		get
		{
			return m_goalie_animations;
		}
	}
	
	/// <summary>
	/// Fixed-capacity parallel index arrays sized to the total option count; OnGoalShot adds each
	/// option at most once between ResetList calls, so the arrays never overflow. Lookups past the
	/// current size return null.
	/// </summary>
	private class SaveOptionList
	{
		public SaveOptionList(List<GoalieAnimation> animations)
		{
			int saveOptionCount = 0;
			
			foreach (GoalieAnimation ga in animations)
			{
				saveOptionCount += ga.m_save_options.Count;
			}
			anim_idxs = new int[saveOptionCount];
			save_idxs = new int[saveOptionCount];
			m_goalie_animations_reference = animations;
		}
		
		public int ListSize
		{
			get { return list_size; }
		}
		
		public void AddSave(int anim_idx, int save_idx)
		{
			anim_idxs[list_size] = anim_idx;
			save_idxs[list_size] = save_idx;
			list_size ++;
		}
		
		public void ResetList()
		{
			list_size = 0;
		}
		
		public GoalieAnimation GetAnimation(int index)
		{
			if (index < list_size)
				return m_goalie_animations_reference[anim_idxs[index]];
			else
				return null;
		}
		
		public GoalieAnimSettingsBase GetSaveSetup(int index)
		{
			if (index < list_size)
				return m_goalie_animations_reference[anim_idxs[index]].m_save_options[save_idxs[index]];
			else
				return null;
		}
		
		private int[] anim_idxs;
		private int[] save_idxs;
		private int list_size;
		
		List<GoalieAnimation> m_goalie_animations_reference;
	}
}
