// Stand-in for UnityEngine's Rect: a 2D rectangle by position and size (y grows upwards).
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Rect : IEquatable<Rect> {
		float m_x, m_y, m_width, m_height;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }

		// Setting a min edge keeps the max edge where it is.
		public float xMin { get { return Math.Min(m_x, m_x + m_width); } set { float old = xMax; m_x = value; m_width = old - m_x; } }
		/// <summary>
		/// With a negative width or height, xMin and yMin give the smaller edge and xMax and yMax
		/// the larger one here, unlike Unity, whose xMin returns x and xMax x plus width unchanged.
		/// </summary>
		public float yMin { get { return Math.Min(m_y, m_y + m_height); } set { float old = yMax; m_y = value; m_height = old - m_y; } }
		public float xMax { get { return Math.Max(m_x, m_x + m_width); } set { m_width = value - m_x; } }
		public float yMax { get { return Math.Max(m_y, m_y + m_height); } set { m_height = value - m_y; } }

		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public bool Equals(Rect other) { return m_x.Equals(other.m_x) && m_y.Equals(other.m_y) && m_width.Equals(other.m_width) && m_height.Equals(other.m_height); }
		public override int GetHashCode() { return m_x.GetHashCode() ^ (m_width.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_height.GetHashCode() >> 1); }
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
		}
	}
}
