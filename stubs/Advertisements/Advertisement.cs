// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad "shows" at once and reports the result the host sets.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		// Host/test-facing (not Unity API): the result every Show reports. Finished by default;
		// set back to Finished by Engine.Reset.
		public static ShowResult StandInResult = ShowResult.Finished;

		static Advertisement() {
			Engine.ResetHooks += () => { StandInResult = ShowResult.Finished; };
		}

		public static bool isSupported { get { return true; } }

		// An ad is always ready, initialised or not (a desktop build never initialises).
		public static bool isReady(string zoneId = null) {
			return true;
		}

		// Show completes before returning, so no ad is ever showing in between.
		public static bool isShowing { get { return false; } }

		public static void Initialize(string appId, bool testMode = false) {
		}

		public static void Show(string zoneId = null, ShowOptions options = null) {
			if (options != null && options.resultCallback != null) options.resultCallback(StandInResult);
		}
	}
}
