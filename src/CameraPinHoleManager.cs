/*
 * Builds a 16-vertex, 4×4 grid mesh on the camera's own GameObject, lying in the plane of the near
 * clip distance. Its outer ring covers the viewport scaled outward, and its inner four vertices
 * frame a rectangle around the centre. Start builds the mesh and hides it. SetupTransition later
 * moves only those four inner vertices, resizing the centre rectangle and flattening it
 * vertically, and hides the mesh when both progress values are zero. SetupTransition relies on
 * m_mesh_vertices having been filled by SetupBaseMeshData.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Camera))]
public class CameraPinHoleManager : MonoBehaviour {
    private Mesh m_mesh;
    private Camera m_camera;
    private MeshFilter m_mesh_filter;
    private MeshRenderer m_mesh_renderer;
    [HideInInspector]
    [SerializeField]
    private Vector3[] m_mesh_vertices;
    /// <summary>
    /// This class never assigns this field, so it is 0 and the corners lie on the near clip plane.
    /// </summary>
    private float m_offset_distance;

    [SerializeField]
    [HideInInspector]
    private Vector3 m_center;

    public float m_outer_scale = 1.9f;
    public Vector2 m_pinhole_ratio = new Vector2(1f, 1f);
    public float m_fade_in_size_start = 20f;
    public float m_fade_in_size_end = 13.5f;

    private bool m_visible = true;
    public bool IsVisible {
        get { return m_visible; }
        set { SetVisible(value); }
    }

    void Start() {
        SetupBaseMeshData();
        Hide();
    }

    void SetupBaseMeshData() {
        if (m_mesh_filter == null) {
            m_mesh_filter = GetComponent<MeshFilter>();
        }
        if (m_mesh_renderer == null) {
            m_mesh_renderer = GetComponent<MeshRenderer>();
        }
        if (m_mesh == null) {
            m_mesh = m_mesh_filter.mesh != null ? m_mesh_filter.mesh : new Mesh();
        }
        if (m_camera == null) {
            m_camera = GetComponent<Camera>();
        }

        Transform trans = m_camera.transform;

        // Each viewport corner is projected to world space at the near distance and then brought
        // back into the camera's local space. Because the mesh sits on the camera's object, it
        // lines up with the view whatever the camera's pose.
        Vector3 outer_top_left = trans.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(0, 1, m_camera.nearClipPlane + m_offset_distance)));
        Vector3 outer_top_right = trans.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(1, 1, m_camera.nearClipPlane + m_offset_distance)));
        Vector3 outer_bottom_left = trans.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(0, 0, m_camera.nearClipPlane + m_offset_distance)));
        Vector3 outer_bottom_right = trans.InverseTransformPoint(m_camera.ViewportToWorldPoint(new Vector3(1, 0, m_camera.nearClipPlane + m_offset_distance)));

        // The centre is the midpoint of the top-left to bottom-right diagonal.
        m_center = (outer_top_left + outer_bottom_right) / 2;

        // Each corner is pushed away from the centre: with a scale of 1.9, a corner 1 unit from
        // the centre ends up 1.9 units away, so the mesh edges reach past the visible area.
        if (m_outer_scale != 1) {
            outer_top_left = m_center + (outer_top_left - m_center) * m_outer_scale;
            outer_top_right = m_center + (outer_top_right - m_center) * m_outer_scale;
            outer_bottom_left = m_center + (outer_bottom_left - m_center) * m_outer_scale;
            outer_bottom_right = m_center + (outer_bottom_right - m_center) * m_outer_scale;
        }

        // These points split each outer edge into thirds, giving four vertices per row and per
        // column.
        Vector3 outer_top1 = outer_top_left + (outer_top_right - outer_top_left) * 0.3333f;
        Vector3 outer_top2 = outer_top_left + (outer_top_right - outer_top_left) * 0.6666f;
        Vector3 outer_bot1 = outer_bottom_left + (outer_bottom_right - outer_bottom_left) * 0.3333f;
        Vector3 outer_bot2 = outer_bottom_left + (outer_bottom_right - outer_bottom_left) * 0.6666f;

        Vector3 outer_left_1 = outer_top_left + (outer_bottom_left - outer_top_left) * 0.3333f;
        Vector3 outer_left_2 = outer_top_left + (outer_bottom_left - outer_top_left) * 0.6666f;
        Vector3 outer_right_1 = outer_top_right + (outer_bottom_right - outer_top_right) * 0.3333f;
        Vector3 outer_right_2 = outer_top_right + (outer_bottom_right - outer_top_right) * 0.6666f;

        // Normalising keeps the aspect of the centre rectangle but not its size: (1,1) becomes
        // about (0.707, 0.707), so with size 20 the top-left inner vertex is at the centre plus
        // about (−14.1, 14.1).
        Vector3 pinhole_ratios = m_pinhole_ratio.normalized;

        // The vertices are stored row by row from the top: indices 0–3, 4–7, 8–11 and 12–15. The
        // inner rectangle is 5, 6, 9 and 10, the indices that SetupTransition overwrites. The
        // array is also kept, serialized, for those later edits.
        m_mesh.vertices = m_mesh_vertices = new Vector3[]
        {
            outer_top_left,
            outer_top1,
            outer_top2,
            outer_top_right,

            outer_left_1,
            m_center + Vector3.up * m_fade_in_size_start * pinhole_ratios.y + Vector3.left * m_fade_in_size_start* pinhole_ratios.x,
            m_center + Vector3.up * m_fade_in_size_start * pinhole_ratios.y + Vector3.right * m_fade_in_size_start* pinhole_ratios.x,
            outer_right_1,

            outer_left_2,
            m_center + Vector3.down * m_fade_in_size_start * pinhole_ratios.y + Vector3.left * m_fade_in_size_start* pinhole_ratios.x,
            m_center + Vector3.down * m_fade_in_size_start * pinhole_ratios.y + Vector3.right * m_fade_in_size_start* pinhole_ratios.x,
            outer_right_2,

            outer_bottom_left,
            outer_bot1,
            outer_bot2,
            outer_bottom_right,
        };

        // There are 18 triangles, two for each of the nine grid cells, so every cell, the centre
        // one included, is filled.
        m_mesh.triangles = new int[]
        {
            4, 0, 1,
            4, 1, 5,
            1, 2, 5,
            5, 2, 6,
            2, 3, 6,
            6, 3, 7,

            4, 5, 8,
            8, 5, 9,
            5, 6, 9,
            9, 6, 10,
            6, 7, 10,
            10, 7, 11,

            8, 9, 12,
            12, 9, 13,
            9, 10, 13,
            13, 10, 14,
            10, 11, 14,
            14, 11, 15
        };

        // Columns 0–1 get u = 0 and columns 2–3 get u = 1, and rows likewise for v. As a result,
        // only the centre cell spans the whole texture, while border cells stretch a texture edge
        // or corner; for example, cell 0-1-4-5 is all at (0, 0).
        m_mesh.uv = new Vector2[] {
            Vector2.zero,
            Vector2.zero,
            new Vector2(1, 0),
            new Vector2(1, 0),

            Vector2.zero,
            Vector2.zero,
            new Vector2(1, 0),
            new Vector2(1, 0),

            new Vector2(0, 1),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 1),

            new Vector2(0, 1),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 1),
        };

        // All 16 vertices share one normal, the opposite of the camera's forward direction.
        Vector3 normal = trans.forward * -1;

        m_mesh.normals = new Vector3[] {
            normal,
            normal,
            normal,
            normal,

            normal,
            normal,
            normal,
            normal,

            normal,
            normal,
            normal,
            normal,

            normal,
            normal,
            normal,
            normal,
        };

        m_mesh_filter.mesh = m_mesh;
    }

    /// <summary>
    /// The renderer is fetched here in case Hide runs before Start, because SetVisible uses it
    /// directly.
    /// </summary>
    public void Hide() {
        if (m_mesh_renderer == null) {
            m_mesh_renderer = GetComponent<MeshRenderer>();
        }

        IsVisible = false;
    }

    /// <summary>
    /// The IsVisible setter routes through here, so the renderer state and the flag always change
    /// together.
    /// </summary>
    private void SetVisible(bool state) {
        m_mesh_renderer.enabled = state;
        m_visible = state;
    }

    /// <summary>
    /// As fade_in_progression goes from 0 to 1, the rectangle shrinks from the start size to the
    /// end size. As blink_progression goes from 0 to 1, its height ratio goes to 0. Passing
    /// force_recalulate rebuilds the whole mesh from the camera's current settings first.
    /// </summary>
    public void SetupTransition(float fade_in_progression, float blink_progression, bool force_recalulate = false) {
        if (force_recalulate) {
            SetupBaseMeshData();
        }

        // When both values are zero, the mesh is hidden and the vertices are left as they were.
        if (fade_in_progression == 0f && blink_progression == 0f) {
            IsVisible = false;
            return;
        }

        if (!m_mesh_renderer.enabled) {
            IsVisible = true;
        }

        Vector3 pinhole_ratios = new Vector2(m_pinhole_ratio.x, Mathf.Lerp(m_pinhole_ratio.y, 0, blink_progression)).normalized;
        float height = Mathf.Lerp(m_fade_in_size_start, m_fade_in_size_end, fade_in_progression);
        m_mesh_vertices[5] = m_center + Vector3.up * height * pinhole_ratios.y + Vector3.left * height * pinhole_ratios.x;
        m_mesh_vertices[6] = m_center + Vector3.up * height * pinhole_ratios.y + Vector3.right * height * pinhole_ratios.x;
        m_mesh_vertices[9] = m_center + Vector3.down * height * pinhole_ratios.y + Vector3.left * height * pinhole_ratios.x;
        m_mesh_vertices[10] = m_center + Vector3.down * height * pinhole_ratios.y + Vector3.right * height * pinhole_ratios.x;

        // Edits to the array reach the mesh only when the array is assigned back to it.
        m_mesh.vertices = m_mesh_vertices;
    }
}
