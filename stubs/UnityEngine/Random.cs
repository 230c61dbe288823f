// Stand-in for UnityEngine.Random: a seedable xorshift128 generator with Unity's Range rules.
using System;

namespace UnityEngine {
	public static class Random {
		static uint s0, s1, s2, s3;

		static Random() { InitState(0); }

		// Seeds the four state words from one seed (each the previous times 1812433253 plus 1).
		public static void InitState(int seed) {
			unchecked {
				s0 = (uint)seed;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		static uint Next() {
			unchecked {
				uint t = s0 ^ (s0 << 11);
				s0 = s1;
				s1 = s2;
				s2 = s3;
				s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
				return s3;
			}
		}

		// 0..1, both ends included.
		public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFFu; } }

		// min..max, both ends included.
		public static float Range(float min, float max) {
			return min + (max - min) * value;
		}
		// min up to max excluded; min when max <= min.
		public static int Range(int min, int max) {
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}
	}
}
