using System;
using System.Diagnostics;

public static class Debug
{
	[Conditional("ENABLE_LOG_EVAL")]
	public static void Log(object message)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.Log(message);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void Log(object message, UnityEngine.Object context)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.Log(message, context);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogWarning(object message)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogWarning(message);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogWarning(object message, UnityEngine.Object context)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogWarning(message, context);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogError(object message)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogError(message);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogError(object message, UnityEngine.Object context)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogError(message, context);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogException(Exception message)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogException(message);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogException(Exception message, UnityEngine.Object context)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogException(message, context);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color, float duration, bool depthTest)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color, float duration)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawLine(start, end, color, duration);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawLine(start, end, color);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawLine(start, end);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color, float duration)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawRay(start, dir, color, duration);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawRay(start, dir, color);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawRay(start, dir);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color, float duration, bool depthTest)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void Break()
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.Break();
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void DebugBreak()
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.DebugBreak();
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogFormat(string format, params object[] args)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogFormat(format, args);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogWarningFormat(string format, params object[] args)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogWarningFormat(format, args);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void LogErrorFormat(string format, params object[] args)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.LogErrorFormat(format, args);
		#endif
	}

	[Conditional("ENABLE_LOG_EVAL")]
	public static void Assert(bool condition)
	{
		#if UNITY_EDITOR
		UnityEngine.Debug.Assert(condition);
		#endif
	}

}
