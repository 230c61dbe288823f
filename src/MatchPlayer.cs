/*
 * Moves one footballer model along a scripted list of phases (idle waits, straight or curved runs,
 * action clips and two-leg turns), writing its rigidbody pose each frame and choosing which
 * animation clip plays. SetStartState resets state and places the player at the first phase, and
 * PlayPath starts it. LateUpdate then calls UpdatePlayerMotion, which advances the current phase
 * and calls SetNextPhase once progress reaches 0.99, until the path runs out. Running clips are
 * picked by speed from the shared settings manager, and their playback rate comes from ground
 * covered per cog length so the steps match the travel. Update separately advances a path timer
 * that blends the head camera between recorded keyframes, and ImportData loads both the path and
 * those keyframes from JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

[SelectionBase]
public class MatchPlayer : MonoBehaviour
{
    /// <summary>
    /// Start always overwrites this with transform, and SetModelReference fills it if it is still
    /// null.
    /// </summary>
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private GameObject m_gameobject;

    /// <summary>
    /// Holds the rig: animation, bones, renderers, rigidbody and head camera. Start falls back to
    /// GetComponent when it is unassigned.
    /// </summary>
    [SerializeField]
    private PlayerModelReferences m_model_references;

    public bool m_debug_movement_cog;

    /// <summary>
    /// Phases in play order; SetNextPhase indexes into it, and an empty list makes SetStartState
    /// warn and return early.
    /// </summary>
    public List<PlayerAnimationPhase> m_path;
    /// <summary>
    /// Used only by HeadLookAtPoint when clamping: x and y clamp from the top-left value up to the
    /// bottom-right value, while z clamps the other way round.
    /// </summary>
    [SerializeField, HideInInspector]
	private Vector3 m_top_left_head_rotation_limit;
	[HideInInspector, SerializeField]
	private Vector3 m_bottom_right_head_rotation_limit;

	/// <summary>
	/// Converted once in Start into m_head_rotation_offset, which HeadLookAtPoint multiplies onto
	/// the raw look rotation.
	/// </summary>
	public Vector3 m_head_rotation_offset_euler = new Vector3(90, 0, 0);
	private PlayerAnimationSettingsManager m_player_anim_settings_manager_ref;

	/// <summary>
	/// Setting this to null makes the next UpdateAnimationState treat any settings as a change, so
	/// it crossfades and restarts the running clip.
	/// </summary>
	private AnimationCogSettings m_current_movement_anim;
	private ActionAnimationSettings m_current_action_anim_settings;
	private ActionAnimationSettings m_current_turn_settings;
	/// <summary>
	/// Live AnimationState of the current action or turn clip; its time drives position while the
	/// rigidbody is being updated.
	/// </summary>
	private AnimationState m_current_action_anim_state;

	/// <summary>
	/// Units per second along the path. LateUpdate keeps running the ending phase while this stays
	/// above zero after the path stops.
	/// </summary>
	private float m_movement_speed;

	// player animation
	private Vector3 m_last_position;
	/// <summary>
	/// Facing direction for the current phase, flipped 180 degrees about Y for backwards phases.
	/// </summary>
	private Vector3 m_direction_vec;

	[HideInInspector]
	public Vector3 m_min_lean_rotation = new Vector3(4.111504f, 0.4455566f, 350.0983f);
	[HideInInspector]
	public Vector3 m_max_lean_rotation = new Vector3(4.111504f, 0.4455566f, 350.0983f);

	// Look at vars
	private Quaternion m_head_rotation_offset;
	public Vector3 m_lookat_direction_max_offset = new Vector3(-0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Fraction (0 to 1) of the current running clip's stride that has been covered. For example,
	/// with a cog length of 2 and 2.5 units travelled, the distance wraps to 0.5 and progress
	/// becomes 0.25.
	/// </summary>
	private float m_cog_progress;
	private float m_last_cog_progress;
	/// <summary>
	/// Distance travelled since the stride last wrapped, accumulated from frame-to-frame position
	/// changes.
	/// </summary>
	private float m_cycle_distance;
	private float m_cog_length;
	/// <summary>
	/// Cog progress gained per second; it becomes the running clip's playback speed.
	/// </summary>
	private float m_cog_rotation_speed;
	private int m_path_phase_idx;

	private PlayerAnimationPhase m_current_phase;
	/// <summary>
	/// Where the current phase began. Straight and action phases measure their distance from here,
	/// and idle phases end here.
	/// </summary>
	private Vector3 m_phase_start_position;
	private float m_phase_length;
	/// <summary>
	/// Distance along the current phase. Any overshoot past the phase length carries into the next
	/// phase.
	/// </summary>
	private float m_phase_distance_covered;
	/// <summary>
	/// Seconds spent in the current idle phase, compared against its duration.
	/// </summary>
	private float m_phase_timer;

	private bool m_playing;

	/// <summary>
	/// Speed lost per second once the path has ended; for example, a speed of 4 reaches zero after
	/// 2 seconds.
	/// </summary>
	private float END_PHASE_DECELLERATION = 2.0f;

	/// <summary>
	/// While this is true, UpdatePlayerEndingPhase skips deceleration, so the run-in keeps its
	/// random speed; only SetStartState clears it.
	/// </summary>
	private bool m_manual_path_override = false; //for players in this state they don't need a path defined as we dynamically create one on goal scored

	/// <summary>
	/// Seconds since PlayPath, advanced only while playing and unpaused, and compared against the
	/// head camera keyframe times.
	/// </summary>
	private float m_path_timer;
	public float PathTimer { get { return m_path_timer; } }

    //world cam data
    public List<CameraFrameData> m_head_cam_frame_data = null;

	//////
	//RUNTIME CALCULATED DRAW VALUES
	//////
	private Vector3 m_player_position;
	/// <summary>
	/// Smoothed rotation that is written to the rigidbody; each frame it lerps 10% of the way
	/// toward m_player_target_rotation.
	/// </summary>
	private Quaternion m_player_rotation;
	private Quaternion m_player_target_rotation;

	private string m_player_animation;
	private float m_player_animation_time;
	/// <summary>
	/// SetNextPhase sets this to -1 so the first frame of an action or turn always counts as time
	/// moving forward.
	/// </summary>
	private float m_prev_player_animation_time;


    /// <summary>
    /// Local position that ResetHeadCamera gives the head camera itself, not its anchor.
    /// </summary>
    public static readonly Vector3 HEAD_CAM_ANCHOR_POSITION_OFFSET = new Vector3(-8.77f, 6.7f, 0.0f);

    private float m_next_cam_frame_time;
	/// <summary>
	/// Keyframes bracketing the path timer; m_head_cam_data_idx is the list index of the "to"
	/// frame.
	/// </summary>
	private CameraFrameData m_head_cam_data_from;
    private CameraFrameData m_head_cam_data_to;
    private int m_head_cam_data_idx;

	public Animation Animation
	{
		get { return m_model_references.m_animation; }
	}

	public Transform Transform
		{ get {return m_transform; } }

	public Transform SpineBone
	{ get { return m_model_references.m_upper_body_spine_bone; } }

	public Transform HeadBone
	{ get { return m_model_references.m_head_bone; } }

	public GameObject ModelGameObject
	{ get { return m_model_references.m_model_base_gameobject; } }

	public Transform ModelTransform
	{ get { return m_model_references.m_model_base_transform; } }

	public Rigidbody ModelRigidbody
	{ get { return m_model_references.m_model_rigidbody; } }

	public GameObject GameObject
	{ get { return m_gameobject; } }

	public float CogRotationSpeed
	{ get { return m_cog_rotation_speed; } }

    public Camera HeadCamera
	{ get { return m_model_references.m_head_camera; } }

	public PlayerAnimationPhase LastPhase
	{ get { return m_path.Count > 0 ? m_path [m_path.Count - 1] : null; } }

	/// <summary>
	/// State names looked up by GetIdleAnimationName in the model's Animation component.
	/// </summary>
	private static string IDLE_CASUAL_ANIM_NAME = "idle_06";
	private static string IDLE_DEFENSIVE_ANIM_NAME = "defensive-idle-alert";
	private static string IDLE_DEFENSIVE_LEFT_ANIM_NAME = "defence-idle-stationary_LT_WZ";
	private static string IDLE_DEFENSIVE_RIGHT_ANIM_NAME = "defence-idle-stationary_RT_WZ";

    public bool HasHeadCamFrameData
	{ get { return HeadCamFrameData != null && HeadCamFrameData.Count > 0; }}

    public List<CameraFrameData> HeadCamFrameData
	{ get { return m_head_cam_frame_data; } }

	public PlayerAnimationSettingsManager PlayerAnimSettingManagerRef
	{
		get {
			// Resolved lazily from the manager singleton on first use and cached after that.
			if (m_player_anim_settings_manager_ref == null)
			{
				m_player_anim_settings_manager_ref = PlayerAnimationSettingsManager.Instance;
			}

			return m_player_anim_settings_manager_ref;
		}
	}

    void Start ()
	{
		// Converts the inspector Euler offset once so that HeadLookAtPoint can reuse the
		// quaternion.
		m_head_rotation_offset = Quaternion.Euler (m_head_rotation_offset_euler);

		// Get reference to needed components if they are not already assigned
		// As this class uses instantiate, it causes a null reference for the references that were assigned in the
		// inspector.
		m_transform = transform;

		if (m_model_references == null)
		{
			m_model_references = GetComponent<PlayerModelReferences>();
		}
    }

	/// <summary>
	/// Parents the supplied model under this player with zero local position and rotation. It also
	/// fills the cached transform and game object, because it can run before Start.
	/// </summary>
	public void SetModelReference(PlayerModelReferences model_reference)
	{
		m_model_references = model_reference;

		if (m_transform == null)
		{
			m_transform = transform;
		}

		if (m_gameobject == null)
		{
			m_gameobject = gameObject;
		}

		m_model_references.m_model_base_transform.parent = m_transform;
		m_model_references.m_model_base_transform.localPosition = Vector3.zero;
		m_model_references.m_model_base_transform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// Gives each body renderer its own copy of its first material carrying the kit, number texture
	/// and number colour. It then replaces the renderer's material array with exactly two entries:
	/// that copy and the shared skin material.
	/// </summary>
	public void SetupKit(Texture kit_texture, Texture number_texture, Color number_colour)
	{
		SkinnedMeshRenderer[] player_renderers = m_model_references.m_body_mesh_renderers;

		for (int i = 0; i < player_renderers.Length; i++)
		{
			// create a new material instance so the renderers don't all point to the same material reference
			Material jersey_material = new Material(Application.isPlaying ? player_renderers[i].materials[0] : player_renderers[i].sharedMaterials[0]);

			jersey_material.SetTexture("_MainTex", kit_texture);
			// A null number texture leaves the copied material's own _Number texture in place, but
			// the number colour is always set.
			if (number_texture != null)
			{
				jersey_material.SetTexture("_Number", number_texture);
			}
			jersey_material.SetColor("_NumberC", number_colour);
			player_renderers[i].materials = new Material[] { jersey_material, m_model_references.m_skin_material_reference };
		}
	}

	public void SetColliders(bool state)
	{
		// Turns every player collider on or off together.
		foreach(Collider col in m_model_references.m_player_colliders)
		{
			col.enabled = state;
		}
	}

	/// <summary>
	/// Advances the path timer and the head camera keyframe pair, and does nothing while the chance
	/// is paused.
	/// </summary>
	void Update ()
	{
        if(GameData.isChancePaused)    { return; } 

		if (m_playing)
		{
			m_path_timer += Time.deltaTime;

			if(HeadCamFrameData != null && HeadCamFrameData.Count > 0)
			{
				if(m_path_timer > m_head_cam_data_to.m_time)
				{
					// Steps forward until the "to" frame is later than the timer or the list ends.
					// For example, with keys at 0, 0.5 and 1.0 and a timer of 0.7, "from" becomes
					// the 0.5 key and "to" the 1.0 key, with the index at 2.
					while(m_path_timer > m_head_cam_data_to.m_time && m_head_cam_data_idx + 1 < HeadCamFrameData.Count)
					{
						m_head_cam_data_from = HeadCamFrameData[m_head_cam_data_idx];
						m_head_cam_data_to = HeadCamFrameData[m_head_cam_data_idx + 1];
						m_head_cam_data_idx++;
					}
				}

				// After the last keyframe the blend fraction exceeds 1, and Lerp clamps it, so the
				// camera holds the final frame.
				SetHeadCameraPosition(m_path_timer);
			}
		}
	}

	/// <summary>
	/// Blends anchor position and rotation between the bracketing keyframes. For example, with keys
	/// at 0.5 and 1.0 and a time of 0.7, progress is 0.4.
	/// </summary>
	private void SetHeadCameraPosition(float path_time)
	{
		float progress = (path_time - m_head_cam_data_from.m_time) / (m_head_cam_data_to.m_time - m_head_cam_data_from.m_time);

		m_model_references.m_head_camera_anchor.localPosition = Vector3.Lerp(m_head_cam_data_from.m_position, m_head_cam_data_to.m_position, progress);
		m_model_references.m_head_camera_anchor.localRotation = Quaternion.Lerp(m_head_cam_data_from.m_rotation, m_head_cam_data_to.m_rotation, progress);
	}

	/// <summary>
	/// Applies motion after Update has advanced the timer and camera, and skips it while paused.
	/// </summary>
	void LateUpdate()
	{
        if(GameData.isChancePaused) { return; } 

		if(m_playing)
		{
			// Move the player along the curve, align to the start of the curve, or align to world z axis
			UpdatePlayerMotion(Time.deltaTime, true);
		}
		else if(m_movement_speed > 0)
		{
			// Stop the player as fast as possible
			UpdatePlayerEndingPhase(Time.deltaTime, true);
		}
	}

	/// <summary>
	/// Wraps an angle by at most one turn, then clamps it; for example, -370 becomes -10 before
	/// clamping.
	/// </summary>
	private float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
		{
			angle += 360F;
		}
		if (angle > 360F)
		{
			angle -= 360F;
		}

		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Moves the player straight along the target rotation, slowing down unless a manual override
	/// is active. Once speed reaches exactly zero it crossfades to the looping casual idle clip.
	/// </summary>
	public void UpdatePlayerEndingPhase(float delta_time, bool update_rigidbody = true)
	{
		if(m_manual_path_override == false)
		{
			// For example, a speed of 3 with a 0.5 second frame drops to 2, and the value never
			// goes below zero.
			m_movement_speed = Mathf.Max(0.0f, m_movement_speed - END_PHASE_DECELLERATION * delta_time);
		}

		// move the player forward
		m_player_position += m_player_target_rotation * Vector3.forward * m_movement_speed * delta_time;

		// update the animation time
		UpdateAnimationState(GetMovementAnimForSpeed(m_movement_speed), delta_time);

		// update the player rotation
		m_player_rotation = Quaternion.Lerp(m_player_rotation, m_player_target_rotation, 0.1f /* auto smooth rotation */);

		if(update_rigidbody)
		{
			ModelRigidbody.position = m_player_position;
			ModelRigidbody.rotation = m_player_rotation;
		}

		// LateUpdate stops calling this once speed is zero, so the idle crossfade normally happens
		// only on the call that brings the player to a stop.
		if(m_movement_speed == 0.0f)
		{
			m_player_animation = GetIdleAnimationName(IDLE_STATE_ANIM.CASUAL);
			m_player_animation_time = 0.0f;
			m_model_references.m_animation.CrossFade(m_player_animation);
			m_model_references.m_animation[m_player_animation].wrapMode = WrapMode.Loop;
		}
	}

	/// <summary>
	/// Calculate the player's position at the next time step
	/// </summary>
	/// <param name="delta_time">Delta time.</param>
	/// <param name="update_rigidbody">If set to <c>true</c> update rigidbody directly.</param>
	public void UpdatePlayerMotion(float delta_time, bool update_rigidbody = true)
	{
		float progress = 0.0f;
		Vector3 postBounceForwards = Vector3.zero;
		// Straight phase: steps along the direction from last frame's position to the target, then
		// measures straight-line distance from the phase start.
		if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.LINEAR_MOVEMENT)
		{
			// calculate the player's next position before the next animation state
			m_player_position += (m_current_phase.m_target_position - m_last_position).normalized * m_movement_speed * delta_time;

			// track how far the player has traveled along the path
			m_phase_distance_covered = (m_player_position - m_phase_start_position).magnitude;

			// Backwards phases already hold a flipped m_direction_vec, so the player faces away
			// from the direction of travel.
			m_player_target_rotation = Quaternion.LookRotation(m_direction_vec);
		}
		else if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
		{
			// calculate the player's next position before the next animation state
			m_phase_distance_covered += m_movement_speed * delta_time;

			m_player_position = m_current_phase.m_bezier.GetPointAtDistance(m_phase_distance_covered);
			m_direction_vec = m_player_position - m_last_position;

			m_player_target_rotation = Quaternion.LookRotation(m_direction_vec);
		}
		else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.ACTION)
		{
			// Action phase: while driving the rigidbody, time is read from the live clip once it
			// has started; otherwise it is advanced by hand at the phase speed.
			m_player_animation_time = update_rigidbody == true && m_current_action_anim_state.time > 0 ? m_current_action_anim_state.time : m_player_animation_time + delta_time * m_current_phase.m_speed;

			if(postBounceForwards != Vector3.zero)
			{
				m_player_rotation = Quaternion.LookRotation(m_current_action_anim_settings.m_direction_anim_exit_override);
			}

			// Player positioning
			Quaternion projected_rotation = Quaternion.LookRotation(m_current_phase.m_target_position - m_phase_start_position);
			// Clip time as a fraction of clip length; it feeds the distance curve, and the
			// position lies on the straight line from the start toward the target.
			float normalised_time = m_player_animation_time / m_current_action_anim_state.length;

			// For example, a curve value of 0.5 with m_distance_covered of 3 places the player 1.5
			// units from the start.
			m_player_position = m_phase_start_position + projected_rotation * Vector3.forward * m_current_action_anim_settings.m_distance_progression.Evaluate(normalised_time) * m_current_action_anim_settings.m_distance_covered;

			// If clip time stops increasing (the clip has ended or stalled), distance jumps to the
			// curve's end value so progress can reach the completion threshold.
			m_phase_distance_covered = m_player_animation_time > m_prev_player_animation_time ? (m_player_position - m_phase_start_position).magnitude : m_current_action_anim_settings.m_distance_progression.Evaluate(1) * m_current_action_anim_settings.m_distance_covered;

			// Player target rotation
			m_player_target_rotation = Quaternion.LookRotation(m_direction_vec);

			m_prev_player_animation_time = m_player_animation_time;
		}
		else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.TURN)
		{
			Vector3 mid_pos = m_current_phase.m_mid_position;
			Vector3 target_pos = m_current_phase.m_target_position;

			// Turn phase: time comes from the live clip when driving the rigidbody, and is
			// otherwise advanced at the phase speed.
			m_player_animation_time = update_rigidbody == true ? m_current_action_anim_state.time : m_player_animation_time + delta_time * m_current_phase.m_speed;

			// Normalised time returns the position the player should be along the turn, split into the leg to the mid position and the leg to the target position
			float normalised_time = Mathf.Min(m_player_animation_time / m_current_action_anim_state.length, 1);
			// Leg progress runs from 0 to 2: values below 1 lerp from the start to the mid point,
			// and values from 1 lerp from mid to target. For example, a curve value of 0.75 gives
			// 1.5, halfway along the second leg.
			float leg_progress = m_current_turn_settings.m_distance_progression.Evaluate(normalised_time) * 2;
			if(leg_progress == 0)
			{
			}
			else if(leg_progress < 1)
			{
				Quaternion projected_rotation = Quaternion.LookRotation(m_phase_start_position - m_current_phase.m_mid_position);

				m_player_position = Vector3.Lerp(m_phase_start_position, m_current_phase.m_mid_position, leg_progress);
			}
			else
			{
				Quaternion projected_rotation = Quaternion.LookRotation(m_current_phase.m_mid_position - m_current_phase.m_target_position);

				m_player_position = Vector3.Lerp(m_current_phase.m_mid_position, m_current_phase.m_target_position, leg_progress - 1);
			}

			// Distance follows clip time; if time has stalled it becomes the full length, which
			// forces completion.
			m_phase_distance_covered = m_player_animation_time > m_prev_player_animation_time ? normalised_time * m_phase_length : m_phase_length;

			m_prev_player_animation_time = m_player_animation_time;
		}
		else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.IDLE)
		{
			// Idle phase: only timers advance and the position is left unchanged.
			m_player_animation_time += delta_time;
			m_phase_timer += delta_time;
		}

		// calculate next path phase progress progress
		if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.IDLE)
		{
			// A zero duration completes the idle phase on its first update.
			if(m_current_phase.m_duration == 0.0f)
			{
				progress = 1.0f;
			}
			else
			{
				progress = m_phase_timer / m_current_phase.m_duration;
			}
		}
		else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.TURN)
		{
			progress = m_phase_distance_covered / m_phase_length;
		}
		else
		{
			progress = m_phase_distance_covered / m_phase_length;
		}

		// Player reached target position in path - fix skid
		if (progress >= 0.99f)
		{
			// Turns are not lerped toward their target rotation, so both rotations are snapped to
			// the second leg's direction at completion.
			if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.TURN)
			{
				m_player_target_rotation = Quaternion.LookRotation(m_current_phase.m_target_position - m_current_phase.m_mid_position);
				m_player_rotation = Quaternion.LookRotation(m_current_phase.m_target_position - m_current_phase.m_mid_position);
			}

			m_path_phase_idx++;

			if(postBounceForwards != Vector3.zero) {
				m_player_rotation = Quaternion.LookRotation(postBounceForwards);
			}

			// reset phase position for next time SetNextPhase is called
			m_phase_distance_covered -= m_phase_length;

            // The next phase starts exactly where this phase was meant to end: idle at its own
            // start, curve at the bezier end point, and others at their target.
            Vector3 final_phase_position;
            if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.IDLE)
            {
                final_phase_position = m_phase_start_position;
            }
            else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
            {
                final_phase_position = m_current_phase.m_bezier.p3;
            }
            else
            {
                final_phase_position = m_current_phase.m_target_position;
            }

			// When the path is exhausted, playing stops and LateUpdate switches to the
			// decelerating ending phase.
			if (!SetNextPhase(m_path_phase_idx, final_phase_position))
			{
				m_playing = false;
			}

            // Progress is recomputed against the new phase so that the speed lookup below uses the
            // new phase's curve.
            progress = m_phase_distance_covered / m_phase_length;
		}

		if(m_playing)
		{
            // Only running phases change speed and step their clip here; action and turn clips
            // advance by their own time.
            if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.LINEAR_MOVEMENT || m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
			{
				// Move to calculate the next anim cog
				m_movement_speed = GetPlayerPhaseSpeed(progress);
				UpdateAnimationState(GetMovementAnimForSpeed(m_movement_speed), delta_time);
			}
		}

		// update the player rotation
		if(postBounceForwards == Vector3.zero && m_current_phase.m_phase_type != ANIMATION_PHASE_TYPE.TURN)
		{
			m_player_rotation = Quaternion.Lerp(m_player_rotation, m_player_target_rotation, 0.1f /* auto smooth rotation */);
		}

		// update the rigidbody if necessary
		if(update_rigidbody)
		{
			ModelRigidbody.position = m_player_position;
			ModelRigidbody.rotation = m_player_rotation;
		}
	}

    /// <summary>
    /// Interpolates from the phase's start speed to its end speed, either linearly or through the
    /// speed curve; any other method returns the start speed. For example, from 2 to 6 at a
    /// progress of 0.25, linear gives 3.
    /// </summary>
    private float GetPlayerPhaseSpeed(float phase_progress)
	{
        // Zero progress is nudged to 0.01 before interpolating.
        if(phase_progress == 0)
        {
            phase_progress = 0.01f;
        }

        if(m_current_phase.m_speed_interpolation == INTERPOLATION_METHOD.LINEAR)
		{
			return Mathf.Lerp(m_current_phase.m_speed, m_current_phase.m_speed_to, phase_progress);
		}
        else if(m_current_phase.m_speed_interpolation == INTERPOLATION_METHOD.CURVE)
		{
            return Mathf.Lerp(m_current_phase.m_speed, m_current_phase.m_speed_to, m_current_phase.m_speed_curve.Evaluate(phase_progress));
		}

		return m_current_phase.m_speed; // defaults to current_speed
	}

	/// <summary>
	/// Adds this frame's travel to the stride distance, swaps and crossfades the running clip when
	/// the settings change, and sets the clip's playback speed from how fast stride progress
	/// advanced.
	/// </summary>
	public void UpdateAnimationState(AnimationCogSettings anim_settings, float delta_time)
	{
		// used to compare the distance travelled during this frame to the last to calcualte speed
		m_cycle_distance += (m_player_position - m_last_position).magnitude;
		m_last_position = m_player_position;


		if (anim_settings == null)
		{
			Debug.LogWarning("UpdateAnimationState - anim_settings is missing");
		}

		if(anim_settings != null)
		{
			AnimationCogSettings last_anim_setting = m_current_movement_anim;
			m_current_movement_anim = anim_settings;

			// handle the animation blending
			if (last_anim_setting != m_current_movement_anim)
			{
				m_player_animation = anim_settings.m_clip.name;
				m_player_animation_time = 0.0f;

				// The new clip's time is reset and its wrap mode set to loop before crossfading,
				// and a missing clip throws a UnityException.
				if(m_model_references.m_animation.GetClip(m_player_animation))
				{
					m_model_references.m_animation[m_player_animation].time = 0.0f;
					m_model_references.m_animation[m_player_animation].wrapMode = WrapMode.Loop;
					m_model_references.m_animation.CrossFade(m_player_animation);
				}
				else
				{
					throw new UnityException(string.Concat("Missing animation : " + m_player_animation));
				}
			}

			m_cog_length = anim_settings.CogLength;

			// Only the excess is wrapped, so a distance exactly equal to the cog length gives a
			// progress of 1.
			if (m_cycle_distance > m_cog_length)
			{
				m_cycle_distance %= m_cog_length;
			}

			m_cog_progress = m_cycle_distance / m_cog_length;
			// Handles wrap-around: going from 0.9 to 0.1 counts as 0.1 - (0.9 - 1) = 0.2 of a
			// stride, and that is then divided by the frame time. A zero frame time gives zero
			// speed.
			m_cog_rotation_speed = delta_time == 0 ? 0 : (m_cog_progress - (m_cog_progress < m_last_cog_progress ? m_last_cog_progress - 1 : m_last_cog_progress)) / delta_time;

			if (m_current_phase != null)
			{
				// Backwards phases play the clip in reverse at the same rate.
				m_model_references.m_animation[m_player_animation].speed = (m_current_phase.m_backwards ? -1 : 1) * m_cog_rotation_speed;
				m_player_animation_time += delta_time * m_cog_rotation_speed * (m_current_phase.m_backwards ? -1 : 1);
			}

			m_last_cog_progress = m_cog_progress;
		}
	}

	/// <summary>
	/// Picks the running setup for a speed. With no current phase it returns the first entry.
	/// Otherwise the last entry in list order whose start speed has been reached and whose movement
	/// type matches wins, and the first entry is the fallback.
	/// </summary>
	private AnimationCogSettings GetMovementAnimForSpeed(float movement_speed)
	{
		MovementAnimationSettings anim_settings = null;

		if(m_current_phase == null) {
			anim_settings = PlayerAnimSettingManagerRef.m_movement_anim_setups[0];
		}

		foreach (MovementAnimationSettings anim_setup in PlayerAnimSettingManagerRef.m_movement_anim_setups)
		{

			// The first iteration always assigns because anim_settings starts null. For example,
			// with start speeds 0, 2 and 5 and a speed of 3, the entry at index 1 is chosen.
			if (anim_settings == null
					|| (m_current_phase != null && movement_speed >= anim_setup.m_start_speed && anim_setup.m_movement_type == m_current_phase.m_movement_animation_type))
			{
				anim_settings = anim_setup;
			}
		}

		return anim_settings;
	}

	/// <summary>
	/// Returns the player to the first phase and freezes it on the first frame of the starting
	/// clip, ready for PlayPath. It uses the transform's position and forward as the start position
	/// and initial facing.
	/// </summary>
	public void SetStartState(bool update_rigidbody = true)
	{
		if(m_path.Count == 0)
		{
			Debug.LogWarning("No player path defined", m_gameobject);
			return;
		}

		Reset();

		m_playing = false;
		m_manual_path_override = false;

		// Use the first type of anmation as this is used as the base for all subsequent animation cog calculations
		m_current_movement_anim = null;

		m_direction_vec = m_transform.forward;
		// force_start_pose snaps the rotation, so the player begins already facing along the first
		// phase.
		SetNextPhase(0, m_transform.position, true);

		m_player_position = m_phase_start_position;
		// Last position is taken from the rigidbody before it is moved, so the first stride update
		// measures from there.
		m_last_position = ModelRigidbody.position;

		if (update_rigidbody)
		{
			ModelRigidbody.position = m_player_position;
		}

		// reset the head cam position so it starts starts the path in the same with every restart animate call
		if(HeadCamFrameData != null && HeadCamFrameData.Count > 0)
		{
            SetHeadCamBaseModelChild();
			// Needs at least two keyframes, because the blend reads both frame 0 and frame 1.
			m_head_cam_data_from = HeadCamFrameData[0];
			m_head_cam_data_to = HeadCamFrameData[1];
			m_head_cam_data_idx = 1;

			SetHeadCameraPosition(0.0f);
		}
		else
		{
            SetHeadCamHeadBoneChild();
		}

		// Running phases set the clip name through UpdateAnimationState here; idle, action and
		// turn phases already set it in SetNextPhase.
		if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.LINEAR_MOVEMENT || m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
		{
			UpdateAnimationState(GetMovementAnimForSpeed(GetPlayerPhaseSpeed(0f)), 0.0f);
		}

		// Samples frame 0 onto the model, then stops the clip so the pose holds until PlayPath
		// plays it.
		ModelGameObject.SampleAnimation(m_model_references.m_animation[m_player_animation].clip, 0.0f);
		m_model_references.m_animation[m_player_animation].time = 0.0f;
		m_model_references.m_animation.Stop(m_player_animation);
	}



	/// goal scored reactions :
	/// - goal scorer
	/// - participants in goal build up player
	/// - non-participants in goal build up players
	/// goal conceded reactions :
	/// - goal conceded player
	/// - oppossing players

    public void StartGoalConcededReaction()
	{
		// Stops the path and turns the player toward the ball on the horizontal plane. Speed is
		// left unchanged, so the ending phase slows the player down while turning.
		m_playing = false;
		var target_dir = FlickControlSystemTom.Ball.m_transform_reference.position - ModelTransform.position;
		target_dir.y = 0.0f;
		m_player_target_rotation = Quaternion.LookRotation(target_dir);
	}

    /// <summary>
    /// Goal scored and goal missed reactions share the same run-in toward the given point.
    /// </summary>
    public void StartGoalScoredReaction(Vector3 player_target_position)
    {
        SetupManualPathOverride(player_target_position);
    }

    public void StartGoalMissedReaction(Vector3 player_target_position)
    {
        SetupManualPathOverride(player_target_position);
    }

    /// <summary>
    /// used to override the idle animations with movement run in animations after a goal has been scored or missed
    /// </summary>
    /// <param name="player_target_position"></param>
    private void SetupManualPathOverride(Vector3 player_target_position)
    {
		m_playing = false;
		m_manual_path_override = true;
		// The random speed is between 2 and 4; for example, a random value of 0.5 gives 3. Because
		// playing is false and the override blocks deceleration, the ending phase keeps the player
		// running at this speed.
		m_movement_speed = Mathf.Lerp(2.0f, 4.0f, Random.value);

		// set the intended target rotation
		var target_dir = player_target_position - ModelTransform.position;
		target_dir.y = 0.0f;
		m_player_target_rotation = Quaternion.LookRotation(target_dir);

		// this is set so that we force refresh the movement animation to be playing
		m_current_movement_anim = null;
    }

    /// <summary>
    /// Starts playback from the state prepared by SetStartState. Without a current phase, it
    /// instead makes sure the player is stopped.
    /// </summary>
    public void PlayPath()
	{
		if (m_current_phase != null)
		{
			m_playing = true;
			m_path_timer = 0.0f;

			// Resumes the clip that SetStartState stopped on its first frame.
			m_model_references.m_animation.Play(m_player_animation);
		}
		else
		{
			m_movement_speed = 0.0f;
			m_playing = false;
		}
	}

	/// <summary>
	/// Makes the phase at the given index current, beginning at start_pos. It returns false past
	/// the end of the path and leaves the current phase as it was. Each phase type sets its length,
	/// facing and clip, and all types reset the previous clip time to -1.
	/// </summary>
	private bool SetNextPhase(int phase_index, Vector3 start_pos, bool force_start_pose = false)
	{
		if(phase_index >= m_path.Count)
		{
			return false;
		}

		m_current_phase = m_path[phase_index];
		m_phase_start_position = start_pos;
		// Start speed from the phase; idle phases then override it with zero.
		m_movement_speed = GetPlayerPhaseSpeed(0f);

		if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.IDLE)
		{
			m_player_animation = GetIdleAnimationName(m_current_phase.m_idle_state_anim);
			m_player_animation_time = 0.0f;

			m_model_references.m_animation.CrossFade(m_player_animation);
			m_model_references.m_animation[m_player_animation].wrapMode = WrapMode.Loop;

			m_movement_speed = 0f;
			m_phase_timer = 0;
			// A zero length means idle completion depends only on m_phase_timer and m_duration.
			m_phase_length = 0;
			m_current_movement_anim = null;

			m_player_target_rotation = Quaternion.Euler(new Vector3(0, m_current_phase.m_y_rotation, 0));
		}
		else if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.LINEAR_MOVEMENT)
		{
			m_phase_length = (m_current_phase.m_target_position - m_phase_start_position).magnitude;

			m_direction_vec = m_current_phase.m_target_position - m_phase_start_position;

			if(m_current_phase.m_backwards == true)
			{
				m_direction_vec = Quaternion.Euler(0.0f, 180.0f, 0.0f) * m_direction_vec;
			}

			m_player_target_rotation = Quaternion.LookRotation(m_direction_vec);
		}
		else if(m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
		{
			m_phase_length = m_current_phase.m_bezier.GetLength();
            // Initial facing aims at a point a short way along the curve (t = 0.05) rather than at
            // its end.
            m_direction_vec = m_current_phase.m_bezier.GetPointAtTime(0.05f) - m_phase_start_position;

			if (m_current_phase.m_backwards == true)
			{
                m_direction_vec = Quaternion.Euler(0.0f, 180.0f, 0.0f) * m_direction_vec;
			}

			m_player_target_rotation = Quaternion.LookRotation(m_direction_vec);
		}
		else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.ACTION)
		{
			m_phase_length = (m_current_phase.m_target_position - m_phase_start_position).magnitude;
			m_direction_vec = m_current_phase.m_target_position - m_phase_start_position;

			// Get the anim settings from the manager
			m_current_action_anim_settings = GetActionAnimSetup(m_current_phase.m_action_type);

			// setup the value we need and crossfade to the next animation
			m_player_animation = m_current_action_anim_settings.m_clip.name;
			m_player_animation_time = 0.0f;
			m_model_references.m_animation.CrossFade(m_player_animation);
			m_current_action_anim_state = m_model_references.m_animation[m_player_animation];
			m_current_action_anim_state.speed = m_current_phase.m_speed;

			// clear cog
			m_current_movement_anim = null;
		}
		else if (m_current_phase.m_phase_type == ANIMATION_PHASE_TYPE.TURN)
		{
			// Turn length is the sum of both legs; for example, start (0,0,0), mid (0,0,3) and
			// target (0,0,0) give 6.
			m_phase_length = (m_current_phase.m_mid_position - m_phase_start_position).magnitude + (m_current_phase.m_mid_position - m_current_phase.m_target_position).magnitude;
			m_direction_vec = m_current_phase.m_target_position - m_phase_start_position;

			m_player_target_rotation = Quaternion.LookRotation(m_direction_vec);

			// Get the anim settings from the manager
			m_current_turn_settings = GetTurnSetup(m_current_phase.m_turn_type);

			// setup the value we need and crossfade to the next animation
			m_player_animation = m_current_turn_settings.m_clip.name;
			m_player_animation_time = 0.0f;
			m_model_references.m_animation.CrossFade(m_player_animation);
			m_current_action_anim_state = m_model_references.m_animation[m_player_animation];
			// The clip's AnimationState speed is set to the phase speed, and this time is what
			// UpdatePlayerMotion reads back while driving the rigidbody.
			m_current_action_anim_state.speed = m_current_phase.m_speed;

			// clear cog
			m_current_movement_anim = null;
		}

		// Only SetStartState forces the pose; later phases reach their target rotation by lerping.
		if(force_start_pose)
		{
			m_player_rotation = m_player_target_rotation;
			ModelRigidbody.rotation = m_player_rotation;
		}

		m_prev_player_animation_time = -1.0f;

		return true;
	}

	//-----------------------------------
	// Head Cam
	//-----------------------------------
	public void SetAsHumanPlayer(bool state)
	{
		m_model_references.m_head_camera.enabled = state;

		if(state) {
			SetPlayerVisiblity(PLAYER_VISIBILITY.HEADLESS);
		}
		else {
			SetPlayerVisiblity(PLAYER_VISIBILITY.VISIBLE);
		}
	}

    /// <summary>
    /// Attaches the camera anchor to the head bone at a fixed local offset and clears its rotation.
    /// This is skipped outside play mode.
    /// </summary>
    private void SetHeadCamHeadBoneChild()
	{
        if(!Application.isPlaying) { return; }
		m_model_references.m_head_camera_anchor.parent = m_model_references.m_head_bone;
		m_model_references.m_head_camera_anchor.localPosition = new Vector3(0.0f, -4.24f, 0.0f);
		m_model_references.m_head_camera_anchor.localRotation = Quaternion.identity;
	}

    /// <summary>
    /// Keeps the anchor's current local pose and only changes its parent to the model base, so
    /// keyframe poses are read relative to the body.
    /// </summary>
    private void SetHeadCamBaseModelChild()
	{
        if (!Application.isPlaying) { return; }
		m_model_references.m_head_camera_anchor.parent = ModelTransform;
	}

	/// <summary>
	/// Update the parameters of every phase in the path so that it can be re-generated after the starting position has been changed to walk the path
	/// </summary>
	public void WalkUpdatePath()
	{
		// The direction and last target carry from each moving phase into the next, starting from
		// the player's transform.
		Vector3 direction = Transform.rotation * Vector3.forward;
		Vector3 last_target = Transform.position;
		foreach (PlayerAnimationPhase phase in m_path)
		{
			if (phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
			{
				// Keeps the first handle's length but re-aims it along the incoming direction,
				// then sets its y to zero.
				var distance = (phase.m_bezier.p1 - phase.m_bezier.p0).magnitude;
				phase.m_bezier.p1 = phase.m_bezier.p0 + direction * distance;
				phase.m_bezier.p1.y = 0;
				phase.m_target_position = phase.m_bezier.p3;
                phase.m_bezier.UpdateCurve();
			}
			else if (phase.m_phase_type == ANIMATION_PHASE_TYPE.ACTION)
			{
				// The action target lies EndDistance from the previous target, along the incoming
				// direction rotated by the phase's angle offset.
				phase.m_target_position = last_target + Quaternion.LookRotation(direction) * Quaternion.Euler(0, phase.m_angle_offset, 0) * Vector3.forward * GetActionAnimSetup(phase.m_action_type).EndDistance;
			}
			else if (phase.m_phase_type == ANIMATION_PHASE_TYPE.TURN)
			{
				// Mid point: straight ahead by the turn's end distance. Target: back from the mid
				// point by the same distance, rotated by the angle offset.
				phase.m_mid_position = last_target + Quaternion.LookRotation(direction) * Vector3.forward * GetTurnSetup(phase.m_turn_type).EndDistance;
				phase.m_target_position = phase.m_mid_position - Quaternion.LookRotation(direction) * Quaternion.Euler(0, phase.m_angle_offset, 0) * Vector3.forward * GetTurnSetup(phase.m_turn_type).EndDistance;
			}

			// Idle phases change neither the carried direction nor the last target.
			if (phase.m_phase_type != ANIMATION_PHASE_TYPE.IDLE)
			{
				if (phase.m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT)
				{
					direction = phase.m_bezier.EndDirection;
				}
				else
				{
					direction = (phase.m_target_position - last_target).normalized;
				}
				last_target = phase.m_target_position;
			}
		}
	}

	/// <summary>
	/// Clears only path progress and speed; clip, stride and camera state are left for
	/// SetStartState to reset.
	/// </summary>
	private void Reset()
	{
		m_path_phase_idx = 0;
		m_phase_distance_covered = 0.0f;
		m_movement_speed = 0.0f;
	}

	/// <summary>
	/// Maps a turn type to its settings; any unmatched type gets the right running turn.
	/// </summary>
	public ActionAnimationSettings GetTurnSetup(TURN_ACTION_TYPE type)
	{
		switch (type)
		{
			case TURN_ACTION_TYPE.TURN_180_LEFT_WALKING:
				return PlayerAnimSettingManagerRef.m_turn_180_left_walking_setup;
			case TURN_ACTION_TYPE.TURN_180_RIGHT_WALKING:
				return PlayerAnimSettingManagerRef.m_turn_180_right_walking_setup;
			case TURN_ACTION_TYPE.TURN_180_LEFT_RUNNING:
				return PlayerAnimSettingManagerRef.m_turn_180_left_running_setup;
			case TURN_ACTION_TYPE.TURN_180_RIGHT_RUNNING:
				return PlayerAnimSettingManagerRef.m_turn_180_right_running_setup;
			case TURN_ACTION_TYPE.WALL_JUMP_TURN_180_LEFT:
				return PlayerAnimSettingManagerRef.m_wall_jump_turn180_left;
			case TURN_ACTION_TYPE.WALL_JUMP_TURN_180_RIGHT:
				return PlayerAnimSettingManagerRef.m_wall_jump_turn180_right;
		}

        return PlayerAnimSettingManagerRef.m_turn_180_right_running_setup; 
	}

	/// <summary>
	/// Maps an action type to its settings on the manager; any unmatched type gets the side-foot
	/// kick.
	/// </summary>
	public ActionAnimationSettings GetActionAnimSetup(PHASE_ACTION_TYPE type)
	{
		switch (type)
		{
			case PHASE_ACTION_TYPE.LOB:

				return PlayerAnimSettingManagerRef.m_lob_kick_setup;
			case PHASE_ACTION_TYPE.SIDE_FOOT:

				return PlayerAnimSettingManagerRef.m_side_foot_kick_setup;
			case PHASE_ACTION_TYPE.STRIKE:

				return PlayerAnimSettingManagerRef.m_strike_kick_setup;
			case PHASE_ACTION_TYPE.STRIKE_LEFTY:

				return PlayerAnimSettingManagerRef.m_strike_kick_lefty_setup;
			case PHASE_ACTION_TYPE.STRIKE_AND_STOP_RIGHTY:

				return PlayerAnimSettingManagerRef.m_strike_kick_and_stop_righty_setup;
			case PHASE_ACTION_TYPE.STRIKE_AND_STOP_LEFTY:

				return PlayerAnimSettingManagerRef.m_strike_kick_and_stop_lefty_setup;
			case PHASE_ACTION_TYPE.STANDING_UP_TACKLE:

				return PlayerAnimSettingManagerRef.m_standingUp_tackle_setup;
			case PHASE_ACTION_TYPE.SLIDING_TACKLE:

				return PlayerAnimSettingManagerRef.m_sliding_tackle_setup;
			case PHASE_ACTION_TYPE.SLIDING_TACKLE_RIGHTY:

				return PlayerAnimSettingManagerRef.m_sliding_tackle_righty_setup;
			case PHASE_ACTION_TYPE.SLIDING_TACKLE_LEFTY:

				return PlayerAnimSettingManagerRef.m_sliding_tackle_lefty_setup;
			case PHASE_ACTION_TYPE.PASS_CROSS_RUNNING_LEFTY:
			
				return PlayerAnimSettingManagerRef.m_pass_cross_running_lefty_setup;
			case PHASE_ACTION_TYPE.PASS_CROSS_RUNNING_RIGHTY:
			
				return PlayerAnimSettingManagerRef.m_pass_cross_running_righty_setup;
			case PHASE_ACTION_TYPE.PASS_SHORT_MID_LEFTY:
			
				return PlayerAnimSettingManagerRef.m_pass_short_mid_lefty_setup;
			case PHASE_ACTION_TYPE.PASS_SHORT_MID_RIGHTY:
			
				return PlayerAnimSettingManagerRef.m_pass_short_mid_righty_setup;
			case PHASE_ACTION_TYPE.PASS_SHORT_RIGHTY:
			
				return PlayerAnimSettingManagerRef.m_pass_short_righty_setup;
			case PHASE_ACTION_TYPE.PASS_SHORT_LEFTY:
			
				return PlayerAnimSettingManagerRef.m_pass_short_lefty_setup;
			case PHASE_ACTION_TYPE.PASS_STATIONARY_SHORT_INSIDE_RIGHTY:
			
				return PlayerAnimSettingManagerRef.m_pass_stationary_short_inside_righty_setup;
			case PHASE_ACTION_TYPE.PASS_STATIONARY_SHORT_INSIDE_LEFTY:
			
				return PlayerAnimSettingManagerRef.m_pass_stationary_short_inside_lefty_setup;
			case PHASE_ACTION_TYPE.JUMP_OVER_TACKLE:

				return PlayerAnimSettingManagerRef.m_jump_over_tackle;
			case PHASE_ACTION_TYPE.JUMP_OVER_TACKLE_MIRROR:

				return PlayerAnimSettingManagerRef.m_jump_over_tackle_mirror;
			case PHASE_ACTION_TYPE.WALL_JUMP_NADS:

				return PlayerAnimSettingManagerRef.m_wall_jump_nads;
			case PHASE_ACTION_TYPE.WALL_STEP_LEFT:

				return PlayerAnimSettingManagerRef.m_wall_step_left;
			case PHASE_ACTION_TYPE.WALL_STEP_RIGHT:

				return PlayerAnimSettingManagerRef.m_wall_step_right;
			case PHASE_ACTION_TYPE.WALK_SIDEWAYS_FAST_LEFT:

				return PlayerAnimSettingManagerRef.m_walk_sideways_fast_left;
			case PHASE_ACTION_TYPE.WALK_SIDEWAYS_FAST_RIGHT:

				return PlayerAnimSettingManagerRef.m_walk_sideways_fast_right;
			case PHASE_ACTION_TYPE.JOCKY_LEFT:

				return PlayerAnimSettingManagerRef.m_jocky_left;
			case PHASE_ACTION_TYPE.JOCKY_RIGHT:

				return PlayerAnimSettingManagerRef.m_jocky_right;
			case PHASE_ACTION_TYPE.DRIBBLE_TOUCH_LEFTY:
				return PlayerAnimSettingManagerRef.m_dribble_touch_lefty;
			case PHASE_ACTION_TYPE.DRIBBLE_TOUCH_RIGHTY:
				return PlayerAnimSettingManagerRef.m_dribble_touch_righty;
			case PHASE_ACTION_TYPE.CONTROL_CHEST:
		
				return PlayerAnimSettingManagerRef.m_control_chest;
			case PHASE_ACTION_TYPE.CONTROL_STEPOVER_FINESSE_LEFT:
				
				return PlayerAnimSettingManagerRef.m_control_stepover_finesse_lefty;
			case PHASE_ACTION_TYPE.CONTROL_STEPOVER_FINESSE_RIGHT:
				
				return PlayerAnimSettingManagerRef.m_control_stepover_finesse_righty;
			case PHASE_ACTION_TYPE.HEADER_DIVING:

				return PlayerAnimSettingManagerRef.m_header_diving;
			case PHASE_ACTION_TYPE.DEFENSIVE_HEADER:

				return PlayerAnimSettingManagerRef.m_defensive_header;
		}

        return PlayerAnimSettingManagerRef.m_side_foot_kick_setup; 
	}

	/// <summary>
	/// Looks up the named idle state on the model and returns its clip's name; any unmatched value
	/// returns the casual idle.
	/// </summary>
	public string GetIdleAnimationName(IDLE_STATE_ANIM idle_anim)
	{
		switch(idle_anim)
		{
		case IDLE_STATE_ANIM.CASUAL:
			return m_model_references.m_animation[IDLE_CASUAL_ANIM_NAME].clip.name;
		case IDLE_STATE_ANIM.DEFENSIVE:
			return m_model_references.m_animation[IDLE_DEFENSIVE_ANIM_NAME].clip.name;
		case IDLE_STATE_ANIM.DEFENSIVE_LEFT:
			return m_model_references.m_animation[IDLE_DEFENSIVE_LEFT_ANIM_NAME].clip.name;
		case IDLE_STATE_ANIM.DEFENSIVE_RIGHT:
			return m_model_references.m_animation[IDLE_DEFENSIVE_RIGHT_ANIM_NAME].clip.name;
		}

        return m_model_references.m_animation[IDLE_CASUAL_ANIM_NAME].clip.name; 	}

    /// <summary>
    /// Points the head bone at a world position, building the look rotation with world forward as
    /// up and then applying the head offset. It can also clamp each Euler angle to the stored
    /// limits.
    /// </summary>
    public void HeadLookAtPoint(Vector3 position, bool clamp = true)
	{
        var lookDir = (position - HeadBone.position).normalized;

		var oriented_forward = Quaternion.LookRotation(lookDir, Vector3.forward);

        // Euler angles here fall in 0 to 360, so the limits must be given in that range.
        var eulerAngles = (oriented_forward * m_head_rotation_offset).eulerAngles;

		if (clamp)
		{
			eulerAngles.x = Mathf.Clamp(eulerAngles.x, m_top_left_head_rotation_limit.x, m_bottom_right_head_rotation_limit.x);
			eulerAngles.y = Mathf.Clamp(eulerAngles.y, m_top_left_head_rotation_limit.y, m_bottom_right_head_rotation_limit.y);
			eulerAngles.z = Mathf.Clamp(eulerAngles.z, m_bottom_right_head_rotation_limit.z, m_top_left_head_rotation_limit.z);
		}

        HeadBone.rotation = Quaternion.Euler(eulerAngles);
	}

    /// <summary>
    /// Reset head cam to top-down setting
    /// </summary>
    public void ResetHeadCamera()
    {
        m_model_references.m_head_camera.transform.localPosition = MatchPlayer.HEAD_CAM_ANCHOR_POSITION_OFFSET;
        m_model_references.m_head_camera.transform.localRotation = Quaternion.Euler(new Vector3(-90.0f, 90.0f, 0.0f));
    }

	/// <summary>
	/// Switches the visible and invisible meshes for each mode; the hair renderer is optional. This
	/// assumes at least two body renderers.
	/// </summary>
	public void SetPlayerVisiblity(PLAYER_VISIBILITY visibility)
	{
		// Complete: every mesh, visible or invisible, is off.
		if (visibility == PLAYER_VISIBILITY.COMPLETE)
		{
			m_model_references.m_invisible_head_mesh_renderer.enabled = false;
			m_model_references.m_invisible_body_mesh_renderer.enabled = false;
			
			m_model_references.m_head_mesh_renderer.enabled = false;
			m_model_references.m_body_mesh_renderers[0].enabled = false;
			m_model_references.m_body_mesh_renderers[1].enabled = false;

			if(m_model_references.m_hair_mesh_renderer != null) {
				m_model_references.m_hair_mesh_renderer.enabled = false;
			}
		}
		else if(visibility == PLAYER_VISIBILITY.VISIBLE)
		{
			m_model_references.m_body_mesh_renderers[0].enabled = true;
			m_model_references.m_body_mesh_renderers[1].enabled = true;
			m_model_references.m_head_mesh_renderer.enabled = true;

			m_model_references.m_invisible_head_mesh_renderer.enabled = false;
			m_model_references.m_invisible_body_mesh_renderer.enabled = false;

			if(m_model_references.m_hair_mesh_renderer != null) {
				m_model_references.m_hair_mesh_renderer.enabled = true;
			}
		}
		else if(visibility == PLAYER_VISIBILITY.HEADLESS)
		{
			m_model_references.m_body_mesh_renderers[0].enabled = true;
			m_model_references.m_body_mesh_renderers[1].enabled = true;
			m_model_references.m_head_mesh_renderer.enabled = false;

			m_model_references.m_invisible_head_mesh_renderer.enabled = true;
			m_model_references.m_invisible_body_mesh_renderer.enabled = false;

			if(m_model_references.m_hair_mesh_renderer != null) {
				m_model_references.m_hair_mesh_renderer.enabled = false;
			}
		}
		else if(visibility == PLAYER_VISIBILITY.SHADOWS_ONLY)
		{
            m_model_references.m_body_mesh_renderers[0].enabled = false;
            m_model_references.m_body_mesh_renderers[1].enabled = false;
			m_model_references.m_head_mesh_renderer.enabled = false;

			m_model_references.m_invisible_head_mesh_renderer.enabled = true;
			m_model_references.m_invisible_body_mesh_renderer.enabled = true;

			if(m_model_references.m_hair_mesh_renderer != null) {
				m_model_references.m_hair_mesh_renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Replaces the transform pose and the whole path from JSON, with rotation stored as Euler
	/// angles. It then replaces the camera keyframes if the JSON has them, or leaves them empty.
	/// SetStartState still has to run before playing.
	/// </summary>
	public void ImportData(JSONValue json_val)
	{
		// import player data into current player
		JSONObject data = json_val.Obj;

		m_transform.position = Helper.ToVector3(data["player_position"]);
		m_transform.rotation = Quaternion.Euler(Helper.ToVector3(data["player_rotation"]));

		JSONArray player_path_phases = data["player_path_phases"].Array;
		m_path = new List<PlayerAnimationPhase>();

		foreach(JSONValue player_animation in player_path_phases)
		{
			PlayerAnimationPhase phase = new PlayerAnimationPhase();
			phase.ImportData(player_animation);
			m_path.Add(phase);
		}

		if(m_head_cam_frame_data == null) {
			m_head_cam_frame_data = new List<CameraFrameData>();
		}

		m_head_cam_frame_data.Clear();

		// get head cam template
		if(data.ContainsKey("head_cam_frame_data")) {
			ImportPersistentData(data["head_cam_frame_data"].Obj);
		}

		Reset();
	}

    public void ImportPersistentData(string json_string)
    {
        ImportPersistentData(JSONObject.Parse(json_string));
    }

    /// <summary>
    /// Builds keyframes from three parallel arrays indexed by the rotation array's count; times are
    /// in seconds and are compared against the path timer.
    /// </summary>
    public void ImportPersistentData(JSONObject json_data)
    {
        JSONArray head_cam_pos_array = json_data["pos_array"].Array;
        JSONArray head_cam_rot_array = json_data["rot_array"].Array;
        JSONArray head_cam_time_array = json_data["timer_array"].Array;

        m_head_cam_frame_data = new List<CameraFrameData>();
        for (int i = 0; i < head_cam_rot_array.Count; i++)
        {
            m_head_cam_frame_data.Add(new CameraFrameData()
            {
                m_position = Helper.ToVector3(head_cam_pos_array[i]),
                m_rotation = Helper.JSONtoQuaternion(head_cam_rot_array[i].Obj),
                m_time = (float)head_cam_time_array[i].Number
            });
        }
    }

    /// <summary>
    /// Playing and then stopping the clip rewinds it to its first frame without leaving it running.
    /// </summary>
    public void SetToFirstAnimFrame()
	{
		if (m_current_phase != null) {
			m_model_references.m_animation.Play(m_player_animation);
			m_model_references.m_animation.Stop(m_player_animation);
		}
	}
}
