/*
 * Describes the top screen state of the infinite dungeon. result carries decks, cards, rental
 * lists, dungeon and progress info, rewards, talk scripts and summon data. Several integer fields
 * are flags, read through helpers that are true only for 1. Lookup helpers search the lists and
 * fall back instead of throwing: GetCurrentDeck returns null when the index is out of range, and
 * GetStamina gives 100 for an unknown card. Path builders turn asset names into fixed texture or
 * prefab locations, and some of them return an empty string when the name is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 無限ダンジョン トップ情報
public class InfiniteTopModel : BaseModel
{
	/// <summary>
	/// A screen position built from x and y; GetPos always sets z to 0.
	/// </summary>
	public class ButtonPosition
	{
		public float x;
		public float y;
		public Vector3 GetPos { get { return new Vector3(x, y, 0f); } }
	}
	public static string URL = "ajax/infinite/top";

	public Param result = new Param();

	public class PostParameter
	{
		public int hard;
		public int lid;
		public int op;
		public int qid;
	}

	[Serializable]
	public class Param
	{
		/// <summary>
		/// Integer flags in this class count as set only when they equal 1; values such as 2 or -1
		/// read as false.
		/// </summary>
		public int allFloorClear;
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public int currentDeckNo;
		public int deckNoStart;
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public List<BaseModel.TipsGroup> dungeonHint = new List<BaseModel.TipsGroup>();
		public List<int> dungeonItemIds = new List<int>();
		public int enableGiveUp;

		public int enableSummon;
		public bool EnableSummon { get { return enableSummon == 1; } }

		public LocationModel.EventTradeShop eventTradeShop;
		public InfiniteTopModel.Param.ExtraAddParamsInfo extraAddParamsInfo;
		public string helpLink;
		public InfiniteTopModel.ButtonPosition helpLinkPosition;
		public InfiniteTopModel.InfiniteDungeonInfo info;
		public bool IsAllFloorClear { get { return allFloorClear == 1; } }

		public int partyDecision;
		public bool IsPartyDecision { get { return partyDecision == 1; } }

		public int mode;
		public List<int> modeList = new List<int>();
		public List<int> monsterModelIds = new List<int>();
		public InfiniteTopModel.InfinitePassedTalkInfo passedTalkScriptInfo;
		public string popUpHelpUrl;
		public InfiniteTopModel.InfiniteProgress progress;
		public int qid;
		public List<CardModel.Param> rentalCardList = new List<CardModel.Param>();
		public List<WeaponModel.Param> rentalWeaponList = new List<WeaponModel.Param>();
		public List<InfiniteTopModel.InfiniteRestrictInfo> restrictStatus = new List<InfiniteTopModel.InfiniteRestrictInfo>();
		public InfiniteTopModel.InfiniteRewardInfo rewardStatus;
		public InfiniteTopModel.InfiniteTalkInfo talkScriptInfo;
		public string topBGM;
		public List<InfiniteTopModel.TradingCardSummonCardData> tradingCardSummonCardData = new List<InfiniteTopModel.TradingCardSummonCardData>();
		public List<int> tradingCardSummonMonsterIds = new List<int>();
		public string treasureLink;
		public int tutorialAnyTime;
		public string tutorialRes;
		public string tutorialTitle;
		public int warning;

		public string bgAsset;
		public string titleAsset;
		public string locationAsset;
		/// <summary>
		/// Returns an empty string, not a path, when bgAsset is null or empty; e.g. "b01" gives
		/// "TexturesDL/Infinite/b01.png".
		/// </summary>
		public string GetBGAssetPath() { return string.IsNullOrEmpty(bgAsset) ? string.Empty : string.Format("TexturesDL/Infinite/{0}.png", bgAsset); }

		public DeckModel.Param GetCurrentDeck()
		{
			// currentDeckNo is a zero-based index into decks. With 3 decks, 0 to 2 return a deck,
			// while 3 or -1 return null, so callers must handle null.
			return (currentDeckNo >= 0 && currentDeckNo < decks.Count) ? decks[currentDeckNo] : null;
		}

		public string GetLocationPath() { return string.IsNullOrEmpty(locationAsset) ? string.Empty : string.Format("Infinite/Location/{0}.prefab", locationAsset); }

		/// <summary>
		/// Stamina values per card, keyed by ucId; GetStamina and RemoveStaminaLess both search
		/// this list.
		/// </summary>
		public List<StaminaInfo> staminaList = new List<StaminaInfo>();
		public class StaminaInfo
		{
			public string ucId;
			public int stamina;
		}
		public int GetStamina(string ucId)
		{
			var s = staminaList.Find(x => x.ucId == ucId);
			// Uses the first entry whose ucId matches. A card with no entry reads as 100, so a
			// missing entry and a stored 100 look the same.
			return s == null ? 100 : s.stamina;
		}

		public int summonerCardId;
		public InfiniteTopModel.TradingCardSummonCardData GetSummonerCardData()
		{
			// Compares summonerCardId against cId and returns the first match, or null when
			// nothing matches.
			return tradingCardSummonCardData.Find(x => x.cId == summonerCardId);
		}

		// 題目はプレハブ（呼び出し側が Instantiate して GameObject として置く）。無ければ空
		public string GetTitleAssetPath() { return string.IsNullOrEmpty(titleAsset) ? string.Empty : string.Format("Infinite/Title/{0}.prefab", titleAsset); }

		public List<int> challengeCardIds = new List<int>();
		/// <summary>
		/// A null card is never a challenge card; otherwise the card counts only if its cId is in
		/// challengeCardIds.
		/// </summary>
		public bool IsChallengeCard(CardModel.Param card) { return card != null && challengeCardIds.Contains(card.cId); }

		public List<string> limitUnitUcIds = new List<string>();
		/// <summary>
		/// Exact string match against limitUnitUcIds; a null ucId matches only a null entry.
		/// </summary>
		public bool IsContinasLimitUnit(string ucId) { return limitUnitUcIds.Contains(ucId); }

		public bool IsDisplayGiveUp() { return enableGiveUp == 1; }

		public int limitedReward;
		public bool IsExistLimitedReward() { return limitedReward == 1; }

		public bool IsMonster(int id) { return monsterModelIds.Contains(id); }

		public int staminaFree;
		public bool IsStaminaFree() { return staminaFree == 1; }

		/// <summary>
		/// Removes every entry for the ucId; after that, GetStamina reports 100 for that card.
		/// </summary>
		public void RemoveStaminaLess(string ucId) { staminaList.RemoveAll(x => x.ucId == ucId); }

		public class ExtraAddParamsInfo
		{
			public InfiniteTopModel.AddParamInfo atkInfo;
			public InfiniteTopModel.AddParamInfo defInfo;
			public InfiniteTopModel.AddParamInfo hpInfo;
		}
	}

	public class InfiniteDungeonInfo
	{
		public float bgBlurMax;
		public string clearRequirement;
		public string hcText;
		public QuestRestrict restrict;

		/// <summary>
		/// The main boss and its parts share this list; the joint field tells them apart.
		/// </summary>
		public List<InfiniteTopModel.InfiniteBossInfo> bosses = new List<InfiniteTopModel.InfiniteBossInfo>();
		// ボス本体（joint 指定がないもの）
		public InfiniteTopModel.InfiniteBossInfo GetBossParent() { return bosses.Find(b => string.IsNullOrEmpty(b.joint)); }

		/// <summary>
		/// The complement of GetBossParent: every boss that has a joint name, in list order, or an
		/// empty list when none has one.
		/// </summary>
		public List<InfiniteTopModel.InfiniteBossInfo> GetBossParts() { return bosses.FindAll(b => !string.IsNullOrEmpty(b.joint)); }

		public string questEffectText;
		/// <summary>
		/// Null becomes an empty string, so callers never receive null; GetSectionTitle below does
		/// the same.
		/// </summary>
		public string GetQuestEffectText() { return questEffectText ?? string.Empty; }

		public string sectionTitle;
		public string GetSectionTitle() { return sectionTitle ?? string.Empty; }
	}

	public class InfiniteProgress
	{
		public string atlasPath;
		public InfiniteTopModel.ButtonPosition buttonPos;
		public int charaIconPosX;
		public int charaIconPosY;
		public int endPosY;
		public int labelPosX;
		public int labelPosY;
		public string mapBaseBg;
		public string mapFrameImage;
		public string mapIcon;
		public string mapImagePath;
		public string mapLabelSprite;
		public string mapMaskImage;
		public string mapName;
		public int maskInvalid;
		public int resultEffect;
		public int startPosY;

		public string buttonImage;
		/// <summary>
		/// Unlike GetBGAssetPath, this always builds a path; a null buttonImage formats as empty,
		/// which gives "TexturesDL/Infinite/.png".
		/// </summary>
		public string GetButtonImagePath() { return string.Format("TexturesDL/Infinite/{0}.png", buttonImage); }
	}

	public class InfiniteBossInfo
	{
		public string joint;
		public int monsterId;
		/// <summary>
		/// modelId is zero-padded to eight digits, so 1234 gives
		/// "Monster/Animations/mon_00001234.controller"; GetModelPath pads the same way.
		/// </summary>
		public string GetAnimationPath() { return string.Format("Monster/Animations/mon_{0:D8}.controller", modelId); }

		public int modelId;
		public int size;
		public string GetModelPath() { return string.Format("Monster/Models/mon_{0:D8}.prefab", modelId); }

		public int GetSize() { return size; }
		/// <summary>
		/// Returns size only when id equals monsterId and 0 for any other id; e.g. with monsterId 7
		/// and size 3, GetSize(7) is 3 and GetSize(8) is 0.
		/// </summary>
		public int GetSize(int id) { return id == monsterId ? size : 0; }
	}

	public class InfiniteRestrictInfo
	{
		public string clearRequirement;
		public int current;
		public int level;
		public string restrictText;
		public string sectionTitle;

		public string questEffectText;
		public string GetQuestEffectText() { return questEffectText ?? string.Empty; }
	}

	public class InfiniteFloorRewardInfo
	{
		public int current;
		public List<InfiniteTopModel.InfiniteFloorRewardItemInfo> firstRewards = new List<InfiniteTopModel.InfiniteFloorRewardItemInfo>();
		public int getFirstReward;
		public int level;
		public string sectionTitle;
	}

	/// <summary>
	/// Extends the present data with a count, exposed read-only through Num.
	/// </summary>
	public class InfiniteFloorRewardItemInfo : PresentModel.Param
	{
		public int num;
		public int Num { get { return num; } }
	}

	public class InfiniteRewardInfo
	{
		public int currentFloor;
		public List<InfiniteTopModel.InfiniteFloorRewardInfo> floorRewards = new List<InfiniteTopModel.InfiniteFloorRewardInfo>();
	}

	public class InfinitePassedTalkInfo
	{
		public InfiniteTopModel.ButtonPosition buttonPos;
		public string itemLabelColor;
		public string itemLineSprite;
		public string itemSprite;
		public string itemStoryColor;
		public List<InfiniteTopModel.InfinitePassedTalkScriptInfo> talkScripts = new List<InfiniteTopModel.InfinitePassedTalkScriptInfo>();

		public string buttonImage;
		public string itemAtlas;
		public string location;
		public string GetButtonImagePath() { return string.Format("TexturesDL/Infinite/{0}.png", buttonImage); }

		/// <summary>
		/// Both build prefab paths under Infinite/ from the stored names, with no empty check.
		/// </summary>
		public string GetItemAtlasPath() { return string.Format("Infinite/Atlas/{0}.prefab", itemAtlas); }
		public string GetLocationPath() { return string.Format("Infinite/Location/{0}.prefab", location); }
	}

	public class InfinitePassedTalkScriptInfo
	{
		public string scriptName;
		public string title;
	}

	public class InfiniteTalkInfo
	{
		public List<InfiniteTopModel.InfiniteTalkScriptInfo> talkScripts = new List<InfiniteTopModel.InfiniteTalkScriptInfo>();
	}

	public class InfiniteTalkScriptInfo
	{
		public string scriptCd;
		public string scriptName;
	}

	public class TradingCardSummonCardData
	{
		public int cId;
		public int elementType;
		public int monsterId;
		public XorInt motionSubType;
		public int styleId;
		public int weaponClass;
		public int weaponSubId;
	}

	/// <summary>
	/// A number paired with its text; ExtraAddParamsInfo holds one each for atk, def and hp.
	/// </summary>
	public class AddParamInfo
	{
		public int num;
		public string text;
	}
}
