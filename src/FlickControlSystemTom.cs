using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flick shot. While the shooting window is open, a swipe on the screen becomes a shot: the
/// camera ray through the swipe's end point meets the target plane, whose kick areas map the point
/// onto the goal; the swipe's speed, through the shooting graph's POWER curve (set from the
/// shooter's skill), gives the ball speed, and through its PRECISION curve how close to that point
/// the shot goes: the lower the precision, the further it strays; the swipe's bend gives the curl. The window closes on the
/// shot or when its timer runs out. The controller also moves the shoot camera: from the player's
/// view to the shot view during the lead-in, and after the ball when following the shot.
/// </summary>
public class FlickControlSystemTom : MonoBehaviour
{
	#region Constants
	private const float METRES_PER_SECOND_TO_MPH = 2.23694f;
	public const string POWER_CURVE_NAME = "POWER";
	public const string PRECISION_CURVE_NAME = "PRECISION";
	#endregion

	#region Serialized Editor Variables
	[SerializeField]
	private SoccerBall m_ball;

	// The camera the swipe is read through; Camera.main when unset.
	public Camera m_shoot_camera;
	public FlickTargetPlane m_target_plane;
	public FlickControlCameraSettings m_camera_settings;

	public GraphManager m_shooting_graph;
	public AnimationCurve m_power_curve;
	public AnimationCurve m_precision_curve;
	public bool m_force_use_skill_graph;
	public bool m_camera_follow_shot = true;

	// Ball speeds (m/s) for a POWER value of 0 and 1.
	public float m_min_shot_speed = 12.0f;
	public float m_max_shot_speed = 32.0f;
	// How far (m) a shot strays from the aimed point at a PRECISION value of 0; none at 1.
	public float m_max_shot_stray = 1.5f;
	// The swipe speed, in screen heights per second, that reads as 1 on the graph's x axis.
	public float m_max_swipe_speed = 8.0f;
	// Swipes shorter than this share of the screen height are taps, not shots.
	public float m_min_swipe_length = 0.05f;
	// Degrees of curl for a swipe bowed by its own length, and the most curl a shot can have.
	public float m_curl_per_bend = 90.0f;
	public float m_max_curl = 30.0f;
	// The forced kick's speed when PlayerKickOverride is given -1.
	public float m_default_kick_speed = 20.0f;
	#endregion

	#region Callbacks
	public Action m_OnShootEvent;
	public Action m_OnShootEnabled;
	public Action m_OnShootTimerEnded;
	#endregion

	private static FlickControlSystemTom m_instance;

	private bool m_flick_enabled;
	private bool m_has_kicked;
	private float m_shot_window_duration;
	private float m_shot_window_timer;
	private float m_shot_speed;

	private bool m_swiping;
	private float m_swipe_start_time;
	private List<Vector2> m_swipe_points = new List<Vector2>();

	// Camera moves, timed in real seconds so the slowed shooting window does not stretch them.
	private bool m_camera_transitioning;
	private float m_camera_move_timer;
	private Vector3 m_camera_start_position;
	private Quaternion m_camera_start_rotation;
	private float m_camera_start_fov;

	#region Properties
	public static FlickControlSystemTom Instance { get { return m_instance; } }

	public static SoccerBall Ball { get { return m_instance != null ? m_instance.m_ball : null; } }

	public bool FlickEnabled { get { return m_flick_enabled; } }

	public bool HasKicked { get { return m_has_kicked; } }

	public float ShotSpeedInMPH { get { return m_shot_speed * METRES_PER_SECOND_TO_MPH; } }

	private Camera ShootCamera { get { return m_shoot_camera != null ? m_shoot_camera : Camera.main; } }
	#endregion

	#region Unity Calls
	private void Awake()
	{
		m_instance = this;

		// The graph only knows curves by name once they are registered with it.
		if (m_shooting_graph != null)
		{
			m_shooting_graph.AddCurveReference(m_power_curve, POWER_CURVE_NAME, Color.red);
			m_shooting_graph.AddCurveReference(m_precision_curve, PRECISION_CURVE_NAME, Color.green);
		}
	}

	private void Update()
	{
		if (GameData.isChancePaused)
			return;

		float delta_time = Time.unscaledDeltaTime;

		if (m_flick_enabled)
		{
			ReadSwipe();

			if (m_flick_enabled)
			{
				m_shot_window_timer += delta_time;
				if (m_shot_window_timer >= m_shot_window_duration)
				{
					// The window ran out without a shot.
					m_flick_enabled = false;
					m_swiping = false;
					if (m_OnShootTimerEnded != null)
						m_OnShootTimerEnded();
				}
			}
		}

		if (m_camera_transitioning || m_flick_enabled || m_has_kicked)
		{
			m_camera_move_timer += delta_time;
			UpdateShootCamTransform();
		}
	}
	#endregion

