/*
 * Holds the response of the shop-trade-list-all call: result carries a list of trade shop entries,
 * each with a group id, text fields and an img name that GetImgPath turns into an asset path.
 */
using System.Collections.Generic;

//=============================================================================
// エリアに依存しないタウン施設交換所交換リスト一覧を取得ＡＰＩモデル
//=============================================================================

/// <summary>
/// Trade shop event list model.
/// </summary>
public class TradeShopEventListModel : BaseModel
{
	public static string URL = "ajax/city/shop-trade-list-all";

	public Param result = new Param();

	public class Param
	{
		public List<TradeShopInfo> tradeShopList = new List<TradeShopInfo>();
	}

	//=========================================================================

	#region // sub paramater

	/// <summary>
	/// Trade shop info.
	/// </summary>
	public class TradeShopInfo
	{
		/// <summary>
		/// Starts at -1, so an entry whose response leaves groupId out can be told apart from a
		/// real group.
		/// </summary>
		public int groupId = -1;
		public string rareItemInfo;
		public string img;
		public string timeInfo;

		/// <summary>
		/// バナー画像のAssetPathを取得
		/// </summary>
		/// <returns>The image path.</returns>
		public string GetImgPath()
		{
			// The raw img value goes to AreaModel.GetEventImageAssetPath as it is.
			return AreaModel.GetEventImageAssetPath(img);
		}
	}

	#endregion	// sub parameter
}
