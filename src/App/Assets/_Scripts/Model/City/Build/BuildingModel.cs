using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 建物情報取得用Model
/// </summary>
public class BuildingModel : BaseModel
{
	/// <summary>
	/// No initialiser, so this stays null until a response is assigned.
	/// </summary>
	public BuildingModel.Param result;

	/// <summary>
	/// 建物情報受信用パラメータ
	/// </summary>
	[Serializable]
	public class Param
	{
		public int ubId;
		/// <summary>
		/// 建物ID
		/// </summary>
		public int bId = 0;
		/// <summary>
		/// 名前
		/// </summary>
		public string name = string.Empty;
		/// <summary>
		/// 説明
		/// </summary>
		public string description = string.Empty;
		/// <summary>
		/// 建物のカテゴリーID
		/// </summary>
		public int category;
		/// <summary>
		/// 建物のサブカテゴリーID
		/// </summary>
		public int subCategory;
		/// <summary>
		/// This is a plain cast with no range check, so an unknown server value gives an enum value
		/// with no named member.
		/// </summary>
		public Refer.BuildingCategory Category
		{
			get { return (Refer.BuildingCategory)this.category; }
		}
		public Refer.BuildingSubCategory SubCategory
		{
			get { return (Refer.BuildingSubCategory)this.subCategory; }
		}
		public int levelup = 1;
		/// <summary>
		/// 建物レベルごとのスペック値、消費情報等
		/// </summary>
		public List<BuildingInfo> cityBuildlingLevelMasterArr = new List<BuildingInfo>();
		public int shop = 0;
		public int gridX = 0;
		public int gridZ = 0;
		/// <summary>
		/// 移動可能な権利
		/// </summary>
		public int move = 0;
		public int keep = 0;
		/// <summary>
		/// フロアに建設可能か
		/// </summary>
		public int floor = 1;
		/// <summary>
		/// 基地に建設可能か
		/// </summary>
		public int basement = 1;
		/// <summary>
		/// ギャラリー内に建設可能か
		/// </summary>
		public int gallery = 1;
		/// <summary>
		/// リソースタイプ
		/// </summary>
		public int resourceType;
		/// <summary>
		/// 建物クリック時の画面遷移
		/// </summary>
		public int actionMode;
		/// <summary>
		/// 遷移先ID　(例：依頼掲示板なら依頼元id)
		/// </summary>
		public int actionParam;
		/// <summary>
		/// 建物クリック時の各機能が動くスクリプト名
		/// </summary>
		public string scriptName = string.Empty;
		/// <summary>
		/// 吹き出しと一緒に表示する画像パス
		/// </summary>
		public string balloonImg = string.Empty;
		/// <summary>
		/// 建設時短使用可回数
		/// </summary>
		public int sTicketMaxUseCount;
		public int storageDialog = 1;

		/// <summary>
		/// 建設可能回数に1回以上を指定すると時短使用可
		/// 使用可回数に0を指定すると時短使用不可
		/// </summary>
		public const int BUILD_TICKET_ENABLE_COUNT = 1;

