/*
 * Buys shop items with crystal. The request carries shop id, count and current crystal; the
 * result's items and advancedJobItem start null.
 */
using System.Collections.Generic;

public class ItemShopBuyModel : BaseModel
{
	public class RequestItemBuy
	{
		public static string URL = "ajax/item/buyitembycrystal";

		public int sId;

		public int num;

		public int nowCrystal;
	}

	public class Param
	{
		public int crystal;

		public List<ItemModel.Param> items;

		public AdvancedJobItemModel.Param advancedJobItem;

		public string message;

		public int presentNum;
	}

	public ItemShopBuyModel.Param result = new ItemShopBuyModel.Param();
}
