// A stand-in for the NGUI UI library (not NGUI itself): UICenterOnChild, which springs its scroll view so that one
// child (the nearest, or the one asked for) sits at the centre of the panel.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	[SerializeField] internal float springStrength = 8f;
	/// <summary>Called when a spring towards a centred child ends.</summary>
	public SpringPanel.OnFinished onFinished;
	/// <summary>Called with the child when centring on it starts.</summary>
	public OnCenterCallback onStart;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	/// <summary>The child that is (being) centred.</summary>
	public GameObject centeredObject { get { return mCenteredObject; } }

	UIScrollView scrollView
	{
		get
		{
			if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			return mScrollView;
		}
	}

	void OnEnable()
	{
		if (scrollView == null) return;
		mScrollView.onDragFinished += OnDragFinished;
		Recenter();
	}

	void OnDisable()
	{
		if (mScrollView != null) mScrollView.onDragFinished -= OnDragFinished;
	}

	void OnDragFinished() { if (enabled) Recenter(); }

	/// <summary>Centres on the active child nearest to the panel's centre.</summary>
	internal void Recenter()
	{
		if (scrollView == null || mScrollView.panel == null) return;
		Vector3 center = PanelCenter();
		Transform best = null;
		float min = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeInHierarchy) continue;
			float d = (c.position - center).sqrMagnitude;
			if (d < min) { min = d; best = c; }
		}
		if (best != null) CenterOn(best);
	}

	Vector3 PanelCenter()
	{
		UIPanel p = mScrollView.panel;
		Vector4 r = p.finalClipRegion;
		return p.transform.TransformPoint(new Vector3(r.x, r.y, 0f));
	}

	// how far (panel space) the target lies from the panel's centre along the scroll view's axes
	Vector3 OffsetOf(Transform target)
	{
		Transform pt = mScrollView.panel.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(PanelCenter());
		if (!mScrollView.canMoveHorizontally) offset.x = 0f;
		if (!mScrollView.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		return offset;
	}

	/// <summary>Springs the scroll view so that the target comes to the centre.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null || scrollView == null || mScrollView.panel == null) return;
		Vector3 offset = OffsetOf(target);
		mCenteredObject = target.gameObject;
		mScrollView.currentMomentum = Vector3.zero;
		if (onStart != null) onStart(mCenteredObject);
		Transform pt = mScrollView.panel.transform;
		SpringPanel.Begin(mScrollView.panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
	}

	/// <summary>Puts the target at the centre at once; with notify, onStart and onFinished are called too.</summary>
	public void CenterOnImmediate(Transform target, bool notify)
	{
		if (target == null || scrollView == null || mScrollView.panel == null) return;
		mScrollView.DisableSpring();
		mScrollView.currentMomentum = Vector3.zero;
		mScrollView.MoveRelative(-OffsetOf(target));
		mCenteredObject = target.gameObject;
		if (!notify) return;
		if (onStart != null) onStart(mCenteredObject);
		if (onFinished != null) onFinished();
	}
}
