// Stand-in for UnityEngine's Gradient, GradientColorKey and GradientAlphaKey: colour ramps blended by time 0..1.
using System;

namespace UnityEngine {
	[Serializable]
	public struct GradientColorKey {
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey {
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient {
		GradientColorKey[] m_colorKeys;
		GradientAlphaKey[] m_alphaKeys;

		// A new gradient runs from opaque white to opaque white, as Unity's does.
		public Gradient() {
			m_colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			m_alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		// Copies of the keys, sorted by time.
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
			m_colorKeys = (GradientColorKey[])(colorKeys ?? new GradientColorKey[0]).Clone();
			Array.Sort(m_colorKeys, (a, b) => a.time.CompareTo(b.time));
			m_alphaKeys = (GradientAlphaKey[])(alphaKeys ?? new GradientAlphaKey[0]).Clone();
			Array.Sort(m_alphaKeys, (a, b) => a.time.CompareTo(b.time));
		}

		// Colour and alpha each blend linearly between their neighbouring keys, clamped at the ends.
		public Color Evaluate(float time) {
			Color c = Color.white;
			int n = m_colorKeys.Length;
			if (n > 0) {
				if (time <= m_colorKeys[0].time) c = m_colorKeys[0].color;
				else if (time >= m_colorKeys[n - 1].time) c = m_colorKeys[n - 1].color;
				else {
					int i = 1;
					while (m_colorKeys[i].time < time) i++;
					GradientColorKey k0 = m_colorKeys[i - 1], k1 = m_colorKeys[i];
					float span = k1.time - k0.time;
					c = Color.LerpUnclamped(k0.color, k1.color, span > 0f ? (time - k0.time) / span : 1f);
				}
			}
			float alpha = 1f;
			int m = m_alphaKeys.Length;
			if (m > 0) {
				if (time <= m_alphaKeys[0].time) alpha = m_alphaKeys[0].alpha;
				else if (time >= m_alphaKeys[m - 1].time) alpha = m_alphaKeys[m - 1].alpha;
				else {
					int i = 1;
					while (m_alphaKeys[i].time < time) i++;
					GradientAlphaKey k0 = m_alphaKeys[i - 1], k1 = m_alphaKeys[i];
					float span = k1.time - k0.time;
					alpha = Mathf.LerpUnclamped(k0.alpha, k1.alpha, span > 0f ? (time - k0.time) / span : 1f);
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
