/*
 * Turns the static Gesture touch and pinch events into tap, swipe, touch and pinch callbacks
 * limited to a rectangle in UI coordinates. A touch must start inside the rectangle. A second
 * press inside it while the first is held switches to pinch mode, and a large enough movement step
 * turns the touch into a swipe. The three flags hold this state between events, and OnTouchUp
 * clears them, so a tap is reported only when neither a swipe nor a pinch occurred.
 */
using System;

using UnityEngine;

public class UI_TouchController : MonoBehaviour
{
	public	enum	AreaType
	{
		All,
		Top,
		Bottom,
	}

	protected bool m_TouchStarted;
	protected bool m_SwipeStarted;
	protected bool m_PinchStarted;
	
	protected Vector2 m_TouchPos;
	/// <summary>
	/// Touch rectangle as (minX, minY, maxX, maxY) in UI coordinates, checked inclusively in
	/// OnTouchDown.
	/// </summary>
	protected Vector4 m_TouchArea;
	
	protected Action<float> m_PinchHandler;
	protected Action<Vector2> m_TapHandler;
	protected Action<Vector2,bool,bool> m_TouchHandler;
	protected Action<Vector2, Vector2> m_SwipeHandler;
	
	public UI_TouchController()
	{
	}

	protected virtual void Awake()
	{
		// Outside play mode, or without a UIManager, the area keeps its default until SetTouchArea
		// is called.
		if(Application.isPlaying && Singleton<UIManager>.IsValid())
		{
			SetTouchArea(AreaType.All);
		}
	}
	
	public virtual void SetTouchArea(Vector4 touchArea)
	{
		m_TouchArea = touchArea;
	}

	public virtual void SetTouchArea(AreaType areaType)
	{
		Vector4 info = Vector4.zero;
		
		// The rectangles are built from half the screen size around the origin. For a 1280x720
		// screen, All gives (-640,-360,640,360), Top gives (-640,0,640,360) and Bottom gives
		// (-640,-360,640,0).
		float width = Singleton<UIManager>.I.ScreenWidth * 0.5f;
		float height = Singleton<UIManager>.I.ScreenHeight * 0.5f;
		
		switch(areaType)
		{
		case AreaType.All:
			info.x = -width;
			info.y = -height;
			info.z = width;
			info.w = height;
			break;
		case AreaType.Top:
			info.x = -width;
			info.z = width;
			info.w = height;
			break;
		case AreaType.Bottom:
			info.x = -width;
			info.y = -height;
			info.z = width;
			break;
		}
		
		SetTouchArea(info);
	}

	public virtual void SetSwipeHandler(Action<Vector2, Vector2> touchHandler)
	{
		m_SwipeHandler = touchHandler;
	}

	public virtual void SetTapHandler(Action<Vector2> tapHandler)
	{
		m_TapHandler = tapHandler;
	}

	public virtual void SetTouchHandler(Action<Vector2, bool, bool> touchHandler)
	{
		m_TouchHandler = touchHandler;
	}

	public virtual void SetPinchHandler(Action<float> pinchHandler)
	{
		m_PinchHandler = pinchHandler;
	}

	protected virtual void OnEnable()
	{
		Gesture.onPinchE += OnPinch;
		Gesture.onTouchE += OnTouch;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
	}

	protected virtual void OnDisable()
	{
		Gesture.onPinchE -= OnPinch;
		Gesture.onTouchE -= OnTouch;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
	}

	protected virtual void OnTouch(Vector2 pos)
	{
		if(false == m_TouchStarted || m_PinchStarted)
		{
			return;
		}

		Vector2 touchPos = Singleton<UIManager>.I.ScreenToUIPos(pos);
		// The delta is measured from the previous event, not from the press point, because
		// m_TouchPos is updated below on each call. A swipe starts when one step's squared length
		// reaches 10, so steps of 2 units (squared 4) never start one, but a single 4-unit step
		// does.
		Vector2 delta = touchPos - m_TouchPos;

		float m = delta.sqrMagnitude;

		if(false == m_SwipeStarted && m >= 10f)
		{
			m_SwipeStarted = true;
		}

		if(m_SwipeStarted && m>0f)
		{
			Util.SafeInvoke(m_SwipeHandler, touchPos, delta);
		}

		m_TouchPos = touchPos;
	}

	protected virtual void OnTouchUp(Vector2 pos)
	{
		if(false == m_TouchStarted)
		{
			return;
		}

		// The touch handler gets (pos, true, false) on release and (pos, false, true) on press.
		if(false == m_PinchStarted && false == m_SwipeStarted)
		{
			Util.SafeInvoke(m_TapHandler, Singleton<UIManager>.I.ScreenToUIPos(pos));
		}

		var touchPos = Singleton<UIManager>.I.ScreenToUIPos(pos);
		Util.SafeInvoke(m_TouchHandler, touchPos, true, false);

		m_TouchPos = Vector2.zero;
		m_TouchStarted = false;
		m_PinchStarted = false;
		m_SwipeStarted = false;
	}

	protected virtual void OnTouchDown(Vector2 pos)
	{
		if(m_PinchStarted)
		{
			return;
		}

		// Check if the touch is valid.
		Vector2 touchPos = Singleton<UIManager>.I.ScreenToUIPos(pos);

		if(m_TouchStarted)
		{
			// A second press inside the area while touching switches to pinch mode and cancels any
			// swipe; it gives no touch callback.
			if(touchPos.x >= m_TouchArea.x && touchPos.y >= m_TouchArea.y && touchPos.x <= m_TouchArea.z && touchPos.y <= m_TouchArea.w)
			{
				m_PinchStarted = true;
				m_SwipeStarted = false;
			}
		}
		else
		{
			if(touchPos.x >= m_TouchArea.x && touchPos.y >= m_TouchArea.y && touchPos.x <= m_TouchArea.z && touchPos.y <= m_TouchArea.w)
			{
				m_TouchPos = touchPos;
				m_TouchStarted = true;
				m_SwipeStarted = false;
			}

			if(m_TouchStarted)
			{
				Util.SafeInvoke(m_TouchHandler, touchPos, false, true);
			}
		}
	}

	protected virtual void OnPinch(PinchInfo info)
	{
		if(false == m_PinchStarted)
		{
			return;
		}

		// The pinch magnitude is passed on negated.
		Util.SafeInvoke(m_PinchHandler, -info.magnitude);
	}

}
