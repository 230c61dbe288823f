/*
 * Keeps this camera's projection mode (set once in Start) and its field of view (every frame while
 * enabled) matched to a target camera, and destroys its own GameObject as soon as either camera is
 * missing.
 */
using UnityEngine;

public class CameraCopy : MonoBehaviour {

	public Camera m_target_camera;

	private Camera m_camera;

	void Start() {
		m_camera = this.GetComponent<Camera> ();
		if (m_target_camera != null && m_camera != null) {
			m_camera.isOrthoGraphic = m_target_camera.isOrthoGraphic;
		}
	}

	void Update() {
		if (m_target_camera == null || m_camera == null) {
			this.enabled = false;
			Destroy(this.gameObject);
			return;
		}

		if (m_camera.enabled) {
			m_camera.fieldOfView = m_target_camera.fieldOfView;
		}
	}
}
