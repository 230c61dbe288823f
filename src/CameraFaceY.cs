using UnityEngine;

/// <summary>
/// Makes the transform rotation always point level towards the camera. 
/// (pointing the direction of the camera, but not looking up or down)
/// </summary>
public class CameraFaceY : MonoBehaviour {
	#region member variables

	private Transform m_main_camera_trans;
	private Transform m_cached_trans;
	private Quaternion m_original_rot;
	private Camera m_main_camera;

	#endregion //member variables

	void Start() {
		m_cached_trans = transform;
		m_original_rot = m_cached_trans.rotation;
		m_main_camera = Camera.main;
		m_main_camera_trans = m_main_camera.transform;
	}
    
	void LateUpdate() {
		// Unity's bool check on the camera is also false for a destroyed camera.
		if (!m_main_camera || !m_main_camera.enabled) {
			return;
		}

		// Aims at a point one unit ahead along the camera's forward, at this object's own height.
		// The object therefore turns only about Y and lines up with the camera's view direction,
		// not its position.
		Vector3 target = m_main_camera_trans.position + m_main_camera_trans.forward;
		m_cached_trans.LookAt(new Vector3(target.x, m_cached_trans.position.y, target.z));
		m_cached_trans.rotation *= m_original_rot;
	}
}
