using UnityEngine;
using System;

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
	public static event Action<PinchInfo> onPinchE;
	public static event Action<RotateInfo> onRotateE;
}
