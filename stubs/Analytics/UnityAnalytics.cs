// Stand-in for Unity Analytics (UnityEngine.Cloud.Analytics): each custom event is written to the log as JSON.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics {
	public static class UnityAnalytics {
		public static void StartSDK(string appId) {
		}

		// Logs "Analytics: <event name> <params as JSON>".
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			Debug.Log("Analytics: " + customEventName + " " + EveryplayMiniJSON.Json.Serialize(eventData));
		}
	}
}
