/*
 * Shows a reward confirmation: a town mission dialog for one reward, plus a scrolling grid of
 * every line reward. The first Open picks the line reward to show from lineCurrentNum. The second
 * Open shows the sheet-clear reward and hides the dialog root. Both then call Apply to fill the
 * grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_EventBingoMissionConfirm : MonoBehaviour 
{
	[SerializeField] UIGrid m_itemRoot = null;
	[SerializeField] Transform m_DialogRoot = null;
	[SerializeField] UIScrollView m_scrollView = null;

	List<UI_EventBingoMissionConfirmItem> m_itemList = new List<UI_EventBingoMissionConfirmItem>();

	public void Open(List<BingoInfoModel.LineRewardInfo> lineMissions, int lineCurrentNum, bool isMonsterBingo, Action onClose)
	{
		var confirmDialog = UI_Util.CreateUI<UI_TownMissionConfirm>(transform);

		Action confirmClose = delegate() {
			Util.SafeInvoke(onClose);
		};

		confirmDialog.SetActiveDialogObject(false);

		BingoInfoModel.LineRewardInfo lineReward = null;
		// Past the end the last reward is used: with 3 rewards and lineCurrentNum 3 or more, that
		// is index 2. The list must not be empty.
		if (lineMissions.Count <= lineCurrentNum) {
			lineReward = lineMissions[lineMissions.Count - 1];
		}
		else {
			lineReward = lineMissions[lineCurrentNum];
		}

		confirmDialog.Open(lineReward.mission, confirmClose);
		m_DialogRoot.gameObject.TrySetActive(true);
		// Moves the dialog root to the position the confirm dialog reports for its dialog object.
		m_DialogRoot.localPosition = confirmDialog.GetDialogObjectPostion();

		Apply(lineMissions, lineCurrentNum, isMonsterBingo);
	}

	public void Open(TownMissionModel.Param sheetReward, List<BingoInfoModel.LineRewardInfo> lineMissions, int lineCurrentNum, Action onClose)
	{
		var confirmDialog = UI_Util.CreateUI<UI_TownMissionConfirm>(transform);

		Action confirmClose = delegate() {
			Util.SafeInvoke(onClose);
		};

		confirmDialog.SetActiveDialogObject(false);

		confirmDialog.Open(sheetReward, confirmClose);
		m_DialogRoot.gameObject.TrySetActive(false);

		Apply(lineMissions, lineCurrentNum, false);
	}

	/// <summary>
	/// 報酬情報を適用させる
	/// </summary>
	public void Apply(List<BingoInfoModel.LineRewardInfo> missions, int lineCurrentNum, bool isMonsterBingo = false)
	{
		// Rows are rotated so the list starts at lineCurrentNum: with 5 rewards and lineCurrentNum
		// 2, the order is 2, 3, 4, 0, 1. lineCurrentNum must lie between 0 and missions.Count.
		int splitPoint = lineCurrentNum;
		for (int i=splitPoint; i<missions.Count; i++) {
			UI_EventBingoMissionConfirmItem _item = CreateItem(isMonsterBingo);
			_item.Apply(missions[i], lineCurrentNum);
		}

		for (int i = 0; i < splitPoint; i++) {
			UI_EventBingoMissionConfirmItem _item = CreateItem(isMonsterBingo);
			_item.Apply(missions[i], lineCurrentNum);
		}

		// Lays out the grid once all rows exist.
		m_itemRoot.Reposition();
	}

	private UI_EventBingoMissionConfirmItem CreateItem(bool isMonsterBingo)
	{
		UI_EventBingoMissionConfirmItem item = null;
		if (isMonsterBingo) {
			// The monster row is stored as a UI_EventBingoMissionConfirmItem, so it derives from
			// that type and shares its Apply.
			item = UI_Util.CreateUI<UI_MonsterBingoMissionConfirmItem>(m_itemRoot.transform);
		}
		else {
			item = UI_Util.CreateUI<UI_EventBingoMissionConfirmItem>(m_itemRoot.transform);
		}
		m_itemList.Add(item);
		return item;
	}
}
