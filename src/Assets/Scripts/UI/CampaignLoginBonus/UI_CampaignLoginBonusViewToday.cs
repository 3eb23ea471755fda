/*
 * Shows a popup with the rewards granted today, laid out as a centred grid of icons with a text
 * list of their names. Build caches child nodes and the two tweens and must run before Open, Close
 * or UpdateView. Open and Close each store a one-shot handler in m_OnAnimationEnd, which
 * OnAnimationEnd runs and clears when the matching tween finishes. After opening, a single touch,
 * or OnButton, plays a sound, raises the base event with null and unsubscribes from touches.
 * UpdateView clones icons first, then fills their textures and counts, then writes the label.
 */
using UnityEngine;
using System;
using System.Text;
using System.Linq;

/// <summary>
/// 本日のログインボーナス ビュー.
/// </summary>
public class UI_CampaignLoginBonusViewToday : UI_CampaignLoginBonusViewBase
{
	/// <summary>本日のログインボーナスの報酬アイコンのオリジナル.</summary>
	private const string NODE_PATH_REWARD_ICON_ORIGIN = "RewardIconRoot/RewardIcon";

	/// <summary>報酬ラベル.</summary>
	private const string NODE_PATH_LABEL_REWARD = "LabelRewards";
	/// <summary>サイズ用のアイコン.</summary>
	private const string NODE_PATH_ICON_WIDGET= "RewardIconRoot/RewardIcon";

	/// <summary>本日の報酬アイコンの元オブジェクトです.</summary>
	[SerializeField]
	private GameObject m_RewardIconOrigin;

	/// <summary>本日の報酬ラベル.</summary>
	[SerializeField]
	private UILabel m_LabelReward;
	/// <summary>アイコンのサイズを得るためのウィジェット.</summary>
	[SerializeField]
	private UIWidget m_IconWidget;

	/// <summary>開くTween.</summary>
	private UITweener m_TweenOpen;
	/// <summary>閉じるTween.</summary>
	private UITweener m_TweenClose;

	/// <summary>アイテムアイコン.</summary>
	private GameObject[] m_Icons;

	/// <summary>アニメーション終了時のハンドラ.</summary>
	private Action m_OnAnimationEnd;


	/// <summary>報酬のアイテム説明文用の文字列ビルダ.</summary>
	private StringBuilder m_StringBuilder = new StringBuilder();
	/// <summary>本日の獲得報酬を表示するためのエフェクト.</summary>
	private EffectController m_Effect;

	/// <summary>本日の報酬アイコンを単体で表示するときの拡張するサイズ</summary>
	public int IconExpanding { private get; set; }

	/// <summary>報酬アイコンを表示する列数上限.</summary>
	public int ColumnMax { private get; set; }

	/// <summary>アイコンのマージン.</summary>
	public float IconMargin { private get; set; }

	/// <summary>
	/// 静的なプロパティ・数が変わらないものを初期化します.
	/// </summary>
	public void Build()
	{
		Transform t = transform;
		m_RewardIconOrigin = t.Find(NODE_PATH_REWARD_ICON_ORIGIN).gameObject;
		m_LabelReward = t.Find(NODE_PATH_LABEL_REWARD).GetComponent<UILabel>();
		m_IconWidget = t.Find(NODE_PATH_ICON_WIDGET).GetComponent<UIWidget>();

		// The open tween must be the first UITweener on this object and the close tween the
		// second; a different component order would swap them.
		UITweener[] tweens = t.GetComponents<UITweener>();
		m_TweenOpen = tweens[0];
		m_TweenClose = tweens[1];

		m_TweenOpen.onFinished.Add(new EventDelegate(OnAnimationEnd));
		m_TweenClose.onFinished.Add(new EventDelegate(OnAnimationEnd));
	}

