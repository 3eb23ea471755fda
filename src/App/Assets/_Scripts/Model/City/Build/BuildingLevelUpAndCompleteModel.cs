using System;
using System.Collections.Generic;

/// <summary>
/// 建物レベルアップ＆建築完了データ取得用Model
/// </summary>
public partial class BuildingLevelUpAndCompleteModel : BaseModel
{
	/// <summary>
	/// Param inherits every BuildingCompleteModel.Param field and adds items and the advanced-job
	/// item.
	/// </summary>
	public BuildingLevelUpAndCompleteModel.Param result = new BuildingLevelUpAndCompleteModel.Param();

	/// <summary>
	/// 建物レベルアップ＆建築完了データ受信用パラメータ
	/// </summary>
	[Serializable]
	public partial class Param : BuildingCompleteModel.Param
	{
		/// <summary>
		/// 獲得したアイテム
		/// </summary>
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		/// <summary>
		/// 二段階転職で獲得したアイテム
		/// </summary>
		public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param();
	}

	/// <summary>
	/// Same path and fields as BuildingCompleteModel.RequestLevelupAndCompleteBuilding; changing
	/// one without the other sends different requests for the same endpoint.
	/// </summary>
	public class RequestLevelupAndCompleteBuilding
	{
		public static string path = "ajax/city/levelupandcomplete";

		/// <summary>
		/// リクエストユーザー建物ID
		/// </summary>
		public int ubId;
		/// <summary>
		/// ベースタイプ
		/// </summary>
		public int basement;
	}
}
