/*
 * Shows a dialog listing bingo rewards that slides in from the right. Open sorts a copy of the
 * line rewards by lineNum and lists count entries starting at start. OpenComplete wraps one sheet
 * reward in a LineRewardInfo, sets the title and description, and marks the row as complete. Both
 * store onClose, which the button calls. Rows are appended on each open and are not cleared here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_MonsterBingoMissionAchieveReward : MonoBehaviour {

	[SerializeField]
	private Transform		m_DialogRoot;
	[SerializeField]
	private UIGrid			m_ItemRoot;
	[SerializeField]
	private UILabel			m_TitleLabel;
	[SerializeField]
	private UILabel			m_DescriptionLabel;

	private List<UI_MonsterBingoMissionAchieveRewardItem> m_ItemList = 
		new List<UI_MonsterBingoMissionAchieveRewardItem>();
	private Action			m_OnClose;

	public void Open(List<BingoInfoModel.LineRewardInfo> rewardList, int start, int count, Action onClose)
	{
		m_OnClose = onClose;
		m_DialogRoot.gameObject.TrySetActive(true);

		// Sorting a copy leaves the caller's list order unchanged.
		var list = new List<BingoInfoModel.LineRewardInfo>(rewardList);
		list.Sort((x, y) => x.lineNum - y.lineNum);
		Apply(list, start, count);
	}

	public void OpenComplete(TownMissionModel.Param reward, Action onClose)
	{
		m_OnClose = onClose;
		m_DialogRoot.gameObject.TrySetActive(true);
		BingoInfoModel.LineRewardInfo info = new BingoInfoModel.LineRewardInfo();
		info.mission = reward;
		Apply(info);
	}

	private void Apply(List<BingoInfoModel.LineRewardInfo> missions, int start, int count)
	{
		// Shows sorted entries start through start+count-1; for example, start 2 and count 3 show
		// entries 2, 3 and 4.
		for (int i = 0; i < count; i++)
		{
			var item = this.CreateItem();

			item.Apply(missions[start + i], false);
		}
		m_ItemRoot.Reposition();
		this.SlideIn();
	}

	private void Apply(BingoInfoModel.LineRewardInfo reward)
	{
		m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_REWARD_TITLE);
		m_DescriptionLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BINGO_REWARD_DESCRIPTION);

		var item = this.CreateItem();

		item.Apply(reward, true);
		this.SlideIn();
	}

	private void SlideIn()
	{
		Vector3 pos = m_DialogRoot.transform.localPosition;
		// Moves the dialog 800 units right of its resting local position, then tweens it back over
		// 0.5 s.
		m_DialogRoot.transform.localPosition = pos + Vector3.right * 800;

		iTween.MoveTo(m_DialogRoot.gameObject, iTween.Hash(
			"position", pos,
			"islocal", true,
			"time", 0.5f
		));
	}

	private UI_MonsterBingoMissionAchieveRewardItem CreateItem()
	{
		var item = UI_Util.CreateUI<UI_MonsterBingoMissionAchieveRewardItem>(m_ItemRoot.transform);

		this.m_ItemList.Add(item);

		return item;
	}

	private void OnClose()
	{
		m_OnClose.SafeInvoke();
	}

	private void OnButton()
	{
		this.OnClose();
	}
}
