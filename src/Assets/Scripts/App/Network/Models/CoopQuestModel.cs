/*
 * Holds the co-op quest screen data from the server: missions and event missions, quests, campaign
 * banners and icons, raid and monthly boss info, and other screen values. Besides fields, the
 * nested classes build asset paths from the names they receive, give range-checked lookups, and
 * fall back to another value when one is missing. The RaidBoss parts offer a CompareNotEqualTo
 * check that counts null as different.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 協力クエスト情報
public class CoopQuestModel : BaseModel
{
	/// <summary>
	/// Starts as an empty Param, so result is non-null before anything fills it.
	/// </summary>
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public AdvancedJobItemModel.Param advancedJobItemInfo;
		public List<BingoInfoModel.SheetInfo> bingoInfo;	// null: no bingo to show (GlobalDataManager.SetNewBingoInfo)
		public List<CoopQuestModel.CoopCampaignBanner> campaignBannerList = new List<CoopQuestModel.CoopCampaignBanner>();
		public List<string> campaignIconNames = new List<string>();
		public List<LocationCategoryData> categoryDataList = new List<LocationCategoryData>();
		public bool changeChara;
		public List<CoopQuestModel.EventMission> coopEventLists = new List<CoopQuestModel.EventMission>();
		public List<CoopQuestModel.Mission> coopLists = new List<CoopQuestModel.Mission>();
		public List<CoopQuestModel.Quest> coopQuests = new List<CoopQuestModel.Quest>();
		public bool enableOnlineMatch;
		public BaseModel.FooterData footerData;
		public BaseModel.ItemShopBanner itemShopBannerData;
		public CoopQuestModel.MonthlyBoss monthlyBoss;
		public int openExBoard;
		public int publishListCount;
		public bool publishListOpen;
		public CoopQuestModel.RaidBoss raidBoss;
		public CoopQuestModel.RaidReward raidReward;
		public string roomAssetPath;
		public int stampNum;
		public string townMissionAccessToken;
		public BaseModel.WcatDateTime townMissionClearExpire;
		public BaseModel.WcatDateTime townMissionNewExpire;

		public string GetCampaignIconName(int campaignIconId)
		{
			// Out-of-range ids give an empty string: with two names, id 1 gives the second name,
			// and id 2 or -1 gives an empty string.
			return (campaignIconId >= 0 && campaignIconId < campaignIconNames.Count) ? campaignIconNames[campaignIconId] : string.Empty;
		}

		public bool HasCampaignBannerList() { return campaignBannerList != null && campaignBannerList.Count > 0; }
		/// <summary>
		/// A raid boss counts only when it is present and has a positive location id.
		/// </summary>
		public bool HasRaidBoss() { return raidBoss != null && raidBoss.locationId > 0; }
		/// <summary>
		/// Needs at least one reward entry, not just a non-null reward array.
		/// </summary>
		public bool HasRaidReward() { return raidReward != null && raidReward.reward != null && raidReward.reward.Length > 0; }
	}

	public class Mission
	{
		public string bannerImg;
		public string bgmNameClear;
		public string bgmNameLobby;
		public int category;
		public List<int> childLocationIdList = new List<int>();
		public List<AdditionalEventButtonInfo> eventButtonInfo = new List<AdditionalEventButtonInfo>();
		public int gameType;
		public int gt;
		/// <summary>
		/// True only for a non-empty child location list.
		/// </summary>
		public bool HasChild { get { return childLocationIdList != null && childLocationIdList.Count > 0; } }

		public int isLock;
		/// <summary>
		/// Only the value 1 counts as locked; any other value means unlocked.
		/// </summary>
		public bool IsLocked { get { return isLock == 1; } }

		public int locationId;
		public string lockDescription;
		public string message;
		public string name;
		/// <summary>
		/// May be null; GetTotalQuestNumInDifficulty then returns 0.
		/// </summary>
		public Dictionary<int, int> questCountMap;
		public string stampAsset;
		/// <summary>
		/// A null or empty stampAsset gives an empty string instead of a path.
		/// </summary>
		public string GetStampPath() { return string.IsNullOrEmpty(stampAsset) ? string.Empty : string.Format("TexturesDL/Coop/Stamp/{0}.png", stampAsset); }

		public int GetTotalQuestNumInDifficulty(int difficulty)
		{
			int num;
			// A missing map or missing difficulty gives 0.
			return (questCountMap != null && questCountMap.TryGetValue(difficulty, out num)) ? num : 0;
		}
	}

	public class EventMission : Mission
	{
		public string campaignDifficultStampName;
		public string campaignDifficultStampPath;
		public LocationModel.EventStatusParam eventStatus;
		public LocationModel.EventTradeShop eventTradeShop;
		public int hasBoostCampaign;
		public string limitTimeInfo;
		public float newsPosX;
		public float newsPosY;
		public string newsUrl;
		public string newsUrlIcon;
		public LocationModel.PassiveItemInfo passiveItemInfo;

		public List<string> GetImageAssetPaths()
		{
			var paths = new List<string>();
			// Adds the banner path first, then the background path, skipping whichever name is
			// empty; an empty list means there are no images.
			if (!string.IsNullOrEmpty(bannerImg)) paths.Add(string.Format("TexturesDL/Coop/Event/{0}.png", bannerImg));
			if (hasBgImg()) paths.Add(string.Format("TexturesDL/Coop/Event/{0}.png", bgImg));
			return paths;
		}

		/// <summary>
		/// Static: builds the no-offset campaign stamp path from any name, without checking it.
		/// </summary>
		public static string GetNoOffsetCampaignStampPath(string name) { return string.Format("TexturesDL/Coop/CampaignStamp/NoOffset/{0}.png", name); }
		public string GetPrefabAssetPath() { return string.Format("Coop/Event/{0}/Prefab/EventLocation.prefab", locationId); }

		public string bgImg;
		public bool hasBgImg() { return !string.IsNullOrEmpty(bgImg); }
	}

	public class Quest
	{
		public int appear;
		public int bestPoint;
		public string bestPointFormat;
		public string campaignDesc;
		public int campaignIconId;
		public int campaignIconWeight;
		public string clearRequirement;
		public string colorLabelMainMissions;
		public string colorLabelName;
		public string colorLabelSubMissions;
		public string colorLabelTitleDifficulty;
		public string colorLabelTitleQuestCode;
		public int difficulty;
		public string dispRestCount;
		/// <summary>
		/// HasRewardList and HasTalkImg return false for null as well as empty values.
		/// </summary>
		public bool HasRewardList { get { return rewardList != null && rewardList.Count > 0; } }
		public bool HasTalkImg { get { return !string.IsNullOrEmpty(talkImg); } }
		public string hcText;
		public string imgAtlasPath;
		public string imgDescriptionBG;
		public string imgRequirementBG;
		public string imgSpriteBG;
		public string imgSubMissionDescription;
		public string imgTitleLine;

		public int alone;
		/// <summary>
		/// Only 1 means true; any other value, 0 included, gives false.
		/// </summary>
		public bool IsAlone { get { return alone == 1; } }

		/// <summary>
		/// New is judged by casting questStatus to QuestModel.Param.Status.
		/// </summary>
		public bool IsNew { get { return QuestStatus == QuestModel.Param.Status.New; } }

		public int talk;
		public bool IsTalk { get { return talk == 1; } }

		public int listId;
		public List<QuestModel.Param.MonsterInfo> monsterData = new List<QuestModel.Param.MonsterInfo>();
		public string name;
		public string[] questDescriptionList;
		public int questId;
		public List<QuestModel.Param.QuestStamp> questStampList = new List<QuestModel.Param.QuestStamp>();
		public QuestModel.Param.Status QuestStatus { get { return (QuestModel.Param.Status)questStatus; } }
		public int questStatus;
		public List<int> recommendJobList = new List<int>();
		public QuestRestrict restrict;
		public List<ItemModel.Param> rewardList = new List<ItemModel.Param>();
		public string talkEventName;
		public int teamBp;
		public int teamExp;
		public List<BaseModel.TipsGroup> tips = new List<BaseModel.TipsGroup>();
		/// <summary>
		/// Builds the offset from the two floats, with z always 0.
		/// </summary>
		public Vector3 GetTalkImgOffset() { return new Vector3(talkImgOffsetX, talkImgOffsetY, 0f); }

		public string talkImg;
		public float talkImgOffsetX;
		public float talkImgOffsetY;
		/// <summary>
		/// Formats talkImg as given, with no empty check; HasTalkImg tells whether a name is set.
		/// </summary>
		public string GetTalkImgPath() { return string.Format("TexturesDL/Coop/Talk/{0}.png", talkImg); }
	}

	public class RaidBoss
	{
		public string campaignImg;
		public CoopQuestModel.RaidBoss.DestroyAct destroyAct;
		public int locationId;
		public Status status;
		public class DestroyAct
		{
			public string asset;
			public int level;
			public string se;

			public bool CompareNotEqualTo(DestroyAct other)
			{
				// A null other counts as different; otherwise any differing field does.
				if (other == null) return true;
				return asset != other.asset || level != other.level || se != other.se;
			}
		}

		public class Status
		{
			public bool CompareNotEqualTo(Status other)
			{
				if (other == null) return true;
				// Returns false only when every field matches; expiredAt is compared as text and
				// HP as an exact float.
				return expiredAt != other.expiredAt || HP != other.HP || icon != other.icon || level != other.level || MaxHP != other.MaxHP;
			}
			public string expiredAt;
			public float HP;
			public string icon;
			public int level;
			public int MaxHP;
		}
	}

	public class RaidReward
	{
		public string detail;
		public PresentModel.Param[] reward;
		public string title;
	}

	public class MonthlyBoss
	{
		public CoopQuestModel.MonthlyBoss.BossStatus[] bosses;
		public Item item;
		public int locationId;
		public float rate;
		public class BossStatus
		{
			/// <summary>
			/// Widens the int hp to long.
			/// </summary>
			public long HP { get { return hp; } }
			public int hp;
			public string IconPath;
			public int id;
			public int modelId;
			public Vector3 ModelLightDir;
			public Vector3 ModelOffset;
			public Vector3 ModelRotation;
			public Vector3 ModelScale;

			/// <summary>
			/// Optional offsets by index; TwoModelOffset reads them with bounds checks.
			/// </summary>
			public Vector3[] twoModelOffsets;
			public Vector3 TwoModelOffset(int index)
			{
				// An index outside twoModelOffsets, or a missing array, falls back to ModelOffset.
				return (twoModelOffsets != null && index >= 0 && index < twoModelOffsets.Length) ? twoModelOffsets[index] : ModelOffset;
			}
		}

		public class Item
		{
			public int iId;
			// 所持数の表示文字列
			public string GetHaveNum()
			{
				// Looks the item up in the player's stock items by iId; if none is found, the
				// result is "0".
				var item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(x => x.iId == iId);
				return (item == null ? 0 : item.num).ToString();
			}
			public string GetImagePath() { return string.Format("TexturesDL/Item/item_{0}.png", iId); }
			public int requireNum;
		}
	}

	public class CoopCampaignBanner
	{
		public bool HasValidImgPath { get { return !string.IsNullOrEmpty(imgPath); } }
		public string imgPath;

		public string url;
		public string URL { get { return url; } }

		public string wideImgPath;
		/// <summary>
		/// Falls back to imgPath when no wide image is given.
		/// </summary>
		public string WideImgPath { get { return string.IsNullOrEmpty(wideImgPath) ? imgPath : wideImgPath; } }
	}
}
