/*
 * Main campaign login bonus view holding the background, the period label and the parent for child
 * views. Build takes the first two UITweener components on the object as the open and close tweens
 * and routes both of their finishes to OnAnimationEnd. OnAnimationEnd then runs the handler stored
 * by the latest Open or Close, once.
 */
using UnityEngine;
using System;

/// <summary>
/// キャンペーンログインボーナスのメイン ビュー (背景・期間・子ビューの親).
/// </summary>
public class UI_CampaignLoginBonusViewMain : UI_CampaignLoginBonusViewBase
{
	/// <summary>背景テクスチャ.</summary>
	private const string NODE_PATH_TEXTURE_BG = "TextureBG";
	/// <summary>期間ラベル.</summary>
	private const string NODE_PATH_LABEL_PERIOD = "LabelPeriod";
	/// <summary>子ビューの親.</summary>
	private const string NODE_PATH_CHILD_ROOT = "ChildRoot";

	/// <summary>背景テクスチャ.</summary>
	[SerializeField]
	private UITexture m_TextureBG;
	/// <summary>期間ラベル.</summary>
	[SerializeField]
	private UILabel m_LabelPeriod;

	/// <summary>開くTween.</summary>
	private UITweener m_TweenOpen;
	/// <summary>閉じるTween.</summary>
	private UITweener m_TweenClose;

	/// <summary>アニメーション終了時のハンドラ.</summary>
	private Action m_OnAnimationEnd;

	/// <summary>子ビュー(本日・カタログ)の親.</summary>
	public Transform ChildRoot { get; private set; }

	/// <summary>
	/// 静的なプロパティ・数が変わらないものを初期化します.
	/// </summary>
	public void Build()
	{
		Transform t = transform;
		m_TextureBG = t.Find(NODE_PATH_TEXTURE_BG).GetComponent<UITexture>();
		m_LabelPeriod = t.Find(NODE_PATH_LABEL_PERIOD).GetComponent<UILabel>();
		ChildRoot = t.Find(NODE_PATH_CHILD_ROOT);

		UITweener[] tweens = t.GetComponents<UITweener>();
		// Relies on component order: the open tween must come first and the close tween second.
		// Fewer than two tweens makes this throw.
		m_TweenOpen = tweens[0];
		m_TweenClose = tweens[1];

		m_TweenOpen.onFinished.Add(new EventDelegate(OnAnimationEnd));
		m_TweenClose.onFinished.Add(new EventDelegate(OnAnimationEnd));
	}

	/// <summary>
	/// 背景を表示します.
	/// </summary>
	/// <param name="path">背景テクスチャのパス(読み込み済み).</param>
	public void ShowTextureBG(string path)
	{
		m_TextureBG.mainTexture = Singleton<ResourceManager>.I.Load<Texture2D>(path);
	}

	/// <summary>
	/// キャンペーン期間を表示します.
	/// </summary>
	public void ShowPeriod(string period)
	{
		m_LabelPeriod.text = period;
	}

	/// <summary>
	/// ビューを開きます.
	/// </summary>
	/// <param name="onEnd">開き終わった時のハンドラ.</param>
	public void Open(Action onEnd)
	{
		// The object is activated before the tween plays, since Unity does not update components
		// on an inactive object.
		gameObject.SetActive(true);
		m_OnAnimationEnd = onEnd;
		m_TweenOpen.PlayForward();
	}

	/// <summary>
	/// ビューを閉じます.
	/// </summary>
	/// <param name="onEnd">閉じ終わった時のハンドラ.</param>
	public void Close(Action onEnd)
	{
		m_OnAnimationEnd = ()=>
		{
			// Close deactivates the object only after the close tween finishes, and then calls
			// onEnd.
			gameObject.SetActive(false);
			if (onEnd != null)
			{
				onEnd();
			}
		};
		m_TweenClose.PlayForward();
	}

	/// <summary>
	/// アニメーション終了.
	/// </summary>
	private void OnAnimationEnd()
	{
		Action onEnd = m_OnAnimationEnd;
		// The field is cleared before the handler is invoked. A handler that calls Open or Close
		// therefore keeps the new handler that call stores.
		m_OnAnimationEnd = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}
}
