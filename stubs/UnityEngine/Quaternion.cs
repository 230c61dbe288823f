// Stand-in for UnityEngine's Quaternion: rotations with Unity's conventions (Euler order Z, X, Y; left-handed).
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion> {
		public const float kEpsilon = 0.000001f;
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees, each in 0..360, for the order Z, X, Y.
		public Vector3 eulerAngles {
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			float mag = axis.magnitude;
			if (mag < 1e-12f) return identity;
			axis /= mag;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// Rotates z degrees around z, then x degrees around x, then y degrees around y.
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		static Vector3 ToEuler(Quaternion q) {
			q = Normalize(q);
			float m12 = 2f * (q.y * q.z - q.w * q.x);
			float ex, ey, ez;
			if (Math.Abs(m12) < 0.999999f) {
				float m02 = 2f * (q.x * q.z + q.w * q.y);
				float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
				float m10 = 2f * (q.x * q.y + q.w * q.z);
				float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
				ex = (float)Math.Asin(-m12);
				ey = (float)Math.Atan2(m02, m22);
				ez = (float)Math.Atan2(m10, m11);
			} else {
				float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
				float m01 = 2f * (q.x * q.y - q.w * q.z);
				ez = 0f;
				if (m12 < 0f) {
					ex = (float)Math.PI * 0.5f;
					ey = (float)Math.Atan2(m01, m00);
				} else {
					ex = -(float)Math.PI * 0.5f;
					ey = (float)Math.Atan2(-m01, m00);
				}
			}
			return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
		}
		static float Wrap360(float a) {
			a %= 360f;
			if (a < 0f) a += 360f;
			if (a >= 360f) a -= 360f;
			return a + 0f;
		}

		// The rotation whose forward (z) is along forward and whose up is as close to upwards as possible.
		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			if (forward.sqrMagnitude < 1e-12f) {
				Debug.Log("Look rotation viewing vector is zero");
				return identity;
			}
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-12f) {
				// Forward is parallel to up: turn from the z axis to forward by the shortest arc.
				return FromToRotation(Vector3.forward, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// Quaternion of the rotation matrix whose columns are the given axes.
		static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2) {
			float m00 = c0.x, m10 = c0.y, m20 = c0.z;
			float m01 = c1.x, m11 = c1.y, m21 = c1.z;
			float m02 = c2.x, m12 = c2.y, m22 = c2.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f) {
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			} else if (m00 > m11 && m00 > m22) {
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			} else if (m11 > m22) {
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			} else {
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
			Vector3 a = fromDirection.normalized, b = toDirection.normalized;
			float dot = Vector3.Dot(a, b);
			if (dot > 1f - 1e-6f) return identity;
			if (dot < -1f + 1e-6f) {
				Vector3 axis = Vector3.Cross(Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up, a).normalized;
				return AngleAxis(180f, axis);
			}
			return AngleAxis((float)Math.Acos(dot) * Mathf.Rad2Deg, Vector3.Cross(a, b));
		}

		public static Quaternion Inverse(Quaternion q) {
			float n = Dot(q, q);
			if (n < 1e-20f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion Normalize(Quaternion q) {
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon) return identity;
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t) {
			if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }
		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
			a = Normalize(a);
			b = Normalize(b);
			float dot = Dot(a, b);
			if (dot < 0f) {
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			if (dot > 0.9995f) return LerpUnclamped(a, b, t);
			float theta = (float)Math.Acos(Math.Min(dot, 1f));
			float sin = (float)Math.Sin(theta);
			float wa = (float)Math.Sin((1f - t) * theta) / sin;
			float wb = (float)Math.Sin(t * theta) / sin;
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			// v' = v + 2w(u x v) + 2u x (u x v), u the vector part.
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - kEpsilon; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
