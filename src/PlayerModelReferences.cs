/*
 * Holds inspector-assigned references into one player model's rig, cameras, renderers and
 * colliders, and relays the model's collision and trigger callbacks to whatever handlers are set
 * on the two delegate properties. SetColliders puts every listed collider into the same mode at
 * once.
 */
using UnityEngine;

public class PlayerModelReferences : MonoBehaviour
{
	public enum COLLIDER_STATE
	{
		TRIGGER,
		COLLIDER,
		DISABLED
	}

	public void SetColliders(COLLIDER_STATE state)
	{
		foreach(Collider col in m_player_colliders)
		{
			if(state == COLLIDER_STATE.COLLIDER)
			{
				col.isTrigger = false;
				col.enabled = true;
			}
			else if(state == COLLIDER_STATE.TRIGGER)
			{
				col.isTrigger = true;
				col.enabled = true;
			}
			else 
			{
				// DISABLED only turns colliders off and leaves isTrigger as it was, so a later
				// TRIGGER or COLLIDER call is what sets a known mode again.
				col.enabled = false;
			}
		}
	}

	public System.Action<Collision> OnBodyCollisionEnter {get; set;}
	public System.Action<Collider> OnBodyTriggerEnter {get; set;}

	public Animation m_animation;

	public Transform m_head_bone;
	public Transform m_right_hand_pad;
	public Transform m_left_hand_pad;
	public Transform m_upper_body_spine_bone;

	public Transform m_model_base_transform;
	public Transform m_head_camera_anchor;
	public Rigidbody m_model_rigidbody;
	public GameObject m_model_base_gameobject;
	public GameObject m_goalie_gloves;

	public Camera m_head_camera;
	public SkinnedMeshRenderer m_head_mesh_renderer;
	public SkinnedMeshRenderer m_invisible_head_mesh_renderer;
	public SkinnedMeshRenderer[] m_body_mesh_renderers;
	public SkinnedMeshRenderer m_invisible_body_mesh_renderer;
	public MeshRenderer m_hair_mesh_renderer;

	public Material m_skin_material_reference;

	public System.Collections.Generic.List<Collider> m_player_colliders;

	public BoxCollider m_left_hand_collider;
	public BoxCollider m_right_hand_collider;
	
	private void OnCollisionEnter(Collision c)
	{
		// With no handler assigned the callback is dropped; these are plain properties, so
		// assigning one replaces any handler set before.
		if(OnBodyCollisionEnter != null)
		{
			OnBodyCollisionEnter(c);
		}
	}

	private void OnTriggerEnter(Collider c)
	{
		if(OnBodyTriggerEnter != null)
		{
			OnBodyTriggerEnter(c);
		}
	}
}
