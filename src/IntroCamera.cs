/*
 * Orbits the camera around the world origin at 50 units, pitched 20 degrees, turning 10 degrees
 * per accumulated second of RealTime.deltaTime. An attached BlurEffect is kept enabled only while
 * the camera is.
 */
using UnityEngine;

public class IntroCamera : MonoBehaviour {

	private Transform m_cachedTransform;

	private float m_time;

	private BlurEffect m_blurEffect;
	private Camera m_camera;

	private void Start() {
		m_cachedTransform = transform;
		m_camera = GetComponent<Camera>();
		m_blurEffect = GetComponent<BlurEffect>();
	}

	private void Update() {
		m_time += RealTime.deltaTime;
		m_cachedTransform.rotation = Quaternion.Euler(0, m_time * 10, 0) * Quaternion.Euler(20, 0, 0);
		// Back vector under the orbit rotation, so the camera sits 50 units behind its own facing
		// and always looks at the origin.
		Vector3 positionOffset = m_cachedTransform.rotation * new Vector3(0, 0, -1);
		positionOffset *= 50;
		m_cachedTransform.position = positionOffset;

		if (m_camera != null && m_blurEffect != null) {
			// Keep the blur enabled only while the camera is enabled
			if (m_camera.enabled == false && m_blurEffect.enabled == true)
				m_blurEffect.enabled = false;

			if (m_camera.enabled == true && m_blurEffect.enabled == false)
				m_blurEffect.enabled = true;
		}
	}

}