		/// <summary>
		/// レベル1は使用不可
		/// </summary>
		public const int BUILD_TICKET_DISABLE_USE_LEVEL = 1;
		/// <summary>
		/// 指定した基地が配置可能か
		/// </summary>
		public bool CanBuild(int basementType)
		{
			// A value of 0 or less in floor, basement or gallery forbids that base. All three
			// default to 1, so building is allowed unless the server sends 0.
			switch ((TownModel.BasementType)basementType)
			{
				case TownModel.BasementType.Floor:
					return this.floor > 0;
				case TownModel.BasementType.Basement:
					return this.basement > 0;
				case TownModel.BasementType.Gallery:
					return this.gallery > 0;
			}
			// Any basement type not listed above is treated as not buildable.
			return false;
		}
		/// <summary>
		/// 最終レベル情報を取得する
		/// </summary>
		public BuildingModel.BuildingInfo GetLastBuildingInfo()
		{
			// Assumes the list is non-empty and sorted by ascending level. An empty list throws
			// ArgumentOutOfRangeException, and an unsorted list makes IsMaxLevel and GetMaxLevel
			// wrong.
			return this.cityBuildlingLevelMasterArr[this.cityBuildlingLevelMasterArr.Count - 1];
		}
		/// <summary>
		/// 指定したレベルが最大レベルかどうか
		/// </summary>
		public bool IsMaxLevel(int level)
		{
			return level == this.GetLastBuildingInfo().bLevel;
		}
		/// <summary>
		/// 最大レベルを取得する
		/// </summary>
		public int GetMaxLevel()
		{
			BuildingModel.BuildingInfo lastInfo = this.GetLastBuildingInfo();
			return lastInfo.bLevel;
		}
		/// <summary>
		/// 次のレベルがあるか
		/// </summary>
		public bool HasMultiLevel()
		{
			// An empty list, or one that holds only level 1, returns false.
			return this.cityBuildlingLevelMasterArr.Any((BuildingModel.BuildingInfo b) => b.bLevel > 1);
		}
		/// <summary>
		/// 次のレベルアップが可能かどうか
		/// </summary>
		public bool HasEnoughLevelUpResource(int nextLevel)
		{
			// This may be null when no entry has nextLevel, and it is passed on as is.
			BuildingModel.BuildingInfo info = this.GetBuildingInfoByLevel(nextLevel);
			return Singleton<TownManager>.I.CheckBuildingMaterialWithoutDialog(info);
		}
		/// <summary>
		/// 指定したレベルの情報を取得する
		/// </summary>
		public BuildingModel.BuildingInfo GetBuildingInfoByLevel(int level)
		{
			// This is a linear scan, and when levels are duplicated the first entry wins.
			for (int i = 0; i < this.cityBuildlingLevelMasterArr.Count; i++)
			{
				BuildingModel.BuildingInfo info = this.cityBuildlingLevelMasterArr[i];
				if (info.bLevel == level)
				{
					return info;
				}
			}
			// Returns null when no entry matches the level; callers must handle that.
			return null;
		}
		/// <summary>
		/// 建物データのPathの取得
		/// </summary>
		/// <returns>The path.</returns>
		/// <param name="bId">建物ID</param>
		public static string GetPath(int bId)
		{
			// D8 pads the id with zeros to eight digits, so bId 123 gives
			// "Data/Building/00000123.bytes".
			return string.Format("Data/Building/{0:D8}.bytes", (object)bId);
		}
		/// <summary>
		/// バルーン画像のPathを取得する
		/// </summary>
		public string GetBalloonPath(string img)
		{
			// Same folder and extension as BuildingInfo.GetImagePath, but img is used verbatim
			// with no theme suffix.
			string balloonPath = "Building/ThumbnailTextures/" + img + ".png";
			return balloonPath;
		}
		/// <summary>
		/// 指定した建物で建設時短チケットが使えるかを取得
		/// </summary>
		/// <param name="info">建物情報<see cref="TownModel.BuiltBuildingInfo"/>userCityBuilding</param>
		public bool IsEnableUseBuildTimeShortenTicket(TownModel.BuiltBuildingInfo info)
		{
			//チケット使用禁止条件を取得する
			if (IsProhibitUseBuildTimeShortenTicket(info.bLevel))
			{
				// A prohibition wins even when uses remain.
				return false;
			}

			//チケットが使用可能範囲かどうか
			return info.sTicketUseCount < this.sTicketMaxUseCount;
		}

