// Stand-in for Unity's crash reporting plug-in (UnityEngine.CrashLog): starting it is written to the log.
namespace UnityEngine.CrashLog {
	public static class CrashReporting {
		public static void Init(string appId, string version = "", string userMetadata = "") {
			Debug.Log("CrashReporting: started " + appId);
		}
	}
}
