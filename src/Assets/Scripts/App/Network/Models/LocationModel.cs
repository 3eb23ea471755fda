/*
 * Holds one location's display and behavior settings inside result. Param combines raw integer
 * flags with asset names. Most flags are read through a helper that is true only for 1. Path
 * helpers turn the asset names into fixed texture or prefab paths: some return an empty string
 * when the name is missing, and others always build a path. Nested classes carry optional sections
 * such as lock info, dialog settings, passive items, score-attack progress and action points, and
 * helpers like ExistsScoreAttackProgress test their presence with null checks. ActionPointParam
 * works out the current point total from the stored count and the time elapsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ロケーション情報
public class LocationModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public LocationAdditionalInfo additionalInfo;
		public int areaId;
		public string bgm;
		public string buttonName;
		public int category;
		public LocationModel.DialogInfo dialogInfo;
		public int eventBoardStatus;
		public List<AdditionalEventButtonInfo> eventButtonInfo = new List<AdditionalEventButtonInfo>();
		public int eventListId;
		public LocationModel.EventStatusParam eventStatus;
		public LocationModel.EventTradeShop eventTradeShop;
		public int eventType;
		/// <summary>
		/// scoreAttackProgressUI and SharehouseRank are optional sections; these two properties
		/// only test them for null.
		/// </summary>
		public bool ExistsScoreAttackProgress { get { return scoreAttackProgressUI != null; } }
		public int hasModeOpenMsgFlg;
		public bool HasShareHouseRank { get { return SharehouseRank != null; } }
		public string helpUrl;
		public int hideLocationFlag;
		public int hideTalkItemStoryLine;
		public int hideTopUI;
		public int iconDepth;
		public string iconName;
		public string IconName { get { return iconName; } }
		public float iconScale;

		public int isAreaChange;
		/// <summary>
		/// Flag convention for these fields: only 1 means true, and any other value, including 2,
		/// reads as false.
		/// </summary>
		public bool IsAreaChange { get { return isAreaChange == 1; } }

		public int isBidGame;
		public bool IsBidGame { get { return isBidGame == 1; } }

		public int isBoardQuest;
		public bool IsBoardQuest { get { return isBoardQuest == 1; } }

		public int isChallengeDungeon;
		public bool IsChallengeDungeon { get { return isChallengeDungeon == 1; } }

		public int isChangeScene;
		public bool IsChangeScene { get { return isChangeScene == 1; } }

		public int isEventTower;
		public bool IsEventTower { get { return isEventTower == 1; } }

		/// <summary>
		/// A real bool, unlike the integer flags around it.
		/// </summary>
		public bool isLock;

		public int isModeChange;
		public bool IsModeChange { get { return isModeChange == 1; } }

		public int isNeedChangeTitleBG;
		public bool IsNeedChangeTitleBG { get { return isNeedChangeTitleBG == 1; } }

		public bool IsNeedModeOpenMsg { get { return hasModeOpenMsgFlg == 1; } }

		public int isSummonBattle;
		public bool IsSummonBattle { get { return isSummonBattle == 1; } }

		public int isUseEventBoardTicket;
		public bool IsUseEventBoardTicket { get { return isUseEventBoardTicket == 1; } }

		public int isWeaponEnhance;
		public bool IsWeaponEnhance { get { return isWeaponEnhance == 1; } }

		public LocationModel.Param.LocationDialogParam locationDialogParam;
		public LocationModel.Param.LocationEffectType locationEffectType;
		public int locationId;
		public int lockBpLv;
		public string lockBpName;
		public LockInfo lockInfo;
		public MoveInfo moveInfo;
		public string name;
		public string newsUrl;
		public string newsUrlIcon;
		public NewsUrlIconPosition newsUrlIconPosition;
		public string notTouchableMsg;
		public LocationModel.PassiveItemInfo passiveItemInfo = new LocationModel.PassiveItemInfo();	// 持ち物の無いロケーションは空（呼び出し側は IsEmpty を見る）

		public float x;
		public float y;
		/// <summary>
		/// z is always 0.
		/// </summary>
		public Vector3 Pos { get { return new Vector3(x, y, 0f); } }

		public int prevLocationId;
		public string questListTitleBG;
		public string questListTitleColor;
		public LocationModel.ScoreAttackProgressUI scoreAttackProgressUI;
		public LocationModel.ShareHouseRank SharehouseRank;
		public LocationModel.ShopTradeInfo shopTradeInfo;
		public int status;
		public LocationModel.ActionPointParam userActionPointInfo;
		public int userEventBoardTicket;
		public string walkModelName;
		public int warpId;
		public AreaModel.Param.Difficulty warpMode;
		public List<LocationModel.WeaponEnhanceGroupParam> weaponEnhanceGroup = new List<LocationModel.WeaponEnhanceGroupParam>();
		public WebviewButton webviewButton;

		public string bgImg;
		/// <summary>
		/// The background name goes through the shared static builder with no empty check, so a
		/// missing bgImg still produces a path.
		/// </summary>
		public string GetImageAssetPath() { return GetLocationImageAssetPath(bgImg); }

		public string designAtlas;
		/// <summary>
		/// Check this before calling GetLocationDesignAtlasPath, which builds a path even when
		/// designAtlas is empty.
		/// </summary>
		public bool IsExistDesignAtlas { get { return !string.IsNullOrEmpty(designAtlas); } }
		public string GetLocationDesignAtlasPath() { return string.Format("Location/Atlas/{0}.prefab", designAtlas); }

		public static string GetLocationImageAssetPath(string name) { return string.Format("TexturesDL/Location/{0}.png", name); }
		public static string GetLocationPrefabAssetPath(string name) { return string.Format("Location/Prefab/{0}.prefab", name); }
		/// <summary>
		/// Builds a position from newPosX and newPosY with z at 0; HasNewPos tells whether one is
		/// set.
		/// </summary>
		public Vector3 GetNewPosition() { return new Vector3(newPosX, newPosY, 0f); }
		public static string GetNewsIconImagePath(string name) { return string.Format("TexturesDL/News/Icon/{0}.png", name); }

		public List<string> GetPassiveItemUIPath()
		{
			var paths = new List<string>();
			// Returns an empty list, never null, when the passive item section is missing or has
			// no items. Otherwise it returns exactly two paths: the button asset first, then the
			// list item asset.
			if (passiveItemInfo == null || passiveItemInfo.IsEmpty()) return paths;
			paths.Add(passiveItemInfo.ButtonAssetPath);
			paths.Add(passiveItemInfo.ListItemAssetPath);
			return paths;
		}

		/// <summary>
		/// The prefab is named by iconName, the same value that the IconName property returns.
		/// </summary>
		public string GetPrefabAssetPath() { return GetLocationPrefabAssetPath(iconName); }

		// 以下のアセットのパスは、名前が無ければ空（呼び出し側が空を見て読み込まない）
		public string questListBg;
		public string GetQuestListBgImagePath() { return string.IsNullOrEmpty(questListBg) ? string.Empty : string.Format("TexturesDL/Location/QuestList/{0}.png", questListBg); }

		public string separatorAtlas;
		public string separatorPrefab;
		/// <summary>
		/// Both separator helpers return an empty string for a missing name; the atlas goes under
		/// Location/Atlas and the prefab under Location/Prefab.
		/// </summary>
		public string GetSeparatorImageAtlasPath() { return string.IsNullOrEmpty(separatorAtlas) ? string.Empty : string.Format("Location/Atlas/{0}.prefab", separatorAtlas); }

		public string GetSeparatorPrefabPath() { return string.IsNullOrEmpty(separatorPrefab) ? string.Empty : string.Format("Location/Prefab/{0}.prefab", separatorPrefab); }

		public string talkItemAtlas;
		public string talkItemSprite;
		public string talkItemLabelColor;
		public string talkItemStoryColor;
		public string GetTalkItemImageAtlasPath() { return string.IsNullOrEmpty(talkItemAtlas) ? string.Empty : string.Format("Location/Atlas/{0}.prefab", talkItemAtlas); }

		/// <summary>
		/// Null when talkItemLabelColor is unset or does not parse, so callers must handle a
		/// missing color; the story color works the same way.
		/// </summary>
		public Color? GetTalkItemLabelColor() { return ParseColor(talkItemLabelColor); }
		public string GetTalkItemSpriteName() { return talkItemSprite; }

		public Color? GetTalkItemStoryColor() { return ParseColor(talkItemStoryColor); }

		// "#RRGGBB" 形式の色（未指定なら null）
		private static Color? ParseColor(string html)
		{
			Color c;
			// Unity's ColorUtility.TryParseHtmlString does the parsing; an empty string is
			// rejected first, and a failed parse also gives null rather than a default color.
			if (string.IsNullOrEmpty(html) || !ColorUtility.TryParseHtmlString(html, out c)) return null;
			return c;
		}

		public float newPosX;
		public float newPosY;
		/// <summary>
		/// Zero on both axes means no new position, so a target at exactly (0, 0) counts as absent.
		/// </summary>
		public bool HasNewPos() { return newPosX != 0f || newPosY != 0f; }

		public int eventBgImage;
		public bool IsEventBgImage() { return eventBgImage == 1; }

		public int coopFlag;
		public bool IsHasCoopFlag() { return coopFlag == 1; }

		/// <summary>
		/// Needs both a dialog section and a non-empty AssetName in its baseInfo.
		/// </summary>
		public bool IsLocationDialog() { return locationDialogParam != null && locationDialogParam.IsValid(); }

		public int notTouchable;
		public bool IsNotTouchable() { return notTouchable == 1; }

		public int secret;
		public bool IsSecret() { return secret == 1; }

		public int hideName;
		/// <summary>
		/// An inverted flag: hideName 0 shows the name, and any other value hides it.
		/// </summary>
		public bool IsShowName() { return hideName == 0; }

		// ロケーションに入る前に演出を出すか
		public bool HasEffectBeforeOnLocation { get { return locationEffectType != LocationEffectType.None; } }
		public enum Status
		{
			COUNT_TOTAL,
		}

		public enum LocationEffectType
		{
			None,
			WarpEffect,
		}

		public class LocationDialogParam
		{
			public BaseInfo baseInfo;
			public List<LocationModel.Param.LocationDialogParam.ObjectLevelInfo> objectLevelInfo = new List<LocationModel.Param.LocationDialogParam.ObjectLevelInfo>();
			/// <summary>
			/// Valid only when baseInfo exists and names an asset.
			/// </summary>
			public bool IsValid() { return baseInfo != null && !string.IsNullOrEmpty(baseInfo.AssetName); }
			public class ObjectLevelInfo
			{
				public int currentLv;
				public int eventStatusType;
				public int maxLv;
				public int val;
			}

			public class BaseInfo
			{
				public string AssetName;

				public Dictionary<string, int> values = new Dictionary<string, int>();
				public int GetInt(string key, int defaultValue)
				{
					int v;
					// Returns defaultValue when the dictionary is null or lacks the key. E.g. with
					// values {"lv": 3}, GetInt("lv", 0) is 3 and GetInt("max", 5) is 5.
					return (values != null && values.TryGetValue(key, out v)) ? v : defaultValue;
				}

				public Dictionary<string, string> strings = new Dictionary<string, string>();
				public string touchOpenAsset;
				public string TouchOpenAssetName { get { return touchOpenAsset; } }
				public string GetString(string key, string defaultValue)
				{
					string v;
					// Same fallback rule as GetInt, applied to the strings dictionary.
					return (strings != null && strings.TryGetValue(key, out v)) ? v : defaultValue;
				}
			}
		}

		public class LockInfo
		{
			public Dialog.Type dialogType;
			public int enable;
			public string lockDialog;
			public string lockText;
		}

		public class MoveInfo
		{
			public int id;
			public OutGameManager.Scene sceneId;
			public int type;
		}

		public class NewsUrlIconPosition
		{
			public float posX;
			public float posY;
		}

		public class WebviewButton
		{
			public string prefab;
			public bool shouldDisplayNew;
			public string url;
		}
	}

	public class EventStatusParam
	{
		public string assetName;
		public int[] pos;
		public float[] scale;
		public string statusValue;
		public string unit;
		public string url;
		public int value;
		/// <summary>
		/// A non-empty statusValue wins. Otherwise value and unit are joined, so 12 and "pt" give
		/// "12pt", and a null unit gives just "12".
		/// </summary>
		public string StatusText() { return string.IsNullOrEmpty(statusValue) ? value + unit : statusValue; }
	}

	public class ActionPointParam
	{
		public int actionPoint;
		public string description;
		public int maxActionPoint;

		// 回復時間から現在の行動ポイントを求める
		public int NowActionPoint
		{
			get
			{
				// Returns the stored count unchanged in three cases: no recovery interval is set,
				// there is no refresh time, or the count is already at or above the maximum.
				if (recoveryTime <= 0 || refreshedActionAt == null || actionPoint >= maxActionPoint) return actionPoint;
				DateTime at;
				// A refresh time that cannot be parsed also falls back to the stored count.
				if (!DateTime.TryParse(refreshedActionAt.date, out at)) return actionPoint;
				// Counts whole intervals since the refresh and truncates the rest, so with
				// recoveryTime 300 and 599 seconds elapsed, recovered is 1. The parsed time is
				// compared with local DateTime.Now.
				int recovered = (int)((DateTime.Now - at).TotalSeconds / recoveryTime);
				// Clamps in both directions: a refresh time in the future makes recovered
				// negative, which is raised to 0. E.g. actionPoint 3, max 5 and recovered 4 give
				// 5.
				return Math.Min(maxActionPoint, actionPoint + Math.Max(0, recovered));
			}
		}

		public List<ActionPoint.RecoveryItemModel> recoveryItemList = new List<ActionPoint.RecoveryItemModel>();
		public int recoveryTime;
		public BaseModel.WcatDateTime refreshedActionAt;
		public string title;

		/// <summary>
		/// Copies the counts, interval, refresh time and recovery items from other, and leaves
		/// description and title as they were; a null other changes nothing.
		/// </summary>
		public void Reset(LocationModel.ActionPointParam other)
		{
			if (other == null) return;
			actionPoint = other.actionPoint;
			maxActionPoint = other.maxActionPoint;
			recoveryTime = other.recoveryTime;
			refreshedActionAt = other.refreshedActionAt;
			// The list reference is shared with other rather than copied, so later edits to either
			// list show in both.
			recoveryItemList = other.recoveryItemList;
		}
	}

	public class WeaponEnhanceGroupParam
	{
		public string assetName;
		public string name;
		public List<int> questIds = new List<int>();
		public int weaponTypeGroup;
		public int[] weaponTypes;
	}

	public class PassiveItemInfo
	{
		public string buttonAsset;
		public string listItemAsset;
		/// <summary>
		/// Both asset paths sit under PassiveItem/Prefab and are built even when the name is empty.
		/// </summary>
		public string ButtonAssetPath { get { return string.Format("PassiveItem/Prefab/{0}.prefab", buttonAsset); } }

		public int id;
		public List<LocationModel.PassiveItemModel> itemList = new List<LocationModel.PassiveItemModel>();
		public string ListItemAssetPath { get { return string.Format("PassiveItem/Prefab/{0}.prefab", listItemAsset); } }
		public string name;
		/// <summary>
		/// Static; id 3 gives "PassiveItem/Models/item_3.prefab", with no zero padding.
		/// </summary>
		public static string GetModelAssetPath(int id) { return string.Format("PassiveItem/Models/item_{0}.prefab", id); }
		/// <summary>
		/// Returns the first item with that id, or null.
		/// </summary>
		public LocationModel.PassiveItemModel GetPassiveItemModel(int itemId) { return itemList.Find(i => i.id == itemId); }
		/// <summary>
		/// True when any selected item also names a bgm.
		/// </summary>
		public bool IsChangeBgm() { return itemList.Exists(i => i.IsSelected() && !string.IsNullOrEmpty(i.bgm)); }
		/// <summary>
		/// A null list counts as empty, so GetPassiveItemUIPath returns no paths for it.
		/// </summary>
		public bool IsEmpty() { return itemList == null || itemList.Count == 0; }
	}

	public class PassiveItemModel
	{
		public int acquired;
		public string bgm;
		public int id;
		public string ImagePath { get { return string.Format("TexturesDL/PassiveItem/item_{0}.png", id); } }
		public string name;
		public string text;
		/// <summary>
		/// Any positive count counts as acquired, while IsSelected below needs exactly 1.
		/// </summary>
		public bool IsAcquired() { return acquired > 0; }

		public int selected;
		public bool IsSelected() { return selected == 1; }
	}

	public class EventTradeShop
	{
		public string enterButton;
		public int groupId;

		public float x;
		public float y;
		/// <summary>
		/// Two-dimensional, unlike the Vector3 positions elsewhere in this file.
		/// </summary>
		public Vector2 Pos { get { return new Vector2(x, y); } }
	}

	public class ScoreAttackProgressUI
	{
		public string baseAsset;
		public int displayType;
		public LocationModel.ScoreAttackProgressUI.NextCompensation nextCompensation;
		public int nextScore;
		public string previousText;
		public int receivedScore;
		public int score;
		public string unit;
		/// <summary>
		/// Only displayType 1 selects the news-link display.
		/// </summary>
		public bool IsDisplayAsNewsLink() { return displayType == 1; }

		public List<int> displayModes = new List<int>();
		/// <summary>
		/// An empty displayModes list means every difficulty shows; otherwise only the listed
		/// difficulties do.
		/// </summary>
		public bool IsDisplayMode(int difficulty) { return displayModes.Count == 0 || displayModes.Contains(difficulty); }

		public class NextCompensation
		{
			public int id;
			public int num;
			public UI_PresentIcon.IconInfo.Type type;
		}
	}

	public class ShopTradeInfo
	{
		public string image;
		public string newsUrlLink;
		public string newsUrlLinkButtonText;
		public LocationModel.ShopTradeInfo.Source[] sourceList;
		public int tradeId;
		public class Source
		{
			public int id;
			public int num;
			public int type;
		}
	}

	public class ShareHouseRank
	{
		public string nextComment;
		public float progress;
		public string rankName;

		public string asset;
		/// <summary>
		/// Built from asset with no empty check.
		/// </summary>
		public string GetAssetPath() { return string.Format("TexturesDL/ShareHouse/Rank/{0}.png", asset); }
	}

	public class DialogInfo
	{
		public LocationModel.DialogInfo.RelationInfo imgInfo;
		public class RelationInfo
		{
			public List<string> dialogImgName = new List<string>();
			public int dialogPage;
			public int status;
		}
	}
}
