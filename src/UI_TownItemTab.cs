/*
 * Town item tab that lists only town-category items and splits each item with expiry dates into
 * one entry per date. Open disables the scroll collider when the list fits in two rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;


/*
 * タウンで使うアイテムのリストです
 * */
public class UI_TownItemTab : UI_ItemTab {
	
	protected const int VISIBLE_ROW_NUM = 2;
	[SerializeField]
	private UnityEngine.BoxCollider m_scrollViewCollider;
	private readonly Vector3 ITEM_POS_OFFSET = new Vector3(-225.0f, 220.0f, 0);
	
	public override void Open(List<ItemModel.Param> items)
	{
		base.Open(items);
		// Rows are rounded up: 7 items in 4 columns give 2 rows, so scrolling is turned off, while
		// 9 items give 3 rows.
		int row = Mathf.CeilToInt((float)GetMaxTargetItemCount() / GetColNum());
		if(row <= VISIBLE_ROW_NUM)
		{
			m_scrollViewCollider.enabled = false;
		}
	}

	/// <summary>
	/// 期限付きアイテム用に要素を増やす
	/// </summary>
	protected override List<ItemModel.Param> getDisplayItems()
	{
		List<ItemModel.Param> res = m_Items.Where(w=>w.CategoryGroup_ == ItemModel.Param.CategoryGroup.TownItem && !w.HasExpireDate()).ToList();
		List<ItemModel.Param> expireItems = m_Items.Where(w=>w.CategoryGroup_ == ItemModel.Param.CategoryGroup.TownItem && w.HasExpireDate()).ToList();
		if( 0 < expireItems.Count)
		{
			// Each date becomes its own cloned entry carrying that date's text and count, appended
			// after all the items without expiry.
			for(int i=0; i<expireItems.Count; i++)
			{
				ItemModel.Param info = expireItems[i];
				for(int j=0; j<info.dateInfoList.Count; j++)
				{
					ItemModel.Param.ExpireDateInfo date = info.dateInfoList[j];
					ItemModel.Param param = new ItemModel.Param();
					param.clone(info);
					param.text = date.text;
					param.dateInfoList.Add(date);
					param.num = date.num;
					res.Add(param);
				}
			}
		}
		return res;
	}
	
	protected int GetMaxTargetItemCount()
	{
		// Builds the full list again on every call.
		return getDisplayItems().Count;
	}	
	
	public override Vector3 GetItemPosOffset()
	{
		return ITEM_POS_OFFSET;
	}	

}
