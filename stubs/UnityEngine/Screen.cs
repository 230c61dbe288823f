// Stand-in for UnityEngine's Screen: a 1280x720 display at 326 dpi; SetResolution changes width and height.
namespace UnityEngine {
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		const int NativeWidth = 1280, NativeHeight = 720;

		internal static void Reset() {
			width = NativeWidth;
			height = NativeHeight;
			sleepTimeout = SleepTimeout.SystemSetting;
		}

		static Screen() { Reset(); }

		public static int width { get; private set; }
		public static int height { get; private set; }
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; }

		public static Resolution currentResolution {
			get {
				Resolution r = new Resolution();
				r.width = NativeWidth;
				r.height = NativeHeight;
				return r;
			}
		}

		/// <summary>
		/// The new size applies at once and fullscreen and the refresh rate are ignored; Unity
		/// switches at the end of the current frame.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
			Screen.width = width;
			Screen.height = height;
		}
	}
}
