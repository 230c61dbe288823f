using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Flies along the Parabola path while IsFollowing. Once it stops following, the rigidbody moves
/// it.
/// </summary>
public class SoccerBall : Parabola
{
	private const float RIGIDBODY_MASS = 0.4f;
	private const float RIGIDBODY_DRAG = 0.4f;
	private const float RIGIDBODY_ANGULAR_DRAG = 4.0f;
	private const float DEAD_BALL_SPEED = 0.5f;
    private const float DEAD_BALL_Y_MAX = 0.3f;

	public Vector3 m_maximum_ball_spin;
	public GameObject m_shadow_projector;
	public ParticleEmitter m_smoke_trail;
	public List<GameObject> m_ball_lod_objects;
	public GameObject m_ball_shadow_obj;
	public AudioClip m_kick_sound_override;
	public SphereCollider m_cachedSphereCollider;
	private Vector3 m_angular_velocity;
	public BallKickCallback m_ballkick_callback;
	public BallKickCallback m_ballkick_end_callback;
	public bool m_predictive_collisions;

	[SerializeField] private TrailRenderer m_ballTrailRenderer;
	[SerializeField] private Material m_ballTrailMaterial;
	[SerializeField] private ParticleSystem m_ballTrailEffect;
	[SerializeField] private DontGoThroughThings m_netColliderCheck;

	private bool m_predict_collisions;
	private bool m_has_player_kicked = false;

	//====================================
	// GLOBALS
	//====================================
	private bool m_kick_finished;

	//====================================
	// PROPERTIES
	//====================================
	public bool PlayerKickedBall
	{
		get { return m_has_player_kicked; }
	}

	public Action BallKicked { get; set; }
	public Action BallKickFinished { get; set; }
	public Action BallOffParabola { get; set; }
	public Action BallCaughtByGoalie { get; set; }
	public Action<bool> BallColliderEnter { get; set; }

	public bool IsPredictiveCollisioning
	{
		// The setter always puts the centre back at zero. The getter therefore reads false right
		// after any set, until Update moves the centre again.
		get { return !m_cachedSphereCollider.center.Equals(Vector3.zero); }
		set 
		{
			m_predict_collisions = value;
			m_cachedSphereCollider.center = Vector3.zero;
			m_cachedSphereCollider.enabled = false;
			m_cachedSphereCollider.enabled = true;
		}
	}
	
	public void SetBallActive(bool state)
	{
		gameObject.SetActive(state);
		
		foreach(GameObject ball_lod in m_ball_lod_objects)
		{
			ball_lod.SetActive(state);
		}

		m_ball_shadow_obj.SetActive(state);
	}
	
	//====================================
	// SCRIPT METHODS
	//====================================
	private void Awake() 
	{
		m_transform = transform;
		m_rigidbody = rigidbody;

		// set initial position 
		Helper.HalfTimeRotation(m_transform, false);
		// The ball always starts at a height of 0.165, whatever its placed height.
		m_transform.position = new Vector3(m_transform.position.x, 0.165f, m_transform.position.z);
		m_target = Helper.HalfTimeRotation(m_target, false);
		m_force_follow_target = true;
		m_rigidbody.rotation = Quaternion.Euler(Vector3.one);

		// subscribe to net events
		if(m_netColliderCheck != null) m_netColliderCheck.CollisionDetectedEvent += CaughtBallPassingThroughNet;
	}

	private void CaughtBallPassingThroughNet(Collider other, Vector3 surface_normal, Vector3 ballMovementDirection, Vector3 preCollisionPoint)
	{
		// Turns the net check off before the ball is moved back, so this surface is handled once
		// per kick.
		if(m_netColliderCheck != null) m_netColliderCheck.SetIsActive(false);

		// reflect the direction and speed off the collision surface
		float ball_speed = IsFollowing ? GetCurrentSpeed() : m_rigidbody.velocity.magnitude;
		Vector3 ballEnterDir = ballMovementDirection;
		// Mirror reflection r = d - 2n(n·d), which assumes n is unit length. d = (0,0,1) off n =
		// (0,0,-1) gives (0,0,-1).
		Vector3 ballFrameReflection = ballEnterDir - (2 * surface_normal * Vector3.Dot(surface_normal, ballEnterDir));

		// reset ball position and stop it from following parabola
		m_transform.position = preCollisionPoint;
		m_rigidbody.position = preCollisionPoint;
		StopFollowing();
		// Half speed here, then ×0.2 below, so the ball leaves the net at 10% of its incoming
		// speed.
		m_rigidbody.velocity = ballFrameReflection.normalized * (ball_speed / 2);
		
		// rotate the angular velocity into the local (world) frame and limit the angular velocity
		m_angular_velocity = m_transform.worldToLocalMatrix * m_angular_velocity;
		// Spin cap is 5% of the stored spin magnitude.
		m_rigidbody.maxAngularVelocity = m_angular_velocity.magnitude * 0.05f;
		m_rigidbody.velocity *= 0.2f;
	}

