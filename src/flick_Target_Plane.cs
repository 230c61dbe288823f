/*
 * Remaps aimed flick targets and marks a shooting target as hit. In Start, FlickTargetPlane turns
 * each serialized FlickKickArea into a child trigger box plus a mapping transform.
 * GetMappedTargetPoint then carries any point inside a box to the matching spot in that area's
 * mapped rectangle, for each chosen axis. FlickShootTarget hides itself and raises OnTargetHit
 * when a SoccerBall enters its trigger, and Reset shows it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlickShootTarget : MonoBehaviour
{
	#region Properties

	private bool m_hit = false;
	public bool Hit { get { return m_hit; }}

	public System.Action OnTargetHit { get; set; }

	#endregion

	#region Methods

	public void Reset()
	{
		m_hit = false;
		renderer.enabled = true;
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Only objects carrying a SoccerBall count; other colliders are ignored.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.GetComponent<SoccerBall>() != null)
		{
			m_hit = true;
			renderer.enabled = false;

			if(OnTargetHit != null)
			{
				OnTargetHit();
			}
		}
	}

	#endregion
}

/// <summary>
/// Two rectangles in the plane's local space: the kick box and the region its points are mapped to,
/// with switches for each axis.
/// </summary>
[System.Serializable]
public class FlickKickArea
{
	public Vector3 m_center = new Vector3();
	public Vector2 m_size = new Vector2(0.25f, 0.25f);
	
	public Vector2 m_mapped_to_center = new Vector2();
	public Vector2 m_mapped_to_size = new Vector2();
	
	public bool m_map_x_coords = true;
	public bool m_map_y_coords = true;
	public bool m_map_z_coords = true;
}

public class FlickTargetPlane : MonoBehaviour
{
	#region Enums

	public enum PlanePosition
	{
		Normal,
		MidGoal,
		RearGoal
	};

	#endregion

	#region Members

	public List<FlickKickArea> m_kick_areas;

	private BoxCollider[] kick_area_colliders;
	private Transform[] kick_area_mappings;
	private Transform 	m_transform;

	private BoxCollider kick_collider;
	private Vector3 mapped_point = new Vector3();
	private FlickKickArea kick_area;

	#endregion

	#region Event Handlers

	void Start()
	{
        m_transform = transform;
		
		SetupKickAreas();
	}

	#endregion

	#region Methods

	/// <summary>
	/// Needs m_kick_areas set, and the two arrays share the list's indexes, which
	/// GetMappedTargetPoint relies on. Colliders keep the default unit size, so scale alone sets
	/// each box.
	/// </summary>
	private void SetupKickAreas()
	{
		int i = 0;
		kick_area_colliders = new BoxCollider[m_kick_areas.Count];
		kick_area_mappings = new Transform[m_kick_areas.Count];

		foreach (FlickKickArea kick_area in m_kick_areas)
		{
			// initial kick area
			Transform new_transform = (new GameObject("KickArea")).transform;
			new_transform.parent = m_transform;
			new_transform.localPosition = kick_area.m_center;
			new_transform.localScale = new Vector3(kick_area.m_size.x, kick_area.m_size.y, 0.01f);
			new_transform.localRotation = Quaternion.Euler(Vector3.zero);
			new_transform.gameObject.isStatic = true;	
			BoxCollider box_collider = new_transform.gameObject.AddComponent<BoxCollider>();
			box_collider.isTrigger = true;
            kick_area_colliders[i] = box_collider;

			// mapped-to point
			new_transform = (new GameObject("KickAreaMapping")).transform;
			new_transform.parent = transform;
			new_transform.localPosition = kick_area.m_mapped_to_center;
			// With the default zero mapped size, every point in the area lands on the mapped
			// center.
			new_transform.localScale = new Vector3(kick_area.m_mapped_to_size.x, kick_area.m_mapped_to_size.y, 0.0001f);
			new_transform.localRotation = Quaternion.Euler(Vector3.zero);
			new_transform.gameObject.isStatic = true;	
			kick_area_mappings[i] = new_transform;

			++i;
		}		
	}
	
	/// <summary>
	/// Must run after Start. A point inside a box has local coordinates from -0.5 to 0.5, and
	/// reapplying them to the mapping transform scales them to the mapped size. For example, 0.1
	/// right of a 0.25-wide box's center is local 0.4, which lands 0.2 right of a 0.5-wide mapped
	/// center. Bounds are world axis-aligned, and later areas test the already remapped point.
	/// </summary>
	public Vector3 GetMappedTargetPoint(Vector3 inputted_target)
	{
		for (int i = 0; i < kick_area_colliders.Length; ++i)
		{
			kick_collider = kick_area_colliders[i];
			
			if (kick_collider.bounds.Contains(inputted_target))
			{
				Vector3 local_position = kick_collider.transform.InverseTransformPoint(inputted_target);
				mapped_point = kick_area_mappings[i].TransformPoint(local_position);
				kick_area = m_kick_areas[i];
				
				inputted_target = new Vector3(kick_area.m_map_x_coords ? mapped_point.x : inputted_target.x,
											  kick_area.m_map_y_coords ? mapped_point.y : inputted_target.y,
											  kick_area.m_map_z_coords ? mapped_point.z : inputted_target.z);
			}
		}

		return inputted_target;
	}

	void OnDrawGizmos()
	{
		// Drawn only in edit mode, using the plane's transform matrix so local centers and sizes
		// show in place. The previous matrix is restored afterwards.
		if (!Application.isPlaying)
		{
			Vector3 position = transform.position;
			Quaternion rotation = transform.rotation;
			Matrix4x4 previous_matrix = Gizmos.matrix;
			Gizmos.matrix = Matrix4x4.TRS(position, rotation, transform.lossyScale);
			
			foreach (FlickKickArea kick_area in m_kick_areas)
			{
				Gizmos.color = Color.white;
				Gizmos.DrawWireCube(kick_area.m_center, new Vector3(kick_area.m_size.x , kick_area.m_size.y, 0.01f));
			
				Gizmos.color = Color.green;
				Gizmos.DrawWireCube(kick_area.m_mapped_to_center, new Vector3(kick_area.m_mapped_to_size.x, kick_area.m_mapped_to_size.y, 0.01f));
			}
			
			Gizmos.matrix = previous_matrix;
		}
	}

	/// <summary>
	/// Uses m_transform from Start. It moves the plane along world x to one of three fixed spots,
	/// with y and z at zero.
	/// </summary>
	public void SetPlanePosition(PlanePosition pos)
	{
		switch (pos)
		{
			case PlanePosition.Normal:
				m_transform.position = new Vector3(51.86729f, 0f, 0f);
				break;
			case PlanePosition.MidGoal:
				m_transform.position = new Vector3(53.10796f, 0f, 0f);
				break;
			case PlanePosition.RearGoal:
				m_transform.position = new Vector3(54.25637f, 0f, 0f);
				break;
		}
	}
	
	#endregion
}
