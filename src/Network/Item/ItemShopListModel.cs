/*
 * Shop list response as a list of offers, plus path builders for extra icons and offer images.
 */
using System.Collections.Generic;

public class ItemShopListModel : BaseModel
{
	public enum Type
	{
		Normal,
		Extra
	}

	public class Param
	{
		public int type;

		public int sId;

		public int iId;

		public int crystal;

		public string iName;

		public string itext;

		public string warningText;

		public string discountText;

		public string bottomText;

		public bool isSpecialPrice;

		public string offerImageName;

		public string titleColor;
	}

	public static string URL = "ajax/item/itemshoplist";

	public List<ItemShopListModel.Param> result = new List<ItemShopListModel.Param>();

	public static string GetExtraImagePath(int id)
	{
		// id 7 gives Shop/Icon/extra_000007.png.
		return string.Format("Shop/Icon/extra_{0:D6}.png", id);
	}

	public static string GetOfferImagePath(string offerImage)
	{
		// Uses the name as given, with no padding, unlike GetExtraImagePath.
		return "Shop/Offer/" + offerImage + ".png";
	}
}
