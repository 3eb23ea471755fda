/*
 * Data shapes for the exeshoptrade call: TradeCompleteSendParam carries the request, and Param
 * carries the result, with messages, an asset name, user status, items, event status, helper and
 * rental lists, and special treasure entries that each pair a present with trading card detail.
 */
using System.Collections.Generic;

//=============================================================================

/// <summary>
/// Complete trade Model.
/// </summary>
public class TradeCompleteModel : BaseModel
{
	public static string URL = "ajax/city/exeshoptrade";

	public Param result = new Param();

	public class Param
	{
		public string completeMsg = string.Empty;
		public string additionalMsg = string.Empty;
		public string completeAsset = string.Empty;
		public int completeTradeShopItem;
		/// <summary>
		/// userStatus, items, advancedJobItem, eventStatus, advancedJobItemRewards and the rental
		/// lists have no default and stay null when the response omits them, unlike npcUsers and
		/// spTreasures.
		/// </summary>
		public UserStatusModel.Param userStatus;
		public List<ItemModel.Param> items;
		public AdvancedJobItemModel.Param advancedJobItem;
		public LocationModel.EventStatusParam eventStatus;
		public QuestCompleteModel.ResultAdvancedJobItem advancedJobItemRewards;
		public List<HelperInfo> npcUsers = new List<HelperInfo>();
		public List<SpecialTreasurePresentInfo> spTreasures = new List<SpecialTreasurePresentInfo>();
		public List<CardModel.Param> rentalCardList;
		public List<WeaponModel.Param> rentalWeaponList;
	}
}

public class SpecialTreasurePresentInfo
{
	public int spDropId;
	public int isNew;
	public int viewFrameType;
	public PresentModel.Param present = new PresentModel.Param();
	public TradingCardDetailModel.Param tradingCardData = new TradingCardDetailModel.Param();

	//=========================================================================

	#region // method

	public bool IsNew()
	{
		// Only 1 counts as new; 0, 2 or any other value gives false.
		return isNew == 1;
	}

	#endregion  // method
}

//=============================================================================


/// <summary>
/// Complete trade send parameter.
/// </summary>
public class TradeCompleteSendParam
{
	/// <summary>
	/// Defaults to 1, so a single trade is sent unless a bulk count is set.
	/// </summary>
	public int bulkCount = 1;
	public int id;
	public int bId;
	public int groupId;
	public int areaId;
	public List<string> nowItems;
}
