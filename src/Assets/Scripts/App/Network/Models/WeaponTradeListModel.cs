/*
 * Reply for weapon trades: the tradable weapons, plus the maximum number of material weapons a
 * trade may use.
 */
using System;
using System.Collections.Generic;

// 武器交換の一覧
public class WeaponTradeListModel : BaseModel
{
	public static string URL = "ajax/deck/weapon-trade-list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int materialCnt;		// 選択できる素材の最大数
		public List<WeaponModel.Param> tradeList = new List<WeaponModel.Param>();
	}
}
