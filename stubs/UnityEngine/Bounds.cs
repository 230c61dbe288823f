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
		public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
		public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
		public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) {
			m_extents = (max - min) * 0.5f;
			m_center = min + m_extents;
		}
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds bounds) {
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}
		public void Expand(float amount) { m_extents += new Vector3(amount, amount, amount) * 0.5f; }
		public void Expand(Vector3 amount) { m_extents += amount * 0.5f; }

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

		public bool IntersectRay(Ray ray) {
			float distance;
			return IntersectRay(ray, out distance);
		}
		// Slab test; distance is 0 when the ray starts inside, negative distances are misses.
		public bool IntersectRay(Ray ray, out float distance) {
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-12f) {
					if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
				} else {
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					tMin = Math.Max(tMin, t1);
					tMax = Math.Min(tMax, t2);
				}
			}
			if (tMax < Math.Max(tMin, 0f)) { distance = 0f; return false; }
			distance = Math.Max(tMin, 0f);
			return true;
		}

		public static bool operator ==(Bounds a, Bounds b) { return a.m_center == b.m_center && a.m_extents == b.m_extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public bool Equals(Bounds other) { return m_center.Equals(other.m_center) && m_extents.Equals(other.m_extents); }
		public override int GetHashCode() { return m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2); }
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_center, m_extents);
		}
	}
}
