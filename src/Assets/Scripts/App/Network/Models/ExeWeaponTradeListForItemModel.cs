/*
 * Request and response shapes for trading items for a weapon at URL. SendParam.Create flattens the
 * required items into two parallel lists in which ids and counts share an index. Param receives
 * items, the traded weapon and a weapon list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// アイテムで武器と交換
public class ExeWeaponTradeListForItemModel : BaseModel
{
	public static string URL = "ajax/deck/exe-weapon-trade-for-item";

	public Param result = new Param();

	public class SendParam
	{
		public int wId;
		public List<int> itemIds = new List<int>();
		public List<int> itemNums = new List<int>();

		public static SendParam Create(int wId, List<WeaponModel.RequiredItem> requiredItems)
		{
			var p = new SendParam();
			p.wId = wId;
			// A null list still sends the weapon ID, with both lists empty.
			if (requiredItems != null)
			{
				foreach (var item in requiredItems)
				{
					p.itemIds.Add(item.id);
					p.itemNums.Add(item.num);
				}
			}
			return p;
		}
	}

	[Serializable]
	public class Param
	{
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public WeaponModel.Param tradeWeapon;
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}
