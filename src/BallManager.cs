/*
 * Runs a scripted ball flight. Play resets the ball and timers, and LateUpdate fires each path
 * state's kick once its delay has passed, along with an optional per-kick physics state and a kick
 * sound. Alongside this, a phase machine (before, lead-in, active, after) runs on game time. It
 * eases the time scale down during lead-in, holds it through the 0.02 s game-time window, raises
 * camera and UI events, and forces a kick if none came. ImportData loads path and timing data from
 * JSON. The flick controller's shoot and timer-ended events restore normal speed.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;
using DarkTonic.MasterAudio;


[ExecuteInEditMode]
public class BallManager : MonoBehaviour {

	public delegate void OnBallProgressEvent();

	/// <summary>
	/// Set by the last instance to run Awake, so Instance stays null until then.
	/// </summary>
	private static BallManager m_instance = null;

	/// <summary>
	/// Window length in game seconds, compared against m_total_timer, which grows by scaled
	/// deltaTime.
	/// </summary>
	public const float SHOOT_WINDOW_DURATION_GAME_TIME = 0.02f;
	public static Vector3 ? m_shooting_window_position = null;

	public BallManager.OnBallProgressEvent m_OnShotLeadInStart;
	public System.Action<float> ShootingWindowEnteredEvent;
	public System.Action<float> ShootingWindowIntroEvent;
	public System.Action BallPathFinished;

	[SerializeField]
	private Transform m_transform;
	public Transform Transform { get { return m_transform; } }

	[SerializeField]
	private Rigidbody m_ball_rigidbody;

	[SerializeField]
	private Transform m_ball_transform;

	public float m_shoot_window_start_time = 2.0f;
	/// <summary>
	/// Real seconds the window should last; dividing the game-time window by this gives the
	/// slow-motion scale.
	/// </summary>
	public float m_shoot_window_duration_real_time = 2.0f;
	/// <summary>
	/// Given in real seconds; CalculateShootWindowTimings converts it to game time.
	/// </summary>
	public float m_shoot_window_lead_in_duration = 1.0f;
	public float m_blink_duration = 0.1f;
	public float blink_pause_time = 0.01f;
    public float m_max_chance_duration = 8f;
	public float m_leadin_shoot_cam_offset_time = 0.6f;

	[SerializeField]
	private SoccerBall m_ball;

    [SerializeField]
	private List<RigidbodyPhysicsState> m_ball_physics_states;

	public List<BallPathState> m_path;
	public float m_start_velocity = 0;

	private SHOOTING_WINDOW_PHASE m_shooting_window_phase = SHOOTING_WINDOW_PHASE.BEFORE;

	private BallPathState m_current_state = null;
	/// <summary>
	/// Index of the next kick in both m_path and m_ball_physics_states.
	/// </summary>
	private int m_state_index = 0;
	/// <summary>
	/// Game time since the previous kick, or since Play, measured against the current state's
	/// delay.
	/// </summary>
	private float m_timer = 0.0f;

	[HideInInspector]
	public float m_total_timer = 0.0f;
	private float m_total_timer_real_time = 0;

	private float m_old_time = 0.0f;

    private bool m_data_to_persist = false;

	private float m_shoot_window_time_scale;
	private float m_shoot_window_lead_in_duration_game_time;

	private float m_blink_duration_game_time;
	private float m_blink_game_time_start;

	private bool m_active = false;

	// Public Static Accessors
	public static BallManager Instance {
		get { return m_instance; }
	}

	public static bool HasDataToPersist {
		get { return BallManager.Instance != null && BallManager.Instance.m_data_to_persist; }
	}

	public bool UsingShootingWindow {
		get {
			return true;
		}
	}

	private void OnEnable() {

	}

	private void Awake() {
		m_instance = this;
	}

	/// <summary>
	/// Only in play mode, because ExecuteInEditMode also runs Start in the editor.
	/// </summary>
	private void Start() {
		if (Application.isPlaying) {
			FlickControlSystemTom.Instance.m_OnShootEvent += this.ShootWindowClosed;
			FlickControlSystemTom.Instance.m_OnShootTimerEnded += this.ShootWindowClosed;
		}
	}

	public void ResetBall() {
		 
		m_ball.Reset();
		
		Helper.ResetPhysics(m_ball_rigidbody);
		m_ball_rigidbody.position = this.Transform.position;
	}

	/// <summary>
	/// Call after ImportData, because this reads the path and recomputes the window scale from the
	/// current fields. The ball leaves Transform at m_start_velocity along its forward, and the
	/// first path state is queued if there is one.
	/// </summary>
	public void Play() {
		m_ball.Reset();
		Helper.ResetPhysics(m_ball_rigidbody);
		m_ball_rigidbody.position = this.Transform.position;
		m_ball_rigidbody.velocity = this.Transform.forward * m_start_velocity;
		m_timer = 0;
		m_total_timer = 0;
		m_total_timer_real_time = 0;
		// Baseline for the per-frame real-time increments in LateUpdate.
		m_old_time = Time.realtimeSinceStartup;
		m_active = true;
		m_shooting_window_phase = SHOOTING_WINDOW_PHASE.BEFORE;

		this.CalculateShootWindowTimings();

		//Doing this at the end of the chance anyway, just being careful
		GameData.SetTimeScale(1.0f);

		m_state_index = 0;
		if (m_path.Count > 0) {
			m_current_state = m_path[0];
		}
	}

	private void CalculateShootWindowTimings() {
		// A 20ms window means that the shooting window time scale
		// is shoot_window_time_scale = duration_window_game_time / m_shoot_window_duration_real_time
		m_shoot_window_time_scale = BallManager.SHOOT_WINDOW_DURATION_GAME_TIME / m_shoot_window_duration_real_time;
		// Game time that passes over a lead-in of L real seconds while the scale ramps linearly
		// from 1 down to s, which is the ramp's average (1 + s) / 2 times L. With the defaults, s
		// = 0.02 / 2 = 0.01 and lead-in = 0.01 + 0.5 * 0.99 = 0.505 game seconds.
		m_shoot_window_lead_in_duration_game_time = m_shoot_window_time_scale * m_shoot_window_lead_in_duration + 0.5f * m_shoot_window_lead_in_duration * (1.0f - m_shoot_window_time_scale);
	}

	private void LateUpdate() {
        // Returning early freezes kicks and phases. m_old_time is not advanced, so the paused real
        // time is added to the real-time total on the next frame.
        if (GameData.isChancePaused) {
            return;
        }

		if (m_active) {
			// Increment our ball progress timer upon play
			m_total_timer += Time.deltaTime;

			// Increment our real time total
			float realTimeDiff = Time.realtimeSinceStartup - m_old_time;
			m_total_timer_real_time += realTimeDiff;
			m_old_time = Time.realtimeSinceStartup;

			if (m_current_state != null) {
				// Scaled deltaTime, so kick delays stretch during slow motion.
				m_timer += Time.deltaTime;
				if (m_timer >= m_current_state.m_time_delay) {
					// LookRotation(dir) * forward is the unit kick direction, so the speed equals
					// m_kick_velocity whatever the length of dir.
					m_ball_rigidbody.velocity = (Quaternion.LookRotation(m_current_state.m_kick_direction) * Vector3.forward) * m_current_state.m_kick_velocity;
					// Maps kick speeds 4 to 12 onto 0 to 1. A speed of 8 gives 0.5, so volume
					// Lerp(0.2, 1, 0.5) = 0.6 and pitch 0.925; speeds of 4 or less give the
					// quietest, lowest kick.
					float wind_mix_f = Mathf.Clamp((m_current_state.m_kick_velocity - 4.0f) / 8.0f, 0.0f, 1.0f);
					MasterAudio.PlaySound3DAtVector3AndForget("BallKick", m_ball_transform.position, Mathf.Lerp(0.2f, 1.0f, wind_mix_f), Mathf.Lerp(0.8f, 1.05f, wind_mix_f), 0.0f, null);
					if (m_ball_physics_states.Count > m_state_index) {
						Helper.SetPhysicsState(m_ball_rigidbody, m_ball_physics_states[m_state_index]);
					}
					m_state_index++;
					m_timer = 0.0f;
					// Past the last state, a null state stops further kicks until the next Play.
					if (m_state_index < m_path.Count) {
						m_current_state = m_path[m_state_index];
					} else {
						m_current_state = null;
					}
				}
			}

			// Manage our phases when shooting window isn't replaced with
			// another mechanic
			if (this.UsingShootingWindow == true) {
				// Phase transition detectors
				if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.BEFORE &&
					m_total_timer >= (m_shoot_window_start_time - m_shoot_window_lead_in_duration_game_time)) {
					m_shooting_window_phase = SHOOTING_WINDOW_PHASE.LEAD_IN;
					EnteredShootWindowLeadInPhase();
				} else if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.LEAD_IN && m_total_timer >= m_shoot_window_start_time) {
					m_shooting_window_phase = SHOOTING_WINDOW_PHASE.SHOOTING_WINDOW_ACTIVE;
					EnteredShootWindowPhase();
				} else if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.SHOOTING_WINDOW_ACTIVE && m_total_timer > (m_shoot_window_start_time + BallManager.SHOOT_WINDOW_DURATION_GAME_TIME)) {
					m_shooting_window_phase = SHOOTING_WINDOW_PHASE.AFTER;
					ExitedShootWindowPhase();
				}

				// Also runs on the frame the lead-in began, so the ramp starts from a fraction
				// near 0.
				if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.LEAD_IN) {
					LeadInPhaseProgression();
				}

				else if (m_shooting_window_phase == SHOOTING_WINDOW_PHASE.SHOOTING_WINDOW_ACTIVE) {
					ShootingWindowProgression();
				}
				
                // Checked in every phase, against game time, so slow motion lengthens the real
                // duration. Clearing m_active stops LateUpdate, so listeners hear this once.
                if (m_total_timer > m_max_chance_duration) {
                    // Immediately end the chance
                    m_active = false;
                    if (BallPathFinished != null) {
                        BallPathFinished();
                    }
                }
			}
		}
	}

	// After entering shooting window lead in phase
	private void EnteredShootWindowLeadInPhase() {
		if (ShootingWindowIntroEvent != null) {
			ShootingWindowIntroEvent(m_leadin_shoot_cam_offset_time);
		}
	}

	// After entering shooting window phase
	private void EnteredShootWindowPhase() {
		// Sets the exact window scale, since the last lead-in lerp can stop just short of it.
		GameData.SetTimeScale(m_shoot_window_time_scale);
		if (ShootingWindowEnteredEvent != null) {
			ShootingWindowEnteredEvent(this.m_shoot_window_duration_real_time);
		}
	}

	// After exiting shooting window phase
	private void ExitedShootWindowPhase() {
		// If we haven't kicked, force a kick
		if (FlickControlSystemTom.Instance.HasKicked == false) {
			// The forced kick aims 0.2 up and 4.5 to one side of the goal center along z, with the
			// side picked at even odds.
			FlickControlSystemTom.Instance.PlayerKickOverride(GameData.GOAL_CENTER_BASE +
				new Vector3(0.0f, 0.2f, (((Random.value < 0.5f) ? (-1) : 1) * 4.5f)), -1.0f, -1.0f);
			GameData.SetTimeScale(1.0f);
		}
	}

	// Update of lead in phase (pre-shoot window)
	private void LeadInPhaseProgression() {
		// Fraction of the lead-in elapsed, in game time. With the defaults, at m_total_timer
		// 1.7475 this is 0.2525 / 0.505 = 0.5, giving a scale of 0.505. Lerp clamps, so the scale
		// holds at s beyond 1.
		float lead_in_f = (m_total_timer - (
			this.m_shoot_window_start_time - m_shoot_window_lead_in_duration_game_time)) / m_shoot_window_lead_in_duration_game_time;
		GameData.SetTimeScale(Mathf.Lerp(1.0f, m_shoot_window_time_scale, lead_in_f));
	}

	// Update of shooting window phase (during shoot window)
	private void ShootingWindowProgression() {

	}

	private void ShootWindowClosed() {
		GameData.SetTimeScale(1.0f);
	}

	/// <summary>
	/// Needs keys start_velocity, start_position, start_rotation (Euler degrees),
	/// shoot_window_start_time, shoot_window_duration (real seconds), ball_path_states and
	/// physics_states; max_chance_duration is optional, defaulting to 8. Both lists are replaced,
	/// not appended, and the timings take effect at the next Play.
	/// </summary>
	public void ImportData(JSONValue json_val) {
		JSONObject json_data = json_val.Obj;
		m_start_velocity = (float)json_data["start_velocity"].Number;
		m_transform.position = Helper.ToVector3(json_data["start_position"]);
		m_transform.rotation = Quaternion.Euler(Helper.ToVector3(json_data["start_rotation"]));
		m_shoot_window_start_time = (float)json_data["shoot_window_start_time"].Number;
		m_shoot_window_duration_real_time = (float)json_data["shoot_window_duration"].Number;

        if (json_data.Has("max_chance_duration")) {
            m_max_chance_duration = (float)json_data["max_chance_duration"].Number;
        } else {
            m_max_chance_duration = 8f;
        }

		JSONArray json_path = json_data["ball_path_states"].Array;
		m_path = new List<BallPathState>();
		foreach (JSONValue path_state in json_path) {
			BallPathState state = new BallPathState();
			state.ImportFromJSON(path_state.Obj);
			m_path.Add(state);
		}
		json_path = json_data["physics_states"].Array;
		m_ball_physics_states = new List<RigidbodyPhysicsState>();
		foreach (JSONValue physics_state in json_path) {
            m_ball_physics_states.Add(new RigidbodyPhysicsState(physics_state.Obj));
		}
	}

	public SoccerBall GetBall() {
		return m_ball;
	}

}
