/*
 * Weapon sell model: the result carries the sale amount, money and a weapon list, starting at zero
 * and empty.
 */
using System;
using System.Collections.Generic;

public class DeckSellWeaponModel : BaseModel
{
	// 武器売却実行用API
	public static string URL = "ajax/deck/sellweapon";

	// param
	[Serializable]
	public class Param
	{
		public int sellMoney = 0;
		public int money = 0;

		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}

	public Param result = new Param();
}
