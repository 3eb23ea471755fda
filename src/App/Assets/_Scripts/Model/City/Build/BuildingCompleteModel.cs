using System;
using System.Collections.Generic;

/// <summary>
/// 建物建設完了データ取得用Model
/// </summary>
public class BuildingCompleteModel : BaseModel
{
	public BuildingCompleteModel.Param result = new BuildingCompleteModel.Param();

	/// <summary>
	/// 建物建設完了データ受信用パラメータ
	/// </summary>
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Leaves every field at its initialiser value: empty lists, new status objects, and null
		/// for regionIds.
		/// </summary>
		public Param()
		{
		}

		/// <summary>
		/// 建物建設データから生成する
		/// </summary>
		public Param(BuiltBuildingModel.Param _param)
		{
			// A shallow copy: userStatus, addParameter, cards and openBuildList stay the same
			// objects as in _param, so changing one changes the other.
			this.userStatus = _param.userStatus;
			this.addParameter = _param.addParameter;
			this.cards = _param.cards;
			this.openBuildList = _param.openBuildList;
			this.expPrev = _param.expPrev;
			this.expNext = _param.expNext;
			// regionIds is not copied and stays null, so callers must not expect the multi-region
			// list when built this way.
			this.regionId = _param.regionId;
			this.addMoney = _param.addMoney;
			this.crystal = _param.crystal;
		}

		/// <summary>
		/// ユーザーステータス
		/// </summary>
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		/// <summary>
		/// 獲得パラメータ情報
		/// </summary>
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		/// <summary>
		/// 前回の経験値
		/// </summary>
		public int expPrev;
		/// <summary>
		/// 次の経験値
		/// </summary>
		public int expNext;
		/// <summary>
		/// 開放建物情報リスト
		/// </summary>
		public List<BuildingCompleteModel.OpenBuilding> openBuildList = new List<BuildingCompleteModel.OpenBuilding>();
		/// <summary>
		/// 開放領域ID 空の場合は-1になる
		/// </summary>
		public int regionId;
		/// <summary>
		/// 開放領域ID(複数) 空の場合は[]
		/// </summary>
		public int[] regionIds;
		/// <summary>
		/// 増加したマネー
		/// </summary>
		public int addMoney;
		/// <summary>
		/// 増加ソウル
		/// </summary>
		public int crystal;
		/// <summary>
		/// 獲得カードリスト
		/// </summary>
		public List<CardModel.Param> cards = new List<CardModel.Param>();
	}

	public class OpenBuilding
	{
		/// <summary>
		/// 解放建物id
		/// </summary>
		public int bId;

		/// <summary>
		/// 建物表示名
		/// </summary>
		public string name;

		/// <summary>
		/// アップグレード前
		/// </summary>
		public BuildingCompleteModel.OpenBuildingItem before;

		/// <summary>
		/// アップグレード後
		/// </summary>
		public BuildingCompleteModel.OpenBuildingItem after;
	}

	public class OpenBuildingItem
	{
		/// <summary>
		/// モデルID
		/// </summary>
		public string modelId;

		/// <summary>
		/// 建物レベル
		/// </summary>
		public int level;

		/// <summary>
		/// 現状建設数
		/// </summary>
		public int num;
	}

	/// <summary>
	/// Sends the user building (ubId), not the master building id (bId).
	/// </summary>
	public class RequestCompleteBuilding
	{
		public static string path = "ajax/city/complete";

		/// <summary>
		/// リクエストユーザー建物ID
		/// </summary>
		public int ubId;

		/// <summary>
		/// リクエストクリスタル消費
		/// </summary>
		public int bUseCrystal;

		/// <summary>
		/// 現在クリスタル
		/// </summary>
		public int nowCrystal;

		/// <summary>
		/// ベースタイプ
		/// </summary>
		public int basement;
	}

	public class RequestCompleteAllBuilding
	{
		public static string path = "ajax/city/completeall";

		/// <summary>
		/// リクエストユーザー建物ID（複数）
		/// </summary>
		public List<int> ubId;

		public int basement;
	}

	/// <summary>
	/// Uses the same path as BuildingLevelUpAndCompleteModel.RequestLevelupAndCompleteBuilding, so
	/// keep the two paths and field sets in sync.
	/// </summary>
	public class RequestLevelupAndCompleteBuilding
	{
		public static string path = "ajax/city/levelupandcomplete";

		/// <summary>
		/// リクエストユーザー建物ID
		/// </summary>
		public int ubId;
		public int basement;
	}
}