	#region Shooting Window
	public void SetBall(SoccerBall ball)
	{
		m_ball = ball;
	}

	public void Reset()
	{
		m_flick_enabled = false;
		m_has_kicked = false;
		m_swiping = false;
		m_shot_window_timer = 0;
		m_shot_speed = 0;
		m_camera_transitioning = false;
		if (m_shoot_camera != null)
			m_shoot_camera.enabled = false;
	}

	/// <summary>
	/// Opens the shooting window for duration real seconds. A skill (0 to 100, as player skills)
	/// sets the shooting graph's curves from the config's skill ranges, unless the graph is forced
	/// to keep the values set on it or in debug mode, where the debug scene sets the graph from its
	/// own skill setting; a negative skill leaves the graph as it is.
	/// </summary>
	public void EnableFlickShot(float duration, float skill = -1.0f)
	{
		if (skill >= 0 && !m_force_use_skill_graph && !GameData.IsDebugMode && m_shooting_graph != null)
			SetShootingGraphSkill(skill / Goalie.MAX_SKILL_LEVEL);

		m_shot_window_duration = duration;
		m_shot_window_timer = 0;
		m_swiping = false;
		m_flick_enabled = true;
		if (m_shoot_camera != null)
			m_shoot_camera.enabled = true;

		if (m_OnShootEnabled != null)
			m_OnShootEnabled();
	}

	private void SetShootingGraphSkill(float skill_progress)
	{
		m_shooting_graph.SetCurveOffsetX(POWER_CURVE_NAME, Mathf.Lerp(ConfigData.GetMC<float>("powerGraphOffsetMin", -0.5f), ConfigData.GetMC<float>("powerGraphOffsetMax", 0.7f), skill_progress));
		m_shooting_graph.SetCurveScaleX(POWER_CURVE_NAME, Mathf.Lerp(ConfigData.GetMC<float>("powerGraphScaleMin", 2.0f), ConfigData.GetMC<float>("powerGraphScaleMax", 2.0f), skill_progress));
		m_shooting_graph.SetCurveOffsetX(PRECISION_CURVE_NAME, Mathf.Lerp(ConfigData.GetMC<float>("precisionGraphOffsetMin", -0.2f), ConfigData.GetMC<float>("precisionGraphOffsetMax", -1.4f), skill_progress));
		m_shooting_graph.SetCurveScaleX(PRECISION_CURVE_NAME, Mathf.Lerp(ConfigData.GetMC<float>("precisionGraphScaleMin", 2.0f), ConfigData.GetMC<float>("precisionGraphScaleMax", 2.0f), skill_progress));
	}
	#endregion

