// A stand-in for the NGUI UI library (not NGUI itself): UIProgressBar and its kinds UISlider and UIScrollBar. The
// value (0..1) sizes the foreground widget and fires onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	protected internal enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	/// <summary>The bar whose onChange delegates are running.</summary>
	internal static UIProgressBar current;

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	/// <summary>Above 1, the value snaps to that many evenly spread steps.</summary>
	[SerializeField] internal int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] int mFullSize = -1;

	/// <summary>The widget the value sizes.</summary>
	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { if (mFG != value) { mFG = value; mFullSize = -1; ForceUpdate(); } }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			float after = this.value;
			if (before == after) return;
			ForceUpdate();
			UIProgressBar prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
				OnValueChanged(after);
			}
			finally { current = prev; }
		}
	}

	protected virtual void OnValueChanged(float v) { }

	bool horizontal { get { return mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft; } }

	/// <summary>Sizes the foreground to the value now.</summary>
	internal void ForceUpdate()
	{
		if (mFG == null) return;
		if (mFullSize < 0) mFullSize = horizontal ? mFG.width : mFG.height;
		int size = Mathf.RoundToInt(mFullSize * value);
		if (horizontal) mFG.width = size; else mFG.height = size;
		mFG.UpdateVisibility(value > 0.001f);
	}

	protected virtual void Start() { ForceUpdate(); }
}

public class UISlider : UIProgressBar
{
	/// <summary>Called with the new value whenever it changes.</summary>
	public System.Action<float> OnValueChangeCallBack;

	protected override void OnValueChanged(float v)
	{
		if (OnValueChangeCallBack != null) OnValueChangeCallBack(v);
	}
}

public class UIScrollBar : UIProgressBar
{
	[SerializeField] protected float mSize = 1f;

	/// <summary>How much of the whole the bar shows (0..1).</summary>
	internal float barSize
	{
		get { return mSize; }
		set { float v = Mathf.Clamp01(value); if (mSize != v) { mSize = v; ForceUpdate(); } }
	}
}
