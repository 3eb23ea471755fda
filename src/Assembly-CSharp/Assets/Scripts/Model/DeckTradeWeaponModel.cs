/*
 * Weapon trade model; weapons starts empty while tradeWeapon starts null, so null-check it before
 * use.
 */
using System;
using System.Collections.Generic;

// カード編成 武器トレード実行モデルクラス
public class DeckTradeWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/exeweapontrade";

	// param
	[Serializable]
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public WeaponModel.Param tradeWeapon = null;
	}

	public Param result = new Param();
}
