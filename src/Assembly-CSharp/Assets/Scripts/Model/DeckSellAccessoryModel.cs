/*
 * Accessory sell model: the result holds the sale amount, money and an accessory list, starting at
 * zero and empty.
 */
using System;
using System.Collections.Generic;

public class DeckSellAccessoryModel : BaseModel
{
	// アクセサリ売却実行用API
	public static string URL = "ajax/deck/sellaccessory";

	// param
	[Serializable]
	public class Param
	{
		public int sellMoney = 0;
		public int money = 0;

		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
	}

	public Param result = new Param();
}
