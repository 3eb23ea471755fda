using System.Collections.Generic;

/// <summary>
/// 建物建設データ取得用Model
/// </summary>
public class BuiltBuildingModel : BaseModel
{
	public BuiltBuildingModel.Param result = new BuiltBuildingModel.Param();

	/// <summary>
	/// 建物建設データ受信用パラメータ
	/// </summary>
	public class Param : TownModel.BuiltBuildingInfo
	{
		/// <summary>
		/// ユーザーステータス
		/// </summary>
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		/// <summary>
		/// 獲得したアイテム情報
		/// </summary>
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		/// <summary>
		/// 二段階転職で獲得したアイテム
		/// </summary>
		public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param();
		/// <summary>
		/// アチーブメント情報リスト
		/// </summary>
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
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

	public class RequestBuiltBuilding
	{
		public static string path = "ajax/city/build";

		/// <summary>
		/// 建築した建物
		/// </summary>
		public int bId;
		/// <summary>
		/// X座標
		/// </summary>
		public int posX;
		/// <summary>
		/// Z座標
		/// </summary>
		public int posZ;
		/// <summary>
		/// 建設に使う大工数
		/// </summary>	
		public int useCarpenterNum;
		/// <summary>
		/// ベースタイプ
		/// </summary>
		public int basement;
		/// <summary>
		/// 部屋番号
		/// </summary>
		public int roomNo;
	}

	public class RequestLevelupBuilding
	{
		public static string path = "ajax/city/levelup";

		/// <summary>
		/// 建築を開始した建物
		/// </summary>
		public int ubId;
		/// <summary>
		/// レベルアップに使う大工数
		/// </summary>
		public int useCarpenterNum;
		/// <summary>
		/// キャンペーンブーストを使用するかどうか
		/// </summary>
		public bool boostCampaignFlag;
		/// <summary>
		/// ステップアップID
		/// </summary>
		public int stId;
	}

	public class RequestDestroyBuilding
	{
		public static string path = "ajax/city/destroy";

		/// <summary>
		/// 破棄する建物のユーザー建物ID
		/// </summary>
		public int ubId;
	}

	/// <summary>
	/// Statuses above the named values are also valid. Gallery statuses encode a room number (see
	/// GetStatusInteger), so a status may have no named member.
	/// </summary>
	public enum Status
	{
		/// <summary>
		/// 建設中
		/// </summary>
		Construct = 0,

		/// <summary>
		/// 建設済み
		/// </summary>
		Built = 1,

		/// <summary>
		/// 倉庫
		/// </summary>
		Storage = 2,

		/// <summary>
		/// 破棄したもの
		/// </summary>
		Destroy = 3,



		/// <summary>
		/// 基地内で建設中
		/// </summary>
		ConstructInBasement = 10,

		/// <summary>
		/// 基地内で建設済み
		/// </summary>
		BuiltInBasement = 11,



		/// <summary>
		/// ギャラリー内で建設中
		/// </summary>
		ConstructInGallery = 30,

		/// <summary>
		/// ギャラリー内で建設済み
		/// </summary>
		BuiltInGallery = 31,
	}

	/// <summary>
	/// Besides the two named construct states, even gallery values up to the room limit also count
	/// as under construction.
	/// </summary>
	public static bool IsConstruct(BuiltBuildingModel.Status status, int roomMaxNo)
	{
		switch (status)
		{
			case BuiltBuildingModel.Status.Construct:
			case BuiltBuildingModel.Status.ConstructInBasement:
				return true;
		}

		// Casting to int lets unnamed gallery statuses such as 34 be tested.
		return IsConstructInGallery((int)status, roomMaxNo);
	}

	public static bool IsBuilt(BuiltBuildingModel.Status status, int roomMaxNo)
	{
		switch (status)
		{
			case BuiltBuildingModel.Status.Built:
			case BuiltBuildingModel.Status.BuiltInBasement:
				return true;
		}

		return IsBuiltInGallery((int)status, roomMaxNo);
	}

	/// <summary>
	/// 部屋IDを考慮して、ギャラリー内で建設中かどうかを返します。
	/// </summary>
	/// <param name="status">サーバーから送られてきた状態</param>
	public static bool IsConstructInGallery(int status, int roomMaxNo)
	{
		// Even values from 30 to 30 + 2 * roomMaxNo. With roomMaxNo 2 these are 30, 32 and 34. A
		// negative roomMaxNo matches nothing.
		return (30 <= status && status <= 30 + roomMaxNo * 2 && status % 2 == 0);
	}

	/// <summary>
	/// 部屋IDを考慮して、建設完了しているかどうかを返します。
	/// </summary>
	/// <param name="status">サーバーから送られてきた状態</param>
	public static bool IsBuiltInGallery(int status, int roomMaxNo)
	{
		// Odd values from 31 to 31 + 2 * roomMaxNo. With roomMaxNo 2 these are 31, 33 and 35.
		// Status 10 and 11 fall below 30 and never match.
		return (30 <= status && status <= 31 + roomMaxNo * 2 && status % 2 == 1);
	}

	public static int GetStatusInteger(BuiltBuildingModel.Status baseStatus, int basement, int roomNo)
	{
		// Storage and Destroy ignore basement and roomNo, so they stay 2 and 3 everywhere.
		if (baseStatus == BuiltBuildingModel.Status.Storage || baseStatus == BuiltBuildingModel.Status.Destroy)
		{
			return (int)baseStatus;
		}
		else if (basement == 3)
		{
			// basement 3 maps to the 30-based gallery range with two values per room: Construct in
			// room 2 gives 0 + 30 + 4 = 34, and Built gives 35.
			int value = (int)baseStatus + basement * 10 + roomNo * 2;
			return value;
		}
		else
		{
			// Other bases add ten per basement value: Built with basement 1 gives 11
			// (BuiltInBasement), and basement 0 leaves the status unchanged.
			return (int)baseStatus + 10 * basement;
		}
	}
}
