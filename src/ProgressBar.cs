/*
 * Draws a full-width strip along the bottom of the camera view as a four-vertex quad, and shows a
 * 0–1 progress value in up to three ways: it narrows the quad, tints the material and moves an
 * optional marker along the top edge. SetProgress uses corners cached by SetupProgressBar, so
 * setup must run first and run again whenever the camera or transform changes.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public Color[] m_colour_progression; // colours are interpolated based on the progress between colours through the array
	public EasingEquation m_progression_easing; // easing applied to the progress returned 
	[SerializeField] private MeshFilter m_mesh_filter;
	[SerializeField] private MeshRenderer m_renderer;
	[SerializeField] private Camera m_camera;
	private Mesh m_mesh;
	public float m_bar_height_factor = 0.05f; // a factor of screen height to show
	public bool m_show_progress_with_bar_width = true; // alter the width of the bar by the progress
	public bool m_show_progress_with_bar_colour = true; // alter the colour of the bar by the progress
	public float m_progress = 1f; // should always be in the range of 0-1
	[SerializeField] private Material m_material;
	[SerializeField] private Transform m_marker;
	public float m_marker_scale_middle = 1.25f;
	public float m_marker_scale_ends = 0.29f;
	private Vector3 m_top_left;
	private Vector3 m_top_right;
	private Vector3 m_bottom_left;
	private Vector3 m_bottom_right;
	
	private Mesh Mesh {
		get {
			if(m_mesh == null) m_mesh = m_mesh_filter.mesh;
			return m_mesh;
		}
	}
	
	private void Start()
	{
		// Ensures SetProgress can always read element 0 of the colour array.
		if(m_colour_progression.Length == 0) {
			m_colour_progression = new Color[] {Color.white};
		}
		
		SetupProgressBar();
	}
	
	public void Hide()
	{
		m_renderer.enabled = false;
		if(m_marker != null) m_marker.gameObject.SetActive(false);
	}
	
	public void Show()
	{
		m_renderer.enabled = true;
		if(m_marker != null) m_marker.gameObject.SetActive(true);
	}
	
	public void SetupProgressBar()
	{
		// Each corner is a viewport point on the near clip plane, moved into local space with z
		// flattened. A height factor of 0.05 gives the bottom 5% of the view.
		m_bottom_left = transform.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(0f, 0f, m_camera.nearClipPlane)));
		m_bottom_left.z = 0f;
		m_bottom_right = transform.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(1f, 0f, m_camera.nearClipPlane)));
		m_bottom_right.z = 0f;
		m_top_left = transform.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(0f, m_bar_height_factor, m_camera.nearClipPlane)));
		m_top_left.z = 0f;
		m_top_right = transform.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(1f, m_bar_height_factor, m_camera.nearClipPlane)));
		m_top_right.z = 0f;

		Mesh.vertices = new Vector3[] {
			m_top_left,
			m_top_right,
			m_bottom_right,
			m_bottom_left
		};
		Mesh.triangles = new [] {0, 1, 2, 0, 2, 3};
		Mesh.uv = new [] {
			Vector2.zero,
			Vector2.zero,
			Vector2.zero,
			Vector2.zero
		};
		Mesh.normals = new [] {Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward};
	}
	
	public void SetProgress(float progress) 
	{
		m_progress = progress = Mathf.Clamp(progress, 0f, 1f);
		
		if(m_show_progress_with_bar_width) {
			// Only the right-hand vertices move. At 0.25 they sit a quarter of the way across, and
			// at 0 the quad has zero width.
			Mesh.vertices = new [] 
			{
				m_top_left,
				m_top_left + (m_top_right - m_top_left) * progress,
				m_bottom_left + (m_bottom_right - m_bottom_left) * progress,
				m_bottom_left
			};
		}
		
		Color current_colour = m_colour_progression[0];
		if(m_colour_progression.Length > 1)
		{
			// Colours are evenly spaced. With three colours the step is 0.5, so progress 0.75
			// fails at i = 0 and then blends colours 1 and 2 at (0.75 - 0.5) / 0.5 = 0.5.
			float step_size = 1f / (m_colour_progression.Length - 1);
			for(int i = 0; i < m_colour_progression.Length - 1; ++i)
			{
				if(progress <= (i + 1) * step_size) {
					current_colour = Color.Lerp(m_colour_progression[i], m_colour_progression[i + 1], (progress - (i * step_size)) / (step_size));
					break;
				}
			}
		}
		if(m_show_progress_with_bar_colour) m_material.SetColor("_Color", current_colour);
		
		if(m_marker != null) 
		{
			m_marker.localPosition = m_top_left + (m_top_right - m_top_left) * progress;
			// The blend factor is the distance from the middle, scaled to 0–1. The marker uses the
			// middle scale at 0.5 and the end scale at 0 or 1.
			m_marker.localScale = Vector3.one *(Mathf.Lerp(m_marker_scale_middle, m_marker_scale_ends, progress < 0.5f ? (0.5f - progress) / 0.5f : (progress - 0.5f) / 0.5f));
			m_marker.gameObject.renderer.material.SetColor("_Color", current_colour);
		}
	}
	
	private void OnDestroy()
	{
		m_material.SetColor("_Color", Color.white);
	}
}
