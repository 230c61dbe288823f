/*
 * Spawns effect prefabs chosen by an EffectType value at a world position, parents each instance
 * under a container and tracks live instances per type. PlayAOEEffect runs PlayAOE as a coroutine
 * on this manager: it instantiates, records the instance, waits the delay, activates it, polls its
 * Animation and then unregisters and destroys it. StopAOEEffect stops those animations, which ends
 * the polling, and empties the type's list. Awake must run before any call, since it builds the
 * per-type lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOEManager : MonoSingleton<AOEManager>
{
	#region Types
	public enum EffectType
	{
		Health,
		LevelUp,
		Move
	}
	#endregion

	#region Inspector Variables
	[SerializeField] Transform m_aoeContainerTransform;
	[SerializeField] GameObject[] m_aoes;
	#endregion

	#region Member Variables
	[SerializeField] GameObject m_aoeContainerGameObject;
	List<GameObject>[] m_activeAoeGameObjects;
	#endregion

	#region Unity
	void Awake()
	{
		MonoSingleton<AOEManager>.Instance = this;
		
		m_aoeContainerGameObject = m_aoeContainerTransform.gameObject;

		// The array gets one list per enum value, and the same integer casts index m_aoes, so
		// m_aoes must hold its prefabs in enum order, with index 1 being what LevelUp spawns.
		m_activeAoeGameObjects = new List<GameObject>[System.Enum.GetValues (typeof(EffectType)).Length];
		m_activeAoeGameObjects[(int)AOEManager.EffectType.Health] = new List<GameObject>();
		m_activeAoeGameObjects[(int)AOEManager.EffectType.LevelUp] = new List<GameObject>();
		m_activeAoeGameObjects[(int)AOEManager.EffectType.Move] = new List<GameObject>();
	}
	#endregion

	#region AOE
	IEnumerator PlayAOE(AOEManager.EffectType effectType, Vector3 position, float delayTime = 0f)
	{
		GameObject go = Instantiate (m_aoes [(int)effectType], position, Quaternion.identity) as GameObject;

		// The foreach inside only reaches direct children of the new instance, so deeper
		// descendants keep their own layer.
		PutAllChildrenOnLayer (go, m_aoeContainerGameObject.layer);

		if (go != null) 
		{
			go.transform.parent = m_aoeContainerTransform;
			
			m_activeAoeGameObjects[(int)effectType].Add(go);
			
			yield return new WaitForSeconds (delayTime);
			
			if (go != null) 
			{
				// The instance is activated only after the delay, so a prefab saved inactive stays
				// hidden until then.
				go.SetActive (true);
				Animation animation = go.GetComponent<Animation>();
				// Destruction waits until the Animation stops playing. StopAOEEffect stopping it,
				// a prefab without one or an instance destroyed elsewhere ends this wait.
				while (animation != null && animation.isPlaying) 
				{
					yield return null;
				}
				
				// If StopAOEEffect already removed this instance, Remove finds nothing and returns
				// false.
				m_activeAoeGameObjects[(int)effectType].Remove(go);
				Destroy (go);
			}
		}
	}

	public void SetAOELayer(int layerIndex)
	{
		PutAllChildrenOnLayer (this.gameObject, layerIndex);
	}

	public void PlayAOEEffect(AOEManager.EffectType effectType, Vector3 position, float delayTime = 0f)
	{
		StartCoroutine (PlayAOE (effectType, position, delayTime));
	}

	public void StopAOEEffect(AOEManager.EffectType effectType)
	{
		List<GameObject> aoes = m_activeAoeGameObjects [(int)effectType];
		if (aoes != null) 
		{
			int count = aoes.Count;
			// Walking backwards keeps the not-yet-visited indices valid while items are removed.
			for (int i = count - 1; i >= 0; i--) 
			{
				GameObject go = aoes[i];
				Animation anim = go.GetComponent<Animation>();
				if (anim != null) 
				{
					anim.Stop();
				}

				aoes.Remove(go);
			}
		}
	}

	public void ToggleAOEs(bool isActive)
	{
		// Hides every instance parented to the container; the coroutines run on this manager, so
		// they keep going.
		m_aoeContainerGameObject.SetActive (isActive);
	}

	void PutAllChildrenOnLayer(GameObject gameObject, int layerIndex)
	{
		foreach (Transform child in gameObject.transform) 
		{
			child.gameObject.layer = layerIndex;
		}
	}

	#endregion
}
