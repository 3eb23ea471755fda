/*
 * Describes the reply to the quest complete endpoint at URL. result holds changed stock lists,
 * decks, before and after user status, and nested reward sections for each quest kind. Several 0/1
 * integer flags are read through bool helpers. A few helpers build asset paths from ids or names,
 * or turn raw numbers into gauge rates and enum values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// クエスト完了
public partial class QuestCompleteModel : BaseModel
{
	/// <summary>
	/// This is the path relative to the server, not a full address.
	/// </summary>
	public static string URL = "ajax/quest/complete";

	/// <summary>
	/// Filled from the reply; its lists start empty.
	/// </summary>
	public Param result = new Param();

	// 報酬の種類
	public enum RewardTypeIndex
	{
		/// <summary>
		/// These numbers match PresentModel.Param.TypeIndex for the same names, for example Item is
		/// 8 in both. Numbers with no name here, such as 12 or 18, still cast but match no member.
		/// </summary>
		Card = 1,
		Gold = 2,
		Eather = 3,
		Mate = 4,
		Crystal = 5,
		Weapon = 6,
		Building = 7,
		Item = 8,
		Soul = 9,
		Accessory = 10,
		ExBoard = 11,
		AdvancedJobItem = 15,
		Emblem = 17,
	}

	[Serializable]
	public class Param
	{
		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
		public UserStatusModel.AddParameter addParameter;
		public AdvancedJobItemModel.Param advancedJobItemInfo;
		public List<string> bestConditionList = new List<string>();
		public QuestCompleteModel.BountyHuntResult bountyHuntResult;
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public ClearFloorTo clearFloorTo;
		public string clearFloorTxt;
		public bool completeTower;
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public int endFloor;
		public bool exploreTutorial;
		public List<ExBoardModel.Param> fragments = new List<ExBoardModel.Param>();
		public GambleQuestModel.Complete gambleResult;
		public bool isExploreOpen;
		public bool IsRankUpTest;
		public bool isWeaponCombineOpen;
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public BaseModel.MonsterBookData monsterBook;
		public List<string> nightmareModeOpenMsg = new List<string>();
		public List<QuestCompleteModel.PartyInfo> partyInfoList = new List<QuestCompleteModel.PartyInfo>();
		public LocationModel.PassiveItemInfo passiveItemInfo;
		public QuestResultTalk questResultTalk;
		public string resultAct;
		public string resultIcon;
		public string resultTimeText;
		public string resultTitle;
		public QuestCompleteModel.ResultReward retRewards;
		public QuestCompleteModel.SpecialBehaviorData specialBehaviorData;
		/// <summary>
		/// Pairs a unit card ucId with its staminaLess value.
		/// </summary>
		public List<QuestCompleteModel.Param.StaminaLessInfo> staminaLessUcIds = new List<QuestCompleteModel.Param.StaminaLessInfo>();
		public string towerTitle;
		public List<QuestCompleteModel.UserCard> userCards = new List<QuestCompleteModel.UserCard>();
		/// <summary>
		/// Holds the status as it was before the quest and as it is after.
		/// </summary>
		public UserStatusInfo userStatus;
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		/// <summary>
		/// Only the value 1 counts; 0, 2 or any other value gives false.
		/// </summary>
		public bool IsBackToEventList() { return backToEventList == 1; }

		public int boostMoney;
		public int boostSoul;
		public int boostEventMoney;
		public int boostItem;
		public int boostCampaign;
		public int backToEventList;
		/// <summary>
		/// Combines only the money, soul and event money flags. The item and campaign boosts are
		/// not part of this check.
		/// </summary>
		public bool IsBoosted() { return IsBoostedMoney() || IsBoostedSoul() || IsBoostedEventMoney(); }

		/// <summary>
		/// Each boost flag is on only when it is exactly 1.
		/// </summary>
		public bool IsBoostedEventMoney() { return boostEventMoney == 1; }
		public bool IsBoostedMoney() { return boostMoney == 1; }
		public bool IsBoostedSoul() { return boostSoul == 1; }
		public bool IsCampaignBoosted() { return boostCampaign == 1; }
		public bool IsItemBoosted() { return boostItem == 1; }

		public class StaminaLessInfo
		{
			public string ucId;
			public int staminaLess;
		}
		public class WeaponEnhance
		{
			public QuestCompleteModel.Param.WeaponEnhance.Param getParam;
			/// <summary>
			/// prevParam and getParam hold the weapon's stat ranks and values before and after
			/// enhancement, matched by uwId.
			/// </summary>
			public QuestCompleteModel.Param.WeaponEnhance.Param prevParam;
			public string uwId;
			public class WeaponEnhanceStatusInfo
			{
				public int rank;
				public int value;
			}
			public class Param
			{
				public QuestCompleteModel.Param.WeaponEnhance.WeaponEnhanceStatusInfo atk;
				public QuestCompleteModel.Param.WeaponEnhance.WeaponEnhanceStatusInfo def;
				public QuestCompleteModel.Param.WeaponEnhance.WeaponEnhanceStatusInfo elemAtk;
				public QuestCompleteModel.Param.WeaponEnhance.WeaponEnhanceStatusInfo hit;
			}
		}

		public class RandomDropRewards
		{
			public List<QuestCompleteModel.Param.RandomDropRewards.RandomDropAccessories> accessory = new List<QuestCompleteModel.Param.RandomDropRewards.RandomDropAccessories>();
			public class RandomDropAccessories
			{
				public List<AccessoryModel.Param> drops = new List<AccessoryModel.Param>();
				public Texts texts;
				public AccessoryModel.Param userRandomDropAccessory;

				public string baseImage;
				/// <summary>
				/// A null baseImage formats as empty, giving "Event/RandomAccessory/Textures/.png".
				/// </summary>
				public string GetBaseImagePath() { return string.Format("Event/RandomAccessory/Textures/{0}.png", baseImage); }

				public class Texts
				{
					public Confirm confirm;
					public Drops drops;
					public PossessionStatus possessionStatus;
					public string recovery;
				}

				public class Confirm
				{
					public string caution;
					public string receiveConfirm;
					public string sellAllConfirm;
					public string title;
				}

				public class Drops
				{
					public string title;
				}

				public class PossessionStatus
				{
					public string notPossession;
					public string title;
				}
			}
		}

		public class ImageDialog
		{
			public enum DialogType
			{
				Ok,
				YesNo,
			}
		}

		public class ClearFloorTo
		{
			public string txt;
		}

		public class QuestResultTalk
		{
			public string charaAsset;
			public string charaName;
			public string comment;
			public string commentAsset;
			public string voiceAsset;
		}

		public class UserStatusInfo
		{
			public UserStatusModel.Param after;
			public UserStatusModel.Param before;
		}
	}

	public class RewardInfo
	{
		public float achieveScore;
		public List<AccessoryModel.Param> getAccessories = new List<AccessoryModel.Param>();
		public List<AdvancedJobItemModel.Item> getAdvancedJobItems = new List<AdvancedJobItemModel.Item>();
		public int getAether;
		public List<CardModel.Param> getCards = new List<CardModel.Param>();
		public int getCrystal;
		public List<EmblemModel.Info> getEmblems = new List<EmblemModel.Info>();
		public List<ExBoardModel.Param> getFragments = new List<ExBoardModel.Param>();
		public List<ItemModel.Param> getItems = new List<ItemModel.Param>();
		public int getMoney;
		public List<BuildingModel.Param> getOrnaments = new List<BuildingModel.Param>();
		public int getSoul;
		public List<StampModel.StampReceiveParam> getStamps = new List<StampModel.StampReceiveParam>();
		public List<QuestCompleteModel.RewardInfo.Ticket> getTicket = new List<QuestCompleteModel.RewardInfo.Ticket>();
		public List<WeaponModel.Param> getWeapons = new List<WeaponModel.Param>();
		public string message;
		public int rank;
		public string rankName;
		public string rankUpLogoName;
		/// <summary>
		/// A RewardInfo can nest another one of the same type here.
		/// </summary>
		public QuestCompleteModel.RewardInfo rewards;

		public class Ticket
		{
			public int id;
			public int getNum;
			public string name;
			public string img;
			public string message;
		}
	}

	public partial class SubMissionReward
	{
		public partial class ClearIds
		{
			public partial class Info
			{
				/// <summary>
				/// A rewardType of 0 means the slot is empty.
				/// </summary>
				public bool IsValid { get { return rewardType != 0; } }
				public string name;
				/// <summary>
				/// The same raw rewardType is cast to both enums, so one number can be read as
				/// either.
				/// </summary>
				public PresentModel.Param.TypeIndex PresentType { get { return (PresentModel.Param.TypeIndex)rewardType; } }
				public int rewardId;
				public int rewardNum;
				public int rewardRarity;

				public QuestCompleteModel.RewardTypeIndex RewardType
				{
					get { return (QuestCompleteModel.RewardTypeIndex)rewardType; }
					// Writing RewardType stores its number back into rewardType.
					set { rewardType = (int)value; }
				}

				public int rewardType;
			}
		}
	}

	public partial class UserCard
	{
		public QuestCompleteModel.UserCard.LoveInfo after;
		public QuestCompleteModel.UserCard.LoveInfo before;
		/// <summary>
		/// One range per love level. Each holds the previous and next line levels.
		/// </summary>
		public List<QuestCompleteModel.UserCard.LoveLevelInfo> loveInfos = new List<QuestCompleteModel.UserCard.LoveLevelInfo>();
		public bool lvMaxUnlocked;

		public class LoveInfo
		{
			public float love;
			public int loveLevel;
			public string ucId;
		}
	}

	public class ResultAdvancedJobItem
	{
		public string dialogText;

		public AdvancedJobItemModel.Item getItem;
		public AdvancedJobItemModel.Item exceedItem;
		public AdvancedJobItemModel.Item current;
		public AdvancedJobItemModel.Item GetItems { get { return getItem; } }
		public AdvancedJobItemModel.Item ExceedItems { get { return exceedItem; } }
		public AdvancedJobItemModel.Item Current { get { return current; } }
		/// <summary>
		/// True when getItem is missing or its num is 0 or less.
		/// </summary>
		public bool IsEmpty { get { return getItem == null || getItem.num <= 0; } }
		/// <summary>
		/// True only when exceedItem exists and its num is positive.
		/// </summary>
		public bool HasExceed { get { return exceedItem != null && exceedItem.num > 0; } }
	}

	public class PartyInfo
	{
		public CardModel.Param card;
		public bool following;
		public UserInfoModel.Param userInfo;
		public UserStatusModel.Param userStatus;
	}

	public partial class ResultReward
	{
		public QuestCompleteModel.AreaScoreAchieveRewards areaScoreAchieveRewards;
		public QuestCompleteModel.Drop drops;
		public List<QuestCompleteModel.RewardInfo> dungeonPresents = new List<QuestCompleteModel.RewardInfo>();
		public QuestCompleteModel.Drop dungeonRewards;
		public ExploreCompleteModel.ExploreReward exploreRewards;
		public string message;
		public int messageType;
		public QuestCompleteModel.RewardInfo questRewards;
		public QuestCompleteModel.RaidAchieveRewards raidAchieveRewards;
		public RankingRewards rankingRewards;
		public QuestCompleteModel.ScoreAttackRewards scoreAttackRewards;
		public QuestCompleteModel.ShareHouseRewardInfo shareHouseRewards;
		public TimeAttackRewards timeAttackRewards;
		public TowerAttackRewards towerAttackRewards;

		public class RankingRewards
		{
			public int bestTime;
			public int rank;
			public QuestCompleteModel.Drop rewards;
			public QuestCompleteModel.AreaScoreAchieveRewards scoreRewards;
			public int time;
		}

		public class TimeAttackRewards
		{
			public bool IsNewRecord;
			public int playingTime;
			public int restTime;
			public QuestCompleteModel.Drop rewards;
			public QuestCompleteModel.AreaScoreAchieveRewards scoreAchieveRewards;
			public int timeAttackGrade;
		}

		public class TowerAttackRewards
		{
			/// <summary>
			/// Raw integer, unlike the bool IsNewRecord next to it.
			/// </summary>
			public int allClear;
			public int clearFloor;
			public int grade;
			public bool IsNewRecord;
			public int restTime;
			public QuestCompleteModel.Drop rewards;
			public int timeAttackGrade;
			public int totalFloor;
		}
	}

	public class AreaScoreAchieveRewards
	{
		public List<QuestCompleteModel.AreaScoreAchieveRewards.BonusMission> bonusMissions = new List<QuestCompleteModel.AreaScoreAchieveRewards.BonusMission>();
		public int currentScore;
		public string dlAtlasName;
		public int fromScore;
		public List<QuestCompleteModel.RewardInfo> getRewards = new List<QuestCompleteModel.RewardInfo>();
		public QuestCompleteModel.AreaScoreAchieveRewards.ScoreInfo lastInfo;
		public string levelChangeScoreBonusText;
		public QuestCompleteModel.AreaScoreAchieveRewards.ScoreInfo nextInfo;
		public string rankUpSound;
		public int showNextReward;
		public string theme;
		public string unit;

		public class ScoreInfo
		{
			/// <summary>
			/// An integer flag; it is not converted to a bool here.
			/// </summary>
			public int isEnd;
			public int rank;
			public string rankName;
			public float score;
			public int rewardId;
			public int rewardNum;
			/// <summary>
			/// Uses the UI icon type enum directly instead of a raw number.
			/// </summary>
			public UI_PresentIcon.IconInfo.Type rewardType;
		}
		public class BonusMission
		{
			public string clearCountText;
			public int isClear;
			public int score;
			public string text;
		}
	}

	public class ShareHouseCharaInfo
	{
		public QuestCompleteModel.ShareHouseCharaInfo.HeartInfo afterInfo;
		public QuestCompleteModel.ShareHouseCharaInfo.HeartInfo beforeInfo;
		public int gainedHeart;
		public string name;

		public int charaId;
		/// <summary>
		/// For example, charaId 12 gives "TexturesDL/ShareHouse/Chara/icon_12.png".
		/// </summary>
		public string GetIconPath() { return string.Format("TexturesDL/ShareHouse/Chara/icon_{0}.png", charaId); }

		public class HeartInfo
		{
			public int heartLevel;
			public int heart;
			public int nextHeart;
			public int heartRemain;
			public int maxHeartLevel;
			/// <summary>
			/// At or above maxHeartLevel counts as maxed.
			/// </summary>
			public bool IsLvMax { get { return heartLevel >= maxHeartLevel; } }
			/// <summary>
			/// A full gauge is shown at max level or when nextHeart is 0 or less, which keeps the
			/// division from running. Otherwise the rate is clamped heart/nextHeart: 30/120 gives
			/// 0.25 and 150/120 gives 1.
			/// </summary>
			public float GetGaugeRate { get { return (IsLvMax || nextHeart <= 0) ? 1f : Mathf.Clamp01((float)heart / nextHeart); } }
		}
	}

	public class ShareHouseRewardInfo
	{
		public float dailyBonusRate;
		public string icon;

		public int friendData;
		public int playEvent;
		/// <summary>
		/// Only the value 1 counts as true, and playEvent is read the same way.
		/// </summary>
		public bool IsFriendData { get { return friendData == 1; } }

		public bool IsPlayEvent { get { return playEvent == 1; } }
		public int money;
		public QuestCompleteModel.ShareHouseCharaInfo shareHouseCharacters;
		public int statusValue;

		public string addJobLogo;
		/// <summary>
		/// An empty or null addJobLogo means no job was added, and the logo getter then gives null.
		/// </summary>
		public bool IsAddJob { get { return !string.IsNullOrEmpty(addJobLogo); } }
		// 追加された職のロゴ（なければ null）
		public string GetAddJobLogoAsset() { return IsAddJob ? string.Format("ShareHouse/Prefab/{0}.prefab", addJobLogo) : null; }
	}

	public class RaidAchieveRewards
	{
		public int currentScore;
		public int fromScore;
		/// <summary>
		/// These arrays have no initializer, unlike the List fields, so they start as null.
		/// </summary>
		public QuestCompleteModel.RaidAchieveRewards.PointRate[] getPointRates;
		public QuestCompleteModel.RaidAchieveRewards.Point[] getPoints;
		public QuestCompleteModel.RewardInfo[] getRewards;
		public float getScore;
		public QuestCompleteModel.AreaScoreAchieveRewards.ScoreInfo lastInfo;
		public QuestCompleteModel.AreaScoreAchieveRewards.ScoreInfo nextInfo;
		public RaidBossInfo raidBossInfo;
		public string theme;
		public string unit;

		public class PointRate
		{
			public float rate;
			public string text;
		}
		public class RaidBossData
		{
			public string hp;
			/// <summary>
			/// HpBefore and HpMax are longs, while hp and maxHp are kept as strings.
			/// </summary>
			public long HpBefore;
			public long HpMax;
			public Texture2D iconTex;
			/// <summary>
			/// Uses the same path format as GetIconPaths below.
			/// </summary>
			public string ImgPath { get { return string.Format("TexturesDL/Raid/Boss/{0}.png", icon); } }
			public int level;
			public string maxHp;

			public string icon;
		}
		public class Point
		{
			public int point;
			public string text;
			public int value;
		}

		public class RaidBossInfo
		{
			public int damage;

			public List<string> GetIconPaths()
			{
				var paths = new List<string>();
				// A null raidBosses gives an empty list instead of null.
				if (raidBosses == null) return paths;
				// One path per boss, in array order. Icons "a" and "b" give two paths ending
				// "a.png" and "b.png".
				foreach (var boss in raidBosses) paths.Add(string.Format("TexturesDL/Raid/Boss/{0}.png", boss.icon));
				return paths;
			}
			public QuestCompleteModel.RaidAchieveRewards.RaidBossData[] raidBosses;
		}
	}

	public class MonthlyBossAchieveRewards
	{
		public CoopQuestModel.MonthlyBoss.BossStatus[] bossList;
		public int bossStatus;
		public QuestCompleteModel.MonthlyBossAchieveRewards.PointRate[] getPointRates;
		public QuestCompleteModel.MonthlyBossAchieveRewards.Point[] getPoints;
		public string name;
		public Rate rate;
		public string theme;
		public int totalBossHP;
		public int totalDamage;
		public int totalPoint;
		public string unit;
		public class Point
		{
			public int point;
			public string text;
			/// <summary>
			/// Here value is a string, while RaidAchieveRewards.Point stores it as an int.
			/// </summary>
			public string value;
		}
		public class PointRate
		{
			public float rate;
			public string text;
		}

		public class Rate
		{
			public int after;
			public int before;
			public string stringAfterScore;
			public string stringBeforeScore;
		}
	}

	public class OtherRewardInfo
	{
		public string browseJumpUrl;
		public string jumpMessage;
	}

	public class GuildRankingReward
	{
		public int afterPoint;
		public int beforePoint;
		public NextTotalReward nextTotalReward;
		/// <summary>
		/// rewardsPoints starts empty. Together with totalGuildRankingRewards, it lists guild
		/// ranking points and the rewards collected.
		/// </summary>
		public List<int> rewardsPoints = new List<int>();
		public List<QuestCompleteModel.RewardInfo> totalGuildRankingRewards = new List<QuestCompleteModel.RewardInfo>();

		public class NextTotalReward
		{
			public int boxRarity;
			public float currentPoint;
			public int point;
			public List<GlobalDataManager.Item> rewards = new List<GlobalDataManager.Item>();
		}
	}

	public class ScoreAttackRewards
	{
		public int bestScore;
		public int bonus;
		public QuestCompleteModel.ResultDesignParam design;
		public int grade;
		public bool IsNewRecord;
		public int originalScore;
		public int playingTimeScore;
		public RankInfo rankInfo;
		public int restTime;
		public QuestCompleteModel.Drop rewards;
		/// <summary>
		/// The score is a string, while bestScore and originalScore are ints.
		/// </summary>
		public string score;
		public QuestCompleteModel.AreaScoreAchieveRewards scoreAchieveRewards;
		public int scoreRate;
		public int updateScore;

		public class RankInfo
		{
			public int nextExp;
			public int nowRank;
		}
	}

	public class Drop
	{
		/// <summary>
		/// Some kinds hold their entries as strings and others as ints. All lists start empty.
		/// </summary>
		public List<string> getAccessories = new List<string>();
		public List<string> getCards = new List<string>();
		public List<string> getFragments = new List<string>();
		public List<int> getItems = new List<int>();
		public List<int> getOrnaments = new List<int>();
		public List<int> getPassiveItems = new List<int>();
		public List<string> getWeapons = new List<string>();
		public class EventTicket
		{
			public string description;
			public string img;
			public string name;
			public int num;
		}
	}

	public class BountyHuntResult
	{
		public int bounty;
		public int monsterId;
		public string monsterName;
	}

	public class SpecialRewardInfo
	{
		public string comment;
		public string dialogMsg;
		public int getCnt;
		public string imagePath;
		public string name;
		public int rewardNum;
		public int totalCnt;
		public int type;
	}

	public class SpecialBehaviorData
	{
		public AfterAction afterAction;
		/// <summary>
		/// None is the default value, 0, of this enum.
		/// </summary>
		public enum AfterActionType
		{
			None,
			AutoWarp,
		}

		public class AfterAction
		{
			public QuestCompleteModel.SpecialBehaviorData.AfterActionType actionType;
			/// <summary>
			/// An integer that goes with actionType; its meaning depends on the action.
			/// </summary>
			public int actionVal;
		}
	}

	public class ResultDesignParam
	{
		public int id;
		public QuestCompleteModel.ResultDesignParam.DesignInfo info;

		public class DesignInfo
		{
			public int effectId;
			public string name;
			public string rateName;
		}
	}

	public class EventStatusRankChangeInfo
	{
		public List<string> messageList = new List<string>();
		public string rankName;
		public string title;

		public string image;
		/// <summary>
		/// For example, image "r1" gives "TexturesDL/Event/Rank/r1.png".
		/// </summary>
		public string GetImagePath() { return string.Format("TexturesDL/Event/Rank/{0}.png", image); }
	}
}
