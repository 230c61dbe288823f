/*
 * Moves its own object to follow a target Transform each frame, can keep the height fixed, and can
 * turn the object to face the target. When the target is gone, it disables itself and destroys its
 * own GameObject.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public Transform m_target;
    public bool m_follow = true;

    public bool m_look_at = false;
    public bool m_use_start_offset = true;
    public bool m_lock_y = false;
	
	public Vector3 Offset { set { m_offset = value; } }
    private Vector3 m_offset;
    private Transform m_transform;

    private Vector3 pos;

    /// <summary>
    /// Unity Event: Initial setup
    /// </summary>
    void Start()
    {
        m_transform = transform;
        // The offset is the object's own starting world position, not its distance to the target.
        // Starting at (0, 2, -3) with the target at (5, 0, 0) places it at (5, 2, -3).
        m_offset = m_transform.position;
    }

	/// <summary>
	/// MonoBehaviour - Execution Logic
	/// </summary>
	void Update()
	{
		if (m_target == null)
		{
            enabled = false;
            Destroy(gameObject);
            return;
		}

		if(m_follow)
		{
            if (m_use_start_offset)
            {
                pos = m_target.position + m_offset;
                if (m_lock_y)
                {
                    // Height stays at the offset's y whatever the target's height.
                    pos.y = m_offset.y;
                }
                m_transform.position = pos;
            }
            else
            {
                m_transform.position = (m_target.position);
            }
		}

		if (m_look_at)
		{
			m_transform.LookAt(m_target);
		}
	}

    public void SetTarget(Transform target, bool lock_y)
    {
        m_target = target;
        m_lock_y = lock_y;
    }
}
