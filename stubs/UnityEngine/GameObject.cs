// Stand-in for UnityEngine's GameObject: components, active state, name, tag, layer, Find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_dontDestroy, m_template, m_destroying;
		readonly Transform m_transform;

		public string tag { get; set; }
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject(string name) {
			this.name = name;
			tag = "Untagged";
			m_template = Engine.s_buildingTemplate > 0;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.AddLive(this);
			Engine.AddLive(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public bool activeSelf { get { return m_activeSelf; } }

		// Unity 4's shortcuts, still in Unity 5.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeInHierarchy {
			get {
				if (m_destroyed || m_destroying || !m_activeSelf) return false;
				Transform p = m_transform.m_parent;
				return p == null ? !m_template : p.m_gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if (m_activeSelf == value || m_destroyed) return;
			m_activeSelf = value;
			Engine.Refresh(this);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SampleAnimation(AnimationClip clip, float time) { clip.SampleAnimation(this, time); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 }) {
					if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.AddLive(c);
			if (c is MonoBehaviour) Serializer.Fill(c, type, 0);
			Engine.UpdateState(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in m_components) if (c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) {
			object[] all = Collect(typeof(T), true, includeInactive);
			return all.Length > 0 ? (T)all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return Array.ConvertAll(Collect(typeof(T), true, includeInactive), o => (T)o);
		}

		// Components of the type on this object (and, with children, its descendants, depth first).
		internal object[] Collect(Type type, bool children, bool includeInactive) {
			List<object> list = new List<object>();
			CollectInto(this, type, children, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, List<object> list) {
			if (children && !includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
			if (!children) return;
			foreach (Transform t in go.m_transform.m_children) CollectInto(t.m_gameObject, type, true, includeInactive, list);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, true, options); }

		// An active object by name, or by path ("a/b", "/root/child").
		public static GameObject Find(string name) {
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects()) {
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) {
					t = t.m_parent;
					if (t == null || t.m_gameObject.name != parts[i]) break;
				}
				if (i < 0 && (!rooted || t.m_parent == null)) return go;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Only Sphere and Cube get a collider here, and the new MeshFilter is left without a
			// mesh; Unity also gives Capsule and Cylinder a CapsuleCollider and Plane and Quad a
			// MeshCollider, and fills in the primitive's mesh.
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			return go;
		}
	}
}
