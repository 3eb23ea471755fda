/*
 * Describes the response of the quest list request for one area: map and background assets,
 * locations and location groups, quests, helpers, banners, town mission and event state, and NPC
 * model placements. Most members are plain fields filled from the response. The properties in
 * Param turn integer flags into booleans or enums, and its helper methods search the lists by id.
 * LocationGroupInfo and its Member entries share one rule for asset names: a name starting with
 * the local prefix maps to a bundled UI path, and any other name maps to a prefab path under
 * Location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestListModel : BaseModel
{
	public static string URL = "ajax/quest/list";
	public QuestListModel.Param result = new QuestListModel.Param ();
	
	public QuestListModel() : base()
	{
	}
	
	[Serializable]
	public class Param
	{
		public string ustkn;
		
		public List <int> warpIdBtnList = new List<int> ();
		public List <BaseModel.TipsGroup> adventureHint;
		public bool areaReloadFlg = false;
		public string areaFolderSuffix = string.Empty;
		public int areaStatus;
		public int warpId;
		public QuestListModel.AreaClear areaClear;
		public List <QuestEventListModel.AreaEndLocationInfo> areaEndLocationIdList;
		public List <LocationSituation> locationSituations;
		public List <LocationModel.Param> locations = new List<LocationModel.Param> ();
		public string receptionName = string.Empty;
		/// <summary>
		/// A value of -1 marks a missing sunlight setting: IsValidSunlightInfo is then false, and
		/// IsHideSunLight is true only for exactly 1.
		/// </summary>
		public int hideSunLight = -1;
		public string townMissionAccessToken = string.Empty;
		public QuestListModel.Param.WcatDateTime townMissionClearExpire = new QuestListModel.Param.WcatDateTime ();
		public QuestListModel.Param.WcatDateTime townMissionNewExpire = new QuestListModel.Param.WcatDateTime ();
		public string bgmName = string.Empty;
		public string chapterTitle;
		public string areaAsset;
		public string areaBgAsset;
		public int hideBG;
		public int scaleBG;
		public QuestListModel.Param.UIEnvironmentScreenEffect envEffectInfo;
		public string areaLogoFront;
		public int extendData;
		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;
		public int showTownMission;
		public List<BingoInfoModel.SheetInfo> bingoInfo;
		public AdvancedJobItemModel.Param advancedJobItemInfo = null;
		public int nmFlag;
		public int switchableBgFlag;
		public int switchBtnFlag;
		public string mapPath;
		public string horizonPath;
		public int newsId;
		public int multiFlag;
		public bool isSpecify;
		public int openExBoard;
		public int webViewButtonState = 0;
		public string webViewButtonName = string.Empty;
		public string webViewButtonURL = string.Empty;
		public QuestListModel.AreaEventButtonInfo areaEventButtonInfo;
		public LocationModel.EventStatusParam eventStatus;
		public QuestListModel.Param.AreaButtonInfo areaButtonInfo;
		public QuestListModel.Param.LinkToWeb[] multiEventLinkList;
		public EventLevelUpBonusInfo eventLevelUpBonusInfo;
		public QuestLevelChangeInfo questLevelChangeInfo;
		public int favoriteOpen;
		public BaseModel.ItemShopBanner itemShopBannerData;
		public ShareHouseStatusModel.Param shareHouseStatus;
		public List<QuestListModel.Param.Banner> banner = new List<QuestListModel.Param.Banner> ();
		public string areaHelpUrl = string.Empty;
		public List <QuestModel.Param> quests = new List <QuestModel.Param> ();
		public List <HelperInfo> friends = new List <HelperInfo> ();
		public List <QuestListModel.LocationGroupInfo> locationGroups = new List<QuestListModel.LocationGroupInfo> ();
		/// <summary>
		/// Remaining times for explore entries; an entry of 0 counts as complete in
		/// ExploreCompleteNum.
		/// </summary>
		public List <int> exLeftTime = new List<int> ();
		public List <SpecialLocationActionParam> specialLocationActs = new List<SpecialLocationActionParam> ();
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam ();
		public List <QuestListModel.ModelPosition> modelPositions = new List<QuestListModel.ModelPosition> ();
		public string areaClearMsg = string.Empty;
		public string compensationInfo;
		public int presentNum;
		public int openEmblemFlag;
		public List<QuestListModel.Param.WalkDropItem> walkDropItems = new List<QuestListModel.Param.WalkDropItem> ();
		public string walkFieldName = string.Empty;
		public string notTouchableLocationMsg = string.Empty;
		public string recommendUpdateVersionName = string.Empty;
		public string storeReviewUrl;
		public BaseModel.FooterData footerData = new BaseModel.FooterData ();
		public SeriesEventModel.ListEntryButtonInfo eventListEntryBtn;
		public string newsFrame = string.Empty;
		public QuestListModel.LoadingAnimationInfo loadingAnimationInfo = new QuestListModel.LoadingAnimationInfo ();
		public QuestListModel.RequirementMyItem requirementMyItem = new QuestListModel.RequirementMyItem ();
		public QuestListModel.ChangeUnitInfo changeUnitInfo = new QuestListModel.ChangeUnitInfo ();

		//-------------------------------------------------------- Quest Common
		public AreaModel.Param.Status AreaStatus {
			get {
				// Casts the raw integer with no range check, so a value the enum does not define
				// still comes through.
				return (AreaModel.Param.Status)areaStatus;
			}
		}

		public bool IsValidSunlightInfo {
			get {
				return hideSunLight > -1;
			}
		}
		
		public bool IsHideSunLight {
			get {
				return hideSunLight == 1;
			}
		}

		public bool ShowNightmare {
			get {
				return nmFlag == 1;
			}
		}
		
		public bool AllowNightmare {
			get {
				// True only for flag 1 with a status in the half-open range from Cleared up to but
				// not including Closed, using the enum's numeric order.
				return nmFlag == 1 && AreaStatus >= AreaModel.Param.Status.Cleared &&
					AreaStatus < AreaModel.Param.Status.Closed;	// ボスクリア済み（システムエリアステータスは除く）
			}
		}
		
		public int ExploreCompleteNum {
			get {
				// Counts entries equal to 0; for example [0, 120, 0] gives 2.
				return exLeftTime.FindAll (time => time == 0).Count;
			}
		}
		public int LargestLeftTimeSec {
			get {
				// Max throws on an empty sequence, so an empty list returns 0 instead; for example
				// [0, 120, 45] gives 120.
				if (exLeftTime.Count > 0) {
					return exLeftTime.Select (t => t).Max();
				}
				return 0;
			}
		}

		public bool IsEnableCoop {
			get {
				// Any positive value enables coop, not only 1.
				return multiFlag > 0;
			}
		}

		public bool IsFavoriteOpen {
			get {
				return favoriteOpen == 1;
			}
		}

		public bool HasLocationGroup {
			get {
				return locationGroups.Count > 0;
			}
		}

		public LocationModel.Param FindLocationById(int locationId)
		{
			// Returns the first location with the id, or null when none matches.
			return locations.Find (l => l.locationId == locationId);
		}

		public LocationSituation FindLocationSituationById(int locationId)
		{
			// locationSituations has no default list, so it stays null when the response omits it.
			if (locationSituations == null) {
				return null;
			}
			return locationSituations.Find(l => l.locationId == locationId);
		}

		public List<string> GetLocationGroupAssetPathList()
		{
			// The set drops paths shared by several groups or members, so each path appears once;
			// the order of the returned list is not defined.
			var set = new HashSet<string>();

			for (int i = 0; i < locationGroups.Count; ++i) {
				var lg = locationGroups [i];
				// HasAsset is tested first because IsExternalAsset calls StartsWith on the name,
				// which throws on null. Names with the local prefix are skipped, so only external
				// paths are collected.
				if (lg.HasAsset && lg.IsExternalAsset) {
					set.Add(lg.GetAssetPath());
				}
				
				for (int j = 0; j < locationGroups [i].locations.Count; ++j) {
					var loc = lg.locations[j];
					if (loc.HasAsset && loc.IsExternalAsset) {
						set.Add (loc.GetAssetPath());
					}
				}
			}
			return set.ToList();
		}

		/// <summary>
		/// Only groups whose assetUsageType equals the requested usage are searched, with the tab
		/// usage as the default. Returns the first such group listing the location, or null.
		/// </summary>
		public LocationGroupInfo FindLocationGroupByLocationId(int locationId, LocationGroupInfo.AssetUsage assetUsage = LocationGroupInfo.AssetUsage.LOCATION_TAB)
		{
			if (!HasLocationGroup) {
				return null;
			}
			
			for (int i = 0; i < locationGroups.Count; ++i) {
				var locationGroup = locationGroups [i];
				if (locationGroup.assetUsageType != (int)assetUsage) {
					continue;
				}
				var ids = locationGroup.locations.Select (o => o.locationId).ToArray ();
				if (ids.Contains (locationId)) {
					return locationGroup;
				}
			}
			return null;
		}

		public LocationGroupInfo GetLocationGroupInfoFromGroupId(int groupId)
		{
			if (!HasLocationGroup) {
				return null;
			}

			for (int i = 0; i < locationGroups.Count; ++i) {
				// The first group with a matching id wins if ids repeat.
				if (locationGroups [i].groupId == groupId) {
					return locationGroups [i];
				}
			}

			return null;
		}

		public List<int> GetLocationIdsFromGroupId(int groupId)
		{
			LocationGroupInfo groupInfo = GetLocationGroupInfoFromGroupId (groupId);
			// Returns an empty list rather than null, so callers can iterate the result directly.
			if (groupInfo == null) {
				return new List<int>();
			}
			return groupInfo.locations.Select (loc => loc.locationId).ToList ();
		}

		public string LoadingAnimationName {
			// Deserialization can replace the default instance with null, so both accessors fall
			// back to an empty name and a zero offset.
			get { return loadingAnimationInfo != null ? loadingAnimationInfo.animationName : string.Empty; }
		}

		public float LoadingAnimationOffsetY {
			get { return loadingAnimationInfo != null ? loadingAnimationInfo.offsetY : 0.0f; }
		}

		//StoreReviewのみ使用
		public bool HasStoreReviewUrl {
			get {
				var purchaseType = Native.GetPurchaseType();
				// Any purchase type other than 0 hides the review link, whatever the URL holds.
				if (purchaseType != 0) {
					return false;
				}
				return !string.IsNullOrEmpty (storeReviewUrl);
			}
		}

		public ModelPosition FindModelPosition(int modelId) {
			return modelPositions.Find (mp => mp.modelId == modelId);
		}
		
		public class UIEnvironmentScreenEffect
		{
			public string effectId = null;
			public int effectType = 1;
			public string effectValue = string.Empty;
			public int relativeOffsetX = 0;
			public int relativeOffsetY = 0;
			public int relativeOffsetZ = -11;
		}
		
		
		/// <summary>
		/// Date value as sent in the response: the date text plus its timezone fields.
		/// </summary>
		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
		
		
		public class Banner
		{
			public int id = 0;
			public string bannerImg = string.Empty;
			public int linkType = -1;
			public int linkValue = -1;
			
			public LinkTypeIndex LinkType {
				get {
					// Casts without a range check; linkType keeps its default of -1, which maps to
					// None, when the response omits it.
					return (LinkTypeIndex)linkType;
				}
			}

			public int LinkValue {
				get {
					return linkValue;
				}
			}
			
			/// <summary>
			/// This is Banner's own nested WcatDateTime, not the one declared in Param.
			/// </summary>
			public Banner.WcatDateTime endDate = new Banner.WcatDateTime ();
			
			public DateTime endDateUTC {
				get {
					// A missing end date yields DateTime.MaxValue, so the banner never ends by
					// this check. DateTime.Parse ignores the timezone fields, uses the current
					// culture and throws FormatException on text it cannot read.
					if (endDate == null || string.IsNullOrEmpty (endDate.date)) {
						return DateTime.MaxValue;
					}
					return DateTime.Parse (endDate.date);
				}
			}
			
			public string GetImagePath()
			{
				return GetImagePath(bannerImg);
			}

			public static string GetImagePath(string bannerImg)
			{
				// For example, bannerImg "spring" gives Area/Banner/spring.png.
				return string.Format("Area/Banner/{0}.png", bannerImg);
			}

			[Serializable]
			public class WcatDateTime
			{
				public string date;
				public int timezone_type;
				public string timezone;
			}

			public enum LinkTypeIndex {
				/// <summary>
				/// Values after GachaChara count up from 0, so GachaWeapon is 1 and Vote is 9.
				/// </summary>
				None = -1,
				GachaChara = 0,
				GachaWeapon,
				Item,
				EventQuest,
				Portal,
				News,
				Shop,
				Area,
				explore,
				Vote
			}
		}

		public enum WebViewButtonState {
			None = 0,
			Appeal,
			Max
		}

		public class AreaButtonInfo {
			public List<AdditionalEventButtonInfo> buttons = new List<AdditionalEventButtonInfo> ();
		}

		public class LinkToWeb {
			public string buttonName;
			public string buttonURL;
		}

		[Serializable]
		public class WalkDropItem
		{
			public int id = 0;
			public string mdl = string.Empty;
			public string se = string.Empty;
			public float posX = 0.0f;
			public float posY = 0.0f;
			public float posH = 0.0f;
		}

	}

	[SerializeField]
	public class LocationGroupInfo
	{
		public int groupId = 0;
		public string assetName = null;
		/// <summary>
		/// FindLocationGroupByLocationId compares this raw integer against the requested AssetUsage
		/// value.
		/// </summary>
		public int assetUsageType = (int)AssetUsage.LOCATION_TAB;
		public List<Member> locations = new List<Member> ();
		
		[SerializeField]
		public class Member 
		{
			public string assetName;
			public int locationId; // フロア
			public int disabled; // 行けない = 1
			public string message; // 行けないフロアの場合の表示メッセージ

			public bool HasAsset {
				get {
					return !string.IsNullOrEmpty (assetName);
				}
			}

			public bool IsExternalAsset {
				get {
					return IsExternalAssetPath (assetName);
				}
			}

			public string GetAssetPath() {
				if (!IsExternalAsset) {
					return GetLocalAssetPath (assetName);
				}
				// Member icons resolve under LocationTabIcon, while group assets resolve directly
				// under Location/Prefab/UI.
				return string.Format("Location/Prefab/UI/LocationTabIcon/{0}.prefab", assetName);
			}
		}
		

		/// <summary>
		/// Marks an asset name as bundled locally rather than loaded from an external prefab path.
		/// </summary>
		static readonly string LOCAL_ASSET_PREFIX = "res:";
		
		public bool HasAsset 
		{
			get {
				return !string.IsNullOrEmpty(assetName);
			}
		}

		public bool IsExternalAsset {
			get {
				return IsExternalAssetPath (assetName);
			}
		}
		
		public string GetAssetPath(){
			if (!IsExternalAsset) {
				return GetLocalAssetPath(assetName);
				}
			return string.Format ("Location/Prefab/UI/{0}.prefab", assetName);
		}
		
		static bool IsExternalAssetPath(string assetName) {
			// The check is a prefix match on the raw name; a null name throws here.
			return !assetName.StartsWith(LOCAL_ASSET_PREFIX);
		}

		static string GetLocalAssetPath(string assetName)
		{
			// Replace removes every occurrence of the prefix, not only the leading one; for
			// example "res:Map" gives UI/Prefabs/Area/Map.
			return string.Format("UI/Prefabs/Area/{0}", assetName.Replace(LOCAL_ASSET_PREFIX, string.Empty));
		}

		public enum AssetUsage {
			NONE = 0,
			LOCATION_TAB = 1,
			/// <summary>
			/// LOCATION_DIALOG takes the value 2, following LOCATION_TAB.
			/// </summary>
			LOCATION_DIALOG,
		}
	}

	/// <summary>
	/// These fields have no defaults, so any reward the response omits stays null.
	/// </summary>
	public class AreaClear {
		public string areaTalkEventName;
		public CardModel.Param card;
		public AccessoryModel.Param accessory;
		public WeaponModel.Param weapon;
		public ExBoardModel.Param fragment;
	}

	public class AreaEventButtonInfo {
		public int userRank;    	// イベントランキング順位
		public int userScore; 		// 各種スコア
		public int targetScore; 	// ターゲットスコア
		public string targetRankName;	// ターゲットランク名称 
		public int targetRank;  	// イベントランキング順位
		public int needScore;   	// 次ランクまでの要求値
		public int eventType;   	// イベント種別
		public string value;  	// 数値
	}
	
	
	
	/// <summary>
	/// FindModelPosition looks entries up by modelId; iconScale defaults to 1, and the other fields
	/// default to zero or null.
	/// </summary>
	public class ModelPosition {
		public float posX;
		public float posY;
		public float posZ;
		public float scale;
		public int emotionTime;
		public HelperInfo npc;
		public string modelName;
		public string animation;
		public string voice;
		public string greetVoice;
		public string button;
		public string icon;
		public string type;
		public string value;
		public string shaderName;

		public int modelId;
		public float iconPosX;
		public float iconPosY;
		public float iconPosZ;
		public float rotateY;
		public float delayTime;
		public float iconScale = 1.0f;
	}

	public class LoadingAnimationInfo {
		public float offsetY = 0.0f;
		public string animationName;
	}

	public class UserItemInfo {
		public int id;   // アイテムID
		public int num;  // 所持数
	}

	public class RequirementMyItem {
		/// <summary>
		/// The array has no default and stays null when the response omits it.
		/// </summary>
		public QuestListModel.UserItemInfo[] userItemInfoList;
	}

	/// <summary>
	/// Every field defaults to zero or an empty string, so an omitted block reads as an empty
	/// change.
	/// </summary>
	public class ChangeUnitInfo {
		public int modelId = 0;
		public int motionType = 0;
		public int weaponClass = 0;
		public int weaponSubId = 0;
		public int styleLevel = 0;
		public int weaponId = 0;
		public int hideWeapon = 0;
		public int characterSlant = 0;
		public string waitAnimationId = string.Empty;
		public string walkAnimationId = string.Empty;
	}
}
