// Stand-in for UnityEngine's Application: scene loading, data paths, platform, network reachability and log callbacks.
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability {
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_logCallback;
		static bool s_inCallback;
		internal static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static string s_loadedLevelName = "";

		internal static void Reset(string dataPath) {
			persistentDataPath = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(persistentDataPath);
			s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			s_loadedLevelName = "";
			s_logCallback = null;
			targetFrameRate = -1;
		}

		public static string persistentDataPath { get; private set; }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		/// <summary>
		/// Fixed values: this never reports the editor and always reports play mode, where Unity
		/// reports the context the game is actually running in.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		// The game is a phone game; the stand-in reports an iPhone (dpi 326 in Screen).
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
		public static NetworkReachability internetReachability { get { return s_reachability; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static bool isLoadingLevel { get { return Engine.IsLoading; } }
		public static int targetFrameRate { get; set; }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Engine.HasScene(name); }

		/// <summary>
		/// The address is only written to the log and nothing is opened; Unity hands it to the
		/// platform's browser or URL handler.
		/// </summary>
		public static void OpenURL(string url) { Engine.Write("Application.OpenURL: " + url, LogType.Log, ""); }

		public static void Quit() { Engine.s_quitPending = true; }

		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

		internal static void Notify(string message, string stackTrace, LogType type) {
			if (s_inCallback) return;
			s_inCallback = true;
			try {
				if (s_logCallback != null) s_logCallback(message, stackTrace, type);
			}
			finally {
				s_inCallback = false;
			}
		}
	}
}
