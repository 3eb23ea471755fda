// A stand-in for the NGUI UI library (not NGUI itself): UISpriteAnimation, which flips the UISprite on its object
// through the atlas sprites named namePrefix..., framesPerSecond, looping or once.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;

	[System.NonSerialized] UISprite mSprite;
	[System.NonSerialized] readonly List<string> mSpriteNames = new List<string>();
	[System.NonSerialized] float mDelta;
	[System.NonSerialized] int mIndex;
	[System.NonSerialized] bool mActive = true;

	/// <summary>Whether it is still flipping frames (a non-looping one stops after its last frame).</summary>
	public bool isPlaying { get { return mActive; } }

	void Start() { RebuildSpriteList(); }

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0 || mSprite == null) return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (!mActive) break;
		}
		if (mActive) Show();
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UISpriteData s in mSprite.atlas.spriteList)
			if (s != null && (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix, System.StringComparison.Ordinal))) mSpriteNames.Add(s.name);
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	void Show()
	{
		mSprite.spriteName = mSpriteNames[mIndex];
		if (mSnap) mSprite.MakePixelPerfect();
	}

	/// <summary>Goes back to the first frame and plays again.</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite == null || mSpriteNames.Count == 0) RebuildSpriteList();
		if (mSprite != null && mSpriteNames.Count > 0) Show();
	}
}
