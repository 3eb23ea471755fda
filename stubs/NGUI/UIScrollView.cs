// A stand-in for the NGUI UI library (not NGUI itself): UIScrollView, which scrolls the content of its (clipping)
// panel by moving the panel and its clip offset together: drags, wheel scrolls, momentum and springing back
// inside the bounds.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	internal enum Movement { Horizontal, Vertical, Unrestricted }
	internal enum DragEffect { None, Momentum, MomentumAndSpring }

	public delegate void OnDragNotification();

	[SerializeField] internal Movement movement = Movement.Horizontal;
	[SerializeField] internal DragEffect dragEffect = DragEffect.MomentumAndSpring;
	[SerializeField] internal bool restrictWithinPanel = true;
	[SerializeField] internal float scrollWheelFactor = 0.25f;
	[SerializeField] internal float momentumAmount = 35f;
	/// <summary>Pixels per frame the content still glides by after a drag or wheel scroll.</summary>
	public Vector3 currentMomentum = Vector3.zero;

	public OnDragNotification onDragStart;
	internal OnDragNotification onDragFinished;

	UIPanel mPanel;
	bool mPressed;
	bool mDragStarted;

	internal UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	internal bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	internal bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>Bounds of the content, in the panel's space.</summary>
	internal Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false); } }

	/// <summary>Stops the spring that is moving the panel.</summary>
	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Moves the content by the offset (panel space) while the clip region stays in place.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Transform t = transform;
		t.localPosition += relative;
		if (panel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			mPanel.clipOffset = co;
		}
	}

	/// <summary>Brings the content back inside the panel, at once or with a spring; true if it was outside.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		if (b.size == Vector3.zero) return false;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) constraint.x = 0f;
		if (!canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (instant)
		{
			MoveRelative(constraint);
			currentMomentum = Vector3.zero;
		}
		else SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		return true;
	}

	/// <summary>Scrolls so the view shows the content at (x, y): 0 = left / top, 1 = right / bottom.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = mPanel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		if (mPanel.hasClipping)
		{
			left -= mPanel.clipSoftness.x; right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y; top += mPanel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally) move.x = clip.x - ox;
		if (canMoveVertically) move.y = clip.y - oy;
		MoveRelative(move);
	}

	/// <summary>Scrolls back to the start (left / top) of the content.</summary>
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>A press (true) or release (false) on the content.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		mPressed = pressed;
		if (pressed)
		{
			currentMomentum = Vector3.zero;
			mDragStarted = false;
			DisableSpring();
		}
		else
		{
			if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring && currentMomentum.sqrMagnitude < 0.01f)
				RestrictWithinBounds(false);
			if (mDragStarted && onDragFinished != null) onDragFinished();
			mDragStarted = false;
		}
	}

	/// <summary>A drag of the content by delta (in the panel's pixels).</summary>
	internal void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStart != null) onDragStart();
		}
		Vector3 move = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		MoveRelative(move);
		if (dragEffect != DragEffect.None) currentMomentum = Vector3.Lerp(currentMomentum, move * (momentumAmount * 0.01f), 0.67f);
	}

	/// <summary>A mouse-wheel scroll: gives the content momentum along its axis.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || scrollWheelFactor == 0f) return;
		DisableSpring();
		float amount = delta * scrollWheelFactor * momentumAmount * 0.1f;
		if (canMoveVertically) currentMomentum.y -= amount;
		else if (canMoveHorizontally) currentMomentum.x += amount;
	}

	void LateUpdate()
	{
		if (mPressed || currentMomentum == Vector3.zero) return;
		MoveRelative(currentMomentum);
		currentMomentum *= Mathf.Exp(-9f * Time.unscaledDeltaTime);
		if (currentMomentum.sqrMagnitude < 0.0001f)
		{
			currentMomentum = Vector3.zero;
			if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
			if (onDragFinished != null) onDragFinished();
		}
		else if (restrictWithinPanel && dragEffect == DragEffect.Momentum && RestrictWithinBounds(true))
			currentMomentum = Vector3.zero;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>The scroll view that drags on this object move.</summary>
	public UIScrollView scrollView;

	void OnEnable()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Drag(delta);
	}

	void OnScroll(float delta)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Scroll(delta);
	}
}
