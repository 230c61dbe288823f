// Stand-in for Parse's ParsePush: the push-received event and its arguments (the stand-in has no push service).
using System;
using System.Collections.Generic;

namespace Parse {
	public static class ParsePush {
		public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;
	}

	public class ParsePushNotificationEventArgs : EventArgs {
		internal ParsePushNotificationEventArgs(string stringPayload, IDictionary<string, object> payload) {
			StringPayload = stringPayload;
			Payload = payload;
		}

		public string StringPayload { get; private set; }

		public IDictionary<string, object> Payload { get; private set; }
	}
}
