// Stand-in for UnityEngine's Matrix4x4: column-vector 4x4 matrices (TRS, inverse, projections, point transforms).
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4> {
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3) {
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public float this[int row, int column] {
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Column-major index: row + column * 4.
		public float this[int index] {
			get {
				switch (index) {
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set {
				switch (index) {
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 identity {
			get {
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }

		// General inverse by cofactors; the zero matrix when singular, as Unity returns.
		public Matrix4x4 inverse {
			get {
				float[] m = new float[16];
				for (int i = 0; i < 16; i++) m[i] = this[i];
				float[] inv = new float[16];
				inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
				inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
				inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
				inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
				inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
				inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
				inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
				inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
				inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
				inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
				inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
				inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
				inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
				inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
				inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
				inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];
				float det = m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
				Matrix4x4 r = new Matrix4x4();
				if (Math.Abs(det) < 1e-30f) return r;
				float invDet = 1f / det;
				for (int i = 0; i < 16; i++) r[i] = inv[i] * invDet;
				return r;
			}
		}

		public static Matrix4x4 Rotate(Quaternion q) {
			Vector3 c0 = q * Vector3.right, c1 = q * Vector3.up, c2 = q * Vector3.forward;
			return new Matrix4x4(new Vector4(c0.x, c0.y, c0.z, 0f), new Vector4(c1.x, c1.y, c1.z, 0f), new Vector4(c2.x, c2.y, c2.z, 0f), new Vector4(0f, 0f, 0f, 1f));
		}
		// Translation * rotation * scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
			Matrix4x4 m = Rotate(q);
			m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
			m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
			m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
			Matrix4x4 r = new Matrix4x4();
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
					r[row, col] = a[row, 0] * b[0, col] + a[row, 1] * b[1, col] + a[row, 2] * b[2, col] + a[row, 3] * b[3, col];
			return r;
		}
		public static Vector4 operator *(Matrix4x4 m, Vector4 v) {
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}

		public override bool Equals(object other) { return other is Matrix4x4 && Equals((Matrix4x4)other); }
		public bool Equals(Matrix4x4 other) {
			for (int i = 0; i < 16; i++) if (!this[i].Equals(other[i])) return false;
			return true;
		}
		public override int GetHashCode() { return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1); }
		public override string ToString() {
			string s = "";
			for (int row = 0; row < 4; row++)
				s += string.Format(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[row, 0], this[row, 1], this[row, 2], this[row, 3]);
			return s;
		}
	}
}
