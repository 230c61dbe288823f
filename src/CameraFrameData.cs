/*
 * Serializable snapshot of a camera's position and rotation at a given time.
 */
using UnityEngine;

[System.Serializable]
public class CameraFrameData
{
	public Vector3 m_position;
	public Quaternion m_rotation;
	public float m_time;  
}
