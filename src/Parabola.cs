/*
 * Moves a rigidbody along a ballistic arc that can be curled sideways. CalculateTrajectory either
 * solves the launch angle needed to reach m_target at m_speed, or builds the arc from a given
 * direction and angle. It stores a unit launch direction, the gravity magnitude and a curl
 * rotation. Follow then makes the body kinematic, and Update sets its position from EvaluatePoint
 * on each frame until StopFollowing runs. The query methods (speed, direction, impact point, path
 * samples, sphere hit) read that same stored state. OnDrawGizmos draws the arc in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class Parabola : MonoBehaviour {
	public float m_speed;

	protected Vector3 m_target;
	public Vector3 Target
	{
		get{return m_target;}
		set{m_target = value;}
	}

	public float m_theta;
	
	public float Angle
	{
		get{return m_theta;}
		set{m_theta = value;}
	}

	public float m_theta_rot;
	
	public float Curl
	{
		get{return m_theta_rot;}
		set{m_theta_rot = value;}
	}
	
	public float Speed
	{
		get{return m_speed;}
		set{m_speed = value;}
	}
	
	public bool m_use_other_solution;
	private float m_hit_time;
	/// <summary>
	/// Unit launch direction; multiply by m_speed for the real launch velocity, as Velocity does.
	/// </summary>
	protected Vector3 m_velocity;
	public Vector3 Velocity
	{
		get{return m_velocity * m_speed;}
	}
	
	public float HitTime
	{
		get{return m_hit_time;}
	}
	
	/// <summary>
	/// Rotation of curl degrees about the start-to-target line; EvaluatePoint uses it to bend the
	/// arc sideways.
	/// </summary>
	private Quaternion m_rot_quaternion;

	protected float m_gravity;
	
	protected bool m_force_follow_target;
	
	protected float m_curr_time;
	
	protected Vector3 m_start_pos;
	
	protected Vector3 m_last_pos;
	
	public Transform m_transform_reference{
		get{return m_transform;}
	}
	
	
	private bool m_follow = false;
	
	protected Transform m_transform;

	protected Rigidbody m_rigidbody;
	
	public Rigidbody CachedRigidBody
	{
		 get{ return m_rigidbody;}
	}


	/*
	 * **************************
	 * EDITOR ONLY PARAMS
	 * **************************
	 */
	[HideInInspector]
	public bool m_d_draw_to_target = false;
	[HideInInspector]
	public float m_d_draw_time = 0f;
	[HideInInspector]
	public bool m_d_draw_final_parabola = true;
	[HideInInspector]
	public float m_d_line_resolution = 0.05f;
	[HideInInspector]
	public bool m_d_force_calc = false;
	[HideInInspector]
	public bool m_d_clamp_min_speed = false;
	[HideInInspector]
	public bool m_d_draw_normal_parabola = false;
	[HideInInspector]
	public bool m_d_draw_rotated_parabola = false;
	[HideInInspector]
	public bool m_d_draw_velocity_vector = false;
	/*
	 * END EDITOR ONLY PARAMS
	 */

	public float hit_time;

	/// <summary>
	/// Starts moving the object along the calculated trajectory.
	/// </summary>
	public void Follow()
	{
		// Start point and clock are reset before the m_follow check, so calling this while already
		// following restarts the arc from the current position.
		m_start_pos = CachedRigidBody.position;
		m_last_pos = m_start_pos;
		m_curr_time = 0;


		if(m_follow)
		{
			return ;
		}
		
		// Velocities are cleared while the body is non-kinematic, then it is made kinematic so
		// only Update's position writes move it.
		if(m_rigidbody)
		{
			m_rigidbody.isKinematic = false;
			m_rigidbody.velocity = Vector3.zero;
			m_rigidbody.angularVelocity = Vector3.zero;
			m_rigidbody.isKinematic = true;
		}
		
		if(collider)
		{
			collider.isTrigger = true;
		}
		
		
		
		m_follow = true;
	}
	
	/// <summary>
	/// Calculates trajectory and calls Follow.
	/// </summary>
	/// <returns>time to hit the target if possible. returns a -ve of minimum
	/// speed required to hit target from the current position, when the current speed is not sufficient</returns>
	/// <param name="target">Target</param>
	/// <param name="speed">Speed</param>
	/// <param name="curl">Curl. Angle is set to not be changed because theta_rot is just used as 
	/// rotation in calculated trajectory plane</param>
	public virtual float FollowTarget(Vector3 target, float speed, float curl)
	{
		m_target = target;
		m_speed = speed;
		m_theta_rot = curl;
		float hit_time = CalculateTrajectory();
		
		// A zero or negative result means the target is out of reach, so the body is not set
		// moving.
		if(hit_time <= 0)
		{
			return hit_time;
		}
		
		Follow();
		
		return hit_time;
	}
	
	
	/// <summary>
	/// Calculates trajectory and calls Follow.
	/// </summary>
	public virtual void FollowDirection(Vector3 dir, float angle, float speed, float curl)
	{
		m_speed = speed;
		CalculateTrajectory(dir, angle, curl);

		Follow();
	}
	
	public virtual void StopFollowing()
	{
		// Restores a non-kinematic rigidbody and a solid collider only if Follow changed them.
		if(!IsFollowing)
		{
			return ;
		}
		
		if(m_rigidbody)
		{
			m_rigidbody.isKinematic = false;
		}
		
		if(collider)
		{
			collider.isTrigger = false;
		}
		
		m_follow = false;
	}
	
	/// <summary>
	/// Returns the speed at time t, with respect to start, if the object is following
	/// </summary>
	/// <returns>The speed.</returns>
	/// <param name="t">time after start</param>
	public float GetSpeed(float t)
	{
		if(!IsFollowing)
		{
			return 0;
		}
		// Speed is the length of (v·cos a, v·sin a − g·t); the terms below compute (g·t − v·sin
		// a)² + (v·cos a)².
		float a = m_theta * Mathf.PI/180;
		float val = t - m_speed * Mathf.Sin(a) / m_gravity;
		val  *= val *m_gravity * m_gravity;
		val +=  m_speed*m_speed * Mathf.Cos(a) * Mathf.Cos(a);
		return Mathf.Sqrt(val);
	}
	
	public float GetCurrentSpeed()
	{
		return IsFollowing?GetSpeed(CurrentSimulationTime):(m_rigidbody?m_rigidbody.velocity.magnitude:0);
	}
	
	public float GetMinimumSpeed(Vector3 target)
	{
		float height = CachedRigidBody.position.y;
		Vector3 delta = target - CachedRigidBody.position;
		delta.y = 0;
		float dist = delta.magnitude;
		float target_height = target.y;
		// Least launch speed to reach a point at horizontal distance d and height difference Δh is
		// √(g·(Δh + √(Δh² + d²))). For example, d = 10 and Δh = 0 give √98.1 ≈ 9.90, and 0.001 is
		// added as margin.
		float min_speed = Mathf.Sqrt(Mathf.Abs(Physics.gravity.y) * (target_height - height + Mathf.Sqrt((height - target_height) * (height - target_height) + dist*dist)));
		return min_speed + 0.001f;
	}
	
	public Vector3 GetDirection()
	{
		if(IsFollowing)
		{
			return (CachedRigidBody.position - m_last_pos).normalized;
		}
		else if(m_rigidbody)
		{
			return m_rigidbody.velocity.normalized;
		}
		else
		{return Vector3.zero;}

	}
	/// <summary>
	/// Calculates trajectory.
	/// </summary>
	/// <returns>time to hit the target if possible. returns a -ve of minimum
	/// speed required to hit target from the current position, when the current speed is not sufficient</returns>
	public float CalculateTrajectory()
	{
		Vector3 start = CachedRigidBody.position;
		
		// Gravity is kept as a positive magnitude.
		m_gravity = - Physics.gravity.y;

		Vector3 delta = m_target - start;
		delta.y = 0;
		float dist = delta.magnitude;
		
		// The curl axis includes the vertical offset to the target, unlike dist, which is
		// horizontal only.
		m_rot_quaternion = Quaternion.AngleAxis(m_theta_rot, (m_target - start).normalized);
		
		//using a quadratic eq to find out theta
		float a_dist = dist;
		float b_height = m_target.y;
		
		float dist_squared =  a_dist * a_dist;
		
		float min_speed = Mathf.Sqrt(m_gravity * (b_height - start.y + Mathf.Sqrt((start.y - b_height) * (start.y - b_height) + dist_squared)));
		
		float rot;
		if((m_speed  - min_speed)>= 0)
		{
			// Height along the arc is h0 + d·tanθ + A·d²·(1 + tan²θ), with A = −g/(2v²). Setting
			// this equal to the target height gives B·tan²θ + C·tanθ + D = 0. For example, g =
			// 9.81, v = 10, d = 10 and a level target give B = D = −4.905 and C = 10. The roots
			// are tanθ ≈ 0.822 (39.4°) and 1.217 (50.6°).
			float A = -m_gravity/(2*m_speed*m_speed);
			float B = A * dist_squared;
			float C = a_dist;
			float D = start.y - (b_height) + A * dist_squared;
			float discriminant = C * C - 4 * B * D;
			
			int sgn_time = 1;
			if(a_dist > 0)
			{
				sgn_time = 1;
			}
			else
			{
				sgn_time = -1;
			}
			
			// The flag flips the sign in front of the square root, which selects the other root of
			// the quadratic. In the example above, that is the 50.6° arc instead of 39.4°.
			if(m_use_other_solution == true)
			{
				sgn_time *= -1;
			}

			rot = Mathf.Atan((-C + sgn_time*Mathf.Sqrt(discriminant)) /(2*B));
		}
		else
		{
			min_speed += 0.001f;
			Debug.LogWarning("speed is too low! can't reach target! minimum speed = " + min_speed + " target = " + m_target);
			if(m_force_follow_target == false)
			{
				m_hit_time = 0;
				return -min_speed;
			}
			else
			{
				// With forced following, an unreachable target still gets a 45° launch at the
				// current speed.
				rot = Mathf.PI/4;
			}
		}
		
		// Time to hit is the horizontal distance over the horizontal speed. In the example, 10 /
		// (10·cos 39.4°) ≈ 1.29 s.
		m_hit_time =   dist /(m_speed * Mathf.Cos(rot));
	
		m_velocity.x = Mathf.Cos( rot ) * ((m_target.x - start.x)/dist);
		m_velocity.z = Mathf.Cos( rot ) * ((m_target.z - start.z)/dist);
		m_velocity.y = Mathf.Sin( rot );

		m_theta =  rot * 180f/Mathf.PI;
		
		return m_hit_time;
	}
	
	/// <summary>
	/// Calculates trajectory.
	/// </summary>
	/// <param name="dir">Direction.</param>
	/// <param name="angle">Angle.</param>
	/// <param name="curl">Curl.</param>
	public void CalculateTrajectory(Vector3 dir, float angle, float curl)
	{
		float theta_rad =  angle * Mathf.PI/180f;
		m_velocity.x = Mathf.Cos( theta_rad) * dir.x;
		m_velocity.z =  Mathf.Cos( theta_rad) * dir.z;
		m_velocity.y = Mathf.Sin( theta_rad );
		m_theta = angle;
		m_theta_rot = curl;
		m_rot_quaternion = Quaternion.AngleAxis(m_theta_rot, dir);
		m_gravity = - Physics.gravity.y;

		// The target is placed by moving along the unit launch direction for √(2h/g), where h is
		// the current height.
		m_target = CachedRigidBody.position + m_velocity * Mathf.Sqrt(2*CachedRigidBody.position.y/m_gravity);
	}
	
	/// <summary>
	/// Evaluates position of the point on trajectory at time t
	/// </summary>
	/// <returns>
	/// A <see cref="Vector3"/>
	/// </returns>
	/// <param name='t'>
	/// T.
	/// </param>
	public Vector3 EvaluatePoint(float t)
	{
		Vector3 point = m_start_pos + m_velocity * m_speed * t;
		// Gravity is applied before the rotation.
		point.y -= m_gravity * t * t * 0.5f;
		float height = point.y;
		// Only the horizontal displacement is rotated. Height is restored from the unrotated arc,
		// so curl bends the path sideways without changing its height.
		point = m_start_pos + m_rot_quaternion * (point - m_start_pos);
		point.y = height;
		return point;
	}
	
	/// <summary>
	/// Gets the path points preceeding the time passed.
	/// </summary>
	/// <returns>The path points preceeding time.</returns>
	/// <param name="start_time">Start time.</param>
	/// <param name="start_offset_distance">Distance offset.</param>
	/// <param name="distance_span">Distance span.</param>
	/// <param name="num_points">Number of points</param>
	public List<KeyValuePair<float, Vector3>> GetPathPointsPreceedingTime(float start_time, float start_offset_distance, float distance_span, int num_points)
	{
		List<KeyValuePair<float, Vector3>> list = new List<KeyValuePair<float, Vector3>>();

		Vector3 curr_point = EvaluatePoint(start_time);
		Vector3 pre_point = EvaluatePoint(start_time - 0.1f);

		// Chord length over the 0.1 s before start_time approximates the distance covered in 0.1
		// s. It is used to convert distances into times.
		float SAMPLE_DISTANCE = (curr_point - pre_point).magnitude;

		// For example, a chord of 2 units and an offset of 1 gives 0.05 s. A span of 4 gives 0.2
		// s, which over 5 points is a step of 0.05 s.
		float start_offset_time = start_offset_distance/SAMPLE_DISTANCE * 0.1f;

		start_time -= start_offset_time; 
		
		float distance_span_time = distance_span/SAMPLE_DISTANCE * 0.1f;
		
		float t_span;
		
		// If the span would run back past time zero, the samples are spread over [0, start_time]
		// instead.
		if(distance_span_time < start_time)
		{
			t_span = distance_span_time/(num_points-1);
		}
		else
		{
			t_span = start_time/(num_points-1);
		}
		
		float point_time;
		list.Add(new KeyValuePair<float, Vector3>(start_time, EvaluatePoint(start_time)));
		// Points are listed backward in time from the offset start, each paired with its time.
		for(int i = 1; i< num_points; ++i)
		{
			point_time = start_time - i * t_span;
			list.Add(new KeyValuePair<float, Vector3>(point_time, EvaluatePoint(point_time)));
		}
		
		return list;
	}
	/// <summary>
	/// Finds a point between source point and sphere. (a point on line connecting source and sphere.)
	/// </summary>
	/// <param name="center">Center.</param>
	/// <param name="radius">Radius.</param>
	/// <param name="hit_time">Time from</param>
	/// <param name="hit_point">Hit point.</param>
	public void CollisionWithSphere(Vector3 center, float radius, float accuracy_threshold, ref float hit_time, ref Vector3 hit_point)
	{
		float point_to_center_distance = -1;
		
		// The search begins at the computed hit time. That point must lie inside the sphere, or
		// the method returns and leaves hit_time and hit_point unchanged.
		float start_time = m_hit_time;
		float iteration_time_delta = 0.2f;
		int iterations_count = 0;
		float accuracy_offset=0;
		Vector3 point = EvaluatePoint(start_time);
		
		point_to_center_distance = (center - point).magnitude;
		
		if(point_to_center_distance > radius)
		{
			//hit nowhere!
			return ;
		}
		
		while(true)
		{
			// The search steps back in time until the point leaves the sphere. It then steps
			// forward once and halves the step, narrowing in on the surface crossing.
			while(point_to_center_distance < radius)
			{
				start_time -= iteration_time_delta;
				if(start_time < 0)
				{
					start_time = 0;
				}
				point = EvaluatePoint(start_time);
				iterations_count ++;
				
				point_to_center_distance = (center - point).magnitude;
				accuracy_offset = Mathf.Abs(point_to_center_distance - radius);
				
				Debug.LogError("point_pos@" + iterations_count + " : " + point.ToString("G4") + " accuracy_offset : " + accuracy_offset);
				
				// The search stops at time zero, at the accuracy threshold, or after 200
				// evaluations.
				if(start_time == 0 || accuracy_offset <= accuracy_threshold || iterations_count > 200)
				{
					break;
				}
			}
			if(start_time == 0 || accuracy_offset <= accuracy_threshold || iterations_count > 200) 
			{
				break;
			}
			start_time += iteration_time_delta;
			iteration_time_delta /= 2;
			// Setting −1 guarantees that the inner loop runs again with the smaller step.
			point_to_center_distance = -1;
		}
		
		Debug.LogWarning("iterations_count : " + iterations_count);
		hit_time = start_time;
		hit_point = point;
	}
	
	public void GetImpactPoint(float y, out Vector3 point, out float tof)
	{
		// Flight time down to height y is the positive root of (h - y) + v_y*t - g*t²/2 = 0, which
		// reduces to 2*v_y/g when the start height and y are both 0. For example, v_y = 5.07 gives
		// about 1.03 s.
		if(y == 0 && m_start_pos.y == 0)
		{
			tof =  2*m_speed * Mathf.Sin(m_theta* Mathf.PI/180) / m_gravity;
		}
		else
		{
			float v = m_speed * Mathf.Sin(m_theta* Mathf.PI/180);
			tof = (v + Mathf.Sqrt(v*v + 2*m_gravity*(m_start_pos.y - y))) / m_gravity;
		}

		
		// When not following, m_start_pos holds whatever Follow last stored. The point is taken on
		// the uncurled arc from there. While following, the curled arc is used.
		if(IsFollowing == false)
		{
			point = m_start_pos + m_velocity*(m_speed * tof);
			point.y -= m_gravity * tof*tof *0.5f;
		}
		else
		{
			point = EvaluatePoint(tof);
		}
	}
	public void GetImpactPointAtDistance(float distance, out Vector3 point, out float tof )
	{
		// Distance is turned into time at the launch speed, and the point is evaluated that far
		// ahead of the current simulation time.
		tof = distance / m_speed;
		
		point = EvaluatePoint(m_curr_time + tof);
	}
	public float GetTimeToHit(float distance)
	{
		return distance / m_speed;
	}
	
	public float GetAverageTimeToHit(float distance, int numOfSamples)
	{
		float tAvg = 0.0f;
		for(int i = 0, n = numOfSamples; i < n; ++i)
		{
			// Samples distance at multiples of 0.1 and adds up their times.
			tAvg += GetTimeToHit(distance * (i * 0.1f));
		}
		
		return tAvg;
	}
	
	/// <summary>
	/// Is the object following its trajectory?
	/// </summary>
	public bool IsFollowing
	{
		get{return m_follow;}
	}
	
	public float CurrentSimulationTime
	{
		get{return m_curr_time;}
	}
	
	public virtual void Update()
	{
		if(IsFollowing == false)
		{
			return;
		}
		m_curr_time += Time.deltaTime;
		
		// The previous position is kept so GetDirection can compare it with the new one.
		m_last_pos = CachedRigidBody.position;

		CachedRigidBody.position = EvaluatePoint(m_curr_time);
	}

	void OnDrawGizmos()
	{
		if(enabled == false)
		{
			return ;
		}
		// The trajectory is recomputed only before the simulation starts. If it is unreachable,
		// the clamp option raises m_speed to the minimum speed and solves again.
		if(m_d_force_calc == true || m_d_clamp_min_speed == true)
		{
			if(m_curr_time == 0 &&
			   CalculateTrajectory() <= 0)
			{
				if(m_d_clamp_min_speed == true)
				{
					m_speed = GetMinimumSpeed(m_target);
					CalculateTrajectory();
				}
				else
					return;
			}
		}
		// Nothing is drawn without a positive draw time or a valid hit time to draw to.
		if(m_d_draw_time <= 0)
		{
			if(m_d_draw_to_target == false || m_hit_time <= 0)
				return;
		}
		
		float res_x;
		float res_y;
		float res_z;
		
		res_x = m_velocity.x * m_speed;
		res_y = m_velocity.y * m_speed;
		res_z = m_velocity.z * m_speed;
		
		Vector3 start_old = transform.position; 
		if(m_curr_time > 0)
		{
			start_old = m_start_pos;
		}
		if(m_d_draw_velocity_vector)
		{
			// The launch direction is scaled by 100 so the line is visible.
			Vector3 velocity_end_old = start_old + m_velocity * 100;
			if(m_d_draw_normal_parabola)
			{
				Debug.DrawLine(start_old, velocity_end_old, Color.red);
			}
			Vector3 velocity_end_rot = start_old + m_rot_quaternion * (m_velocity * 100);
			if(m_d_draw_rotated_parabola)
			{
				Debug.DrawLine(start_old, velocity_end_rot, Color.blue);
			}
			if(m_d_draw_final_parabola)
			{
				// The yellow line matches EvaluatePoint: rotated horizontally, with unrotated
				// height.
				velocity_end_rot.y = velocity_end_old.y;
				Debug.DrawLine(start_old, velocity_end_rot, Color.yellow);
			}
		}
		
		if(m_d_draw_normal_parabola == false && m_d_draw_rotated_parabola == false && m_d_draw_final_parabola == false)
			return ;
		
		Vector3 prev_point_old =  start_old;
		Vector3 prev_point_rot =  start_old;
		Vector3 prev_point_final =  start_old;

		Vector3 position_old, position_rot;
		Vector3 position_final;
		
		float start_x = start_old.x;
		float start_y = start_old.y;
		float start_z = start_old.z;
		
		// A floor of 0.01 on the step keeps the number of segments per frame bounded.
		if(m_d_line_resolution < 0.01f)
			m_d_line_resolution = 0.01f;
		
		float resolution = m_d_line_resolution;
		
		float i = 0;
		if(m_d_draw_to_target)
			m_d_draw_time = m_hit_time;
		
		float end_time = m_d_draw_time;
		while( i < end_time)
		{
			// Red is the plain arc, blue is that arc rotated by curl, and yellow is the blue arc's
			// horizontal path at the red arc's height.
			position_old.x = start_x +  res_x * i;
			position_old.y = start_y + res_y * i - (m_gravity)*i*i*0.5f;
			position_old.z = start_z + res_z *  i;
			
			position_rot = start_old + m_rot_quaternion * (position_old - start_old);
			
			position_final.x = position_rot.x;
			position_final.y = position_old.y;
			position_final.z = position_rot.z;
			
			if(m_d_draw_normal_parabola)
			{
				Debug.DrawLine(prev_point_old, position_old, Color.red);
			}
			if(m_d_draw_rotated_parabola)
			{
				Debug.DrawLine(prev_point_rot, position_rot, Color.blue);
			}
			if(m_d_draw_final_parabola)
			{
				Debug.DrawLine(prev_point_final, position_final, Color.yellow);
			}
			
			prev_point_old = position_old;
			prev_point_rot = position_rot;
			prev_point_final = position_final;
			i+=resolution;
		}
		
	}
}
