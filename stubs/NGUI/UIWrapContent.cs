// A stand-in for the NGUI UI library (not NGUI itself): UIWrapContent, which keeps a short row of children on an
// endless scroll view by moving the ones that leave one end of the panel to the other end.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnUpdateCenterItem(Transform item);

	/// <summary>Distance between neighbouring children, in pixels.</summary>
	public int itemSize = 100;
	/// <summary>Called with the child nearest the panel's centre whenever that child changes.</summary>
	public OnUpdateCenterItem onUpdateCenterItem;

	readonly List<Transform> mChildren = new List<Transform>();
	UIScrollView mScroll;
	UIPanel mPanel;
	Transform mCenterItem;
	Vector2 mLastOffset;
	bool mHorizontal = true;

	void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
	}

	bool Find()
	{
		if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (mScroll != null) mHorizontal = mScroll.movement != UIScrollView.Movement.Vertical;
		return mPanel != null;
	}

	/// <summary>Orders the children along the scroll axis and lines them up itemSize apart.</summary>
	public void SortBasedOnScrollMovement()
	{
		Find();
		mChildren.Clear();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i) mChildren.Add(t.GetChild(i));
		if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform c = mChildren[i];
			c.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
	}

	/// <summary>Moves children that went past one end of the panel to the other end.</summary>
	public void WrapContent()
	{
		if (!Find() || mChildren.Count == 0) return;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector4 r = mPanel.finalClipRegion;
		Transform t = transform;
		Vector3 center = t.InverseTransformPoint(mPanel.transform.TransformPoint(new Vector3(r.x, r.y, 0f)));
		Transform nearest = null;
		float best = float.MaxValue;
		foreach (Transform c in mChildren)
		{
			if (c == null) continue;
			Vector3 pos = c.localPosition;
			float d = mHorizontal ? pos.x - center.x : pos.y - center.y;
			if (d < -extents) { if (mHorizontal) pos.x += extents * 2f; else pos.y += extents * 2f; c.localPosition = pos; }
			else if (d > extents) { if (mHorizontal) pos.x -= extents * 2f; else pos.y -= extents * 2f; c.localPosition = pos; }
			float ad = Mathf.Abs(mHorizontal ? c.localPosition.x - center.x : c.localPosition.y - center.y);
			if (ad < best) { best = ad; nearest = c; }
		}
		mLastOffset = mPanel.clipOffset;
		if (nearest != null && nearest != mCenterItem)
		{
			mCenterItem = nearest;
			if (onUpdateCenterItem != null) onUpdateCenterItem(nearest);
		}
	}

	void LateUpdate()
	{
		if (mPanel != null && mPanel.clipOffset != mLastOffset) WrapContent();
	}
}
