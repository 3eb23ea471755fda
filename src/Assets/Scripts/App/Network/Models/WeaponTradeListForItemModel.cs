/*
 * Reply listing the weapons that can be traded for items; tradeList starts empty when the reply
 * omits it.
 */
using System;
using System.Collections.Generic;

// アイテムで交換できる武器の一覧
public class WeaponTradeListForItemModel : BaseModel
{
	public static string URL = "ajax/deck/weapon-trade-list-for-item";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<WeaponModel.Param> tradeList = new List<WeaponModel.Param>();
	}
}
