/*
 * Builds a flat ring-sector mesh in the XY plane between an inner and an outer radius, spanning
 * m_angle degrees. Unit direction vectors spaced 360/m_num_segments degrees apart start at up.
 * Start creates the mesh. Update rebuilds it whenever the segment count, a radius or the angle
 * differs from the previous frame. SetProgress maps 0–1 onto the angle, and the next Update
 * applies it.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ArcCircleDynamicMesh : MonoBehaviour
{
	public float m_radius_inner = 3;
	public float m_radius_outer = 5;
	public int m_num_segments = 20;
	public float m_angle = 360;
	
	/// <summary>
	/// Values from the last frame, used by Update to detect changes.
	/// </summary>
	int old_num_segments;
	float old_radius_inner;
	float old_radius_outer;
	float old_angle;
	Vector2[] m_segment_vectors;

	Mesh m_mesh;
	MeshFilter m_mesh_filter;

	// Use this for initialization
	void Start () 
	{
		m_mesh = new Mesh ();
		m_mesh_filter = GetComponent<MeshFilter> ();
		
		old_num_segments = m_num_segments;
		old_radius_inner = m_radius_inner;
		old_radius_outer = m_radius_outer;
		old_angle = m_angle;
		SetupSegmentsVectors ();
		SetupMesh ();
	}

	public void SetProgress(float progress)
	{
		progress = Mathf.Clamp (progress, 0, 1);
		m_angle = progress * 360.0f;
	}

	// Update is called once per frame
	void Update () 
	{
		if (old_num_segments != m_num_segments || old_radius_inner != m_radius_inner || old_radius_outer != m_radius_outer || old_angle != m_angle) 
		{
			SetupSegmentsVectors ();
			SetupMesh ();
		}
		
		old_num_segments = m_num_segments;
		old_radius_inner = m_radius_inner;
		old_radius_outer = m_radius_outer;
		old_angle = m_angle;
	}

	void SetupSegmentsVectors()
	{
		m_segment_vectors = new Vector2[m_num_segments];

		// 20 segments give 18 degree steps.
		float increment = 360f / ((float)m_num_segments);
		
		for (int i = 0; i < m_num_segments; i++) 
		{
			m_segment_vectors[i] = GetCircleDirectionVector(increment * i);
		}
	}

	Vector2 GetCircleDirectionVector(float angle)
	{
		return (Quaternion.Euler (0, 0, angle) * Vector2.up).normalized;
	}

	void SetupMesh()
	{
		// Update stores the angle after this clamp, so an out-of-range angle does not trigger a
		// rebuild every frame.
		m_angle = Mathf.Clamp (m_angle, 0, 360);

		// Counts the regular steps needed to cover the angle. With 100 degrees and 20 segments,
		// 100/18 is about 5.56, which rounds up to 6, so there are 14 vertices and 36 triangle
		// indices.
		int numSegments = Mathf.CeilToInt (m_angle / (360f / (float)m_num_segments));

		Vector3[] verts = new Vector3[(numSegments + 1) * 2];
		Vector2[] uvs = new Vector2[verts.Length];
		int[] tris = new int[numSegments * 2 * 3];
		Color32[] colors = new Color32[verts.Length];
		
		int i = 0;
		for (; i < numSegments; i++) 
		{
			// Vertex pairs alternate: even index on the inner radius, odd on the outer.
			verts [i * 2] = new Vector3 (m_segment_vectors [i].x * m_radius_inner, m_segment_vectors [i].y * m_radius_inner, 0);
			verts [i * 2 + 1] = new Vector3 (m_segment_vectors [i].x * m_radius_outer, m_segment_vectors [i].y * m_radius_outer, 0);

			uvs [i * 2] = Vector2.zero;
			uvs [i * 2 + 1] = Vector2.zero;

			colors[i * 2] = Color.white;
			colors[i * 2 + 1] = Color.white;

			if (i > 0) 
			{
				// Each quad between pairs i-1 and i is split into two triangles sharing the outer
				// vertex of i-1 and the inner vertex of i.
				tris [(i - 1) * 6] = (i - 1) * 2;
				tris [(i - 1) * 6 + 1] = (i - 1) * 2 + 1;
				tris [(i - 1) * 6 + 2] = (i - 1) * 2 + 2;
				tris [(i - 1) * 6 + 3] = (i - 1) * 2 + 1;
				tris [(i - 1) * 6 + 4] = (i - 1) * 2 + 3;
				tris [(i - 1) * 6 + 5] = (i - 1) * 2 + 2;
			}
		}

		// add last segment - this will be from the last regular dir vector to a == m_angle dir vector
		Vector2 angleDirectionVector = GetCircleDirectionVector(m_angle);
		// The closing pair lies exactly at m_angle. In the 100 degree example the regular pairs
		// stop at 90 degrees and this pair sits at 100. At 360 degrees it lands on the first
		// direction.
		verts [i * 2] = new Vector3 (angleDirectionVector.x * m_radius_inner, angleDirectionVector.y * m_radius_inner, 0);
		verts [i * 2 + 1] = new Vector3 (angleDirectionVector.x * m_radius_outer, angleDirectionVector.y * m_radius_outer, 0);

		uvs [i * 2] = Vector2.zero;
		uvs [i * 2 + 1] = Vector2.zero;
		
		colors [numSegments * 2] = Color.white;
		colors [numSegments * 2 + 1] = Color.white;

		// An angle of 0 gives zero steps, so there is one vertex pair and no triangles.
		if (i > 0) 
		{
			int ii = i;
			tris [(ii - 1) * 6] = (ii - 1) * 2;
			tris [(ii - 1) * 6 + 1] = (ii - 1) * 2 + 1;
			tris [(ii - 1) * 6 + 2] = (ii - 1) * 2 + 2;
			tris [(ii - 1) * 6 + 3] = (ii - 1) * 2 + 1;
			tris [(ii - 1) * 6 + 4] = (ii - 1) * 2 + 3;
			tris [(ii - 1) * 6 + 5] = (ii - 1) * 2 + 2;
		}

		if (m_mesh == null) 
		{
			m_mesh = new Mesh();
		}

		// When the vertex count changes, placeholder arrays of the new sizes, with all-zero
		// triangle indices, are assigned before the real data.
		if (m_mesh.vertexCount != verts.Length) 
		{
			m_mesh.vertices = new Vector3[verts.Length];
			m_mesh.triangles = new int[tris.Length];
			m_mesh.uv = new Vector2[uvs.Length];
		}
		
		m_mesh.vertices = verts;
		m_mesh.triangles = tris;
		m_mesh.uv = uvs;
		
		m_mesh_filter.mesh = m_mesh;
	}
}
