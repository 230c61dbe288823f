/*
 * Keeps the first instance's GameObject across scene loads and immediately destroys any later
 * duplicate.
 */
using UnityEngine;

public class ManagersContainer : MonoBehaviour {

	private static ManagersContainer m_instance = null;

	private void Awake() {
		if (m_instance != null) {
			DestroyImmediate(gameObject);
		} else {
			m_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

}
