/*
 * Forwards each OnCollisionEnter on this object to a single assignable delegate, and does nothing
 * while no delegate is set.
 */
using UnityEngine;

public class CollisionCallback : MonoBehaviour {

	public delegate void OnCollisionCBType(Collision coll_info);

	private OnCollisionCBType m_on_collision;
	public OnCollisionCBType CollisionCB
	{
		get { return m_on_collision; }
		set { m_on_collision = value; }
	}

	void OnCollisionEnter(Collision info)
	{
		if (CollisionCB != null)
			CollisionCB(info);
	}
}
