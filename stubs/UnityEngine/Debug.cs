// A stand-in for the Unity engine (not Unity itself): Debug, logging to the console.
using System;

namespace UnityEngine
{
	public partial class Debug
	{
		static void Write(LogType type, string kind, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (kind == null) Console.WriteLine(text);
			else Console.Error.WriteLine(kind + ": " + text);
			Application.Report(text, "", type);
		}

		public static void Log(object message) { Write(LogType.Log, null, message); }
		/// <summary>
		/// The context argument is ignored in this stub, while Unity uses it to link the console
		/// entry to that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, null, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, null, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, "Warning", message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, "Warning", message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, "Warning", string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, "Error", message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, "Error", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, "Error", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "Exception", exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, "Exception", exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", ""); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, "Assertion failed", message); }
		/// <summary>
		/// Break does nothing in this stub, while in the Unity editor it pauses play mode.
		/// </summary>
		public static void Break() { }
		public static void DebugBreak() { }
	}
}

namespace UnityEngine
{
	// 線の描画は画面が無いので何もしない
	public partial class Debug
	{
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