	private void OnTriggerEnter(Collider other)
	{
		// Ignores contacts in the first 0.005 s of flight and anything on the net cloth layer.
		if(enabled && CurrentSimulationTime >= 0.005f && !(other.gameObject.layer.Equals(LayerMask.NameToLayer("goal_net_cloth")))) 
		{
			if(!other.isTrigger)
			{
				// ignore the goalie while predicting collisions
				if(!IsPredictiveCollisioning || !(other.gameObject.layer.Equals(LayerMask.NameToLayer("goalkeeper"))))
				{
					Debug.Log("Handle ball collision with scene objects = " + other.name);
					// With flicking off and no player kick yet, a hit only ends the scripted kick
					// and hands the rigidbody to the end callback.
					if( FlickControlSystemTom.Instance != null &&  !FlickControlSystemTom.Instance.FlickEnabled && m_ballkick_end_callback != null && !m_has_player_kicked)
					{
						StopFollowing();
						m_ballkick_end_callback(m_rigidbody);
					}
					else
					{		
						// current speed of the ball
						float speed = GetSpeed(CurrentSimulationTime);
						// Speeds below 0.5 round to zero. The ball is then treated as stopped and
						// stays on the parabola.
						float check_ball_is_dead = Mathf.Round(speed);
						
						// ball has stopped moving
						if(check_ball_is_dead == 0) return;
						
						// get the current direction of the ball
						Vector3 dir = GetDirection();
						
						// stop following the parabola
						StopFollowing();
						
						// add force to the ball to deflect it away from the goal
						m_rigidbody.velocity = dir * speed;
						
						
						// rotate the angular velocity into the local (world) frame and limit the angular velocity
						m_angular_velocity = m_transform.worldToLocalMatrix * m_angular_velocity;
						m_rigidbody.maxAngularVelocity = m_angular_velocity.magnitude * 0.05f;
						m_rigidbody.angularVelocity = Vector3.zero;
						
						
						// launch event to say that the ball has been kicked despite it being removed by collision
						if(m_ballkick_end_callback != null && (FlickControlSystemTom.Instance == null || !FlickControlSystemTom.Instance.FlickEnabled)) 
							m_ballkick_end_callback(m_rigidbody);
					}
				}
			}
			
			// true comes from trigger contacts here, false from solid contacts in
			// OnCollisionEnter.
			if(BallColliderEnter != null) BallColliderEnter(true);
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		if(BallColliderEnter != null) BallColliderEnter(false);
	}
	
	public void FollowDirection(Vector3 dir, float angle, float speed, float curl, bool power_ball = false, bool NPC_kick = true) 
	{
		// early out - ignores kicks from the NPC if the player has already kicked their ball
		// sometimes the NPC uses an adhoc kick that doesn't trigger the OnPlayerKick event
		if(m_has_player_kicked) return;
		// The first non-NPC kick claims the ball. Every later kick returns early until Reset.
		if(!NPC_kick) m_has_player_kicked = true;
		
		if(m_ballkick_callback != null) 
			m_ballkick_callback(m_rigidbody);
		
		base.FollowDirection(dir, angle, speed, curl);
		
		// calculate the spin based on the kick direction
		m_angular_velocity = -(Vector3.Cross(dir, Vector3.up) * m_maximum_ball_spin.magnitude);
		
		// rotate from the player's direction into ball's world frame
		m_angular_velocity = m_transform.localToWorldMatrix * m_angular_velocity;
		
		// smoke used instead of trail
		if(power_ball && m_smoke_trail != null) {
			m_smoke_trail.enabled = true;
			m_smoke_trail.emit = true;
		}
		
		m_predict_collisions = m_predictive_collisions;
		
		if(!NPC_kick && BallKicked != null) BallKicked();
	}
	
	public float FollowTarget(Vector3 target, float speed, float curl, bool NPC_kick = true) 
	{
		// early out - ignores kicks from the NPC if the player has already kicked their ball
		// sometimes the NPC uses an adhoc kick that doesn't trigger the OnPlayerKick event
		if(m_has_player_kicked) return 0f;
		if(!NPC_kick) m_has_player_kicked = true;
		
		if(m_ballkick_callback != null) 
			m_ballkick_callback(m_rigidbody);

		float duration = base.FollowTarget(target, speed, curl);
		
		if(duration > 0f)
		{
			// wrap the theta rot to 360 degrees
			float theta_zero_wrapped = m_theta_rot % 360f;
			if(theta_zero_wrapped < 0f) theta_zero_wrapped += 360f;
			float angle_mag_factor;
			
			int angle_sign = 1;
			if(theta_zero_wrapped > 180f)
			{
				angle_sign = -1;
				theta_zero_wrapped -= 180f;
			}
			
			angle_mag_factor = theta_zero_wrapped / 90f;
			
			// reverse the function if its greater than 1
			if(angle_mag_factor > 1f)
			{
				angle_mag_factor = 1f - (angle_mag_factor % 1f);
			}
			
			angle_mag_factor *= angle_sign;
	
			// calculate the spin based on the kick angle
			m_angular_velocity = m_maximum_ball_spin;
			// Only the y spin is scaled by the angle. x and z keep their full values.
			m_angular_velocity.y *= angle_mag_factor;
			
			// account for kicking direction
			if(m_target.x - m_transform.position.x > 0) {
				m_angular_velocity.z *= -1;
			}
			
			// rotate from the player's direction into ball's world frame
			m_angular_velocity = m_transform.localToWorldMatrix * m_angular_velocity;
			// Target kicks spin at a tenth of the computed rate, unlike FollowDirection.
			m_angular_velocity /= 10f;
		}
		
		m_predict_collisions = m_predictive_collisions;
		// The net check is armed only for target kicks, and is disarmed again on a net hit or on
		// Reset.
		if(m_netColliderCheck != null) m_netColliderCheck.SetIsActive(true);

		if(!NPC_kick && BallKicked != null) BallKicked();
		
		// Returns 0 when the kick was ignored. Otherwise it returns whatever base.FollowTarget
		// gave.
		return duration;
	}

	public override void Update() 
	{
		// bug fixing for tutorial pausing making ball bounce
		if (GameData.isChancePaused)
			return;
		
		// After the ball has settled once, Update does nothing until Reset clears m_kick_finished.
		if (m_kick_finished) return;
		
		if(!IsFollowing) 
		{ 
			if(m_has_player_kicked)
			{
				// Finishes only after a player kick, once rigidbody speed is at or below 0.5.
				if(m_rigidbody.velocity.magnitude <= DEAD_BALL_SPEED)
				{
					m_kick_finished = true;
					if(BallKickFinished != null) BallKickFinished();
				}
			}
			else if(m_rigidbody.IsSleeping())
			{
				// Keeps the rigidbody awake while waiting for a kick.
				m_rigidbody.WakeUp();
			}
		} 
		else 
		{
			m_transform.rotation = m_transform.rotation * Quaternion.Euler(m_angular_velocity * Time.deltaTime);
			base.Update();
			
			// Moves the collider centre to the point the parabola gives for the current time.
			if(m_predict_collisions) m_cachedSphereCollider.center = m_transform.InverseTransformPoint(EvaluatePoint(m_curr_time));
		}
	}

	public override void StopFollowing()
	{
		// Repeat calls do nothing, so BallOffParabola fires once per flight.
		if(!IsFollowing) return;
		
		base.StopFollowing();
		
		if(BallOffParabola != null) BallOffParabola();
		
		// smoke used instead of trail
		if(m_smoke_trail != null) m_smoke_trail.emit = false; 
		
		m_cachedSphereCollider.center = Vector3.zero;
		m_predict_collisions = false;
		
		FadeOutBallTrail();
	}
	
	public void OnDisable()
	{
		if(IsFollowing) StopFollowing();
	}
	
	private void OnDestroy()
	{
		StopAllCoroutines();
		// Restores the trail tint to the grey that SetupBallTrail fades from.
		if(m_ballTrailMaterial != null)
			m_ballTrailMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
	}
	
	//====================================
	// METHODS
	//====================================
	public void Reset()
	{
		if(m_netColliderCheck != null) m_netColliderCheck.SetIsActive(false);
		
		m_has_player_kicked = false;
		m_kick_finished = false;
		m_angular_velocity = Vector3.zero;
		StopFollowing();
		
		// reset all rigidbody properties
		CachedRigidBody.isKinematic = false;
		CachedRigidBody.velocity = Vector3.zero;
		CachedRigidBody.angularVelocity = Vector3.zero;
		CachedRigidBody.rotation = Quaternion.identity;
		CachedRigidBody.inertiaTensorRotation = Quaternion.identity;
		CachedRigidBody.isKinematic = true;
		CachedRigidBody.isKinematic = false;
		CachedRigidBody.WakeUp();
		
		//reset ball trail
		if(m_ballTrailEffect != null) 
		{
			m_ballTrailEffect.Clear();
		}
	}

	private void FadeOutBallTrail() 
	{
		if(m_ballTrailMaterial != null)
		{
			StartCoroutine(Helper.FadeOutMaterial(m_ballTrailMaterial, 0.5f, "_TintColor", true));
		}
	}

	public void SetupBallTrail(float kick_speed_factor)
	{
		if(m_ballTrailMaterial != null)
		{
			// ease the tint colour alpha by the speed factor
			m_ballTrailMaterial.SetColor("_TintColor", Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0f), new Color(0.5f, 0.5f, 0.5f, 0.8f), Helper.GetEaseProgress(EasingEquation.SineEaseIn, kick_speed_factor)));
		}
	}

	public void ToggleTrailEffects(bool isEnabled) 
	{
		m_ballTrailRenderer.enabled = isEnabled;	

		if(m_ballTrailEffect != null) 
		{
			if(isEnabled) 
			{
				m_ballTrailEffect.Play();
			} else 
			{
				m_ballTrailEffect.Stop();
			}
		}
	}

	/// <summary>
	/// parabola_kick defaults to true. The calls in this class pass only the rigidbody.
	/// </summary>
	public delegate void BallKickCallback(Rigidbody rigidbody, bool parabola_kick = true);
}
