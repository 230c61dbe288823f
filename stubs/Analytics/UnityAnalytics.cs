// Stand-in for Unity Analytics (UnityEngine.Cloud.Analytics): its start and each custom event (as JSON) are written to the log.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics {
	public static class UnityAnalytics {
		// Logs "Analytics: started <app id>".
		public static void StartSDK(string appId) {
			Debug.Log("Analytics: started " + appId);
		}

		// Logs "Analytics: <event name> <params as JSON>".
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			Debug.Log("Analytics: " + customEventName + " " + EveryplayMiniJSON.Json.Serialize(eventData));
		}
	}
}
