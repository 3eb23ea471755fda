// A stand-in for the NGUI UI library (not NGUI itself): UIWidget, a rectangle with colour, depth, size and pivot drawn by its panel.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	/// <summary>Keeps a BoxCollider on the same object sized to the widget.</summary>
	public bool autoResizeBoxCollider;

	[System.NonSerialized] protected UIPanel mPanel;
	[System.NonSerialized] internal UIDrawCall mDrawCall;
	[System.NonSerialized] internal bool mChanged = true;
	[System.NonSerialized] bool mVisibleByAlpha = true;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
	}

	/// <summary>Alpha times the alpha of the panel that draws it.</summary>
	internal float finalAlpha { get { UIPanel p = panel; return p != null ? mColor.a * p.finalAlpha : mColor.a; } }

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; if (mPanel != null) mPanel.SetDirty(); MarkAsChanged(); } }
	}

	public virtual int minWidth { get { return 2; } }
	internal virtual int minHeight { get { return 2; } }

	public int width
	{
		get { return mWidth; }
		set { SetSize(Mathf.Max(value, minWidth), mHeight); }
	}
	public int height
	{
		get { return mHeight; }
		set { SetSize(mWidth, Mathf.Max(value, minHeight)); }
	}

	internal void SetSize(int w, int h)
	{
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		OnResize();
		MarkAsChanged();
	}
	protected virtual void OnResize() { ResizeCollider(); }

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			// 見た目の位置は変えずに基準点だけ変える
			Vector3 before = transform.TransformPoint(LocalCorner(0));
			mPivot = value;
			Vector3 after = transform.TransformPoint(LocalCorner(0));
			Transform t = transform;
			Vector3 d = before - after;
			t.position = t.position + d;
			MarkAsChanged();
		}
	}

	/// <summary>Where the pivot lies in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	internal override Vector4 localEdges
	{
		get
		{
			Vector2 po = pivotOffset;
			float l = -po.x * mWidth, b = -po.y * mHeight;
			return new Vector4(l, b, l + mWidth, b + mHeight);
		}
	}

	// 0: bottom-left, 1: top-left, 2: top-right, 3: bottom-right
	Vector3 LocalCorner(int i)
	{
		Vector4 e = localEdges;
		switch (i)
		{
			case 0: return new Vector3(e.x, e.y, 0f);
			case 1: return new Vector3(e.x, e.w, 0f);
			case 2: return new Vector3(e.z, e.w, 0f);
			default: return new Vector3(e.z, e.y, 0f);
		}
	}

	internal Vector3[] localCorners { get { return new Vector3[] { LocalCorner(0), LocalCorner(1), LocalCorner(2), LocalCorner(3) }; } }

	public Vector3[] worldCorners
	{
		get
		{
			Transform t = transform;
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	/// <summary>The widget's bounds in its own local space.</summary>
	public virtual Bounds CalculateBounds()
	{
		Vector4 e = localEdges;
		Bounds b = new Bounds(new Vector3(e.x, e.y, 0f), Vector3.zero);
		b.Encapsulate(new Vector3(e.z, e.w, 0f));
		return b;
	}

	// ---- drawing ----
	public virtual Material material { get { return null; } set { } }
	public virtual Texture mainTexture { get { Material m = material; return m != null ? m.mainTexture : null; } set { } }
	public virtual Shader shader { get { Material m = material; return m != null ? m.shader : null; } set { } }

	/// <summary>The draw call its panel batched it into; null while it isn't drawn.</summary>
	public UIDrawCall drawCall { get { return mDrawCall; } }

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	/// <summary>Finds the panel that draws this widget, making one on the root when there is none.</summary>
	public UIPanel CreatePanel()
	{
		if (panel == null && gameObject != null)
			mPanel = transform.root.gameObject.AddComponent<UIPanel>();
		if (mPanel != null && isActiveAndEnabled) mPanel.AddWidget(this);
		return mPanel;
	}

	/// <summary>Whether it has something to draw and is seen (alpha, enabled, active).</summary>
	internal bool isVisible { get { return mVisibleByAlpha && isActiveAndEnabled && finalAlpha > 0.001f; } }
	internal bool hasDrawable { get { return material != null || mainTexture != null; } }

	/// <summary>Sets visibility by alpha; true when it changed.</summary>
	public bool UpdateVisibility(bool visibleByAlpha)
	{
		if (mVisibleByAlpha == visibleByAlpha) return false;
		mVisibleByAlpha = visibleByAlpha;
		MarkAsChanged();
		return true;
	}

	/// <summary>Tells the panel to rebuild this widget's geometry.</summary>
	public virtual void MarkAsChanged()
	{
		mChanged = true;
		if (mPanel != null) mPanel.SetDirty();
	}

	/// <summary>Snaps position to whole pixels and makes the size even.</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 p = t.localPosition;
		p.x = Mathf.Round(p.x); p.y = Mathf.Round(p.y); p.z = Mathf.Round(p.z);
		t.localPosition = p;
		Vector3 s = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}

	/// <summary>Sizes the BoxCollider of this object to the widget.</summary>
	internal void ResizeCollider()
	{
		if (!autoResizeBoxCollider || gameObject == null) return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 e = localEdges;
		box.center = new Vector3((e.x + e.z) * 0.5f, (e.y + e.w) * 0.5f, box.center.z);
		box.size = new Vector3(e.z - e.x, e.w - e.y, box.size.z);
	}

	internal override void OnAnchor(float left, float bottom, float right, float top)
	{
		Transform t = transform;
		Vector2 po = pivotOffset;
		Vector3 s = t.localScale;
		float sx = s.x != 0f ? s.x : 1f, sy = s.y != 0f ? s.y : 1f;
		int w = Mathf.Max(Mathf.RoundToInt((right - left) / sx), minWidth);
		int h = Mathf.Max(Mathf.RoundToInt((top - bottom) / sy), minHeight);
		Vector3 p = t.localPosition;
		p.x = Mathf.Lerp(left, right, po.x);
		p.y = Mathf.Lerp(bottom, top, po.y);
		t.localPosition = p;
		SetSize(w, h);
	}

	protected virtual void OnEnable()
	{
		mPanel = null;
		if (panel != null) mPanel.AddWidget(this);
		MarkAsChanged();
	}

	protected virtual void Start()
	{
		CreatePanel();
		if (autoResizeBoxCollider) ResizeCollider();
	}

	protected virtual void OnDisable()
	{
		if (mPanel != null) mPanel.RemoveWidget(this);
		mDrawCall = null;
	}

	public void Update()
	{
		if (isAnchored) UpdateAnchors();
	}
}
