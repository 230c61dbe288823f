/*
 * Pins its object, in the GUI camera's local space, over the point where the main camera sees a
 * world target. It shrinks the object as the target moves farther away. The target and both
 * cameras must be set.
 */
using UnityEngine;

public class FollowObjectGUICamera : MonoBehaviour 
{
	public Transform 	m_target;
	public Camera 		m_gui_camera;
	public Camera 		m_main_camera;
    public float m_scale_factor = 1.0f;

	private Transform 	m_transform;
	private Vector3 	viewport_coords;
	private float m_screen_ratio;
	private Vector3 scale;
	void Start () 
	{
		m_transform = transform;
		m_screen_ratio = (float)Screen.width / (float)Screen.height;
	}
	
	void Update () 
	{
		viewport_coords = m_main_camera.WorldToViewportPoint(m_target.position);
		// Viewport 0..1 becomes -1..1 and is scaled by the GUI camera's orthographic half-extent.
		// For x it also uses the aspect ratio captured in Start.
		m_transform.localPosition = new Vector3((-1 + viewport_coords.x * 2) * (m_gui_camera.orthographicSize * m_screen_ratio / m_gui_camera.transform.localScale.x),
		                                        (-1 + viewport_coords.y * 2) * (m_gui_camera.orthographicSize / m_gui_camera.transform.localScale.y),
		                                        1);

		// Scale falls with depth: depth 10, field of view 60, factor 1 and orthographic size 1
		// give 0.1.
		scale.x = 1.0f/viewport_coords.z * m_scale_factor * (1.0f / (m_main_camera.fieldOfView / 60.0f)) * m_gui_camera.orthographicSize;
		scale.y = 1.0f/viewport_coords.z * m_scale_factor * (1.0f / (m_main_camera.fieldOfView / 60.0f)) * m_gui_camera.orthographicSize;

		m_transform.localScale = scale;
	}
}