	/// <summary>
	/// ビューを開きます.
	/// </summary>
	/// <param name="effectId">本日の獲得報酬を表示するためのエフェクトID.</param>
	/// <param name="seName">再生するSE名.</param>
	public void Open(int effectId, string seName)
	{
		gameObject.SetActive(true);

		m_Effect = Singleton<EffectManager>.I.Create(effectId);
		m_Effect.Parent = transform;

		// エフェクトの表示順序を最前面に持ってくる.
		Util.SetEffectRendererQueue(m_Effect.transform, 4000);

		// SE再生.
		Singleton<SoundManager>.I.PlaySplitSE(seName, false, 0f, false, false, -1f);

		// Touches are only accepted once the open tween has finished.
		m_OnAnimationEnd = ()=>
		{
			EnableTouch(true);
		};
		m_TweenOpen.PlayForward();
	}

	/// <summary>
	/// ビューを閉じます.
	/// </summary>
	/// <param name="onEnd">閉じ終わった時のハンドラ.</param>
	public void Close(Action onEnd)
	{
		// The close handler is called before the view is deactivated.
		m_OnAnimationEnd = ()=>
		{
			Util.SafeInvoke(onEnd);
			gameObject.SetActive(false);
		};
		m_TweenClose.PlayForward();
	}

	/// <summary>
	/// ビューを更新します.
	/// </summary>
	public void UpdateView(DailyBonusModel.CampaignLoginBonus.Param[] rewards)
	{
		ArrangeIconObjects(rewards.Length);
		UpdateRewardIcons(rewards);
		UpdateRewardLabel(rewards);
	}

	/// <summary>
	/// 個々のアイコン達の親オブジェクトの Transform を取得します.
	/// </summary>
	private Transform IconRoot
	{
		get
		{
			return m_RewardIconOrigin.transform.parent;
		}
	}

	/// <summary>
	/// アニメーション終了.
	/// </summary>
	private void OnAnimationEnd()
	{
		Util.SafeInvoke(m_OnAnimationEnd);
		// Cleared after running, so a later tween finish does nothing unless Open or Close has set
		// a new handler.
		m_OnAnimationEnd = null;
	}

	/// <summary>
	/// アイコンオブジェクトを必要な数だけ作り位置を調整する .
	/// </summary>
	/// <param name="count">アイコンオブジェクトの必要数.</param>
	private void ArrangeIconObjects(int count)
	{
		Transform parent = IconRoot;
		Vector3 one = new Vector3(m_IconWidget.width + IconMargin, 0f, 0f);
		Vector3 row = new Vector3(0f, -m_IconWidget.height - IconMargin, 0f);
		// Rounds up, and columnMax keeps ColumnMax only for three or more rows. For example, with
		// ColumnMax 4, 10 icons give 3 rows of 4, 4 and 2, while 6 icons give 2 rows of 3 and 3.
		// The last row always takes whatever remains.
		int rows = (count / ColumnMax) + ((count % ColumnMax > 0) ? 1 : 0);
		int columnMax = (rows > 2) ? ColumnMax : (rows > 1) ? (count / 2) : count;

		// row.y is negative, so startPos.y is positive and the block of rows is centred on the
		// root vertically.
		Vector3 startPos = new Vector3(0f, -(rows - 1) * 0.5f * row.y, 0f);

		int iconIndex = 0;

		m_Icons = new GameObject[count];
		for (int iRow = 0; iRow < rows; iRow++)
		{
			int columnCount = (iRow < rows - 1) ? columnMax : count - iconIndex;
			// Shifts each row left by half its width. For example, with an icon width of 100 and a
			// margin of 10, a 3-icon row sits at x = -110, 0 and 110.
			Vector3 rowPos = startPos + row * iRow - (columnCount - 1) * 0.5f * one;

			for (int i = 0; i < columnCount; i++)
			{

				GameObject icon;
				// The original icon is reused as the first slot; every other slot is a copy placed
				// under the same parent with its local transform kept and its scale reset.
				if (iconIndex == 0)
				{
					icon = m_RewardIconOrigin;
				}
				else
				{
					icon = Instantiate(m_RewardIconOrigin) as GameObject;
					icon.transform.SetParent(parent, false);
					icon.transform.localScale = Vector3.one;
				}
				icon.transform.localPosition = rowPos + one * i;
				m_Icons[iconIndex] = icon;

				iconIndex++;
			}
		}
	}

