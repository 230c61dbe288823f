// Stand-in for UnityEngine's Time: a simulated clock advanced by the engine one frame (1/60 s unscaled) at a time.
namespace UnityEngine {
	public static class Time {
		internal const float FrameTime = 1f / 60f;
		internal static double s_time, s_unscaledTime, s_fixedTime, s_realtime;
		internal static float s_deltaTime, s_unscaledDeltaTime;
		internal static int s_frameCount;
		internal static bool s_inFixed;
		static float s_timeScale = 1f, s_fixedDeltaTime = 0.02f;

		internal static void Reset() {
			s_time = s_unscaledTime = s_fixedTime = s_realtime = 0;
			s_deltaTime = s_unscaledDeltaTime = 0f;
			s_frameCount = 0;
			s_inFixed = false;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
		}

		internal static double Now { get { return s_inFixed ? s_fixedTime : s_time; } }

		public static float time { get { return (float)Now; } }
		public static float deltaTime { get { return s_inFixed ? s_fixedDeltaTime : s_deltaTime; } }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedTime { get { return (float)s_fixedTime; } }
		/// <summary>
		/// Advances with the simulated frames here, not with the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale {
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime {
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}
	}
}
