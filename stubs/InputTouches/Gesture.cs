// A stand-in for the touch gesture library (not its code): Gesture, the static events the game's screens and
// controllers subscribe to. A GestureDetector in the scene raises them each frame from the engine's Input touches
// (one finger: touch down / on / up, short and long taps, drags and swipes).
using UnityEngine;
using System;
using System.Collections.Generic;

// タッチ入力のジェスチャーイベント (各画面・コントローラーが購読する)
public static class Gesture
{
	public delegate void TouchHandler(Vector2 pos);
	public delegate void TouchDownHandler(Vector2 pos);
	public delegate void TouchUpHandler(Vector2 pos);

	public static event TouchHandler onTouchE;
	public static event TouchDownHandler onTouchDownE;
	public static event TouchUpHandler onTouchUpE;
	public static event Action<Vector2> onMouse1UpE;
	public static event Action<Vector2> onShortTapE;
	public static event Action<Vector2> onDFShortTapE;
	public static event Action<Tap> onLongTapE;
	public static event Action<SwipeInfo> onSwipeStartE;
	public static event Action<SwipeInfo> onSwipingE;
	public static event Action<SwipeInfo> onSwipeEndE;
	public static event Action<SwipeInfo> onSwipeE;
	public static event Action<DragInfo> onDraggingStartE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<DragInfo> onDraggingEndE;
	/// <summary>
	/// Pinch, rotate, dual-finger tap and mouse events are declared but never raised in this stub,
	/// while the library raises them from its own detectors.
	/// </summary>
	public static event Action<PinchInfo> onPinchE;
	public static event Action<RotateInfo> onRotateE;

	// 検出の閾値: 動いたとみなす距離 (ピクセル)、短いタップ・長押し・スワイプの時間 (秒)
	const float MoveAllowance = 5f;
	const float ShortTapTime = 0.2f;
	const float LongTapTime = 0.8f;
	const float SwipeTime = 0.5f;

	sealed class Finger
	{
		public Vector2 start;
		public float startTime;
		public bool moved;
		public bool longTapped;
	}

	static readonly Dictionary<int, Finger> s_Fingers = new Dictionary<int, Finger>();

	// 1フレーム分: 指ごとに置いた・動かした・離したを見てイベントを出す
	internal static void Detect()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			Finger f;
			if (t.phase == TouchPhase.Began || !s_Fingers.TryGetValue(t.fingerId, out f))
			{
				s_Fingers[t.fingerId] = f = new Finger { start = t.position, startTime = Time.realtimeSinceStartup };
				if (onTouchDownE != null) onTouchDownE(t.position);
			}
			float duration = Time.realtimeSinceStartup - f.startTime;
			SwipeInfo swipe = new SwipeInfo { startPoint = f.start, endPoint = t.position, direction = t.position - f.start, duration = duration, index = t.fingerId };
			swipe.angle = (Mathf.Atan2(swipe.direction.y, swipe.direction.x) * Mathf.Rad2Deg + 360f) % 360f;
			DragInfo drag = new DragInfo { pos = t.position, delta = t.deltaPosition, index = t.fingerId, fingerCount = Input.touchCount };
			if (t.phase == TouchPhase.Moved)
			{
				if (!f.moved && (t.position - f.start).magnitude > MoveAllowance)
				{
					f.moved = true;
					if (onSwipeStartE != null) onSwipeStartE(swipe);
					if (onDraggingStartE != null) onDraggingStartE(drag);
				}
				else if (f.moved)
				{
					if (onSwipingE != null) onSwipingE(swipe);
					if (onDraggingE != null) onDraggingE(drag);
				}
			}
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				s_Fingers.Remove(t.fingerId);
				if (onTouchUpE != null) onTouchUpE(t.position);
				if (f.moved)
				{
					if (onDraggingEndE != null) onDraggingEndE(drag);
					if (onSwipeEndE != null) onSwipeEndE(swipe);
					if (duration <= SwipeTime && onSwipeE != null) onSwipeE(swipe);
				}
				else if (duration <= ShortTapTime && onShortTapE != null)
				{
					onShortTapE(t.position);
				}
				continue;
			}
			if (onTouchE != null) onTouchE(t.position);
			if (!f.moved && !f.longTapped && duration >= LongTapTime)
			{
				f.longTapped = true;
				// The Tap passed here is empty, with no position or finger data, unlike the
				// library's, which fills them in.
				if (onLongTapE != null) onLongTapE(new Tap());
			}
		}
	}
}
