// A stand-in for the NGUI UI library (not NGUI itself): the Tween* components, each moving one value of its object
// from `from` to `to` as its UITweener factor runs.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	UIRect rect { get { if (mRect == null) mRect = GetComponent<UIRect>(); return mRect; } }

	/// <summary>The alpha of the widget or panel on this object.</summary>
	public float value
	{
		get { return rect != null ? rect.alpha : 1f; }
		set { if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) comp.FinishAtOnce();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	internal override void SetEndToCurrentValue() { to = value; }
}

/// <summary>
/// This stub drives only a UIWidget's colour and has no static Begin of its own, whereas NGUI's
/// TweenColor also tints a Light or a material and offers TweenColor.Begin.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	UIWidget widget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }

	/// <summary>The colour of the widget on this object.</summary>
	public Color value
	{
		get { return widget != null ? widget.color : Color.white; }
		set { if (widget != null) widget.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public override void SetStartToCurrentValue() { from = value; }
	internal override void SetEndToCurrentValue() { to = value; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	[SerializeField] internal bool worldSpace;

	/// <summary>The local (or, with worldSpace, world) position of this object.</summary>
	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f) comp.FinishAtOnce();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	internal override void SetEndToCurrentValue() { to = value; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f) comp.FinishAtOnce();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	internal override void SetEndToCurrentValue() { to = value; }
}

public class TweenRotation : UITweener
{
	/// <summary>Euler angles at the start and the end.</summary>
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// This stub always lerps each Euler angle separately, whereas NGUI's TweenRotation can
		// instead slerp between the two rotations when its quaternionLerp switch is on.
		value = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;
		if (duration <= 0f) comp.FinishAtOnce();
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value.eulerAngles; }
	internal override void SetEndToCurrentValue() { to = value.eulerAngles; }
}

/// <summary>
/// This stub has no static Begin, unlike NGUI's TweenHeight, so it is started through
/// UITweener.Begin, with from and to set by the caller.
/// </summary>
public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	UIWidget mWidget;
	UIWidget widget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }

	/// <summary>The height of the widget on this object.</summary>
	public int value
	{
		get { return widget != null ? widget.height : 0; }
		set { if (widget != null) widget.height = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public override void SetStartToCurrentValue() { from = value; }
	internal override void SetEndToCurrentValue() { to = value; }
}
