// Stand-in for the Everyplay gameplay-recording plug-in: reports no recording support and records nothing.
using System.Collections.Generic;

public static class Everyplay {
	public delegate void UploadDidCompleteDelegate(int videoId);

	// Never raised: nothing is recorded, so nothing is uploaded.
	public static event UploadDidCompleteDelegate UploadDidComplete;

	static Everyplay() {
		UnityEngine.Engine.ResetHooks += () => { UploadDidComplete = null; };
	}

	public static bool IsSupported() {
		return false;
	}

	public static bool IsRecordingSupported() {
		return false;
	}

	public static bool IsRecording() {
		return false;
	}

	public static void StartRecording() {
	}

	public static void StopRecording() {
	}

	public static void SetMetadata(Dictionary<string, object> data) {
	}

	public static void PlayLastRecording() {
	}
}
