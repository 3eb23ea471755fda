/*
 * Overrides item creation from UI_InfiniteReachRewardTab for the summon battle layout. Rewards
 * whose getFirstReward is 0 are put first and the rest after. One row prefab is then placed for
 * each entry on the requested page, stacked down a single column 150 units apart.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_SummonBattleReachRewardTab : UI_InfiniteReachRewardTab
{
	protected static readonly float SummonBattleRowOffset = 450f;

	protected override void CreateItems (int page)
	{
		this.ClearList();

		var scrollList = m_PanelItemList;
		Util.ClearPanelScroll(scrollList, Vector3.zero);

		float ofsX = -(MaxColumnNum * ColumnOffset / 2f);
		if (MaxColumnNum % 2 == 0) { ofsX += ColumnOffset / 2f; }
		// The first row sits 90 below (panel height / 2 - 225); for a height of 600 that gives 300
		// - 225 - 90 = -15.
		float ofsY = m_PanelItemList.height / 2f - SummonBattleRowOffset / 2f;
		ofsY -= 90f; // タブの下になり、見えないときがあってのオフセットずらし

		// 到達済は一番下へ
		var floorRewards = new List<InfiniteTopModel.InfiniteFloorRewardInfo>();
		// Two passes act as a stable split: each group keeps its original order, with the nonzero
		// group after the zero group.
		for (int i = 0; i < m_FloorRewards.Count; i++) {
			if (m_FloorRewards[i].getFirstReward == 0) { floorRewards.Add(m_FloorRewards[i]); }
		}
		for (int i = 0; i < m_FloorRewards.Count; i++) {
			if (m_FloorRewards[i].getFirstReward != 0) { floorRewards.Add(m_FloorRewards[i]); }
		}

		// Paging is applied after the reorder, so the last pages hold the entries whose
		// getFirstReward is nonzero.
		var items = GetPageItems(page, floorRewards);
		foreach (var info in items)
		{
			var itemObj = Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_SummonBattleFloorRewardItem")) as GameObject;
			itemObj.transform.parent = scrollList.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0,ofsY,0);

			var item = itemObj.GetComponent<UI_InfiniteFloorRewardItem>();
			item.Setup(info);
			m_RewardItemList.Add(item);

			ofsY -= 150f; // バトカの報酬表示は150間隔になっている
		}
		// The scroll panel is moved to a fixed y of 38 once all rows are placed.
		scrollList.transform.localPosition = new Vector3(0f, 38, 0f);
	}
}
