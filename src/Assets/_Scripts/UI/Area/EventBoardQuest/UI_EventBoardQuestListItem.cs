/*
 * A quest list row for event-board quests that builds on the shared quest list item. Open fills
 * the labels, ticket cost and new/clear backgrounds, then stores the quest's board type and expiry
 * time. SetupQuestType uses the stored type to pick which mark sprites show. ChangeViewMode
 * switches between the name view and the reward view, and it hides every type mark outside the
 * name view. SetupRewardItem places an icon for each item reward. Update redraws the remaining
 * time every frame, but only for SPECIAL quests, and it measures against server time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_EventBoardQuestListItem : UI_QuestListItem
{
	/// <summary>
	/// 募集クエストマーク
	/// </summary>
	[SerializeField] protected UISprite offerQuestMark;

	/// <summary>
	/// 限定クエストマーク
	/// </summary>
	[SerializeField] protected UISprite specialQuestMark;

	/// <summary>
	/// レベルアップクエストマーク
	/// </summary>
	[SerializeField] protected UISprite levelupQuestMark;

	/// <summary>
	/// 限定クエストのマーク
	/// </summary>
	[SerializeField] protected UISprite specialOfferQuestNotify;

	/// <summary>
	/// レベルアップの残り回数
	/// </summary>
	[SerializeField] protected UISprite levelupQuestNotify;

	/// <summary>
	/// 限定クエストの残り時間
	/// </summary>
	[SerializeField] protected UILabel specialOfferQuestRestTime;

	/// <summary>
	/// 必要チケット数
	/// </summary>
	[SerializeField] protected UILabel needTicketNum;

	/// <summary>
	/// 報酬情報
	/// </summary>
	[SerializeField] protected GameObject rewardInfo;

	/// <summary>
	/// 報酬アイコンのルート
	/// </summary>
	[SerializeField] protected Transform rewardIconRoot;

	/// <summary>
	/// 必要チケット数(外部公開)
	/// </summary>
	public string NeedTicketNumText { set { needTicketNum.text = value; } }

	/// <summary>
	/// クエストの募集タイプを保持しておく
	/// </summary>
	QuestModel.Param.EventBoardType eventBoardType;

	/// <summary>
	/// クエストの終了時間を保持しておく
	/// </summary>
	DateTime specialOfferQuestEndTime;

	/// <summary>
	/// 表示モードで表示切替
	/// </summary>
	public override void ChangeViewMode(ViewMode mode)
	{
		// Only Name mode shows the name and main-mission pages, and only SubMission mode shows the
		// reward info. Any other mode hides all three.
		m_CurrentViewMode = mode;
		m_PageName.gameObject.SetActive(mode == ViewMode.Name);
		m_PageMainMissionDetail.gameObject.SetActive(mode == ViewMode.Name);
		rewardInfo.SetActive(mode == ViewMode.SubMission);

		// 表示するクエストの種類を設定
		SetupQuestType(mode != ViewMode.Name ? QuestModel.Param.EventBoardType.ILLEGAL : this.eventBoardType);
	}

	/// <summary>
	/// クエストの種類を設定
	/// </summary>
	private void SetupQuestType(QuestModel.Param.EventBoardType type)
	{
		// All five sprites are hidden first, so a type change leaves no earlier mark visible.
		// ILLEGAL, or any type not handled in the switch, ends with nothing shown.
		offerQuestMark.gameObject.SetActive(false);
		specialQuestMark.gameObject.SetActive(false);
		levelupQuestMark.gameObject.SetActive(false);
		levelupQuestNotify.gameObject.SetActive(false);
		specialOfferQuestNotify.gameObject.SetActive(false);
		switch (type)
		{
			// NORMAL shows only the offer mark, with no notify sprite.
			case QuestModel.Param.EventBoardType.NORMAL:
				offerQuestMark.gameObject.SetActive(true);
				break;
			case QuestModel.Param.EventBoardType.GATE:
				levelupQuestMark.gameObject.SetActive(true);
				levelupQuestNotify.gameObject.SetActive(true);
				break;
			case QuestModel.Param.EventBoardType.SPECIAL:
				specialQuestMark.gameObject.SetActive(true);	// 限定クエスト
				specialOfferQuestNotify.gameObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// 報酬アイテムをセットする
	/// </summary>
	public override void SetupRewardItem(List<Reward> rewardItems)
	{
		// i counts only the item icons actually placed, so skipped rewards leave no gap. The x
		// position is -250 + 90*i, so the third item (i = 2) lands at x = -70.
		int i = 0;
		foreach (Reward r in rewardItems)
		{
			// Any reward whose type is not Item gets no icon here.
			if (r.type != Refer.ItemType.Item)
			{
				continue;
			}

			// Nothing already under rewardIconRoot is removed, so each call adds its icons next to
			// any existing ones.
			GameObject droptPrefab = Instantiate(Resources.Load("UI/Prefabs/Area/EventBoardQuest/UI_EventBoardQuestDropItem")) as GameObject;
			droptPrefab.transform.parent = rewardIconRoot;
			droptPrefab.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
			droptPrefab.transform.localPosition = Vector3.left * 250 + Vector3.right * 90 * i;

			// Without the component, the icon stays blank. It is still parented, and i still
			// advances.
			UI_EventBoardQuestDropItem iconDrop = droptPrefab.GetComponent<UI_EventBoardQuestDropItem>();
			if (iconDrop != null) {
				iconDrop.SetItemIcon(r.id);
			}

			i++;
		}
	}

	/// <summary>
	/// 期限付きクエストの残り時間を更新
	/// </summary>
	private void UpdateSpecialQuestRestTime()
	{
		// This runs every frame from Update. For non-SPECIAL quests the label keeps the empty text
		// set in Open.
		if (this.eventBoardType != QuestModel.Param.EventBoardType.SPECIAL)
		{
			return;
		}
		// Remaining time is the stored expiry minus the server time in ticks, so the device clock
		// does not affect it.
		var diff = new TimeSpan(this.specialOfferQuestEndTime.Ticks - GlobalDataManager.I.GetServerTime().Ticks);
		// An expired or exactly-due quest shows a zero-seconds text instead of a negative value.
		if (diff.Ticks <= 0)
		{
			this.specialOfferQuestRestTime.text = MessageManager.I.GetMessage(Message.Common_msg.ANOTHER) + 0.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_SECOND);
			return;
		}
		// 「あと」
		this.specialOfferQuestRestTime.text = MessageManager.I.GetMessage(Message.Common_msg.ANOTHER);
		// Only the largest nonzero unit picks the format. For example, 1 day 5 hours shows days
		// only, 2 h 30 m shows hours and minutes, and 45 s shows seconds only.
		if (0 < diff.Days)
		{
			// 「日」
			this.specialOfferQuestRestTime.text += diff.Days.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_DAY);
		}
		else if (0 < diff.Hours)
		{
			// 「時間」「分」
			this.specialOfferQuestRestTime.text += diff.Hours.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_HOUR);
			this.specialOfferQuestRestTime.text += diff.Minutes.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_MINUTE);
		}
		else if (0 < diff.Minutes)
		{
			// 「分」「秒」
			this.specialOfferQuestRestTime.text += diff.Minutes.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_MINUTE);
			this.specialOfferQuestRestTime.text += diff.Seconds.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_SECOND);
		}
		else
		{
			// 「秒」
			this.specialOfferQuestRestTime.text += diff.Seconds.ToString() + MessageManager.I.GetMessage(Message.Common_msg.TIME_SECOND);
		}
	}

	/// <summary>
	/// クエスト開始
	/// </summary>
	public override void Open(QuestModel.Param quest, string questCode, Action<UI_QuestListItem> onButton = null)
	{
		// Quest, code and callback are stored in base-class fields so other members of the class
		// can read them after Open.
		m_Quest = quest;
		m_QuestCode = questCode;
		m_OnButton = onButton;

		// クエストを押せるかどうか
		m_ButtonBG.GetComponent<Collider>().enabled = m_ButtonBG.isEnabled = m_OnButton != null;

		// クエスト名
		m_LabelName.text = quest.name;

		// クエストをクリアするためのメイン条件
		m_LabelMainMission.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);

		// 期限付きクエストの残り時間
		this.specialOfferQuestRestTime.text = string.Empty;

		// 必要チケット数
		needTicketNum.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.EVENT_BOARD_QUEST_NEED_TICKET_NUM), quest.needEventMoney);

		// 鍵付きクエストの策を初期化
		base.SetLockedQuest(false);

		// 新規アイコンチェック
		m_IsNew = quest.QuestStatus == QuestModel.Param.Status.New;
		// The quest is recorded in save data as displayed. The New background still shows this
		// time, because m_IsNew was already computed.
		if (m_IsNew)
		{
			GlobalDataManager.I.m_CommonSaveData.AddUserDidDispNewQuestList(quest);
		}
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		// The two clear backgrounds come from separate flags, so each is shown or hidden on its
		// own.
		m_SpriteClearBG.gameObject.SetActive(quest.IsClearedComplete);
		m_SpriteClearQuestionBG.gameObject.SetActive(quest.IsClearedHalfway);

		NewAnimation();

		// クエスト情報を更新
		eventBoardType = quest.EventBoardQuestType;
		// Any non-NORMAL type swaps the background sprite. NORMAL does not reset it, so a reused
		// row keeps the special background.
		if (eventBoardType != QuestModel.Param.EventBoardType.NORMAL)
		{
			// かぶるといやなのでボードタイプが違えば背景じたいかえる
			m_SpriteBG.SetSprite("pl_quest_speciak");
		}
		// The expiry and type must be stored here, because SetupQuestType and the per-frame Update
		// both read these fields.
		specialOfferQuestEndTime = quest.ExpiredAt;
		this.SetupQuestType(eventBoardType);
	}

	/// <summary>
	/// クエストの残り時間を更新する
	/// </summary>
	private void Update()
	{
		// Redraws the countdown every frame, so the seconds stay current while the row is active.
		this.UpdateSpecialQuestRestTime();
	}
}
