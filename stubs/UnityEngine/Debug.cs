// Stand-in for UnityEngine's Debug and UnityException: logs written to Engine.Log and Engine.LogLines; drawing does nothing.
using System;

namespace UnityEngine {
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public class UnityException : Exception {
		public UnityException(string message) : base(message) { }
	}

	public static class Debug {
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Engine.Write(Text(message), LogType.Log, ""); }
		public static void LogWarning(object message) { Engine.Write(Text(message), LogType.Warning, ""); }
		/// <summary>
		/// The context is ignored here, while Unity uses it to highlight that object in the editor
		/// when the message is selected.
		/// </summary>
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.Write(Text(message), LogType.Error, ""); }

		public static void LogException(Exception exception) {
			Engine.Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, LogType.Exception, exception.StackTrace ?? "");
		}

		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
