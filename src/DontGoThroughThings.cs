using UnityEngine;

/// <summary>
/// Catches a fast ball passing through thin colliders (the net) between two frames: while active, it
/// casts a ray along each frame's movement and reports the first hit on the layers given, with the
/// surface normal, the movement direction and the point just before the hit.
/// </summary>
public class DontGoThroughThings : MonoBehaviour
{
	public delegate void CollisionDetected(Collider other, Vector3 surface_normal, Vector3 movement_direction, Vector3 pre_collision_point);

	public event CollisionDetected CollisionDetectedEvent;

	public LayerMask m_layer_mask = -1;
	// The point reported lies this far back from the hit along the movement.
	public float m_skin_width = 0.11f;

	private bool m_is_active;
	private Vector3 m_previous_position;
	private Transform m_transform;

	private void Awake()
	{
		m_transform = transform;
		m_previous_position = m_transform.position;
	}

	public void SetIsActive(bool is_active)
	{
		m_is_active = is_active;
		m_previous_position = transform.position;
	}

	private void LateUpdate()
	{
		Vector3 position = m_transform.position;
		Vector3 movement = position - m_previous_position;
		float distance = movement.magnitude;

		if (m_is_active && distance > 0.0f)
		{
			Vector3 direction = movement / distance;
			RaycastHit hit;
			if (Physics.Raycast(m_previous_position, direction, out hit, distance, m_layer_mask) && !hit.collider.isTrigger)
			{
				if (CollisionDetectedEvent != null)
					CollisionDetectedEvent(hit.collider, hit.normal, direction, hit.point - direction * m_skin_width);
				position = m_transform.position;
			}
		}

		m_previous_position = position;
	}
}
