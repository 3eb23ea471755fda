// A stand-in for the NGUI UI library (not NGUI itself): UILabel, a widget printing text; it wraps the text to its
// width and resizes, shrinks or clamps it by its overflow method (glyph sizes come from NGUIText).
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] bool mEncoding = true;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] int mSpacingY;
	[SerializeField] int mMaxLineCount;

	[System.NonSerialized] string mProcessedText = "";
	[System.NonSerialized] Vector2 mPrinted;
	[System.NonSerialized] int mLineCount;
	[System.NonSerialized] float mScale = 1f;
	[System.NonSerialized] bool mProcessing;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			ProcessText();
			MarkAsChanged();
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			if (mFont == value) return;
			mFont = value;
			if (mFont != null && mFont.defaultSize > 0 && mFontSize <= 0) mFontSize = mFont.defaultSize;
			ProcessText();
			MarkAsChanged();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; ProcessText(); MarkAsChanged(); } }
	}

	/// <summary>Whether [RRGGBB]-style tags in the text are read as colour and style.</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { if (mEncoding != value) { mEncoding = value; ProcessText(); MarkAsChanged(); } }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { if (mOverflow != value) { mOverflow = value; ProcessText(); MarkAsChanged(); } }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { if (mSpacingY != value) { mSpacingY = value; ProcessText(); MarkAsChanged(); } }
	}

	internal int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); ProcessText(); MarkAsChanged(); } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; MarkAsChanged(); } }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { if (mEffectDistance != value) { mEffectDistance = value; MarkAsChanged(); } }
	}

	public override Material material { get { return mFont != null ? mFont.fontMaterial : null; } }

	/// <summary>The size of the printed text, in pixels.</summary>
	public Vector2 printedSize { get { return mPrinted; } }

	/// <summary>How many lines the text printed as.</summary>
	public int currentLineCount { get { return mLineCount; } }

	/// <summary>The text as printed: wrapped into lines, tags kept, cut where it no longer fits.</summary>
	internal string processedText { get { return mProcessedText; } }

	protected override void OnEnable()
	{
		base.OnEnable();
		ProcessText();
	}

	protected override void OnResize()
	{
		base.OnResize();
		if (!mProcessing) ProcessText();
	}

	/// <summary>Puts this label's settings into NGUIText for measuring.</summary>
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize > 0 ? mFontSize : (mFont != null ? mFont.defaultSize : 16);
		NGUIText.fontScale = mScale;
		NGUIText.spacingX = 0f;
		NGUIText.spacingY = mSpacingY;
		NGUIText.encoding = mEncoding;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000f : mWidth;
		NGUIText.rectHeight = (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ? 1000000f : mHeight;
	}

	List<string> Layout(string text, out float widest)
	{
		List<string> lines = NGUIText.WrapLines(NGUIText.StripSymbols(text), out widest);
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
		return lines;
	}

	static float LinesHeight(int count)
	{
		return count <= 0 ? 0f : count * NGUIText.finalSize + (count - 1) * NGUIText.spacingY * NGUIText.fontScale;
	}

	/// <summary>Lays the text out again, then resizes, shrinks or clamps by the overflow method.</summary>
	void ProcessText()
	{
		if (mProcessing) return;
		mProcessing = true;
		mScale = 1f;
		UpdateNGUIText();
		float widest;
		List<string> lines = Layout(mText, out widest);

		if (mOverflow == Overflow.ShrinkContent)
		{
			// 入りきるまで縮める
			while (mScale > 0.05f && (LinesHeight(lines.Count) > mHeight + 0.01f || widest > mWidth + 0.01f))
			{
				mScale -= 0.05f;
				UpdateNGUIText();
				lines = Layout(mText, out widest);
			}
		}
		else if (mOverflow == Overflow.ClampContent)
		{
			while (lines.Count > 1 && LinesHeight(lines.Count) > mHeight + 0.01f) lines.RemoveAt(lines.Count - 1);
		}

		mLineCount = mText.Length == 0 ? 0 : lines.Count;
		mProcessedText = string.Join("\n", lines);
		mPrinted = new Vector2(widest, LinesHeight(mLineCount));

		if (mOverflow == Overflow.ResizeFreely)
			SetSize(Mathf.Max(Mathf.CeilToInt(mPrinted.x), minWidth), Mathf.Max(Mathf.CeilToInt(mPrinted.y), minHeight));
		else if (mOverflow == Overflow.ResizeHeight)
			SetSize(mWidth, Mathf.Max(Mathf.CeilToInt(mPrinted.y), minHeight));
		mProcessing = false;
	}

	/// <summary>Lays the text out now and gives its bounds.</summary>
	public override Bounds CalculateBounds()
	{
		ProcessText();
		return base.CalculateBounds();
	}

	/// <summary>How many characters must be skipped from the start so that the end of the text fits in the label.</summary>
	public int CalculateOffsetToFit(string text)
	{
		if (string.IsNullOrEmpty(text)) return 0;
		UpdateNGUIText();
		NGUIText.fontScale = 1f;
		float widest;
		for (int offset = 0; offset < text.Length; ++offset)
		{
			List<string> lines = NGUIText.WrapLines(NGUIText.StripSymbols(text.Substring(offset)), out widest);
			if (LinesHeight(lines.Count) <= mHeight + 0.01f) return offset;
		}
		return text.Length;
	}

	/// <summary>Sizes a freely resizing label to its text.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		ProcessText();
	}
}