	/// <summary>
	/// アイコンを更新します.
	/// </summary>
	/// <param name="rewards">報酬情報の配列.</param>
	private void UpdateRewardIcons(DailyBonusModel.CampaignLoginBonus.Param[] rewards)
	{
		// 報酬数.
		int length = rewards.Length;

		// 報酬アイコンを更新.
		for (int i = 0; i < length; i++)
		{
			// 個数を表示するもの.
			{
				string path = UI_CampaignLoginBonusUtil.GetRewardTextureName(rewards[i]);
				// The first UITexture under the icon, inactive ones included, receives the reward
				// texture.
				UITexture iconRoot = m_Icons[i].GetComponentsInChildren<UITexture>(true).ElementAt(0);
				iconRoot.mainTexture = Singleton<ResourceManager>.I.Load(path) as Texture2D;

				// 個数を表示しないアイテムはスキップ.
				if (UI_CampaignLoginBonusUtil.IsShowNumReward( rewards[i] ) == false)
				{
					continue;
				}

				// 個数を書く.
				UILabel labelCount = m_Icons[i].GetComponentsInChildren<UILabel>(true).ElementAt(0);
				// CMN_NUM_X is used as a format string with the reward's count as argument 0.
				labelCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), rewards[i].Num);
			}
		}
		// The enlargement below applies only when exactly one reward is shown.
		if (length > 1)
		{
			return;
		}

		// 本日の獲得報酬表示で、文言の下に出すときだけ特殊な拡張
		UISprite backgroundSpr = m_Icons[0].GetComponentsInChildren<UISprite>(true).ElementAt(0);
		UITexture iconTex = m_Icons[0].GetComponentsInChildren<UITexture>(true).ElementAt(0);

		backgroundSpr.width += IconExpanding;
		backgroundSpr.height += IconExpanding;

		iconTex.width += IconExpanding;
		iconTex.height += IconExpanding;
	}

	/// <summary>
	/// 報酬ラベルを更新します.
	/// </summary>
	/// <param name="rewards">報酬情報の配列.</param>
	private void UpdateRewardLabel(PresentModel.Param[] rewards)
	{
		// Resetting the length reuses the builder across updates. Each reward name goes on its own
		// line, followed by the postfix message.
		m_StringBuilder.Length = 0;

		for (int i = 0; i < rewards.Length; i++)
		{
			PresentModel.Param reward = rewards[i];
			m_StringBuilder.AppendLine(reward.name);
		}
		m_StringBuilder.Append(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMPAIGN_LOGBO_TODAY_REWARD_POSTFIX));
		m_LabelReward.text = m_StringBuilder.ToString();
	}

	/// <summary>
	/// 画面タッチを有効にする.
	/// </summary>
	/// <param name="on">有効＝true.</param>
	private void EnableTouch(bool on)
	{
		if (on)
		{
			// Subscribes OnTouchUp to the gesture event.
			Gesture.onTouchUpE += OnTouchUp;
		}
		else
		{
			Gesture.onTouchUpE -= OnTouchUp;
		}
	}

	/// <summary>
	/// 画面をタッチしたときのハンドラです.
	/// </summary>
	/// <param name="pos">座標.</param>
	private void OnTouchUp(Vector2 pos)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);

		// Either OnTouchUp or OnButton raises the event once and then removes the touch
		// subscription.
		RaiseEvent(null);
		EnableTouch(false);
	}

	/// <summary>
	/// ボタン押下時のハンドラです.
	/// </summary>
	/// <param name="go">押下したボタンのゲームオブジェクト.</param>
	private void OnButton(GameObject go)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);

		RaiseEvent(null);
		EnableTouch(false);
	}

	/// <summary>
	/// 本ゲームオブジェクトが破棄されるときのコールバックです.
	/// </summary>
	private void OnDestroy()
	{
		// The EffectManager singleton is checked first, as it may no longer be valid when this
		// object is destroyed, and m_Effect is null if Open never ran.
		if (Singleton<EffectManager>.IsValid() && m_Effect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_Effect, false);

		}
	}
}
