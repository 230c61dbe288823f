using UnityEngine;

/// <summary>
/// Represents a circle arc in 3D (generated from a center point, radius, and chord length).
/// </summary>
[System.Serializable]
public class Arc
{
	public Vector3 m_center;
	public float m_radius;
	public float m_chord;
	public Vector3 m_rotation = Vector3.zero;

	private Vector3 m_cos_dir;
	private Vector3 m_sin_dir;
	private float m_central_angle;
	private Quaternion m_curr_rotation = Quaternion.identity;

	public float CentralAngle { get { return m_central_angle; } }

	/// <summary>
	/// Uses the serialized fields and applies m_rotation as Euler angles. The overload below leaves
	/// rotation unchanged.
	/// </summary>
	public void GenerateArc()
	{
		GenerateArc (m_center, m_radius, m_chord);
		Quaternion rot = new Quaternion ();
		rot.eulerAngles = m_rotation;
		SetRotation (rot);
	}
	public void GenerateArc(Vector3 center, float radius, float chord)
	{
		m_center = center;

		// Keeps the square root below non-negative.
		if (chord > radius) 
		{
			chord = radius;
		}

		m_center = center;
		m_radius = radius;
		m_chord = chord;

		// Radius 5 and chord 3 give 5 + sqrt(25 - 9) = 9.
		float toCylinderCenter = radius + Mathf.Sqrt (radius * radius - chord * chord);
			
		Vector3 centralPt = new Vector3 (center.x - radius + toCylinderCenter, center.y, center.z + chord);
		Vector3 endPt = new Vector3 (center.x - radius + toCylinderCenter, center.y, center.z - chord);
		// Its length equals the radius: in the example sqrt(4² + 3²) = 5.
		m_cos_dir = m_center - centralPt;
		Vector3 endDir = m_center - endPt;
		// Horizontal vector perpendicular to m_cos_dir, scaled to the radius.
		m_sin_dir = -Vector3.Cross(m_cos_dir, Vector3.up).normalized * radius;
		// Example angle: acos((16 - 9) / 25) = acos(0.28), about 1.29 radians.
		m_central_angle = Mathf.Acos (Vector3.Dot(m_cos_dir.normalized, endDir.normalized));
	}

	public void SetRotation(float angle, Vector3 axis)
	{
		m_curr_rotation = Quaternion.AngleAxis (angle, axis);
	}
	public void SetRotation(Quaternion rot)
	{
		m_curr_rotation = rot;
	}

	/// <summary>
	/// Return a point on the arc between pts A and B (exclusive).
	/// 
	/// Interpolate between vectors (in spherical coordinates):
	/// A -> cos_dir
	/// B -> sin_dir
	/// x = 0 -> A
	/// x = angle -> B
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		// t from 0 to 1 maps onto 0 to the central angle. It is not clamped.
		float angle = Mathf.Lerp (0.0f, m_central_angle, t);

		return m_center + (m_curr_rotation * (m_cos_dir * Mathf.Cos(angle) + m_sin_dir * Mathf.Sin(angle)));
	}

	/// <summary>
	/// Same as GetPoint without the center offset, so this is the radius-length vector from the
	/// center.
	/// </summary>
	public Vector3 GetDirectionVector(float t)
	{
		float angle = Mathf.Lerp (0.0f, m_central_angle, t);

		return (m_curr_rotation * (m_cos_dir * Mathf.Cos (angle) + m_sin_dir * Mathf.Sin (angle)));
	}

	public void Draw()
	{
		Vector3 curPt = GetPoint(0);
		Vector3 lastPt = curPt;
		float t = 0f;
		
		Gizmos.DrawWireSphere (m_center, 0.2f);
		
		Gizmos.DrawLine (m_center, curPt);
		
		while (t <= 1.0f) 
		{
			curPt = GetPoint (t);
			Gizmos.DrawLine (lastPt, curPt);
			lastPt = curPt;
			t += 0.01f;
		}
	}
}
