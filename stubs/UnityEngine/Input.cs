// A stand-in for the Unity engine (not Unity itself): Input. There is no device: the host program puts the screen's
// touches (SetTouch, stand-in only); a touch put down is also the mouse's left button going down, as Unity simulates
// the mouse with touches; no keys, no other mouse buttons; the mouse rests at the origin. Location services are off.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly LocationService s_location = new LocationService();
		static readonly List<Touch> s_touches = new List<Touch>();

		public static int touchCount { get { return s_touches.Count; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Count) throw new System.ArgumentException("Index out of bounds.");
			return s_touches[index];
		}

		/// <summary>Stand-in only: finger fingerId touches the screen at position (pixels, origin at the bottom left) in
		/// the phase given: Began puts it down, Moved moves it, Ended lifts it. Over the following frames a touch that
		/// began or moved stays (Stationary) until it is lifted; a lifted one is gone after one frame.</summary>
		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = s_touches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = new Touch { fingerId = fingerId, position = position, phase = phase,
				deltaPosition = i >= 0 ? position - s_touches[i].position : Vector2.zero };
			if (i >= 0) s_touches[i] = touch;
			else s_touches.Add(touch);
		}

		// フレームの終わり: 離した指は消え、置いた・動かした指はそのまま留まる
		internal static void EndFrame()
		{
			s_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_touches.Count; i++)
			{
				Touch t = s_touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				s_touches[i] = t;
			}
		}
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		// タッチはマウスのボタンにもなる（Unity の simulateMouseWithTouches）: 指を置いたフレームは左ボタンが押された
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_touches.Exists(t => t.phase == TouchPhase.Began); }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static LocationService location { get { return s_location; } }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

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
