using System;
using System.Collections.Generic;

public class BuildingComposeModel : BaseModel
{
	/// <summary>
	/// No initialiser, so this is null until a response is assigned.
	/// </summary>
	public BuildingComposeModel.Param result;

	public static string path = "ajax/city/union";

	public class RequestBuildingCompose
	{
		/// <summary>
		/// 作る建物ID
		/// </summary>
		public int buildingId;

		/// <summary>
		/// ベース建物ユーザー建物ID
		/// -1の場合はベースに使わない
		/// </summary>
		public int baseId;

		/// <summary>
		/// ベース建物から作る時のベーステイプ
		/// </summary>
		public int basement;

		/// <summary>
		/// 素材とする建物ユーザー建物ID
		/// </summary>
		public List<int> materialIds = new List<int>();

		/// <summary>
		/// 倉庫建物から素材とする建物IDを消費したい場合
		/// </summary>
		public List<int> useKeepBuildingIds = new List<int>();
	}

	/// <summary>
	/// 建物合成情報受信用パラメータ
	/// </summary>
	[Serializable]
	public class Param
	{
		/// <summary>
		/// ユーザーデータ
		/// </summary>
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		/// <summary>
		/// 合成後のアイテム情報
		/// </summary>
		public List<ItemModel.Param> afterItems;
		/// <summary>
		/// 素材とした建物ユーザー建物ID
		/// </summary>
		public List<int> materialIds = new List<int>();
		/// <summary>
		/// 建物インフォ
		/// </summary>
		public List<TownModel.BuiltBuildingInfo> addUserCityBuilding = new List<TownModel.BuiltBuildingInfo>();
		/// <summary>
		/// 倉庫建物から消費した場合のデータ
		/// </summary>
		public List<TownModel.MaterialInfo> subKeepBuildings = new List<TownModel.MaterialInfo>();
	}
}
