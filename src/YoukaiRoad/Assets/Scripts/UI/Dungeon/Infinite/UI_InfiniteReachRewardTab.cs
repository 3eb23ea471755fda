/*
 * Lists the floors that carry a first-clear reward as a paged column of reward rows, 12 rows per
 * page. Open keeps only floors with at least one first reward, works out the page count and asks
 * the paging base for page 0. CreateItems rebuilds the rows for a page by destroying the previous
 * ones, putting unclaimed floors (getFirstReward == 0) ahead of claimed ones, slicing out the page
 * and spawning one prefab row per floor. m_FloorRewards is filled by Open and read by every later
 * page build.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InfiniteReachRewardTab : UI_InfinitePagingTabBase {
	[SerializeField]
	protected UIPanel m_PanelItemList;
	private InfiniteTopModel.InfiniteRewardInfo m_RewardInfo;

	/// <summary>
	/// Rows built for the page currently shown; ClearList destroys them before the next page is
	/// built.
	/// </summary>
	protected List<UI_InfiniteFloorRewardItem> m_RewardItemList = new List<UI_InfiniteFloorRewardItem>();
	/// <summary>
	/// Floors that have at least one first reward, in the order the model gives them.
	/// </summary>
	protected List<InfiniteTopModel.InfiniteFloorRewardInfo> m_FloorRewards = new List<InfiniteTopModel.InfiniteFloorRewardInfo>();
	protected readonly int MaxColumnNum = 6;
	protected readonly float RowOffset = 140f;
	protected readonly float ColumnOffset = 85f;
	private readonly int OnePageMax = 12;

	public void Open(InfiniteTopModel.Param param)
	{
		m_RewardInfo = param.rewardStatus;
		for (int i=0; i<m_RewardInfo.floorRewards.Count; i++) {
			if (m_RewardInfo.floorRewards[i].firstRewards.Count <= 0){
				continue;
			}
			m_FloorRewards.Add(m_RewardInfo.floorRewards[i]);
		}
		// Ceiling division: 25 floors gives 25 % 12 = 1, so 2 + 1 = 3 pages; 24 floors gives
		// exactly 2; no floors gives 0.
		m_PageNum = ((m_FloorRewards.Count % OnePageMax) <= 0) ? m_FloorRewards.Count / OnePageMax : (m_FloorRewards.Count / OnePageMax) + 1;
		ChangePage(0);
	}
	
	protected override void CreateItems(int page)
	{
		ClearList();
		Util.ClearPanelScroll(m_PanelItemList);
		float baseX = -(MaxColumnNum * ColumnOffset / 2);
		if (MaxColumnNum % 2 == 0) {
			baseX += ColumnOffset / 2;
		}
		// The first row sits below the panel's top edge by half a row (70) plus 90. Each later row
		// sits 150 lower.
		float baseY = (m_PanelItemList.height / 2) - (RowOffset / 2);
		baseY -= 90;
		// Unclaimed floors come first and claimed floors follow, each group in its original order,
		// so paging works on this sorted list.
		List<InfiniteTopModel.InfiniteFloorRewardInfo> floorList = new List<InfiniteTopModel.InfiniteFloorRewardInfo>();
		for (int i=0; i<m_FloorRewards.Count; i++){
			if (m_FloorRewards[i].getFirstReward == 0){
				floorList.Add(m_FloorRewards[i]);
			}
		}
		for (int j=0; j<m_FloorRewards.Count; j++){
			if (m_FloorRewards[j].getFirstReward != 0){
				floorList.Add(m_FloorRewards[j]);
			}
		}
		List<InfiniteTopModel.InfiniteFloorRewardInfo> pageItems = GetPageItems(page, floorList);
		foreach (InfiniteTopModel.InfiniteFloorRewardInfo info in pageItems) {
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteFloorRewardItem")) as GameObject;
			obj.transform.parent = m_PanelItemList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0, baseY, 0);
			UI_InfiniteFloorRewardItem item = obj.GetComponent<UI_InfiniteFloorRewardItem>();
			item.Setup(info);
			m_RewardItemList.Add(item);
			baseY -= 150;
		}

		m_PanelItemList.transform.localPosition = new Vector3(0, 38, 0);
	}

	protected List<InfiniteTopModel.InfiniteFloorRewardInfo> GetPageItems(int page, List<InfiniteTopModel.InfiniteFloorRewardInfo> list)
	{
		List<InfiniteTopModel.InfiniteFloorRewardInfo> pageItems = new List<InfiniteTopModel.InfiniteFloorRewardInfo>();

		// Page p covers indices p*12 to p*12+11. For page 1 that is 12 to 23, and the loop stops
		// early when the list is shorter, so the last page can be partial.
		for(var i = page * OnePageMax; i < page * OnePageMax + OnePageMax; i++)
		{
			if (list.Count <= i)
				break;

			pageItems.Add(list[i]);
		}

		return pageItems;
	}

	protected void ClearList()
	{
		foreach (UI_InfiniteFloorRewardItem item in m_RewardItemList) {
			Destroy(item.gameObject);	
		}
		m_RewardItemList.Clear();
	}

	private void CreateRewrdList()
	{
	}

	/// <summary>
	/// Returns the first floor whose current is 1. If no floor is marked, it falls back to index 0,
	/// so floorRewards must not be empty.
	/// </summary>
	private InfiniteTopModel.InfiniteFloorRewardInfo GetFloorPageInfo()
	{
		int index = 0;
		for (int i=0; i<m_RewardInfo.floorRewards.Count; i++) {
			if (m_RewardInfo.floorRewards[i].current == 1){
				index = i;
				break;
			}
		}
		return m_RewardInfo.floorRewards[index];
	}
}
