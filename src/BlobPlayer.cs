/*
 * Animates a walking blob by swinging its two legs in opposite directions, at a pace and amplitude
 * driven by how far the object moved since the previous frame, and spawns a shadow that follows
 * it. Awake caches the transform and GameObject. SetupBlobPlayer creates the shadow and caches its
 * GameObject, so it must run before SetIsActive, which toggles both. Update turns the per-frame
 * movement into a swing angle and a 0–1 progress value that flips direction each time it passes 1.
 */
using UnityEngine;

public class BlobPlayer : MonoBehaviour {

	public FollowObject m_shadow_prefab;

	public Transform m_left_leg;
	public Transform m_right_leg;
	public MeshRenderer m_body_renderer;

    public float m_speed = 5f;
	public float m_leg_y_from = 0.2f;
	public float m_leg_y_to = 0.65f;
	public float m_leg_rotate_angle_offset_min = 15f;
	public float m_leg_rotate_angle_offset_max = 35f;
	
	public FollowObject m_shadow;

	private int m_direction = 1;
	private Vector3 m_leg_rotation;
	private float m_progress;
	private Vector3 m_prev_position;
	private Vector3 m_movement_vec;
	private Transform m_transform;
	private float m_current_speed;
	private float m_current_leg_offset_angles;

    [SerializeField]
    private Renderer[] m_renderers;
    private Renderer m_shadowRenderer;
    [SerializeField]
    private MeshFilter m_bodyMesh,m_leftLegMesh,m_rightLegMesh;

    public Transform CachedTransform {
		get {
			return m_transform;
		}
	}

	private GameObject m_cachedGameObject, m_cachedShadowGameObject;

	private void Awake () {
		m_transform = this.transform;
		m_cachedGameObject = m_transform.gameObject;
	}

	public void SetupBlobPlayer(Material kit_material, Transform parent_transfrom) {
        m_transform = this.transform;

		m_body_renderer.material = kit_material;

        m_shadow = Instantiate(m_shadow_prefab);
        m_shadow.m_target = m_transform;
        m_shadow.Offset = Vector3.zero;
		// The shadow becomes a sibling of the blob rather than its child, and tracks it through
		// m_target with zero offset.
		m_shadow.transform.parent = m_transform.parent;

		m_cachedShadowGameObject = m_shadow.gameObject;
    }

	public void SetIsActive(bool isActive) {
		m_cachedGameObject.SetActive(isActive);
		m_cachedShadowGameObject.SetActive(isActive);
	}

	/// <summary>
	/// Every vertex gets the same colour. Unity's MeshFilter.mesh returns this renderer's own mesh
	/// instance, so other objects that share the mesh asset keep their colours.
	/// </summary>
	void SetMeshColor(MeshFilter meshFilter, Color32 c)
    {
		Mesh meshToColour = meshFilter.mesh;
		Vector3[] verts = meshToColour.vertices;
        Color32[] colors = new Color32[verts.Length];

        for (int ii = 0, iiLen = colors.Length; ii < iiLen; ii++)
            colors[ii] = c;
		meshToColour.colors32 = colors;
    }

	private void Update() {
		m_movement_vec = m_transform.position - this.m_prev_position;
        // This is distance moved per frame times m_speed, not per second: moving 0.1 units with
        // m_speed 5 gives 0.5.
        this.m_current_speed = (m_movement_vec.magnitude * m_speed);
        // The inner Lerp clamps speed/12 to 0–1, which picks the swing angle between min and max:
        // speed 6 gives 0.5, so 15 + 0.5 × 20 = 25 degrees, and any speed of 12 or more gives 35.
        this.m_current_leg_offset_angles = Mathf.Lerp(this.m_leg_rotate_angle_offset_min, this.m_leg_rotate_angle_offset_max, Mathf.Lerp(0f, 1f, this.m_current_speed / 12f));
        m_progress += Time.deltaTime * this.m_current_speed;

        // Subtracting 1 keeps the overshoot, so the swing stays continuous, and flipping the
        // direction reverses which way the legs travel.
        if (this.m_progress > 1f) {
			--m_progress;
			m_direction *= -1;
		}

		this.m_leg_rotation.z = Mathf.Lerp(-this.m_current_leg_offset_angles, m_current_leg_offset_angles, m_direction > 0 ? m_progress : (1f - m_progress));
		this.m_left_leg.localRotation = Quaternion.Euler(m_leg_rotation); 

		// The right leg uses the opposite fraction to the left leg, so when one is at −angle the
		// other is at +angle.
		this.m_leg_rotation.z = Mathf.Lerp(-this.m_current_leg_offset_angles, m_current_leg_offset_angles, m_direction > 0 ? (1f - m_progress) : m_progress);
		this.m_right_leg.localRotation = Quaternion.Euler(m_leg_rotation);

		this.m_prev_position = m_transform.position;
	}
}
