// A stand-in for the Unity engine (not Unity itself): Screen, a display of a set size (the start may change it).
namespace UnityEngine
{
	public sealed class Screen
	{
		/// <summary>
		/// Settable here; read-only in Unity.
		/// </summary>
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
