/*
 * Uses the serialized camera, or Camera.main if none is set, and each LateUpdate turns the object
 * toward that camera's position, unless the camera is disabled.
 */
using UnityEngine;

/// <summary>
/// Makes the transform rotation always point towards the camera.
/// </summary>
public class CameraFace : MonoBehaviour {
	#region member variables

	[SerializeField] private Camera m_camera;
	public bool m_offset_by_start_rotation = true;

	private Transform m_main_camera_trans;
	private Transform m_cached_trans;
	private Quaternion m_original_rot;

	#endregion //member variables

	void Start() {
		m_cached_trans = transform;
		m_original_rot = m_cached_trans.rotation;
		if (m_camera == null) {
			m_camera = Camera.main;
		}
		m_main_camera_trans = m_camera.transform;
	}
	
	void LateUpdate() {
		if (!m_camera.enabled) {
			return;
		}
		m_cached_trans.LookAt(m_main_camera_trans.position);
		if (m_offset_by_start_rotation) {
			// The start rotation is applied in local space after LookAt, so an object that started
			// turned 180° about Y keeps its back to the camera.
			m_cached_trans.rotation *= m_original_rot;
		}
	}
}
