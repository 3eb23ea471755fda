/*
 * Catalog view of a campaign login bonus. CreateIcons lays out one day icon per day in a wrapping
 * grid, UpdateDayIcon and UpdateLastDayIcon fill the icons, and the Play methods run stamp and
 * effect coroutines. Build must run before the other methods, and CreateIcons must run before
 * anything that takes a day index, since indices refer to m_DayIcons. Button presses and finished
 * animations reach the listener as EventArg values, and only ButtonDayPressed carries a day index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャンペーンログインボーナスの報酬一覧(カタログ) ビュー.
/// 日ごとのアイコンにスタンプを押していき、最終日は特別なアイコンで表示する.
/// </summary>
public class UI_CampaignLoginBonusViewCatalog : UI_CampaignLoginBonusViewBase
{
	/// <summary>
	/// カタログ ビューのイベント.
	/// </summary>
	public class EventArg : IViewEventArgs
	{
		public enum EventType
		{
			StampAnimationEnd,
			LastDayEffectEnd,
			ButtonDayPressed,
			ButtonLastDayPressed,
			ButtonOkPressed,
		}

		public EventType eventType;
		/// <summary>日のインデックス (ButtonDayPressed のとき).</summary>
		public int index;

		/// <summary>
		/// index defaults to -1 for events that are not about a single day.
		/// </summary>
		public EventArg(EventType type, int index = -1)
		{
			this.eventType = type;
			this.index = index;
		}
	}

	/// <summary>日ごとのアイコンのオリジナル.</summary>
	private const string NODE_PATH_DAY_ICON_ORIGIN = "DayIconRoot/DayIcon";
	/// <summary>最終日のアイコン.</summary>
	private const string NODE_PATH_LAST_DAY_ICON = "LastDayIcon";
	/// <summary>最終日のボタンのテクスチャ.</summary>
	private const string NODE_PATH_LAST_DAY_BUTTON_TEXTURE = "LastDayIcon/TextureButton";
	/// <summary>OKボタン.</summary>
	private const string NODE_PATH_BUTTON_OK = "ButtonOK";

	/// <summary>アイコン内: 報酬テクスチャ.</summary>
	private const string NODE_PATH_ICON_REWARD = "TextureReward";
	/// <summary>アイコン内: スタンプテクスチャ.</summary>
	private const string NODE_PATH_ICON_STAMP = "TextureStamp";
	/// <summary>アイコン内: 日付ラベル.</summary>
	private const string NODE_PATH_ICON_CAPTION = "LabelCaption";
	/// <summary>アイコン内: 目玉報酬の印.</summary>
	private const string NODE_PATH_ICON_PRIME = "Prime";

	/// <summary>スタンプを押す時間(秒).</summary>
	private const float STAMP_TIME = 0.3f;
	/// <summary>スタンプを押す前の大きさ.</summary>
	private const float STAMP_SCALE_FROM = 2.5f;
	/// <summary>エフェクトを見せる時間(秒).</summary>
	private const float EFFECT_TIME = 1.5f;

	/// <summary>日ごとのアイコンの元オブジェクト.</summary>
	[SerializeField]
	private GameObject m_DayIconOrigin;
	/// <summary>最終日のアイコン.</summary>
	[SerializeField]
	private GameObject m_LastDayIcon;
	/// <summary>最終日のボタンのテクスチャ.</summary>
	[SerializeField]
	private UITexture m_LastDayButtonTexture;
	/// <summary>OKボタン.</summary>
	[SerializeField]
	private GameObject m_ButtonOk;

	/// <summary>日ごとのアイコン.</summary>
	private List<GameObject> m_DayIcons = new List<GameObject>();
	/// <summary>演出中のエフェクト.</summary>
	private EffectController m_Effect;

	/// <summary>アイコンを並べる列数上限.</summary>
	public int IconColumnMax { private get; set; }

	/// <summary>
	/// 静的なプロパティ・数が変わらないものを初期化します.
	/// </summary>
	public void Build()
	{
		Transform t = transform;
		m_DayIconOrigin = t.Find(NODE_PATH_DAY_ICON_ORIGIN).gameObject;
		m_LastDayIcon = t.Find(NODE_PATH_LAST_DAY_ICON).gameObject;
		m_LastDayButtonTexture = t.Find(NODE_PATH_LAST_DAY_BUTTON_TEXTURE).GetComponent<UITexture>();
		m_ButtonOk = t.Find(NODE_PATH_BUTTON_OK).gameObject;
	}

	/// <summary>
	/// 日ごとのアイコンを作り、列数上限で折り返して並べます.
	/// </summary>
	/// <param name="count">アイコン数(最終日を除く).</param>
	/// <param name="stampAssetPath">スタンプテクスチャのパス(読み込み済み).</param>
	public void CreateIcons(int count, string stampAssetPath)
	{
		Texture2D stampTex = Singleton<ResourceManager>.I.Load<Texture2D>(stampAssetPath);
		Transform parent = m_DayIconOrigin.transform.parent;
		UIWidget widget = m_DayIconOrigin.GetComponent<UIWidget>();
		Vector3 one = new Vector3(widget.width, 0f, 0f);
		Vector3 row = new Vector3(0f, -widget.height, 0f);
		Vector3 origin = m_DayIconOrigin.transform.localPosition;
		// IconColumnMax is clamped to at least 1, so an unset value of 0 cannot cause a division
		// by zero below.
		int columnMax = Mathf.Max(1, IconColumnMax);

		// The list is rebuilt so that m_DayIcons[i] holds day i, with the template itself becoming
		// day 0.
		m_DayIcons.Clear();
		for (int i = 0; i < count; i++)
		{
			GameObject icon;
			if (i == 0)
			{
				icon = m_DayIconOrigin;
			}
			else
			{
				icon = Instantiate(m_DayIconOrigin) as GameObject;
				icon.transform.SetParent(parent, false);
				icon.transform.localScale = Vector3.one;
			}
			// Icons fill each row left to right and then wrap. With columnMax 4, i = 5 lands in
			// column 1 of row 1, one width to the right of and one height below the template.
			icon.transform.localPosition = origin + one * (i % columnMax) + row * (i / columnMax);

			UITexture stamp = icon.transform.Find(NODE_PATH_ICON_STAMP).GetComponent<UITexture>();
			stamp.mainTexture = stampTex;
			// Stamps start hidden; UpdateDayIcon or the stamp animation shows them.
			stamp.gameObject.SetActive(false);

			m_DayIcons.Add(icon);
		}
		// With a count of 0 the template is hidden rather than used as a day.
		m_DayIconOrigin.SetActive(count > 0);
	}

	/// <summary>
	/// 日ごとのアイコンを更新します.
	/// </summary>
	/// <param name="index">日のインデックス.</param>
	/// <param name="caption">日付の文言.</param>
	/// <param name="isStamped">受け取り済み(スタンプを表示)か.</param>
	/// <param name="reward">表示する報酬.</param>
	/// <param name="isPrime">目玉報酬か.</param>
	public void UpdateDayIcon(int index, string caption, bool isStamped, DailyBonusModel.CampaignLoginBonus.Param reward, bool isPrime)
	{
		// index must lie within the icons made by CreateIcons, or the list indexer throws.
		Transform icon = m_DayIcons[index].transform;
		icon.Find(NODE_PATH_ICON_CAPTION).GetComponent<UILabel>().text = caption;
		SetRewardTexture(icon, reward);
		icon.Find(NODE_PATH_ICON_STAMP).gameObject.SetActive(isStamped);
		icon.Find(NODE_PATH_ICON_PRIME).gameObject.SetActive(isPrime);
	}

	/// <summary>
	/// 最終日のアイコンを更新します.
	/// </summary>
	public void UpdateLastDayIcon(string caption, DailyBonusModel.CampaignLoginBonus.Param[] rewards)
	{
		Transform icon = m_LastDayIcon.transform;
		icon.Find(NODE_PATH_ICON_CAPTION).GetComponent<UILabel>().text = caption;
		// Only the first reward's texture is shown. An empty array leaves the previous texture in
		// place.
		if (rewards.Length > 0)
		{
			SetRewardTexture(icon, rewards[0]);
		}
	}

	/// <summary>
	/// 最終日のボタンを指定のテクスチャにします.
	/// </summary>
	public void UpdateLastDayButton(Texture2D texture)
	{
		m_LastDayButtonTexture.mainTexture = texture;
	}

	/// <summary>
	/// OKボタンの表示を切り替えます.
	/// </summary>
	public void SetOKButtonVisible(bool visible)
	{
		m_ButtonOk.SetActive(visible);
	}

	/// <summary>
	/// 本日のアイコンにスタンプを押す演出を再生します. 終わると StampAnimationEnd を通知.
	/// </summary>
	public void PlayStampAnimation(int index, int effectId, string seName)
	{
		// Runs as a coroutine on this component, so the end event arrives frames later, after the
		// stamp and the effect wait.
		StartCoroutine(ProcessStampAnimation(m_DayIcons[index].transform, effectId, seName));
	}

	/// <summary>
	/// 最終日のアイコンにエフェクトを再生します. 終わると LastDayEffectEnd を通知.
	/// </summary>
	public void PlayLastDayEffect(int effectId, string seName)
	{
		StartCoroutine(ProcessLastDayEffect(effectId, seName));
	}

	private IEnumerator ProcessStampAnimation(Transform icon, int effectId, string seName)
	{
		Transform stamp = icon.Find(NODE_PATH_ICON_STAMP);
		stamp.gameObject.SetActive(true);

		// 大きい所から押し付ける.
		float time = 0f;
		while (time < STAMP_TIME)
		{
			// The scale shrinks linearly from 2.5 to 1 over STAMP_TIME; at 0.15 s it is 1.75.
			float scale = Mathf.Lerp(STAMP_SCALE_FROM, 1f, time / STAMP_TIME);
			stamp.localScale = new Vector3(scale, scale, 1f);
			time += Time.deltaTime;
			yield return null;
		}
		// The loop exits on its last frame with a scale still above 1, so the scale is set to
		// exactly 1 here.
		stamp.localScale = Vector3.one;

		// The effect wait adds EFFECT_TIME, so StampAnimationEnd fires about 1.8 s after the call.
		yield return StartCoroutine(ProcessEffect(icon, effectId, seName));

		RaiseEvent(new EventArg(EventArg.EventType.StampAnimationEnd));
	}

	private IEnumerator ProcessLastDayEffect(int effectId, string seName)
	{
		yield return StartCoroutine(ProcessEffect(m_LastDayIcon.transform, effectId, seName));

		RaiseEvent(new EventArg(EventArg.EventType.LastDayEffectEnd));
	}

	private IEnumerator ProcessEffect(Transform parent, int effectId, string seName)
	{
		// Only one effect is kept at a time: any earlier one is destroyed first. This one stays
		// attached to parent after the wait, until the next ProcessEffect or OnDestroy removes it.
		DestroyEffect();
		m_Effect = Singleton<EffectManager>.I.Create(effectId);
		m_Effect.Parent = parent;

		Singleton<SoundManager>.I.PlaySplitSE(seName, false, 0f, false, false, -1f);

		yield return new WaitForSeconds(EFFECT_TIME);
	}

	private void SetRewardTexture(Transform icon, DailyBonusModel.CampaignLoginBonus.Param reward)
	{
		string path = UI_CampaignLoginBonusUtil.GetRewardTextureName(reward);
		icon.Find(NODE_PATH_ICON_REWARD).GetComponent<UITexture>().mainTexture = Singleton<ResourceManager>.I.Load(path) as Texture2D;
	}

	private void DestroyEffect()
	{
		// Skipped when the EffectManager singleton is no longer valid; the field is cleared either
		// way.
		if (m_Effect != null && Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(m_Effect, false);
		}
		m_Effect = null;
	}

	/// <summary>
	/// 日ごとのアイコンを押したときのハンドラです.
	/// </summary>
	private void OnButtonDay(GameObject go)
	{
		// 押されたボタンを含むアイコンを探す
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			// Walks from the pressed object up through its parents until one of them is a day icon
			// root. If none is, the press is ignored and no sound plays.
			int index = m_DayIcons.IndexOf(t.gameObject);
			if (index >= 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);
				RaiseEvent(new EventArg(EventArg.EventType.ButtonDayPressed, index));
				return;
			}
		}
	}

	/// <summary>
	/// 最終日のアイコンを押したときのハンドラです.
	/// </summary>
	private void OnButtonLastDay(GameObject go)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);
		RaiseEvent(new EventArg(EventArg.EventType.ButtonLastDayPressed));
	}

	/// <summary>
	/// OKボタンを押したときのハンドラです.
	/// </summary>
	private void OnButtonOk(GameObject go)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);
		RaiseEvent(new EventArg(EventArg.EventType.ButtonOkPressed));
	}

	private void OnDestroy()
	{
		// Removes any effect still attached to an icon when the view goes away.
		DestroyEffect();
	}
}
