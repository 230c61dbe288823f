// Stand-in for UnityEngine's Vector2: 2D vector maths and conversions to and from Vector3.
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Vector2 : IEquatable<Vector2> {
		public const float kEpsilon = 0.00001f;
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public float this[int index] {
			get {
				switch (index) {
					case 0: return x;
					case 1: return y;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
			set {
				switch (index) {
					case 0: x = value; break;
					case 1: y = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized {
			get {
				float mag = magnitude;
				return mag > kEpsilon ? this / mag : zero;
			}
		}

		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
		public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals(object other) { return other is Vector2 && Equals((Vector2)other); }
		public bool Equals(Vector2 other) { return x.Equals(other.x) && y.Equals(other.y); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}
}
