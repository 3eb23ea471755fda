/*
 * Holds the login-bonus request path and a Param result covering login events, countdown and
 * campaign bonuses, limited item groups and footer data, along with the helper types those fields
 * use. LoginBonusInfo decodes an integer type code plus a comma-separated val string into a count
 * and per-kind ids. CampaignLoginBonus maps a 1-based day onto its reward array and turns asset
 * names into texture paths. LoginEvent turns a '|'-separated sound list and a prefab name into
 * asset paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// デイリーボーナス実行
public partial class DailyBonusModel : BaseModel
{
	/// <summary>
	/// Starts as an empty Param, so the lists that have initializers read as empty rather than null
	/// before result is replaced.
	/// </summary>
	public Param result = new Param();

	// リクエストURL保存用変数
	public static string URL = "ajax/user/loginbonus";

	// Params
	[Serializable]
	public class Param
	{
		public List<LoginEvent> loginEvents = new List<LoginEvent>();
		/// <summary>
		/// Has no initializer, so it can be null; HasLoginEventData checks for null before reading
		/// Count.
		/// </summary>
		public List<LoginEvent> loginEventsNoRoulette;
		public int totalDays = 0;
		public int presentNum = 0;
		public CountdownBonus countdownBonus = null;
		public int totalLoginCount;
		public RouletteModel.Param rouletteReward = null;
		public bool noNewsFlag = false;
		public List<LimitItemGroup> limitItemGroups = new List<LimitItemGroup>();
		public List<CampaignLoginBonus> campaignBonusList;
		public CampaignBonus campaignbonus;

		public AdvancedJobItemModel.Param advancedJobItemInfo = null;
		public EventLevelUpBonusInfo eventLevelUpBonusInfo = null;
		public bool comicFlag = false;

		public FooterData footerData = null;

		public bool HasLoginEventData
		{
			get
			{
				// True when either event list has entries; loginEvents is read without a null
				// check, so it must not be null here.
				return loginEvents.Count > 0 || (loginEventsNoRoulette != null && loginEventsNoRoulette.Count > 0);
			}
		}

		/// <summary>
		/// Alias of the lowercase campaignbonus field; reads and writes go to the same storage.
		/// </summary>
		public CampaignBonus campaignBonus { get { return campaignbonus; } set { campaignbonus = value; } }
	}

	/// <summary>
	/// キャンペーンログインボーナス
	/// </summary>
	public class CampaignBonus
	{
		public string campaignComment;
		public List<PresentModel.Param> getCampaignBonus = new List<PresentModel.Param>();
	}

	public class CountdownBonus
	{
		public int count = 0;
		public string prefabName = null;
		public string eventName = null;
		public string seName = null;
		public string campaignComment;
		public List<PresentModel.Param> getCampaignBonus = new List<PresentModel.Param>();
	}

	#region CampaignLoginBonus

	public class CampaignLoginBonus
	{
		public class RewardInfo
		{
			public string caption;
			public bool isPrime;
			public int showIndex;
			public string optionalDescription;
			public Param[] rewards;

			public Param GetShowReward()
			{
				// No bounds check: showIndex must lie within rewards, or the indexer throws.
				return rewards[showIndex];
			}
		}

		public class Param : PresentModel.Param
		{
			public string texturePath;
		}

		public string bgAsset;
		public string stampAsset;
		public string lastDayButtonAsset;
		public string campaignPeriod;
		public RewardInfo[] rewardInfoList;
		public int day;
		public int[] effectAssets;
		public string[] seAssets;
		public string dialogBody;

		public int TodayRewardIndex
		{
			get
			{
				// Converts the 1-based day to a 0-based index for GetRewardInfo; day 3 gives index
				// 2, and day 0 gives -1.
				return day - 1;
			}
		}

		public bool IsDesignatedLastDayButtonTexture
		{
			get
			{
				// A custom last-day button texture counts as set only when the name is neither
				// null nor empty.
				return !string.IsNullOrEmpty(lastDayButtonAsset);
			}
		}

		public RewardInfo GetRewardInfo(int index)
		{
			// Indexes rewardInfoList directly with no range check.
			return rewardInfoList[index];
		}

		public int RewardEffectId
		{
			get
			{
				// effectAssets and seAssets are read by fixed slot: slot 0 for the reward effect,
				// slot 1 for the stamp, so both arrays need at least two entries.
				return effectAssets[0];
			}
		}
		public string RewardEffectSE
		{
			get
			{
				return seAssets[0];
			}
		}
		public int StampEffectId
		{
			get
			{
				return effectAssets[1];
			}
		}
		public string StampEffectSE
		{
			get
			{
				return seAssets[1];
			}
		}

		public int Days
		{
			get
			{
				// One RewardInfo per campaign day, so Days is the array length.
				return rewardInfoList.Length;
			}
		}

		public string BGAssetPath
		{
			get { return GetTextureAssetPath(bgAsset); }
		}

		public string StampAssetPath
		{
			get { return GetTextureAssetPath(stampAsset); }
		}

		public string LastDayButtonAssetPath
		{
			get { return GetTextureAssetPath(lastDayButtonAsset); }
		}

		private static string GetTextureAssetPath(string name)
		{
			// For example, "bg01" becomes "TexturesDL/CampaignLoginBonus/bg01.png"; string.Format
			// formats a null name as empty, giving ".../.png".
			return string.Format("TexturesDL/CampaignLoginBonus/{0}.png", name);
		}
	}
	#endregion

	public class LoginBonusInfo
	{
		/// <summary>
		/// Values mirror the integer type code; 0 is not a member.
		/// </summary>
		public enum TypeIndex
		{
			Card = 1,		// カード
			Gold = 2,		// ゴールド
			Eather = 3,		// 武器エーテル
			Mate = 4,		// 汎用エーテル
			Crystal = 5,	// クリスタル
			Weapon = 6,		// 武器
			Building = 7,	// ビルディング
			Item = 8,		// アイテム
		}

		public int type = 0;
		public TypeIndex BonusType
		{
			// Casts the raw int without validation, so codes outside 1–8 still produce an enum
			// value.
			get { return (TypeIndex)type; }
			set { type = (int)value; }
		}

		public string val = 0.ToString();

		public int Num
		{
			// Item reads the count from the part after the comma ("12,5" gives 5). Card, Weapon
			// and Building always give 1. Other types parse the whole val ("300" gives 300). Any
			// parse failure falls back to 1.
			get
			{
				int num = 0;
				switch (BonusType)
				{
					case TypeIndex.Item:
						string[] split_val = val.Split(',');
						if (split_val.Length > 1 && int.TryParse(split_val[1], out num))
						{
							return num;
						}
						break;
					case TypeIndex.Card:
					case TypeIndex.Weapon:
					case TypeIndex.Building:
						break;
					default:
						if (int.TryParse(val, out num))
						{
							return num;
						}
						break;
				}
				return 1;
			}
		}

		public int cId
		{
			get
			{
				// Only Card yields an id, taken from the part before any comma ("1001,2" gives
				// 1001); other types and parse failures give -1.
				switch (BonusType)
				{
					case TypeIndex.Card:
						string[] split_val = val.Split(',');
						int cardid = 0;
						if (int.TryParse(split_val[0], out cardid))
						{
							return cardid;
						}
						break;
				}
				return -1;
			}
		}

		public int wId
		{
			get
			{
				// Weapon parses the whole val with no split, so "3,1" fails and yields -1.
				switch (BonusType)
				{
					case TypeIndex.Weapon:
						int weaponId = 0;
						if (int.TryParse(val, out weaponId))
						{
							return weaponId;
						}
						break;
				}
				return -1;
			}
		}

		public int iId
		{
			get
			{
				// Only Item yields an id, taken from the part before the comma ("12,5" gives 12);
				// otherwise -1.
				switch (BonusType)
				{
					case TypeIndex.Item:
						string[] split_val = val.Split(',');
						int itemId = 0;
						if (int.TryParse(split_val[0], out itemId))
						{
							return itemId;
						}
						break;
				}
				return -1;
			}
		}

		public string buildingModelId
		{
			get
			{
				// Building returns the second comma part as a string ("7,house" gives "house"); a
				// val without a comma, or any other type, gives an empty string.
				switch (BonusType)
				{
					case TypeIndex.Building:
						string[] split_val = val.Split(',');
						if (split_val.Length > 1)
						{
							return split_val[1];
						}
						break;
				}
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Adds a display name on top of the LoginBonusInfo decoding.
	/// </summary>
	public class GetBonus : LoginBonusInfo
	{
		public string name = string.Empty;
	}

	public class LoginEvent
	{
		/// <summary>
		/// Interpreted from the sceneType int field; None is 0, RuneDriver 1.
		/// </summary>
		public enum SceneType
		{
			None,
			RuneDriver,
			NEW_STORY_AREA_OPEN_TUTORIAL, // 値は src/ から不明
		}

		public int sceneType = 0;
		public string prefabName = null;
		public string seName = null;
		public string message = null;
		public string action = null;

		public string[] GetSeNameList()
		{
			// Splits on '|' and rewrites each entry in place with its sound asset path, keeping
			// the order; "a|b" yields two paths. seName must not be null.
			string[] seNameList = seName.Split('|');
			for (int i = 0; i < seNameList.Length; i++)
			{
				var name = seNameList[i];
				seNameList[i] = AssetModel.Sound.GetAssetPath(name);
			}

			return seNameList;
		}

		public string GetAssetPath()
		{
			return GetAssetPath(prefabName);
		}

		/// <summary>
		/// The instance overload passes prefabName here; "x" becomes
		/// "OutGame/LoginEvent/Prefabs/x.prefab".
		/// </summary>
		public static string GetAssetPath(string name)
		{
			return string.Format("OutGame/LoginEvent/Prefabs/{0}.prefab", name);
		}
	}

	public class LimitItemGroup
	{
		public int type;
		public string cName;
		public int cGroup;
		public List<ItemInfo> items = new List<ItemInfo>();
		public int gachaType = 0;
		public int gachaId = 0;

		/// <summary>
		/// Runs after the field initializers, so type becomes the Item code 8 and items ends up
		/// null despite its initializer; callers must assign items before using it.
		/// </summary>
		public LimitItemGroup()
		{
			type = (int)LoginBonusInfo.TypeIndex.Item;
			cName = string.Empty;
			cGroup = 1;
			items = null;
			gachaType = 0;
			gachaId = 0;
		}
	}

	public class ItemInfo
	{
		public int id;
	}
}
