/*
 * Runs a flick-shot practice loop with three pooled balls. Start creates the pool, hooks the shot,
 * timer and target events, then places the first ball. Each shot moves on to the next ball and
 * sets up again after 2 s, while the shoot timer ending sets up at once with the same ball. The
 * kick position advances, wrapping, only after the target was hit; otherwise the same position
 * repeats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class KickPosition
{
    public Vector3 m_position;
    public Vector3 m_goalie_position = new Vector3(51.67690f, 0, 0);
    public float m_duration;
    public Vector3 m_starting_ball_force;
    /// <summary>
    /// Zero or less falls back to 140 in SetupNextBall.
    /// </summary>
    public float m_maxAngularVelocity;

    public Vector3 m_target_position;
    public Vector3 m_target_scale;
}
public class FlickTestController : MonoBehaviour
{

    #region Constants

    const int NUM_BALLS_IN_SCENE = 3;

    #endregion

    #region Properties

    public SoccerBall m_ball_prefab;

    public SoccerBall[] M_balls
    {
        get{ return m_balls; }
    }

    public Goalie m_goalie;
    public EffectManager m_scored_animation;
    public FlickShootTarget m_shoot_target;
    public List<KickPosition> m_kick_positions;
    public FlickControlSystemTom m_flick_controller;

    private SoccerBall[] m_balls;
    /// <summary>
    /// Index into the ball pool and into m_kick_positions, each wrapping to 0 at its end.
    /// </summary>
    private int m_ball_idx, m_kick_pos_idx;
    private System.Action m_chance_reset_event;
    private bool m_camera_follow_ball = true;

    #endregion

    #region Event Handlers

    private void Start()
    {
        m_camera_follow_ball = m_flick_controller.m_camera_follow_shot;

        // The goalie gets this delegate by reference, and SetupNextBall invokes whatever it holds
        // at each reset.
        m_goalie.AddResetCallbackEvent(ref m_chance_reset_event);
		
		m_shoot_target.OnTargetHit += TargetHit;

        m_balls = new SoccerBall[NUM_BALLS_IN_SCENE];
        for (int i = 0; i < NUM_BALLS_IN_SCENE; ++i)
        {
            m_balls[i] = Instantiate(m_ball_prefab);
        }
        m_flick_controller.m_OnShootEvent += ShotFired;
        m_flick_controller.m_OnShootTimerEnded += OnShootTimerEnded;
        StartCoroutine(SetupNextBall());
    }

    private void Update()
    {
        m_flick_controller.UpdateShootCamTransform();
    }

    #endregion

	#region Methods
	
	private void TargetHit()
	{
		m_scored_animation.SetText("SCORE!!!", true);
		m_scored_animation.PlayAnimation();
	}
	
    private void OnShootTimerEnded()
    {
        StartCoroutine(Helper.EnableSlowMotion(0, false));
        StartCoroutine(SetupNextBall());
    }

    private IEnumerator SetupNextBall(float delay = 0)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Reads the hit flag before the target is reset below. A hit advances the position and
        // adds a 1 s pause, so with three positions the index runs 0, 1, 2, 0.
        if (m_shoot_target.Hit)
        {
            ++m_kick_pos_idx;

            if (m_kick_pos_idx >= m_kick_positions.Count)
            {
                m_kick_pos_idx = 0;
            }

            yield return new WaitForSeconds(1);
        }

        KickPosition kick_pos_data = m_kick_positions[m_kick_pos_idx];

        SoccerBall ball = m_balls[m_ball_idx];
        if (!ball.gameObject.activeInHierarchy)
        {
            ball.gameObject.SetActive(true);
        }
        ball.StopFollowing();
        ball.Reset();
        // The ball is placed and given its starting velocity after Reset. It is then handed to the
        // flick controller before the shot is enabled for the kick's duration.
        ball.CachedRigidBody.position = kick_pos_data.m_position;
        ball.CachedRigidBody.velocity = kick_pos_data.m_starting_ball_force;
        ball.CachedRigidBody.maxAngularVelocity = kick_pos_data.m_maxAngularVelocity > 0 ? kick_pos_data.m_maxAngularVelocity : 140;
        ball.BallOffParabola = BallOffParabola;
		m_flick_controller.SetBall(ball);
        m_flick_controller.Reset();
        m_flick_controller.EnableFlickShot(kick_pos_data.m_duration);
        m_flick_controller.UpdateShootCamTransform();
        m_shoot_target.transform.position = kick_pos_data.m_target_position;
        m_shoot_target.transform.localScale = kick_pos_data.m_target_scale;
        m_shoot_target.Reset();

        // Runs after the target reset and before the goalie is placed.
        if (m_chance_reset_event != null)
        {
            m_chance_reset_event();
        }

        m_goalie.transform.position = kick_pos_data.m_goalie_position;
        // The goalie is turned to yaw 270 on every setup.
        m_goalie.transform.rotation = Quaternion.Euler(0, 270, 0);
        m_goalie.m_ball = ball;
        m_goalie.SnapToOptimalTrackingPosition();
        m_goalie.SetupGoalie();

        StartCoroutine(Helper.EnableSlowMotion(0, true));
		
		yield return true;
    }

    private void ShotFired()
    {
        ++m_ball_idx;

        // Cycles 0, 1, 2, 0; the fired ball is left in the scene.
        if (m_ball_idx >= NUM_BALLS_IN_SCENE)
        {
            m_ball_idx = 0;
        }

        StartCoroutine(Helper.EnableSlowMotion(0, false));
        StartCoroutine(SetupNextBall(2));
    }

    #region Off parabola

    private void BallOffParabola()
    {
    }

    #endregion

    #endregion
}
