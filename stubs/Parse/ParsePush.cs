// Stand-in for Parse's ParsePush: the push-received event and its arguments (the stand-in has no push service).
using System;

namespace Parse {
	public static class ParsePush {
		public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;
	}

	public class ParsePushNotificationEventArgs : EventArgs { }
}
