/*
 * Response model for running a gacha draw through the standard, ticket or catora endpoint. Param
 * returns the new crystal total, the units, cards, weapons and items obtained, present data, the
 * draw order and next-gacha details.
 */
using System;
using System.Collections.Generic;

public class GachaExeModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// The defaults stay in place until the response sets these fields: crystal is -1 and
		/// gachaEndFlag is 1, and nextPrice and nextGachaId also start at -1.
		/// </summary>
		public int crystal = -1;

		public int gachaEndFlag = 1;

		public int presentNum;

		public string gachaCutType = string.Empty;

		public int nextPrice = -1;

		public int nextGachaId = -1;

		public string nextBtn;

		/// <summary>
		/// Unlike the other lists, items starts as null.
		/// </summary>
		public List<ItemModel.Param> items;

		public List<UnitModel.Param> units = new List<UnitModel.Param>();

		public List<CardModel.Param> userCards = new List<CardModel.Param>();

		public List<ItemModel.Param> userItemList = new List<ItemModel.Param>();

		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();

		public List<PresentItem> presentItems = new List<PresentItem>();

		public List<OrderItem> order = new List<OrderItem>();

		public GachaStampResult gachaStampResult;

		public GachaMaster gachaMaster;

		public CampaignGachaInfo campaignGachaInfo;
	}

	public class PresentItem
	{
		public int iId;

		public string name;

		public int rar;

		public int price;

		public string text;
	}

	public class OrderItem
	{
		public int cId;

		public int iId;

		public int elementType;

		public CardModel.Param card;

		public int isLegend;

		public bool IsLegend
		{
			get
			{
				// Any nonzero isLegend counts as legend, so 2 gives true.
				return isLegend != 0;
			}
		}
	}

	public static readonly string URL = "ajax/gacha/exe";

	public static readonly string URL_TICKET = "ajax/ticket-gacha/exe";

	public static string URL_catora = "ajax/catoragacha/exe";

	public Param result = new Param();
}
