// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode: keyed curves evaluated by cubic Hermite.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode {
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public struct Keyframe {
		float m_time;
		float m_value;
		float m_inTangent;
		float m_outTangent;

		public Keyframe(float time, float value) { m_time = time; m_value = value; m_inTangent = 0f; m_outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) {
			m_time = time; m_value = value; m_inTangent = inTangent; m_outTangent = outTangent;
		}

		public float time { get { return m_time; } set { m_time = value; } }
		public float value { get { return m_value; } set { m_value = value; } }
		public float inTangent { get { return m_inTangent; } set { m_inTangent = value; } }
		public float outTangent { get { return m_outTangent; } set { m_outTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve {
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		// A copy of the keys sorted by time; setting replaces them all.
		public Keyframe[] keys {
			get { return m_keys.ToArray(); }
			set {
				m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}
		public int length { get { return m_keys.Count; } }

		public int AddKey(Keyframe key) {
			int index = 0;
			while (index < m_keys.Count && m_keys[index].time < key.time) index++;
			if (index < m_keys.Count && m_keys[index].time == key.time) return -1;
			m_keys.Insert(index, key);
			return index;
		}

		public float Evaluate(float time) {
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_keys[0].value;
			float start = m_keys[0].time, end = m_keys[n - 1].time, len = end - start;
			if (time < start) time = Wrap(time, start, len, preWrapMode);
			else if (time > end) time = Wrap(time, start, len, postWrapMode);
			if (time <= start) return m_keys[0].value;
			if (time >= end) return m_keys[n - 1].value;
			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float len, WrapMode mode) {
			if (len <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, len);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, len);
			return time;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