		/// <summary>
		/// チケット使用禁止条件を取得する
		/// </summary>
		/// <param name="level">建物のレベル</param>
		public bool IsProhibitUseBuildTimeShortenTicket(int level)
		{
			//チケット使用禁止フィールドが0以下
			if (sTicketMaxUseCount < BUILD_TICKET_ENABLE_COUNT)
			{
				// With sTicketMaxUseCount 0 or negative, the ticket is never usable at any level.
				return true;
			}

			//レベル1
			if (level <= BUILD_TICKET_DISABLE_USE_LEVEL)
			{
				// Level 1 or below is always prohibited, so the ticket can apply from level 2
				// upwards.
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// 建物パラメータリスト
	/// </summary>
	public class BuildingInfo
	{
		/// <summary>
		/// 建物レベル
		/// </summary>
		public int bLevel;
		/// <summary>
		/// 画像、モデル用のキー
		/// </summary>
		public string modelId;
		/// <summary>
		/// 必要金額
		/// </summary>
		public int money;
		/// <summary>
		/// 必要クリスタル
		/// </summary>
		public int crystal;
		/// <summary>
		/// 必要時間
		/// </summary>
		public int time;
		/// <summary>
		/// 経験値
		/// </summary>
		public int exp;
		/// <summary>
		/// 建物のフォローアップ値
		/// </summary>
		public int followUp;
		/// <summary>
		/// 建物の愛情値
		/// </summary>
		public int loveUp;
		/// <summary>
		/// 建物の料金値
		/// </summary>
		public int costUp;
		/// <summary>
		/// 武器ストックを増加させる倉庫ID
		/// </summary>
		public int warehouseIdForWeaponUp;
		/// <summary>
		/// 増えるストック数
		/// </summary>
		public int weaponUp;
		/// <summary>
		/// 消費納期を減らす値（%）
		/// </summary>
		public int durationRate;
		/// <summary>
		/// 探索デッキ数増加値
		/// </summary>
		public int exploreDeckUp;
		/// <summary>
		/// 素材情報
		/// </summary>
		public List<BuildingModel.ItemInfo> itemInfo = new List<BuildingModel.ItemInfo>();
		/// <summary>
		/// 増加させるHP値
		/// </summary>
		public float hpUp;
		/// <summary>
		/// 増加させるSP値
		/// </summary>
		public float spUp;
		/// <summary>
		/// 増加させる攻撃値
		/// </summary>
		public float atkUp;
		/// <summary>
		/// 増加させる防御値
		/// </summary>
		public float defUp;
		/// <summary>
		/// 増加させる命中値
		/// </summary>
		public float hitUp;
		/// <summary>
		/// 増加させる回避値
		/// </summary>
		public float agiUp;
		/// <summary>
		/// 増加させる増加属性値リスト
		/// </summary>
		public List<float> elemAtkUp = new List<float>();
		/// <summary>
		/// 増えるマネー量
		/// </summary>
		public float addMoney;
		/// <summary>
		/// 増えるマネー上限値
		/// </summary>
		public int addMoneyMax;
		/// <summary>
		/// 持てるマネー量
		/// </summary>
		public int moneyMax;
		/// <summary>
		/// 増えるソウル量
		/// </summary>
		public float addSoul;
		/// <summary>
		/// 増えるソウル上限値
		/// </summary>
		public int addSoulMax;
		/// <summary>
		/// 持てるソウル量
		/// </summary>
		public int soulMax;
		/// <summary>
		/// ギャラリーで増やせる部屋数
		/// </summary>
		public int roomUp;
		/// <summary>
		/// 種別ID
		/// </summary>
		public int assetCategory;
		/// <summary>
		/// 同時に建てれる大工の数
		/// </summary>
		public int carpenterNum = 1;
		/// <summary>
		/// アセット名
		/// </summary>
		public string assetName = string.Empty;
		/// <summary>
		/// モデルを持つテーマタイムIDリスト
		/// </summary>
		public List<int> themeTimeIds = new List<int>();

		/// <summary>
		/// 建物ごとのサムネイルへのパス
		/// </summary>
		/// <returns>The building image path.</returns>
		/// <param name="themeId">ID</param>
		public string GetImagePath(int themeId = 0)
		{
			// themeId 0 means no theme, which returns the plain modelId path.
			return GetImagePath(GetModelId(themeId));
		}
		/// <summary>
		/// 指定したモデルIDから建物ごとのサムネイルへのパス
		/// </summary>
		/// <param name="id">ID</param>
		public static string GetImagePath(string id)
		{
			return "Building/ThumbnailTextures/" + id + ".png";
		}
		/// <summary>
		/// 建物ごとのモデルへのパス
		/// </summary>
		/// <param name="themeId">ID</param>
		public string GetModelPath(int themeId = 0)
		{
			return GetModelPath(GetModelId(themeId));
		}
		/// <summary>
		/// 指定したモデルIDから建物ごとのモデルへのパス
		/// </summary>
		/// <param name="id">ID</param>
		public static string GetModelPath(string id)
		{
			return "Building/Prefabs/" + id + ".prefab";
		}
		/// <summary>
		/// 建物ごとのボイスへのパス
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public string GetVoicePath(int bId, string fileName)
		{
			// Uses no instance state; it is the same as calling the static GetAssetVoicePath.
			return GetAssetVoicePath(bId, fileName);
		}
		/// <summary>
		/// 建物ごとのボイスへのパス
		/// </summary>
		/// <param name="bId">建物ID</param>
		/// <param name="fileName">ファイル名</param>
		public static string GetAssetVoicePath(int bId, string fileName)
		{
			// The zero format pads bId to eight digits: bId 45 with fileName "a" gives
			// "Sound/Voice/Building/00000045/a.wav".
			return string.Format("Sound/Voice/Building/{0:00000000}/", (object)bId) + fileName + ".wav";
		}

		/// <summary>
		/// テーマ時間が設定されている場合はテーマIDがついたIDを作成してそれを返す
		/// </summary>
		/// <returns>モデルID</returns>
		public string GetModelId(int themeId = 0)
		{
			// The suffix is added only when themeId is non-zero and listed in themeTimeIds, so
			// modelId "b01" with listed themeId 3 gives "b01_3".
			if (themeId != 0)
			{
				//テーマ時間内
				if (this.themeTimeIds.IndexOf(themeId) != -1)
				{
					//受信したテーマタイムのIDの物を使用する
					return this.modelId.ToString() + "_" + themeId.ToString();
				}
			}

			return this.modelId;
		}

		/// <summary>
		/// テーマ時間が設定されている場合はテーマIDがついたIDを作成してそれを返す
		/// </summary>
		/// <param name="modelId">モデルID</param>
		/// <param name="themeTimeIds">テーマ時間内が判定するリスト</param>
		/// <param name="themeId">テーマ時間ID</param>
		/// <returns>モデルID</returns>
		public static string GetModelId(string modelId, List<int> themeTimeIds, int themeId = 0)
		{
			// A null list is treated like an unlisted themeId and returns modelId unchanged.
			if (themeTimeIds != null && themeId != 0)
			{
				//テーマ時間内
				if (themeTimeIds.IndexOf(themeId) != -1)
				{
					//受信したテーマタイムのIDの物を使用する
					return modelId.ToString() + "_" + themeId.ToString();
				}
			}

			return modelId;
		}
	}

	/// <summary>
	/// 建物パラメータアイテム
	/// </summary>
	public class ItemInfo
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		public int iId;
		/// <summary>
		/// アイテム表示名
		/// </summary>
		public string name;
		/// <summary>
		/// 必要数
		/// </summary>
		public int num;
	}
}