	#region Swipe
	/// <summary>
	/// Follows the first touch: Began starts a swipe, each later position is kept, and Ended turns
	/// the swipe into a shot. Swipes timed in real seconds.
	/// </summary>
	private void ReadSwipe()
	{
		if (Input.touchCount == 0)
			return;

		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			m_swiping = true;
			m_swipe_start_time = Time.realtimeSinceStartup;
			m_swipe_points.Clear();
			m_swipe_points.Add(touch.position);
		}
		else if (m_swiping)
		{
			m_swipe_points.Add(touch.position);
			if (touch.phase == TouchPhase.Ended)
			{
				m_swiping = false;
				FlickBall(m_swipe_points, Time.realtimeSinceStartup - m_swipe_start_time);
			}
			else if (touch.phase == TouchPhase.Canceled)
			{
				m_swiping = false;
			}
		}
	}

	/// <summary>
	/// Turns a swipe into a shot at the point its end is aimed at. Swipes that are too short, point
	/// down the screen, or whose ray misses the target plane are ignored, and the window stays open.
	/// </summary>
	private void FlickBall(List<Vector2> points, float duration)
	{
		Vector2 chord = points[points.Count - 1] - points[0];
		if (chord.magnitude / Screen.height < m_min_swipe_length || chord.y <= 0)
			return;

		Vector3 target;
		if (GetTargetPoint(points[points.Count - 1], out target))
			ShootSwipe(points, duration, target);
	}

	/// <summary>
	/// The swipe's speed, in screen heights per second over m_max_swipe_speed, read through the POWER
	/// curve gives the ball speed, and through the PRECISION curve how far, in a random direction
	/// across the target plane, the shot strays from the target; its bend, the farthest any point strays from the straight line
	/// over the swipe's length (positive when it bows to the right of its direction), gives the curl.
	/// </summary>
	private void ShootSwipe(List<Vector2> points, float duration, Vector3 target)
	{
		Vector2 start = points[0];
		Vector2 chord = points[points.Count - 1] - start;
		float length = chord.magnitude;

		float swipe_speed = length / Screen.height / Mathf.Max(duration, Time.unscaledDeltaTime) / m_max_swipe_speed;
		if (m_shooting_graph.DisplayingGraph)
			m_shooting_graph.SetCursorProgress(swipe_speed);
		float power = Mathf.Clamp01(m_shooting_graph.GetCurveValue(POWER_CURVE_NAME, swipe_speed));
		float speed = Mathf.Lerp(m_min_shot_speed, m_max_shot_speed, power);
		float precision = Mathf.Clamp01(m_shooting_graph.GetCurveValue(PRECISION_CURVE_NAME, swipe_speed));
		float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
		Transform plane_transform = m_target_plane.transform;
		target += (plane_transform.right * Mathf.Cos(angle) + plane_transform.up * Mathf.Sin(angle)) * (1 - precision) * m_max_shot_stray;
		target.y = Mathf.Max(target.y, 0);

		float bend = 0;
		Vector2 normal = new Vector2(chord.y, -chord.x) / length;
		foreach (Vector2 point in points)
		{
			float offset = Vector2.Dot(point - start, normal) / length;
			if (Mathf.Abs(offset) > Mathf.Abs(bend))
				bend = offset;
		}
		float curl = Mathf.Clamp(bend * m_curl_per_bend, -m_max_curl, m_max_curl);

		Shoot(target, speed, curl);
	}

	/// <summary>
	/// Where the camera ray through a screen point meets the target plane, remapped by its kick
	/// areas and kept above the ground.
	/// </summary>
	private bool GetTargetPoint(Vector2 screen_point, out Vector3 target)
	{
		target = Vector3.zero;
		Ray ray = ShootCamera.ScreenPointToRay(screen_point);
		Transform plane_transform = m_target_plane.transform;
		Plane plane = new Plane(plane_transform.forward, plane_transform.position);
		float enter;
		if (!plane.Raycast(ray, out enter))
			return false;

		target = m_target_plane.GetMappedTargetPoint(ray.GetPoint(enter));
		target.y = Mathf.Max(target.y, 0);
		return true;
	}
	#endregion

	#region Kicks
	/// <summary>
	/// A shot made for the player, as when the window closes unshot. A speed or curl of -1 takes the
	/// default: m_default_kick_speed, no curl.
	/// </summary>
	public void PlayerKickOverride(Vector3 target, float speed, float curl)
	{
		if (speed == -1.0f)
			speed = m_default_kick_speed;
		if (curl == -1.0f)
			curl = 0;

		Shoot(target, speed, curl);
	}

	/// <summary>
	/// Runs a sample swipe at the goal's centre through the shot with method-cache mode on, so the
	/// first real shot does not pay for first-time calls; nothing is kicked or recorded.
	/// </summary>
	public void MethodCacheFlickBall()
	{
		GameData.IS_METHOD_CACHE_MODE = true;

		List<Vector2> points = new List<Vector2>();
		points.Add(new Vector2(Screen.width * 0.5f, Screen.height * 0.1f));
		points.Add(new Vector2(Screen.width * 0.5f, Screen.height * 0.6f));
		ShootSwipe(points, 0.2f, GameData.GOAL_CENTER_BASE + Vector3.up);

		GameData.IS_METHOD_CACHE_MODE = false;
	}

	/// <summary>
	/// Sends the ball, as the player's kick, at least fast enough to reach the target; the shot and
	/// the goalkeeper's state at that moment go into the current action input.
	/// </summary>
	private void Shoot(Vector3 target, float speed, float curl)
	{
		speed = Mathf.Max(speed, Ball.GetMinimumSpeed(target));
		if (GameData.IS_METHOD_CACHE_MODE)
			return;

		m_flick_enabled = false;
		m_swiping = false;
		m_has_kicked = true;
		m_shot_speed = speed;
		m_camera_transitioning = false;
		m_camera_move_timer = 0;
		StoreCameraStartPose();

		UserActionInput action_input = GameData.CurrentActionInput;
		if (action_input != null)
		{
			action_input.m_executionTime = m_shot_window_timer;
			action_input.AddShotData(Ball.m_transform_reference.position, target, speed, curl);
			if (Goalie.Instance != null)
				Goalie.Instance.ExportGoalieState(action_input);
		}

		Ball.FollowTarget(target, speed, curl, false);

		if (m_OnShootEvent != null)
			m_OnShootEvent();
	}
	#endregion

	#region Shoot Camera
	/// <summary>
	/// Starts moving the shoot camera from the current view to the shot view behind the ball.
	/// </summary>
	public void StartShootCameraTransition()
	{
		Camera view = Camera.main;
		if (view == null)
			view = ShootCamera;
		Transform camera_transform = ShootCamera.transform;
		camera_transform.position = view.transform.position;
		camera_transform.rotation = view.transform.rotation;
		ShootCamera.fieldOfView = view.fieldOfView;
		StoreCameraStartPose();
		ShootCamera.enabled = true;

		m_camera_move_timer = 0;
		m_camera_transitioning = true;
	}

	private void StoreCameraStartPose()
	{
		Camera camera = ShootCamera;
		if (camera == null)
			return;
		m_camera_start_position = camera.transform.position;
		m_camera_start_rotation = camera.transform.rotation;
		m_camera_start_fov = camera.fieldOfView;
	}

	/// <summary>
	/// Places the shoot camera: behind the ball at the settings' offset, looking at the camera
	/// target, with the initial field of view; moving there along the settings' curves while a
	/// transition runs; and after the kick, when following the shot, closing in behind the ball,
	/// then going to the post-shot position.
	/// </summary>
	public void UpdateShootCamTransform()
	{
		Camera camera = ShootCamera;
		if (camera == null || Ball == null)
			return;

		FlickControlCameraSettings settings = m_camera_settings;
		Vector3 ball_position = Ball.m_transform_reference.position;
		float progress = settings.m_follow_duration > 0 ? Mathf.Clamp01(m_camera_move_timer / settings.m_follow_duration) : 1.0f;
		Transform camera_transform = camera.transform;

		if (m_has_kicked)
		{
			if (!m_camera_follow_shot)
				return;

			if (progress >= 1.0f && settings.m_postShotPositionHelper != null)
			{
				camera_transform.position = settings.m_postShotPositionHelper.transform.position;
				camera_transform.rotation = settings.m_postShotPositionHelper.transform.rotation;
				return;
			}

			Vector3 to_ball = ball_position - m_camera_start_position;
			Vector3 follow_position = ball_position - to_ball.normalized * settings.m_minFollowDistance;
			if (to_ball.magnitude < settings.m_minFollowDistance)
				follow_position = m_camera_start_position;
			camera_transform.position = Vector3.Lerp(m_camera_start_position, follow_position, Evaluate(settings.m_follow_lerp_progression, progress));
			camera_transform.rotation = Quaternion.Slerp(m_camera_start_rotation, Quaternion.LookRotation(ball_position - camera_transform.position), Evaluate(settings.m_rotate_lerp_progression, progress));
			return;
		}

		Vector3 look_target = settings.m_cameraTarget != null ? settings.m_cameraTarget.position : GameData.GOAL_CENTER_BASE;
		Vector3 shot_position = ball_position + settings.m_cameraOffset;
		Quaternion shot_rotation = Quaternion.LookRotation(look_target - shot_position);
		float shot_fov = settings.m_init_fov > 0 ? settings.m_init_fov : camera.fieldOfView;

		if (m_camera_transitioning)
		{
			camera_transform.position = Vector3.Lerp(m_camera_start_position, shot_position, Evaluate(settings.m_follow_lerp_progression, progress));
			camera_transform.rotation = Quaternion.Slerp(m_camera_start_rotation, shot_rotation, Evaluate(settings.m_rotate_lerp_progression, progress));
			camera.fieldOfView = Mathf.Lerp(m_camera_start_fov, shot_fov, Evaluate(settings.m_fov_lerp_progression, progress));
			if (progress >= 1.0f)
				m_camera_transitioning = false;
			return;
		}

		camera_transform.position = shot_position;
		camera_transform.rotation = shot_rotation;
		camera.fieldOfView = shot_fov;
	}

	/// <summary>
	/// A curve with no keys moves linearly.
	/// </summary>
	private static float Evaluate(AnimationCurve curve, float progress)
	{
		return curve != null && curve.length > 0 ? curve.Evaluate(progress) : progress;
	}
	#endregion
}
