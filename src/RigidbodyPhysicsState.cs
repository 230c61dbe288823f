using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The physics settings a ball takes on at one kick of its scripted path, read from a chance file's
/// physics_states entry. A key left out keeps Unity's default for a new Rigidbody.
/// </summary>
[System.Serializable]
public class RigidbodyPhysicsState
{
	public float m_mass = 1.0f;
	public float m_drag = 0.0f;
	public float m_angular_drag = 0.05f;
	public bool m_use_gravity = true;

	public RigidbodyPhysicsState(JSONObject json_data)
	{
		if (json_data.Has("mass")) m_mass = (float)json_data["mass"].Number;
		if (json_data.Has("drag")) m_drag = (float)json_data["drag"].Number;
		if (json_data.Has("angular_drag")) m_angular_drag = (float)json_data["angular_drag"].Number;
		if (json_data.Has("use_gravity")) m_use_gravity = json_data["use_gravity"].Boolean;
	}
}
