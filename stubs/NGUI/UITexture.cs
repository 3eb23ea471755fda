// A stand-in for the NGUI UI library (not NGUI itself): UITexture, a widget showing a whole texture (or part of it by uvRect).
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
	}

	public override Material material
	{
		get { return mMat; }
		set { if (mMat != value) { mMat = value; MarkAsChanged(); } }
	}

	public override Shader shader
	{
		get { return mMat != null ? mMat.shader : mShader; }
		set { if (mShader != value) { mShader = value; MarkAsChanged(); } }
	}

	/// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
	}

	/// <summary>Sizes the widget to the shown part of its texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		int w = Mathf.RoundToInt(tex.width * mRect.width), h = Mathf.RoundToInt(tex.height * mRect.height);
		if (w > 0 && h > 0) SetSize(w, h);
	}
}
