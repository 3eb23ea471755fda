// A stand-in for the Unity engine (not Unity itself): Input. There is no device: no touches, no keys, no mouse
// buttons; the mouse rests at the origin. Location services are off.
namespace UnityEngine
{
	public sealed class Input
	{
		static readonly LocationService s_location = new LocationService();

		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static LocationService location { get { return s_location; } }
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public enum KeyCode { None = 0, Return = 13, UpArrow = 273, DownArrow = 274 }

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	// 端末が無いので位置情報は使えない (Start すると Failed)
	public sealed class LocationService
	{
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get { return new LocationInfo(); } }
		public void Start() { status = LocationServiceStatus.Failed; }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}
}
