// A stand-in for the Unity engine (not Unity itself): Time, a clock advanced by EngineLoop one frame at a time.
namespace UnityEngine
{
	public sealed class Time
	{
		static float s_timeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedTime { get { return time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * s_timeScale;
			time += deltaTime;
		}
	}
}
