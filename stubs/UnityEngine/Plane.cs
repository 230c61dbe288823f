// Stand-in for UnityEngine's Plane: a unit normal and the signed distance of the origin from the plane.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Plane {
		Vector3 m_normal;
		float m_distance;

		public Plane(Vector3 inNormal, Vector3 inPoint) {
			m_normal = inNormal.normalized;
			m_distance = -Vector3.Dot(m_normal, inPoint);
		}

		// True when the ray meets the plane in front of its origin; enter is the distance along the ray
		// (negative for a plane behind, 0 for a parallel ray).
		public bool Raycast(Ray ray, out float enter) {
			float vdot = Vector3.Dot(ray.direction, m_normal);
			float ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
			if (Mathf.Approximately(vdot, 0f)) {
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F1})", m_normal, m_distance);
		}
	}
}
