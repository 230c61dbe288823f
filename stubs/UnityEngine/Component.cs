// Stand-in for UnityEngine's Component: the part of a GameObject, with its lookups and messages.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_gameObject;
		internal bool m_awoken, m_live, m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

		public string tag {
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		internal override string GetName() { return m_gameObject == null ? "" : m_gameObject.name; }
		internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; }

		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		// Unity 4's shortcuts, still in Unity 5.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
	}
}
