// A stand-in for the Unity engine (not Unity itself): small engine services: Gizmos (editor drawing, nothing to
// draw on), Profiler samples, the download Caching switch and Handheld (no movie player on this machine).
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public sealed class Caching
	{
		public static bool enabled { get; set; } = true;
		public static bool CleanCache() { return true; }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public sealed class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return false;
		}
	}
}

namespace UnityEngine.Profiling
{
	public sealed class Profiler
	{
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
