// Stand-in for UnityEngine's Transform: the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		public bool hasChanged { get; set; } = true;

		public Vector3 localPosition {
			get { return m_localPosition; }
			set { m_localPosition = value; hasChanged = true; }
		}

		public Quaternion localRotation {
			get { return m_localRotation; }
			set { m_localRotation = value; hasChanged = true; }
		}

		public Vector3 localScale {
			get { return m_localScale; }
			set { m_localScale = value; hasChanged = true; }
		}

		public Vector3 position {
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_localRotation) * (local - m_localPosition), m_localScale);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		static Vector3 Divide(Vector3 v, Vector3 s) {
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo) { Apply(Quaternion.Euler(eulerAngles), relativeTo); }

		void Apply(Quaternion q, Space relativeTo) {
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- hierarchy ----

		public Transform parent {
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent == m_parent) return;
			for (Transform t = parent; t != null; t = t.m_parent) {
				if (t == this) {
					Debug.LogError("Can't make a transform a child of itself or of its children");
					return;
				}
			}
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
			if (worldPositionStays) {
				position = p;
				rotation = r;
				localScale = parent == null ? s : Divide(s, parent.lossyScale);
			}
			hasChanged = true;
			Engine.Refresh(m_gameObject);
		}

		public Transform root {
			get {
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index) { return m_children[index]; }

		// A child by name, or a descendant by path ("a/b"); inactive ones too.
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.m_children) {
					if (c.m_gameObject.name == part) {
						next = c;
						break;
					}
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
