// Stand-in for UnityEngine's Bounds: an axis-aligned box by centre and extents.
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Bounds : IEquatable<Bounds> {
		Vector3 m_center;
		Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) {
			m_extents = (max - min) * 0.5f;
			m_center = min + m_extents;
		}
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

		public bool Contains(Vector3 p) {
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds other) {
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}
		public Vector3 ClosestPoint(Vector3 point) { return Vector3.Max(min, Vector3.Min(max, point)); }
		public float SqrDistance(Vector3 point) { return (ClosestPoint(point) - point).sqrMagnitude; }

		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public bool Equals(Bounds other) { return m_center.Equals(other.m_center) && m_extents.Equals(other.m_extents); }
		public override int GetHashCode() { return m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2); }
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_center, m_extents);
		}
	}
}
