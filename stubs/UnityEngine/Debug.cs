// Stand-in for UnityEngine's Debug and UnityException: logs written to Engine.Log and Engine.LogLines; drawing does nothing.
using System;

namespace UnityEngine {
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public class UnityException : Exception {
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public static class Debug {
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Engine.Write(Text(message), LogType.Log, ""); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Engine.Write(Text(message), LogType.Warning, ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.Write(Text(message), LogType.Error, ""); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception) {
			Engine.Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, LogType.Exception, exception.StackTrace ?? "");
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void Assert(bool condition) { if (!condition) Engine.Write("Assertion failed", LogType.Assert, ""); }
		public static void Assert(bool condition, object message) { if (!condition) Engine.Write(Text(message), LogType.Assert, ""); }

		public static bool isDebugBuild { get { return true; } }

		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
