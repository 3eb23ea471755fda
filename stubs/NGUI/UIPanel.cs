// A stand-in for the NGUI UI library (not NGUI itself): UIPanel, which gathers the widgets below it into draw calls,
// holds their alpha, depth and render queue, and clips them to a region moved by clipOffset.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;

	[System.NonSerialized] internal readonly List<UIWidget> widgets = new List<UIWidget>();
	[System.NonSerialized] internal readonly List<UIDrawCall> drawCalls = new List<UIDrawCall>();
	[System.NonSerialized] bool mRebuild = true;

	public override float alpha
	{
		get { return mAlpha; }
		set { value = Mathf.Clamp01(value); if (mAlpha != value) { mAlpha = value; SetDirty(); } }
	}

	internal float finalAlpha
	{
		get
		{
			Transform p = transform.parent;
			UIPanel parent = p != null ? NGUITools.FindInParents<UIPanel>(p.gameObject) : null;
			return parent != null ? mAlpha * parent.finalAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; SetDirty(); } }
	}

	// ---- clipping ----
	internal bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	/// <summary>The clip region (centre x, y, width, height) before clipOffset moves it.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { if (mClipRange != value) { mClipRange = value; SetDirty(); } }
	}

	/// <summary>How far the clip region is moved (a scroll view moves it against the panel's own motion).</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { if (mClipOffset != value) { mClipOffset = value; SetDirty(); } }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The region shown: the clip region when clipping, else the screen as the UI root sees it.</summary>
	internal Vector4 finalClipRegion
	{
		get
		{
			if (hasClipping) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			Vector2 s = ScreenViewSize();
			return new Vector4(mClipOffset.x, mClipOffset.y, s.x, s.y);
		}
	}

	static Vector2 ScreenViewSize()
	{
		float h = Screen.height, w = Screen.width;
		UIRoot root = UIRoot.list.Count > 0 ? UIRoot.list[0] : null;
		if (root != null && h > 0f) { float ah = root.activeHeight; w = w * ah / h; h = ah; }
		return new Vector2(w, h);
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	/// <summary>Width and height of what the panel shows.</summary>
	public Vector2 GetViewSize()
	{
		if (hasClipping) return new Vector2(mClipRange.z, mClipRange.w);
		return ScreenViewSize();
	}

	internal override Vector4 localEdges
	{
		get
		{
			Vector4 r = finalClipRegion;
			return new Vector4(r.x - r.z * 0.5f, r.y - r.w * 0.5f, r.x + r.z * 0.5f, r.y + r.w * 0.5f);
		}
	}

	internal override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 p = transform.localPosition;
		mClipRange = new Vector4((left + right) * 0.5f - p.x - mClipOffset.x, (bottom + top) * 0.5f - p.y - mClipOffset.y, right - left, top - bottom);
		SetDirty();
	}

	/// <summary>Offset that brings the rectangle min..max (panel space) inside the shown region.</summary>
	internal Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 r = finalClipRegion;
		Vector2 soft = hasClipping ? mClipSoftness : Vector2.zero;
		Vector2 amin = new Vector2(r.x - r.z * 0.5f + soft.x, r.y - r.w * 0.5f + soft.y);
		Vector2 amax = new Vector2(r.x + r.z * 0.5f - soft.x, r.y + r.w * 0.5f - soft.y);
		return new Vector3(NGUIMath.ConstrainAxis(min.x, max.x, amin.x, amax.x, true), NGUIMath.ConstrainAxis(min.y, max.y, amin.y, amax.y, false), 0f);
	}

	/// <summary>Moves the target so its widgets lie inside the panel's region; true if it had to move.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = CalculateConstrainOffset(b.min, b.max);
		if (offset.sqrMagnitude <= 0f) return false;
		Vector3 local = offset;
		if (target.parent != null)
		{
			Vector3 a = transform.TransformPoint(Vector3.zero), b2 = transform.TransformPoint(offset);
			local = target.parent.InverseTransformPoint(b2) - target.parent.InverseTransformPoint(a);
		}
		if (immediate)
		{
			target.localPosition += local;
			SpringPosition sp = target.GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		else SpringPosition.Begin(target.gameObject, target.localPosition + local, 13f).worldSpace = false;
		return true;
	}

	// ---- widgets and draw calls ----
	internal void AddWidget(UIWidget w)
	{
		if (!widgets.Contains(w)) { widgets.Add(w); mRebuild = true; }
	}
	internal void RemoveWidget(UIWidget w)
	{
		if (widgets.Remove(w)) { w.mDrawCall = null; mRebuild = true; }
	}

	/// <summary>Asks for the draw calls to be rebuilt on the next update.</summary>
	public void SetDirty() { mRebuild = true; }

	/// <summary>Rebuilds the draw calls now.</summary>
	public void Refresh()
	{
		mRebuild = true;
		FillDrawCalls();
	}

	public void Update()
	{
		if (isAnchored) UpdateAnchors();
		FillDrawCalls();
	}

	void LateUpdate() { FillDrawCalls(); }

	void OnEnable() { mRebuild = true; }

	void OnDisable()
	{
		foreach (UIWidget w in widgets) w.mDrawCall = null;
		drawCalls.Clear();
	}

	void FillDrawCalls()
	{
		foreach (UIDrawCall dc in drawCalls) if (dc.mReset) mRebuild = true;
		if (!mRebuild) return;
		mRebuild = false;

		widgets.RemoveAll(w => w == null || w.panel != this);
		widgets.Sort((a, b) => a.depth.CompareTo(b.depth));
		List<UIDrawCall> old = new List<UIDrawCall>(drawCalls);
		drawCalls.Clear();
		UIDrawCall cur = null;
		foreach (UIWidget w in widgets)
		{
			w.mChanged = false;
			if (!w.isVisible || !w.hasDrawable) { w.mDrawCall = null; continue; }
			Material mat = w.material;
			Texture tex = w.mainTexture;
			if (cur == null || cur.baseMaterial != mat || cur.mainTexture != tex)
			{
				cur = old.Find(d => d.baseMaterial == mat && d.mainTexture == tex);
				if (cur != null) { old.Remove(cur); cur.widgets.Clear(); }
				else cur = new UIDrawCall(this, mat, tex);
				cur.depthStart = w.depth;
				drawCalls.Add(cur);
			}
			cur.widgets.Add(w);
			w.mDrawCall = cur;
		}
		int rq = renderQueue == RenderQueue.Automatic ? 3000 : startingRenderQueue;
		for (int i = 0; i < drawCalls.Count; ++i)
		{
			UIDrawCall dc = drawCalls[i];
			dc.renderQueue = renderQueue == RenderQueue.Explicit ? rq : rq + i;
			if (dc.mRebuildMat || dc.dynamicMaterial == null) dc.RebuildMaterial();
			else dc.dynamicMaterial.renderQueue = dc.renderQueue;
			dc.mReset = false;
		}
	}
}
