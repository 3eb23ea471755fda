/*
 * Holds the game's process-wide client state on one Unity singleton: the player, config and
 * persistent CommonSaveData, the current world, area and quest selection, two server-time offsets,
 * and many UI flags that scenes set and read across transitions. Awake loads the Account, Config
 * and CommonSaveData from SaveData, or creates fresh ones, and pausing or quitting writes Config
 * and CommonSaveData back and schedules local notifications from the stored times. Several
 * coroutines load binary, JSON or MsgPack master tables through ResourceManager; most skip the
 * load when the data is already held, and many switch to the Fatal out-game scene when an asset
 * cannot be read. Quest and coop New badges are computed from PlayerPrefs integers that pack an
 * expiry date with a one-digit status, together with per-difficulty seen lists kept in
 * CommonSaveData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Linq;

/// <summary>
/// Derives from Singleton&lt;GlobalDataManager&gt;, and much of the code reaches this same object
/// through Singleton&lt;GlobalDataManager&gt;.I rather than this, so its fields act as shared state
/// between scenes; it uses MonoBehaviour members such as StartCoroutine and Awake, so it lives on a
/// GameObject.
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	private const string WEAPON_TRADE_FOR_ITEM_TUTORIAL = "open_weapon_trade_for_item"; // 武器トレード/アイテム交換解放チュートリアル
	/// <summary>
	/// Highest offset added to a jewel-generator notification type.
	/// RegisterJewelGeneratorLocalNotification loops i from 0 to this value inclusive, so each of
	/// the AM and PM slots schedules three notifications with ids type, type+1 and type+2, which is
	/// exactly the span LocalNotificationType leaves between JEWEL_GENERATOR_AM and
	/// JEWEL_GENERATOR_AM_MAX.
	/// </summary>
	private const int JEWEL_GENERATOR_NOTIFICATION_COUNT = 2;
	// カードID
	public const int CardId_Hero = 10100000; // サーのカードID
	public const int CardId_Heroine = 20600000; // ライラのカードID
	public const int CardId_Rival = 10400010; // ライバルのカードID

	private const int CardId_Berumeru = 20403200; // ベルメルのカードID
	private const int CardId_MiJieLiKouDi = 20680030; // 先生のカードID
	private const int CardId_Cecilia = 20390190; // セシリアのカードID

	public const int HandUnitMaxNum = 4; // 出撃時にプレイヤーが使用できる最大数
	public const int CardId_Funassyi_globe = 10200920; // ふなっしー（宇宙服）のカードID
	public const int CardId_Funassyi_sword = 10100930; // ふなっしー（剣）のカードID

	//============================================================================
	public bool m_AlreadyRegistered = false;

	/// <summary>
	/// Replaced wholesale by CreateSaveData; this class never reads it from or writes it to
	/// SaveData, so its contents after startup come from other code.
	/// </summary>
	public PlayerModel.Param	m_Player = new PlayerModel.Param();
	public ConfigModel.Param	m_Config = new ConfigModel.Param();
	public AreaResetInfoModel.Param m_AreaResetInfo = new AreaResetInfoModel.Param();
	public bool m_IsResetUser;

	public bool isExploreOpen;
	public bool exploreTutorial;
	public bool resumeExploreList;
	public bool museumOpen;
	public string titleBgm = string.Empty;
	public float monsterMultiInfo = 0.5f;
	public bool isWeaponCombineOpen;
	public bool isNeedNewStoryAreaOpenTutorial;
	/// <summary>
	/// Non-null means a login-bonus event is waiting to be shown in another scene;
	/// IsNeedLoginEventInOtherScene and IsNeedNewStoryAreaOpenTutorial both test it, and
	/// SetNewStoryAreaOpenTutorialDone sets it back to null.
	/// </summary>
	public DailyBonusModel.LoginEvent LoginEventInOtherSceneData;

	public bool isShowTownMissionShortCut;

	public bool isEnableFollowMatch;

	public bool IsSwitchableBgFlag = false;
	public bool IsSwitchBtnFlag = false;

	public bool IsDownloadMovieFromServer = false;
	public bool IsDownloadMovieFromServer2 = false;

	//協力１Ｐ
	public int CoopStartQuestId;
	public int CoopStartDifficultFromQuestId;
	public int CoopRetryQuestId;
	public int CoopLocationId;
	public bool forceOpenLocation;

	public bool isInnOpenEdit = true;
	public bool isInnWeapon = true;

	public int lastMissionCategory = 1;
	public int isDailyMissionNew;

	public int nextNormalAreaId = -1;
	public BaseModel.MonsterBookData monsterBookData = new BaseModel.MonsterBookData();

	// for ABTest
	public bool dammyOpen = true;
	public bool dummyOpen = true;

	public bool isMA = true;

	public int sendLogInterval;

	public List<int> sendLogTargets = new List<int>();

	public bool hasNewRuneMemory = false;

	public bool IsNeedRefleshAreaChache = false;

	public int LocationListCategory;

	/// <summary>
	/// Filled in Awake with one entry per ColorType value before Max, in enum order;
	/// GetDefaultColor indexes it by the enum value and falls back to white past the end.
	/// </summary>
	public Color[] colors;
	/// <summary>
	/// Also built in Awake: the first two team colors reuse colors[0] and colors[1], followed by
	/// blue and yellow, four entries in all.
	/// </summary>
	public Color[] TeamColors;

	public Environment m_Environment = new Environment();
	/// <summary>
	/// Maps argument names such as APPARGKEY_FRIENDLINK and APPARGKEY_INVITETOMULTI to the
	/// PlayerPrefs key under which the actual value is stored. The invite and follow helpers read
	/// PlayerPrefs through this map, and ApplicationSuspend deletes the PlayerPrefs entries it
	/// points to.
	/// </summary>
	public Dictionary<string, string> m_AppArgKeys = new Dictionary<string, string>();
	public string qrcodeReadMessage = string.Empty;

	/// <summary>
	/// Words masked by MaskLegalWord; null or an empty list turns masking off entirely.
	/// </summary>
	public List<string> m_TW_NG_wordList = null;

	// 共通
	public Account m_Account = new Account();

	// 共通設定
	public CommonSaveData	m_CommonSaveData = new CommonSaveData();

	/// <summary>
	/// 街建設完了の通知時刻
	/// </summary>
	DateTime localNotificationTownConstructTime = new DateTime();
	/// <summary>
	/// Both notification times stay at the default DateTime, zero ticks, until a
	/// Set...LocalNotification call stores a time; the Register methods schedule nothing while the
	/// ticks are zero.
	/// </summary>
	DateTime localNotificationExploreTime = new DateTime();

	/// <summary>
	/// サーバー時間
	/// </summary>
    DateTime m_ReceivedServerTime;
	/// <summary>
	/// Local UTC clock reading taken when m_ReceivedServerTime was stored; m_CurrentTime adds the
	/// seconds elapsed since this moment to the server time.
	/// </summary>
	DateTime m_LastServetTimeReceivedTime;

	// チュートリアル
	public Tutorual m_Tutorial = new Tutorual();

	/// <summary>
	/// One entry per asset kind name, merged by UpdateAssetVersionInfos and kept sorted by
	/// descending file size; the download, apply and search methods all walk or search this list.
	/// </summary>
	private List<AssetBundleVersionInfo> m_assetBundleVersionInfos = new List<AssetBundleVersionInfo>();
	public bool IsNGUIAtlasOutdated = false;

	public int m_byteShowPopup = 0;

	// 起動時ロードの並列数
	public int m_loadStartupParallelNum = 10;
	public string m_tipsToken;
	public List<BaseModel.TipsGroup> m_tipsGroups;
	public List<BaseModel.TipsGroup> m_spTipsGroups;
	public List<string> m_nightmareModeOpenMsg = new List<string>();

	public BaseModel.FooterData m_FooterData = new BaseModel.FooterData();
	/// <summary>
	/// Set by SetItemShopBannerData; GetItemShopBannerData hands it out only while the server clock
	/// lies inside its start and end times.
	/// </summary>
	BaseModel.ItemShopBanner m_ItemShopBannerData = null;

	/// <summary>
	/// Server time parsed by SetServerTime(string), paired with offsetClientTime, the local UTC
	/// clock at the moment of parsing. Null after a failed parse makes GetServerTime fall back to
	/// the device clock.
	/// </summary>
	DateTimeOffset? serverTime;
	DateTime offsetClientTime;

	private string m_CoopRematchInviteCode;

	public QuestEventListModel.Param m_CurrentEvent;
	public WorldModel.Param m_CurrentWorld;
	public AreaModel.Param m_CurrentArea;
	public LocationModel.Param m_CurrentLocation;
	public QuestModel.Param m_CurrentQuest;
	public QuestGenerateModel.Param m_CurrentGeneratedQuest;
	public QuestEventListModel.ExclusiveQuestList m_CurrentExclusiveQuest;

	public EventLevelUpBonusInfo m_CurrentEventLevelUpBonus;
	public List<UI_AreaShiratamaLevelUpDialog.Info> m_CurrentEventLevelUpBonusRewardList = new List<UI_AreaShiratamaLevelUpDialog.Info>();

	// 遷移時に動的に処理するので、常にリロードを行う
	private bool m_IsEventQuestReload;
	private bool m_IsCoopQuestReload;

	// クエストボタンのNew
	private bool m_IsDispNewOnQuestButton;
	/// <summary>
	/// Gate ANDed into the result of SetIsDispNewOnQuestButton; false hides the quest-button New
	/// mark even when qualifying quests exist.
	/// </summary>
	private bool m_IsEnableDispNewOnQuestButton = true;
	// ポータルボタンのNew
	private bool m_IsEnableDispNewOnPortalButton = true;
	private bool m_IsInnCharaForceUpdate;
	private bool m_IsDeckEditFormChanged;
	private bool m_IsRuneDriverStartAreaInfoView;

	public bool IsDuringLocationWarpEffect;

	// サーバーから現れた判定のキャッシュ
	private List<CoopQuestModel.Mission> m_toCalcNewCoopQuest = new List<CoopQuestModel.Mission>();

	/// <summary>
	/// Created on the first read of FourStarDeck and refilled in place by SetFourStarDeck, so
	/// references to it stay valid across refills.
	/// </summary>
	private DeckModel.Param m_FourStarDeck;
	/// <summary>
	/// Created on the first read of EventSpecialDecks with exactly one empty deck, which
	/// EventSpecialDeck returns.
	/// </summary>
	private List<DeckModel.Param> m_eventSpecialDecks;
	public int m_CurrentExploreEventId;
	public DeckModel.Param m_InfiniteDeckForQuest;

	// オペレーションツールのタイミングミス対応
	public int m_InfniteTopOption;
	public int m_InfiniteDeckNo;
	public string m_DungeonTalken = string.Empty;
	public bool m_IsInfiniteDungeon;
	public bool m_IsBackFromDungeon;
	public bool m_IsInfiniteStaminaFree;
	public bool m_IsReopenLocation;
	public bool m_IsAllReadyFirstPaddock;

	// シャインクロニクル登場時の街
	public int m_NewsTransitionLocationId = -1;

	public DeckModel.Param m_ExploreDeckForQuest;
	public bool isExploreQuest;
	public float weightLv;
	public float weightRarity;
	public int crystalPerSecondsExplore;
	public bool IsExploreWeaponEditOpen;

	public bool m_NeedReloadAreaList = false;
	public bool isNeedReloadTownTypeArea = false;

	public Vector3 changeFirstSetTownCameraPos;

	public int m_ChangeAreaId = -1;

	public int m_RuneMemoryLocationId = -1;

	// 街からのワープボタン
	public int hasWarpLocationId;
	public List<int> m_warpIdBtnList = new List<int>();
	public bool isEventWarpIdChange;
	public int crusadeEventId = -1;
	public CrusadeStatusModel m_CrusadeStatus = new CrusadeStatusModel();
	public bool isCrusade;

	/// <summary>
	/// Null means no bingo data; SetNewBingoInfo ignores null, so only ClearBingoInfo resets it.
	/// </summary>
	private List<BingoInfoModel.SheetInfo> m_bingoInfo = null;

	public AssetVersionCheck assetVersionCheck;

	public BoardParameter m_BoardParameter = new BoardParameter();

	public bool m_isShowGuildSoulboard = false;// ギルドソウルボードから飛ばされたかどうかのフラグ

	/// <summary>
	/// Replaced by UpdateTermsOfService; GetAgreementPlayUrl and the version, date and dialog
	/// getters read it, and OnAcceptAgreementPlay clears its showDialog flag in memory only.
	/// </summary>
	private UpdateTosVersionModel.TermsOfService m_termsOfService = new UpdateTosVersionModel.TermsOfService();

	public Dictionary<string, StageData> m_StageDatas = new Dictionary<string, StageData>();
	public Dictionary<string, TextAsset> m_Maps = new Dictionary<string, TextAsset>();
	public Dictionary<string, UnityEngine.Object> m_MapchipPrefabs = new Dictionary<string, UnityEngine.Object>();
	public Dictionary<string, Texture2D> m_MapchipAttributeTextures = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Two-level cache keyed by style level and then default id; AddDefaultData keeps the first
	/// data stored for a pair and ignores later ones.
	/// </summary>
	public Dictionary<int, Dictionary<int, CardModel.Param.DefaultData>> m_DefaultSettingDatas =
		new Dictionary<int, Dictionary<int, CardModel.Param.DefaultData>>();

	//============================================================================
	// ヘルパー情報
	//----------------------------------------------------------------------------
	public HelperInfo m_HelperInfo = new HelperInfo();
	public List<HelperInfo> m_HelperInfos = new List<HelperInfo>();
	/// <summary>
	/// Cleared together with m_HelperInfo by ResetHelperInfo.
	/// </summary>
	public HelperMonsterInfo m_HelperMonsterInfo;

	private bool m_IsCoopSelfBanCheck = true;  // for コープの置き手紙チェック

	public TownModel.Param m_FriendCity = new TownModel.Param();

	public TownMasterModel.Param townMaster = new TownMasterModel.Param();
	public Dictionary<int, BuildingModel.Param> buildingMaster = new Dictionary<int, BuildingModel.Param>();
	private bool isChangeTheme;

	public TownModel.BasementType m_CurrentBasementType = TownModel.BasementType.Unknown;
	public Vector3 m_LastBasementPosition;

	public TribeMasterModel.Param m_TribeMaster = new TribeMasterModel.Param();
	public WeaponModel.Param m_LastEnhancedWeapon;
	public WeaponModel.Param m_LastEvolvedWeapon;

	public LocationModel.WeaponEnhanceGroupParam selectWeaponEnhanceGroupParam;

	public RaceKillerMasterModel.Param m_RaceKillerMaster = new RaceKillerMasterModel.Param();
	public RaceNameMasterModel.Param m_RaceNameMaster = new RaceNameMasterModel.Param();
	public PassiveSkillModel.Param m_PassiveSkillGroupMaster = new PassiveSkillModel.Param();

	/// <summary>
	/// Combined delegate of every handler passed to RegisterLogCallback, minus those removed by
	/// UnregisterLogCallback; it is the single handler handed to Unity.
	/// </summary>
	Application.LogCallback logCallback;

	/// <summary>
	/// Jagged table indexed [gridY][gridX], built by LoadPlacementObjectData; rows with no records
	/// and cells with no record are null, and GetPlacementObjectData decodes an id into these two
	/// indices.
	/// </summary>
	public PlacementObjectData[][] placementObjectDatas;
	//============================================================================
	public static readonly float Epsilon = 0.00001f;

	/// <summary>
	/// Static, so it lasts for the whole process regardless of scene changes; CreateSaveData
	/// replaces it with fresh zero counters.
	/// </summary>
	public static UID m_UID = new UID();

	/// <summary>
	/// Base for the Unix-second timestamps passed to SetServerTime(int), and the lower bound
	/// m_CurrentTime uses to tell whether a server time was ever set.
	/// </summary>
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static bool IsOldCacheRemoved { get; set; }

	public static readonly string EXPLORE_TUTORIAL_TOWN_TALK = "talk_explore_appear";
	public static readonly string EXPLORE_TUTORIAL_IN_SHIP = "explore_start_in_ship";
	/// <summary>
	/// True while the explore feature is open, its tutorial flag is on and the town talk has not
	/// yet been recorded in CommonSaveData.read; the ship variant below differs only in the
	/// tutorial name it checks.
	/// </summary>
	public bool EnableExploreTutorialTown
	{
		get
		{
			return (exploreTutorial && isExploreOpen && !m_CommonSaveData.read.IsTutorial(EXPLORE_TUTORIAL_TOWN_TALK));
		}
	}
	public bool EnableExploreTutorialShip
	{
		get
		{
			return (exploreTutorial && isExploreOpen && !m_CommonSaveData.read.IsTutorial(EXPLORE_TUTORIAL_IN_SHIP));
		}
	}

	public static readonly string LOCATION_WARP_TUTORIAL = "location_warp_tutorial";
	public static readonly string LOCATION_SPECIAL_ACTION = "location_special_action";
	public static readonly string AREAUI_FIRST_APPEAR_EFFECT = "areaui_first_appear_effect";

	public static readonly string MUSEUM_BASEMENT_IN = "museum_basement_in";
	public static readonly string TALK_MUSEUM_APPEAR = "talk_museum_appear";
	public static readonly string MUSEUM_THEATER_APPEAR = "museum_theater_appear";
	public static readonly string MUSEUM_TUTORIAL_END = "museum_tutorial_end";

	/// <summary>
	/// The four museum tutorial properties share one guard, museum open plus the start flag raised
	/// by SetMuseumTutorialStart, and each turns false once its own step name is recorded in
	/// read.tutorial.
	/// </summary>
	public bool tutorialMuseumBasementIn
	{
		get { return (museumOpen && m_CommonSaveData.isMuseumStartTutorial && !m_CommonSaveData.read.IsTutorial(GlobalDataManager.MUSEUM_BASEMENT_IN)); }
	}

	public bool tutorialTalkMuseumAppear
	{
		get { return (museumOpen && m_CommonSaveData.isMuseumStartTutorial && !m_CommonSaveData.read.IsTutorial(GlobalDataManager.TALK_MUSEUM_APPEAR)); }
	}

	public bool tutorialMuseumTheaterAppear
	{
		get { return (museumOpen && m_CommonSaveData.isMuseumStartTutorial && !m_CommonSaveData.read.IsTutorial(GlobalDataManager.MUSEUM_THEATER_APPEAR)); }
	}

	public bool tutorialMuseumTutorial
	{
		get { return (museumOpen && m_CommonSaveData.isMuseumStartTutorial && !m_CommonSaveData.read.IsTutorial(GlobalDataManager.MUSEUM_TUTORIAL_END)); }
	}

	public static readonly string JETTRAVEL_TUTORIAL_TOWN_TALK = "talk_tutorial_jettravel_v2";
	/// <summary>
	/// Depends only on the read record, so it stays true until the talk name is stored with
	/// SetTutorial.
	/// </summary>
	public bool EnableJetTravelTutorialTown
	{
		get { return (!m_CommonSaveData.read.IsTutorial(JETTRAVEL_TUTORIAL_TOWN_TALK)); }
	}

	public static readonly string ADVANCED_JOB_OPEN_TUTORIAL = "open_advanced_job";
	/// <summary>
	/// False during the main tutorial and after SetTutorialAdvancedJobOpen has recorded the step;
	/// SetTutorial adds the name only once.
	/// </summary>
	public bool TutorialAdvancedJobOpen
	{
		get { return (!m_Tutorial.IsTutorial() && !m_CommonSaveData.read.IsTutorial(GlobalDataManager.ADVANCED_JOB_OPEN_TUTORIAL)); }
	}

	public void SetTutorialAdvancedJobOpen()
	{
		m_CommonSaveData.read.SetTutorial(GlobalDataManager.ADVANCED_JOB_OPEN_TUTORIAL);
	}

	/// <summary>
	/// Same rule as TutorialAdvancedJobOpen for the weapon-trade step: not offered during the main
	/// tutorial, and not again once SetReadTutorialWeaponTradeForItem has recorded it.
	/// </summary>
	public bool IsTutorialWeaponTradeForItemValid()
	{
		if (m_Tutorial.IsTutorial())
		{
			return false;
		}

		if (m_CommonSaveData.read.IsTutorial(WEAPON_TRADE_FOR_ITEM_TUTORIAL))
		{
			return false;
		}

		return true;
	}

	public void SetReadTutorialWeaponTradeForItem()
	{
		m_CommonSaveData.read.SetTutorial(WEAPON_TRADE_FOR_ITEM_TUTORIAL);
	}

	/// <summary>
	/// 街への新規ストーリーエリアオープンチュートリアルを表示する必要があるかどうか
	/// </summary>
	public bool IsNeedNewStoryAreaOpenTutorial
	{
		// All three conditions must hold: the flag raised by other code, the main tutorial
		// finished, and login-event data present for the tutorial to show;
		// SetNewStoryAreaOpenTutorialDone clears both fields.
		get { return isNeedNewStoryAreaOpenTutorial && !m_Tutorial.IsTutorial() && LoginEventInOtherSceneData != null; }
	}

	/// <summary>
	/// 街への新規ストーリーエリアオープンチュートリアルを完了にする
	/// </summary>
	public void SetNewStoryAreaOpenTutorialDone()
	{
		// Clearing the data also makes IsNeedLoginEventInOtherScene false, so the login-event
		// display and this tutorial finish together.
		LoginEventInOtherSceneData = null;
		isNeedNewStoryAreaOpenTutorial = false;
	}

	/// <summary>
	/// 他のSceneでログインボーナスイベントを表示するデータが必要かどうか
	/// </summary>
	public bool IsNeedLoginEventInOtherScene { get { return LoginEventInOtherSceneData != null; } }

	public bool isEnableLowMultiMode
	{
		get
		{
			return m_Player.info.isLowMultiModeOpen;
		}
	}

	/// <summary>
	/// Only the accessory list is consulted: IsRandomDropRewardsDataExist tests its count and
	/// ClearRandomDropRewardsData empties it while keeping the same object.
	/// </summary>
	public QuestCompleteModel.Param.RandomDropRewards randomDropRewards = new QuestCompleteModel.Param.RandomDropRewards();
	/// <summary>
	/// Null means no enhance result is held; IsWeaponEnhanceDataExist tests exactly that.
	/// </summary>
	public QuestCompleteModel.Param.WeaponEnhance weaponEnhanceData;

	public LeaderSkill TemporaryLeaderSkill;

	/// <summary>
	/// 定義した色を返す
	/// </summary>
	public Color GetDefaultColor(ColorType colorType)
	{
		// The enum value is the array index: with the Awake setup PlayerHp 0 gives green, EnemyHp
		// 1 red and PlayerSp 2 magenta, while Max 3 is past the end and yields white.
		int type = (int)colorType;
		if (type < colors.Length)
		{
			return colors[type];
		}

		return Color.white;
	}

	/// <summary>
	/// 非表示に変換
	/// </summary>
	public string MaskLegalWord(string szTemp)
	{
		// Returns the input untouched when there is no word list or the text itself is null or
		// empty.
		if (m_TW_NG_wordList == null || m_TW_NG_wordList.Count <= 0)
			return szTemp;
		if (string.IsNullOrEmpty(szTemp))
			return szTemp;

		int count = m_TW_NG_wordList.Count;
		// Each non-empty word is replaced by a case-sensitive ordinal match in list order, so
		// later words see earlier replacements; "abcde" with the list ["bc"] becomes "a****de",
		// and the mask is always four asterisks whatever the word length.
		for (int i = 0; i < count; i++)
		{
			string word = m_TW_NG_wordList[i];
			if (string.IsNullOrEmpty(word))
				continue;
			szTemp = szTemp.Replace(word, "****");
		}

		return szTemp;
	}


	public void UpdateMissionInformation(BaseModel.MissionStatus _missionStatus)
	{
		// A status with hasTownMissionClear equal to 0 is ignored entirely, so the earlier
		// town-mission fields and the saved token stay as they were.
		if (_missionStatus == null || _missionStatus.hasTownMissionClear == 0)
		{
			return;
		}

		// Copies the server's town-mission fields onto m_Player.status, then
		// SaveTownMissionAccessToken moves the token and the two expiry strings into
		// CommonSaveData.
		UserStatusModel.Param userStatus = m_Player.status;
		userStatus.hasTownMission           = _missionStatus.hasTownMission;
		userStatus.hasTownMissionClear      = _missionStatus.hasTownMissionClear;
		userStatus.hasTownMissionNew        = _missionStatus.hasTownMissionNew;
		userStatus.townMissionAccessToken   = _missionStatus.townMissionAccessToken;
		userStatus.townMissionClearExpire.date      = _missionStatus.townMissionClearExpire.date;
		userStatus.townMissionNewExpire.date        = _missionStatus.townMissionNewExpire.date;

		SaveTownMissionAccessToken();
	}

	/// <summary>
	/// 街ミッションアクセストークンを保存
	/// </summary>
	public void SaveTownMissionAccessToken()
	{
		// The token is copied unconditionally, while both expiry strings pass through the Update
		// methods, which only move a stored expiry later or clear it when the new string is empty.
		m_CommonSaveData.townMissionAccessToken = Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken;
		UpdateTownMissionClearExpire(Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date);
		UpdateTownMissionNewExpire(Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date);
	}

	/// <summary>
	/// 街ミッションセーブをクリア
	/// </summary>
	public void ClearTownMissionSave()
	{
		// Empty strings make GetTownMissionClearExpireDate and GetTownMissionNewExpireDate return
		// DateTime.MinValue, so the next non-empty expiry from the server is always accepted.
		m_CommonSaveData.townMissionAccessToken = string.Empty;
		m_CommonSaveData.townMissionClearExpire = string.Empty;
		m_CommonSaveData.townMissionNewExpire = string.Empty;
	}

	/// <summary>
	/// ミュージアム説明開始処理
	/// </summary>
	public void SetMuseumTutorialStart(bool isStartTutorial)
	{
		// Only raises the flag; passing false does nothing, and SetEndMuseumTutorialStart is the
		// way to lower it.
		if (isStartTutorial)
		{
			m_CommonSaveData.isMuseumStartTutorial = isStartTutorial;
		}
	}

	/// <summary>
	/// ミュージアム説明開始終了処理
	/// </summary>
	public void SetEndMuseumTutorialStart()
	{
		m_CommonSaveData.isMuseumStartTutorial = false;
	}

	public void UpdateTownMissionClearExpire(string updateTownMissionClearExpire)
	{
		// A null or empty string clears the stored expiry; otherwise the new time is stored only
		// if it is later than the stored one, so an older expiry never shortens it. DateTime.Parse
		// throws FormatException on text it cannot read.
		if (string.IsNullOrEmpty(updateTownMissionClearExpire))
		{
			m_CommonSaveData.townMissionClearExpire = updateTownMissionClearExpire;
		}
		else
		{
			DateTime newDate = DateTime.Parse(updateTownMissionClearExpire);

			if (newDate > GetTownMissionClearExpireDate())
			{
				m_CommonSaveData.townMissionClearExpire = updateTownMissionClearExpire;
			}
		}
	}

	/// <summary>
	/// Same rule as UpdateTownMissionClearExpire, applied to the New-mark expiry string.
	/// </summary>
	public void UpdateTownMissionNewExpire(string updateTownMissionNewExpire)
	{
		if (string.IsNullOrEmpty(updateTownMissionNewExpire))
		{
			m_CommonSaveData.townMissionNewExpire = updateTownMissionNewExpire;
		}
		else
		{
			DateTime newDate = DateTime.Parse(updateTownMissionNewExpire);

			if (newDate > GetTownMissionNewExpireDate())
			{
				m_CommonSaveData.townMissionNewExpire = updateTownMissionNewExpire;
			}
		}
	}

	/// <summary>
	/// MinValue stands for no stored expiry and compares earlier than any parsed date, which is
	/// what lets the Update methods accept the first value.
	/// </summary>
	public DateTime GetTownMissionClearExpireDate()
	{
		if (string.IsNullOrEmpty(m_CommonSaveData.townMissionClearExpire))
		{
			return DateTime.MinValue;
		}

		return DateTime.Parse(m_CommonSaveData.townMissionClearExpire);
	}

	public DateTime GetTownMissionNewExpireDate()
	{
		if (string.IsNullOrEmpty(m_CommonSaveData.townMissionNewExpire))
		{
			return DateTime.MinValue;
		}

		return DateTime.Parse(m_CommonSaveData.townMissionNewExpire);
	}

	/// <summary>
	/// 現在のサーバー時間相当を取得
	/// </summary>
	public DateTime m_CurrentTime
	{
		get
		{
			// The field starts at default(DateTime), which is earlier than UnixEpoch, so until
			// SetServerTime(int) runs this property returns default(DateTime) rather than a real
			// time.
			if (m_ReceivedServerTime < UnixEpoch)
			{
				return new DateTime();
			}

			var diff = DateTime.UtcNow - m_LastServetTimeReceivedTime;
			double diffSec = diff.TotalSeconds;

			// A local clock that moved backwards since the last SetServerTime(int) gives a
			// negative elapsed time, and the property again returns default(DateTime).
			if (diffSec < 0)
			{
				return new DateTime();
			}

			// For example, a stamp 1000 seconds after the epoch received 30 seconds ago reads as
			// UnixEpoch plus 1030 seconds.
			return m_ReceivedServerTime.AddSeconds(diffSec);
		}
	}

	/// <summary>
	/// サーバー時間をセットする
	/// </summary>
	/// <param name="serverTimeStamp"></param>
	public void SetServerTime(int serverTimeStamp)
	{
		// serverTimeStamp is whole seconds since the Unix epoch in UTC, so 3600 gives the epoch
		// plus one hour; the receipt moment is stored with it so m_CurrentTime can advance the
		// value.
		m_ReceivedServerTime = UnixEpoch.AddSeconds(serverTimeStamp);
		m_LastServetTimeReceivedTime = DateTime.UtcNow;
	}

	/// <summary>
	/// クエスト用ちょっとしたはなしを設定
	/// </summary>
	public void SetQuestSpTipsGroups()
	{
		// Empties the previous list, then points m_spTipsGroups at the current quest's own tips
		// list, the same object rather than a copy, when both the quest and its tips exist;
		// otherwise the field keeps the emptied list or null.
		if (null != m_spTipsGroups)
			m_spTipsGroups.Clear();
		if (null != m_CurrentQuest && null != m_CurrentQuest.tips)
			m_spTipsGroups = m_CurrentQuest.tips;
	}

	/// <summary>
	/// フッターデータを返す
	/// </summary>
	public BaseModel.FooterBanner GetFooterBannerData(int iconType)
	{
		// Returns the first main banner whose icon_type matches, or null when none does.
		for (int i = 0; i < m_FooterData.footerBannerData.Count; i++)
		{
			if (m_FooterData.footerBannerData[i].icon_type == iconType)
			{
				return m_FooterData.footerBannerData[i];
			}
		}

		return null;
	}

	/// <summary>
	/// フッターサブデータを返す
	/// </summary>
	public List<BaseModel.FooterBanner> GetFooterSubBannerDatas(int iconType)
	{
		// Collects every sub banner with a matching icon_type in list order, returning a fresh
		// empty list when none match.
		List <BaseModel.FooterBanner> datas = new List<BaseModel.FooterBanner>();

		for (int i = 0; i < m_FooterData.footerSubBannerData.Count; i++)
		{
			if (m_FooterData.footerSubBannerData[i].icon_type == iconType)
			{
				datas.Add(m_FooterData.footerSubBannerData[i]);
			}
		}

		return datas;
	}

	public void SetItemShopBannerData(BaseModel.ItemShopBanner data)
	{
		m_ItemShopBannerData = data;
	}

    public BaseModel.ItemShopBanner GetItemShopBannerData()
    {
        // Null both when no banner is set and when the server clock lies outside the banner's
        // start and end strings; strings that do not parse also make IsInPeriodOfTime return
        // false.
        if (m_ItemShopBannerData != null)
        {
            var start = m_ItemShopBannerData.startDateTime;
            var end = m_ItemShopBannerData.endDateTime;
            if (IsInPeriodOfTime(start, end))
            {
                return m_ItemShopBannerData;
            }
            else
            {
                return null;
            }
        }
        return null;
    }

	public void SetServerTime(string serverTimeStr)
	{
		DateTimeOffset ofserverTime;
		// Parses the string together with its offset; on success the local UTC clock is noted so
		// GetServerTime can add the elapsed time. On failure serverTime becomes null and
		// offsetClientTime is left as it was.
		if (DateTimeOffset.TryParse(serverTimeStr, out ofserverTime))
		{
			this.serverTime = ofserverTime;
			this.offsetClientTime = DateTime.UtcNow;
		}
		else
		{
			this.serverTime = null;	
		}
	}

	public DateTime GetServerTime()
	{
		if (this.serverTime != null)
		{
			// Adds the local UTC time elapsed since SetServerTime(string) to the parsed server
			// time; .DateTime gives the clock reading in the server string's own offset, with
			// unspecified kind.
			var ofsetTime = DateTime.UtcNow - this.offsetClientTime;
			return (serverTime.Value + ofsetTime).DateTime;
		}
		else
		{
			// Without a parsed server time the device's local clock is used, so every period and
			// jewel check then follows the device clock.
			return DateTime.Now;
		}
	}

	public bool IsInPeriodOfTime(string startTime, string endTime)
	{
		DateTime st;
		DateTime et;
		// Both strings must parse; if either fails the period counts as not active.
		if (DateTime.TryParse(startTime, out st) && DateTime.TryParse(endTime, out et))
		{
			return IsInPeriodOfTime(st, et);
		}
		else
		{
			return false;
		}
	}

	public bool IsInPeriodOfTime(DateTime startTime, DateTime endTime)
	{
		var now = GetServerTime();
		// Both ends are inclusive: a start equal to now or an end equal to now both count as
		// inside the period.
		return (startTime <= now && endTime >= now);
	}

	public string CoopRematchInviteCode
	{
		get { return m_CoopRematchInviteCode; }
	}

	public bool HasCoopRematchInviteCode
	{
		// Null and empty both read as no invite code, so ClearCoopRematchInviteCode and a field
		// never set behave the same.
		get { return !string.IsNullOrEmpty(m_CoopRematchInviteCode); }
	}

	public void SetCoopRematchInviteCode(string inviteCode)
	{
		m_CoopRematchInviteCode = inviteCode;
	}

	public void ClearCoopRematchInviteCode()
	{
		m_CoopRematchInviteCode = string.Empty;
	}

	public void SetEventLevelUpBonusInfo(EventLevelUpBonusInfo eventInfo)
	{
		// Null clears the current bonus but leaves m_CurrentEventLevelUpBonusRewardList as it is.
		if (eventInfo == null)
		{
			m_CurrentEventLevelUpBonus = null;
			return;
		}

		m_CurrentEventLevelUpBonus = eventInfo;

		// Each reward level yields one dialog Info with two bar animations: the bar finishing the
		// previous level, then the bar on the reached level. Entries are appended to the existing
		// list, which this method does not clear.
		if (eventInfo.levelUpRewards != null && eventInfo.levelUpRewards.Count > 0)
		{
			var bonusInfoList = eventInfo.levelUpRewards;
			foreach (var info in bonusInfoList)
			{
				var key = new UI_AreaShiratamaLevelUpDialog.Info();
				var ani = new UI_AreaShiratamaLevelUpDialog.Info.LevelUpAnimation();
				ani.IsLvEndMax = false;
				// First animation: the level before the reward, info.level - 1, with progress
				// running from the ratio at beforePoint to the ratio at nowPoint, both computed by
				// eventInfo for that level.
				ani.Lv = info.level - 1;
				ani.PointNow = eventInfo.beforePoint;
				ani.PointMax = eventInfo.GetLevelPoint(info.level);
				ani.ProgressStart = eventInfo.GetRatio(ani.Lv, ani.PointNow);
				ani.ProgressEnd = eventInfo.GetRatio(ani.Lv, eventInfo.nowPoint);
				key.Animations.Add(ani);
				ani = new UI_AreaShiratamaLevelUpDialog.Info.LevelUpAnimation();
				// Second animation: the reward level itself, starting from an empty bar;
				// IsLvEndMax is true when this level equals MaxLevel.
				ani.Lv = info.level;
				ani.IsLvEndMax = eventInfo.MaxLevel == ani.Lv ? true : false;
				ani.PointNow = eventInfo.beforePoint;
				ani.PointMax = eventInfo.GetLevelPoint(info.level);
				ani.ProgressStart = 0;
				ani.ProgressEnd = eventInfo.GetRatio(ani.Lv, eventInfo.nowPoint);
				key.Animations.Add(ani);
				// The dialog part repeats the level and max flag and carries the reward entry
				// itself.
				key.Dialog.IsLvEndMax = eventInfo.MaxLevel == info.level ? true : false;
				key.Dialog.Level = info.level;
				key.Dialog.reward = info;
				m_CurrentEventLevelUpBonusRewardList.Add(key);
			}
		}

		// Second pass over the whole list: only the last entry keeps a second bar ending at the
		// nowPoint ratio, and every earlier entry's second bar ends at 0. With rewards at levels 3
		// and 4, the level-3 dialog's second bar stays empty and only the level-4 one fills.
		if (m_CurrentEventLevelUpBonusRewardList.Count > 0)
		{
			for (int i = 0; i < m_CurrentEventLevelUpBonusRewardList.Count; ++i)
			{
				var key = m_CurrentEventLevelUpBonusRewardList[i];
				if (key.Animations.Count >= 2)
				{
					var ani = key.Animations[1];
					if (i == (m_CurrentEventLevelUpBonusRewardList.Count - 1))
					{
						ani.ProgressEnd = eventInfo.GetRatio(ani.Lv, eventInfo.nowPoint);
					}
					else
					{
						ani.ProgressEnd = 0;
					}
				}
			}
		}
	}

	public bool IsEventQuestReload
	{
		get { return m_IsEventQuestReload; }
		set { m_IsEventQuestReload = value; }
	}

	public bool IsCoopQuestReload
	{
		get { return m_IsCoopQuestReload; }
		set { m_IsCoopQuestReload = value; }
	}

	public bool IsDispNewOnQuestButton
	{
		get { return m_IsDispNewOnQuestButton; }
	}

	public bool IsEnableDispNewOnQuestButton
	{
		get { return m_IsEnableDispNewOnQuestButton; }
		set { m_IsEnableDispNewOnQuestButton = value; }
	}

	public bool IsDispNewOnPortalButton
	{
		get
		{
			return m_IsEnableDispNewOnPortalButton && m_CommonSaveData.ExistsNotDisplayedNewCoopQuest;
		}
	}

	public bool IsEnableDispNewOnPortalButton
	{
		get { return m_IsEnableDispNewOnPortalButton; }
		set { m_IsEnableDispNewOnPortalButton = value; }
	}

	public bool IsInnCharaForceUpdate
	{
		get { return m_IsInnCharaForceUpdate; }
		set { m_IsInnCharaForceUpdate = value; }
	}

	public bool IsDeckEditFormChanged
	{
		get { return m_IsDeckEditFormChanged; }
		set { m_IsDeckEditFormChanged = value; }
	}

	public bool IsRuneDriverStartAreaInfoView
	{
		get { return m_IsRuneDriverStartAreaInfoView; }
		set { m_IsRuneDriverStartAreaInfoView = value; }
	}

	/// <summary>
	/// PlayerPrefs key for a story area's New state; area 12 gives "NQ:A12".
	/// </summary>
	private string GetNormQuestKey(int areaId)
	{
		return string.Format("NQ:A{0}", areaId);
	}
	/// <summary>
	/// Normal keeps the plain key "EQ:L{location}" and other difficulties append the difficulty
	/// number, so location 5 with a difficulty whose value is 2 gives "EQ:L5:D:2".
	/// </summary>
	private string GetEventQuestKey(int lacationId, AreaModel.Param.Difficulty difficulty)
	{
		if (difficulty == AreaModel.Param.Difficulty.Normal)
		{
			// 難易度選択のないイベントクエストはハードをクリアしても難易度拡張しないのでNormalのみ
			return string.Format("EQ:L{0}", lacationId);
		}

		return string.Format("EQ:L{0}:D:{1}", lacationId, (int)difficulty);
	}
	/// <summary>
	/// The stored integer's last decimal digit is the mode or status, and a missing key reads as 0;
	/// modes and statuses must therefore stay within 0 to 9.
	/// </summary>
	private int GetOldQuestMode(string quest_key)
	{
		int temp = PlayerPrefs.GetInt(quest_key, 0);
		return temp % 10;
	}
	private void SetQuestMode(string quest_key, AreaModel.Param area)
	{
		// Packs the area's end date and open mode into one integer: for year Y, month M, day D and
		// mode m the value is 100000*Y + 1000*M + 10*D + m, so dividing by 10 drops m and leaves
		// 10000*Y + 100*M + D.
		DateTime dt = area.endDateUTC;

		int intData = 100000 * dt.Year + 1000 * dt.Month + 10 * dt.Day + (int)area.OpenQuestMode;

		PlayerPrefs.SetInt(quest_key, intData);
	}
	private void ConfirmQuestMode(string quest_key, int questMode)
	{

		// Keeps the packed date, value / 10, and swaps only the last digit for questMode.
		int tmp = (PlayerPrefs.GetInt(quest_key, 0) / 10);
		int intData = 10 * tmp + questMode;

		PlayerPrefs.SetInt(quest_key, intData);
	}
	private bool isExpiredQuest(string quest_key)
	{
		// Compares the packed date with today's local date in the same 10000*Y + 100*M + D form; a
		// key that does not exist reads as 0 and so counts as expired.
		int tmp = (PlayerPrefs.GetInt(quest_key, 0) / 10);
		int nowDate = (10000 * DateTime.Now.Year) + (100 * DateTime.Now.Month) + (DateTime.Now.Day);

		if (nowDate > tmp)
		{
			return true;
		}

		return false;
	}
	/// <summary>
	/// Values kept in the last digit of an event-quest key: NONE when nothing is recorded, NEW
	/// after the badge is first raised, and the third value once ConfirmNewEventQuest has confirmed
	/// it.
	/// </summary>
	private enum NewDispStatus
	{
		NONE = 0,
		NEW = 1,
		CONFIEMED = 2
	}
	private int GetEventQuestStatus(string quest_key)
	{
		int temp = PlayerPrefs.GetInt(quest_key, 0);
		return temp % 10;
	}
	/// <summary>
	/// Without a valid rest time the date part comes from DateTime.MaxValue, year 9999, so the
	/// entry never expires; 100000*9999 plus the month and day terms still fits in an int.
	/// </summary>
	private void SetEventQuestMode(string quest_key, int dispStatus, bool isValidRestTime, int restTime)
	{
		DateTime dt = DateTime.MaxValue;
		if (isValidRestTime)
		{
			// restTime is in seconds and is divided as an integer before the conversion to double,
			// so only whole days count and one extra day is added: 90000 seconds gives 1 + 1 = 2
			// days from now.
			double days = 1 + restTime / (24 * 60 * 60);
			dt = DateTime.Now.AddDays(days);
		}

		int intData = 100000 * dt.Year + 1000 * dt.Month + 10 * dt.Day + dispStatus;

		PlayerPrefs.SetInt(quest_key, intData);
	}
	/// <summary>
	/// Same digit swap as ConfirmQuestMode, applied to event keys.
	/// </summary>
	private void ConfirmEventQuestMode(string quest_key, int questMode)
	{
		int tmp = (PlayerPrefs.GetInt(quest_key, 0) / 10);
		int intData = 10 * tmp + questMode;
		PlayerPrefs.SetInt(quest_key, intData);
	}

	/// <summary>
	/// Recomputes m_IsDispNewOnQuestButton. Story areas of the current world and event locations of
	/// m_CurrentEvent are checked against their PlayerPrefs records, which are created, rewritten
	/// or deleted along the way; during the main tutorial nothing is checked and the flag ends
	/// false.
	/// </summary>
	public void SetIsDispNewOnQuestButton()
	{
		bool isNewExistOtherDifficulty = false;

		if (m_Tutorial.IsTutorial() == false)
		{
			if (m_CurrentWorld != null)
			{
				foreach (var area in m_CurrentWorld.areas)
				{
					var key = GetNormQuestKey(area.areaId);
					// An area without a record gets one at once with its current end date and open
					// mode; such a first sighting does not raise the badge.
					if (PlayerPrefs.HasKey(key))
					{
						int readMode = GetOldQuestMode(key);
						// A stored mode lower than the open mode means a harder difficulty opened
						// after the record was written.
						if ((int)area.OpenQuestMode > readMode)
						{
							// ストーリーエリア内の難易度クリア状態によりNEW状態を上書き更新
							// [[notice]]イベントエリア内クエストをnightmare->hard->normalの順にクリアしていくとクリアの度にNEWの表示が消えてしまう。
							// この対象ではないが注意
							if (area.OpenQuestMode == AreaModel.Param.Difficulty.Hard &&
								area.hasAreaCleard &&
								area.GetAreaModeProgress(AreaModel.Param.Difficulty.Hard) == 0)
							{
								// ハードNEWが未読で、ノーマルがクリア済みで、
								// ハードが未クリアだったら、それは上書きしない
								isNewExistOtherDifficulty = true;
							}
							else if (area.OpenQuestMode == AreaModel.Param.Difficulty.Nightmare &&
								area.hardAreaCleard &&
								area.GetAreaModeProgress(AreaModel.Param.Difficulty.Nightmare) == 0)
							{
								// ナイトメアNEWが未読で、ハードがクリア済みで、
								// ナイトメアが未クリアだったら、それは上書きしない
								isNewExistOtherDifficulty = true;
							}

							// Only the currently selected area at the last chosen difficulty is
							// rewritten with the new mode; other areas keep their old record, so
							// this comparison keeps firing for them. m_CurrentArea must be set
							// whenever any world area already has a record.
							if (area.areaId == Singleton<GlobalDataManager>.I.m_CurrentArea.areaId &&
								area.OpenQuestMode == Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
							{
								SetQuestMode(key, area);
							}
						}
					}
					else
					{
						SetQuestMode(key, area);
					}
				}
			}

			if(this.m_CurrentEvent!=null)
			{
				AreaModel.Param.Difficulty[] checkDifficultyArray = new AreaModel.Param.Difficulty[]{
					AreaModel.Param.Difficulty.Normal,
					AreaModel.Param.Difficulty.Hard,
					AreaModel.Param.Difficulty.Nightmare};
				foreach (var eventPara in m_CurrentEvent.events)
				{
					for (int i = 0; i < checkDifficultyArray.Length; ++i)
					{
						List<QuestModel.Param> questAll = m_CurrentEvent.GetQuestList(checkDifficultyArray[i]);
						if (questAll == null || questAll.Count <= 0)
						{
							continue;
						}
						// Quests of this difficulty at the event's location; IsCheckQuestNew then
						// keeps only those still to be shown as new, dropping locked, already seen
						// and fully read ones.
						var quests = questAll.FindAll(q => q.locationId == eventPara.locationId);
						// ロック中のクエストを外す
						// クリアのみのクエストになった時はそれと同じ条件で表示開始
						var lookedQuests = quests.FindAll(q => this.m_CommonSaveData.IsCheckQuestNew(q, quests));
						var key = GetEventQuestKey(eventPara.locationId, checkDifficultyArray[i]);
						if (lookedQuests.Count > 0)
						{
							var dispStatus = GetEventQuestStatus(key);
							// First sighting records NEW with an expiry from the event's restTime,
							// or none when limitTimeInfo is empty, and raises the badge; a NEW
							// record keeps raising it until ConfirmNewEventQuest confirms it.
							if (dispStatus == (int)NewDispStatus.NONE)
							{
								SetEventQuestMode(key, (int)NewDispStatus.NEW, !string.IsNullOrEmpty(eventPara.limitTimeInfo), eventPara.restTime);
								isNewExistOtherDifficulty = true;
							}
							else if (dispStatus == (int)NewDispStatus.NEW)
							{
								isNewExistOtherDifficulty = true;
							}

							// An expired record is deleted after it has been used, so the next
							// call records NEW again if the quests still qualify.
							if(this.isExpiredQuest(key))
							{
								PlayerPrefs.DeleteKey(key);
							}
						}
						else if (PlayerPrefs.HasKey(key))
						{
							// No qualifying quest any more, so the record is dropped and a later
							// new quest starts again from NONE.
							PlayerPrefs.DeleteKey(key);
						}
					}
				}
			}
		}
		// The badge also requires IsEnableDispNewOnQuestButton, which callers can switch off
		// independently of the records.
		m_IsDispNewOnQuestButton = isNewExistOtherDifficulty && IsEnableDispNewOnQuestButton;
	}

	/// <summary>
	/// Marks checkDifficulty as seen for the current area only, then recomputes the badge. Event
	/// areas accept any difficulty above the recorded one, while story areas update only on a
	/// Nightmare check.
	/// </summary>
	public void ConfirmNewModeQuest(AreaModel.Param.Difficulty checkDifficulty)
	{
		if (m_Tutorial.IsTutorial() == false)
		{
			if (m_CurrentWorld != null)
			{
				foreach (var area in m_CurrentWorld.areas)
				{
					if (m_CurrentArea.areaId == area.areaId)
					{
						var key = GetNormQuestKey(area.areaId);
						if (PlayerPrefs.HasKey(key))
						{
							if (area.IsEvent)
							{
								int readMode = GetOldQuestMode(key);
								if (readMode < (int)checkDifficulty)
								{
									// Lowering the flag here is immediate, but the
									// SetIsDispNewOnQuestButton call at the end overwrites it with
									// a fresh result.
									ConfirmQuestMode(key, (int)checkDifficulty);
									m_IsDispNewOnQuestButton = false;
								}
							}
							else 
							{
								int readMode = GetOldQuestMode(key);
								if (readMode < (int)checkDifficulty &&
									checkDifficulty == AreaModel.Param.Difficulty.Nightmare)
								{
									// エリア生成時の挙動に合わせて、ナイトメアのみの確認時に更新する
									ConfirmQuestMode(key, (int)checkDifficulty);
									m_IsDispNewOnQuestButton = false;
								}
							}
						}
					}
				}
			}
			SetIsDispNewOnQuestButton();
		}
	}

	/// <summary>
	/// For the given location, moves each difficulty's event record from NEW to the confirmed
	/// status when that difficulty has quests in New status, then recomputes the badge.
	/// </summary>
	public void ConfirmNewEventQuest(int locationId)
	{
		if (m_Tutorial.IsTutorial() == false)
		{
			if (m_CurrentEvent != null)
			{
				AreaModel.Param.Difficulty[] checkDifficultyArray = new AreaModel.Param.Difficulty[]{
					AreaModel.Param.Difficulty.Normal,
					AreaModel.Param.Difficulty.Hard,
					AreaModel.Param.Difficulty.Nightmare};
				for (int i = 0; i < checkDifficultyArray.Length; ++i)
				{
					var questAll = m_CurrentEvent.GetQuestList(checkDifficultyArray[i]);
					if (questAll == null || questAll.Count <= 0)
					{
						continue;
					}
					var quests = questAll.FindAll(q => q.locationId == locationId);
					// Uses the quests' New status directly, not IsCheckQuestNew as
					// SetIsDispNewOnQuestButton does.
					var newOnlyQuests = quests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
					var key = GetEventQuestKey(locationId, checkDifficultyArray[i]);
					if (newOnlyQuests.Count > 0)
					{
						int isNewExist = GetEventQuestStatus(key);
						if (isNewExist == (int)NewDispStatus.NEW)
						{
							ConfirmEventQuestMode(key, (int)NewDispStatus.CONFIEMED);
							m_IsDispNewOnQuestButton = false;
						}
					}
				}
			}
			SetIsDispNewOnQuestButton();
		}
	}

	/// <summary>
	/// Rebuilds the in-memory set of coop quests still to be shown as new, which
	/// IsDispNewOnPortalButton reads through ExistsNotDisplayedNewCoopQuest.
	/// </summary>
	public void UpdateIsDispNewOnPortalButton(CoopQuestModel.Param coopQuest)
	{
		// Cleared first, so a null model or the main tutorial leaves the set empty and the portal
		// badge off.
		m_CommonSaveData.ClearNotDisplayedNewCoopQuestList();

		if (coopQuest == null || m_Tutorial.IsTutorial())
		{
			return;
		}
		m_toCalcNewCoopQuest.Clear();
		// m_toCalcNewCoopQuest is a reused buffer: cleared, then filled with the unlocked regular
		// and event lists; event lists are cast to CoopQuestModel.Mission so both kinds share it.
		m_toCalcNewCoopQuest.AddRange(coopQuest.coopLists.Where(loc => loc.IsLocked == false));
		m_toCalcNewCoopQuest.AddRange(coopQuest.coopEventLists.Where(loc => loc.IsLocked == false).Cast<CoopQuestModel.Mission>());
		for (int i = 0, count = m_toCalcNewCoopQuest.Count; i < count; ++i)
		{
			int locationId = m_toCalcNewCoopQuest[i].locationId;
			// A quest is added when it belongs to this list's locationId and IsCheckCoopQuestNew
			// reports it New and not yet seen; the underlying set ignores duplicates.
			var quests = coopQuest.coopQuests.Where(quest => quest.listId == locationId && m_CommonSaveData.IsCheckCoopQuestNew(quest));
			foreach (var quest in quests)
			{
				m_CommonSaveData.AppendNotDisplayedNewCoopQuest(quest);
			}
		}
	}

	/// <summary>
	/// Rebuilds deck.units from an NPC helper: with npcPartyIds, one unit per id found among
	/// m_CurrentQuest.npc, otherwise a single unit from the helper itself. The deck is cleared
	/// first even when no unit is added afterwards.
	/// </summary>
	private void SetEventDeck(HelperInfo npc, DeckModel.Param deck)
	{
		deck.units.Clear();
		UnitModel.Param unit;
		if (npc.npcPartyIds != null && npc.npcPartyIds.Length > 0)
		{
			int order = 0;
			foreach (var id in npc.npcPartyIds)
			{
				var helperInfo = m_CurrentQuest.npc.FirstOrDefault(c => c.userInfo.id == id);
				if (helperInfo == null)
				{
					continue;
				}

				// order advances only for ids that were found, so ids [7, 9, 8] with 9 absent give
				// two units ordered 0 and 1 with no gap.
				unit = new UnitModel.Param()
				{
					order = order++,
					m_CachedCard = helperInfo.card,
					m_CachedWeapon = helperInfo.weapon,
					Accessories = helperInfo.CreateAccessoryList(),
					m_CachedExBoard = helperInfo.exboard,
				};
				deck.units.Add(unit);
			}
		}
		else
		{
			unit = new UnitModel.Param()
			{
				order = 0,
				m_CachedCard = npc.card,
				m_CachedWeapon = npc.weapon,
				Accessories = npc.CreateAccessoryList(),
				m_CachedExBoard = npc.exboard,
			};
			deck.units.Add(unit);

		}
	}

	public DeckModel.Param FourStarDeck
	{
		get
		{
			// Lazily created, so callers never get null; the same object is refilled by
			// SetFourStarDeck.
			return m_FourStarDeck ?? (m_FourStarDeck = new DeckModel.Param());
		}
	}
	public void SetFourStarDeck(HelperInfo npc)
	{
		SetEventDeck(npc, FourStarDeck);
	}

	public List<DeckModel.Param> EventSpecialDecks
	{
		get
		{
			// Lazily created with one empty deck, which EventSpecialDeck reads at index 0.
			if (null == m_eventSpecialDecks)
			{
				m_eventSpecialDecks = new List<DeckModel.Param>();
				m_eventSpecialDecks.Add(new DeckModel.Param());
			}
			return m_eventSpecialDecks;
		}
	}
	public DeckModel.Param EventSpecialDeck
	{
		get
		{
			return EventSpecialDecks[0];
		}
	}
	public void SetEventSpecialDeck(HelperInfo npc)
	{
		SetEventDeck(npc, EventSpecialDeck);
	}

	public void SetNewBingoInfo(List<BingoInfoModel.SheetInfo> bingoInfo)
	{
		// A null argument is ignored rather than treated as a reset, so earlier data stays until
		// ClearBingoInfo.
		if(bingoInfo == null)  return;
		m_bingoInfo = bingoInfo;
	}

	public bool HasBingoInfo()
	{
		return m_bingoInfo != null;
	}

	public void ClearBingoInfo()
	{
		m_bingoInfo = null;
	}

	public List<BingoInfoModel.SheetInfo> GetBingoInfo()
	{
		return m_bingoInfo;
	}

	/// <summary>
	/// ベルメル判定.
	/// </summary>
	public static bool IsBerumeru(CardModel.Param param)
	{
		// Matches a block of ten card ids starting at CardId_Berumeru, both ends included.
		return CardId_Berumeru <= param.cardId && param.cardId <= 20403209;
	}

	/// <summary>
	/// TW特別キャラ判定.
	/// </summary>
	public static bool IsTWSpecialChar(CardModel.Param param)
	{
		// Matches either of two blocks of ten ids, each starting at its named constant, both ends
		// included.
		return (CardId_MiJieLiKouDi <= param.cardId && param.cardId <= 20680039) ||
			(CardId_Cecilia <= param.cardId && param.cardId <= 20390199);
	}

	// 各種通知用URL

	public static string NotificationUrl_News { get { return NetworkManager.APP_HOST + "news"; } }
	/// <summary>
	/// Each URL property appends a fixed path to NetworkManager.APP_HOST and is evaluated on every
	/// read, so it follows whatever host value is current at that moment.
	/// </summary>
	public static string NotificationUrl_important_News { get { return NetworkManager.APP_HOST + "news/important"; } }
	public static string NotificationUrl_Help { get { return NetworkManager.APP_HOST + "help"; } }
	/// <summary>
	/// The play-terms URL is the one exception: it comes from the terms-of-service data through
	/// GetAgreementPlayUrl.
	/// </summary>
	public static string NotificationUrl_Agreement_Play { get { return Singleton<GlobalDataManager>.I.GetAgreementPlayUrl(); } }
	public static string NotificationUrl_Agreement_Crystal { get { return NetworkManager.APP_HOST + "tos/currency"; } }
	public static string NotificationUrl_Agreement_Syotori { get { return NetworkManager.APP_HOST + "tos/commercial"; } }
	public static string NotificationUrl_Agreement_Kessai { get { return NetworkManager.APP_HOST + "tos/found"; } }
	public static string NotificationUrl_Agreement_Present { get { return NetworkManager.APP_HOST + "tos/present"; } }
	public static string NotificationUrl_WeaponTradeHelp { get { return NetworkManager.APP_HOST + "tos/tradehelp"; } }
	public static string NotificationUrl_CardAgencyHelp { get { return NetworkManager.APP_HOST + "tos/agencyhelp"; } }
	public static string NotificationUrl_SecondEvolvHelp { get { return NetworkManager.APP_HOST + "tos/secondevolvhelp"; } }
	public static string NotificationUrl_FirstEvolvHelp { get { return NetworkManager.APP_HOST + "tos/evolvhelp"; } }
	public static string NotificationUrl_ExploreHelp { get { return NetworkManager.APP_HOST + "tos/explorehelp"; } }
	public static string NotificationUrl_MuseumHelp { get { return NetworkManager.APP_HOST + "tos/museumhelp"; } }
	public static string NotificationUrl_ExSoulBoardHelp { get { return NetworkManager.APP_HOST + "tos/exsoulboardhelp"; } }
	public static string NotificationUrl_GalleryHelp { get { return NetworkManager.APP_HOST + "tos/galleryhelp"; } }
	public static string NotificationUrl_TheaterHelp { get { return NetworkManager.APP_HOST + "tos/theater-help"; } }
	public static string NotificationUrl_MonsterBookHelp { get { return NetworkManager.APP_HOST + "/tos/monster-book-help"; } }
	public static string NotificationUrl_AdvancedJobHelp { get { return NetworkManager.APP_HOST + "tos/advanced-job-help"; } }
	public static string NotificationUrl_ChangeSphereHelp { get { return NetworkManager.APP_HOST + "tos/advanced-job-item-help"; } }
	public static string NotificationUrl_WeaponTicketTradeHelp { get { return NetworkManager.APP_HOST + "tos/weapon-trade-for-item-help"; } }
	public static string NotificationUrl_WeaponCombineHelp { get { return NetworkManager.APP_HOST + "tos/weaponcombinehelp"; } }
	public static string NotificationUrl_WeaponCustomHelp { get { return NetworkManager.APP_HOST + "tos/weaponcustomhelp"; } }
	public static string NotificationUrl_EmblemHelp { get { return NetworkManager.APP_HOST + "tos/emblem-help"; } }

	public static string NotificationUrl_AreaHelp(string url) { return GetNotificationUrl(url); }

	/// <summary>
	/// Appends url to the host unchanged, with no separator added, so the caller supplies the path
	/// in the form the host string expects.
	/// </summary>
	public static string GetNotificationUrl(string url)
	{
		return NetworkManager.APP_HOST + url;
	}

	/// <summary>
	/// 利用規約取得
	/// </summary>
	public void UpdateTermsOfService(UpdateTosVersionModel.TermsOfService tos)
	{
		m_termsOfService = tos;
	}

	/// <summary>
	/// 利用規約URLの取得
	/// </summary>
	string GetAgreementPlayUrl()
	{
		// Falls back to a fixed terms path when the server sent no URL; otherwise the sent path is
		// appended to the host.
		if (string.IsNullOrEmpty(m_termsOfService.url))
		{
			return NetworkManager.APP_HOST + "tos/terms";
		}

		return NetworkManager.APP_HOST + m_termsOfService.url;
	}

	/// <summary>
	/// 利用規約バージョンの取得
	/// </summary>
	public int GetAgreementPlayVersion()
	{
		return m_termsOfService.version;
	}

	/// <summary>
	/// 利用規約更新日時の取得
	/// </summary>
	public string GetAgreementPlayDataTime()
	{
		return m_termsOfService.date;
	}

	/// <summary>
	/// 利用規約ダイアログ表示有無の取得
	/// </summary>
	public bool IsShowAgreementPlayDialog()
	{
		return m_termsOfService.showDialog;
	}

	/// <summary>
	/// 利用規約同意時の処理
	/// </summary>
	public void OnAcceptAgreementPlay()
	{
		// Only the in-memory copy changes; a later UpdateTermsOfService replaces it with whatever
		// the server sends.
		m_termsOfService.showDialog = false;
	}

	public bool HasDefaultData(int styleLevel, int defaultId)
	{
		// Checks both levels, so a style level with no entry for defaultId returns false instead
		// of throwing.
		return m_DefaultSettingDatas.ContainsKey(styleLevel) &&
			m_DefaultSettingDatas[styleLevel].ContainsKey(defaultId);
	}

	public CardModel.Param.DefaultData GetDefaultData(int styleLevel, int defaultId)
	{
		if (HasDefaultData(styleLevel, defaultId))
		{
			return m_DefaultSettingDatas[styleLevel][defaultId];
		}

		return null;
	}

	public void AddDefaultData(int styleLevel, int defaultId, CardModel.Param.DefaultData data)
	{
		if(data == null)
		{
			return;
		}

		// Null data is ignored; a style level not yet present gets an empty inner dictionary
		// first.
		if(!m_DefaultSettingDatas.ContainsKey(styleLevel))
		{
			m_DefaultSettingDatas.Add(styleLevel, new Dictionary<int, CardModel.Param.DefaultData>());
		}

		Dictionary<int, CardModel.Param.DefaultData> styleLevelData = m_DefaultSettingDatas[styleLevel];
		// An existing pair is left as it is, so the first data added for a pair wins.
		if (!styleLevelData.ContainsKey(defaultId))
		{
			styleLevelData.Add(defaultId, data);
		}
	}

	public UnitModel.Param m_Helper
	{
		// Null both when no helper info is held, as after ResetHelperInfo, and when the held info
		// is not a helper.
		get { return m_HelperInfo != null && m_HelperInfo.isHelper ? m_HelperInfo.Unit : null; }
	}

	public void ResetHelperInfo()
	{
		// Sets m_HelperInfo to null rather than a new instance, so readers other than m_Helper
		// must handle null.
		m_HelperInfo = null;
		m_HelperMonsterInfo = null;
	}

	public bool IsFavoriteFriendOpen { get; set; }

	public bool IsCoopSelfBanCheck
	{
		get { return m_IsCoopSelfBanCheck; }
		set { m_IsCoopSelfBanCheck = value; }
	}

	public bool IsChangeTheme
	{
		get {return isChangeTheme;}
		set {isChangeTheme = value;}
	}

	/// <summary>
	/// 武器強化時の選択武器へのアクセス
	/// </summary>
	public WeaponModel.Param SelectedEnhanceWeapon
	{
		get
		{
			// Looks up the stock weapon whose uwId equals EnhanceUwId, which depends on
			// selectWeaponEnhanceGroupParam; null when none matches.
			return m_Player.stockWeapons.Find(w => w.uwId == EnhanceUwId);
		}
	}

	public CommonSaveData.EquipSort GetWeaponEnhanceEquipSort()
	{
		// Returns the saved sort settings for the weapon type group in
		// selectWeaponEnhanceGroupParam, creating and appending an entry with a default EquipSort
		// the first time that group is seen. selectWeaponEnhanceGroupParam must be set before the
		// call.
		int saveDataCount = m_CommonSaveData.weaponEnhanceSaveData.Count;
		for(int i = 0; i < saveDataCount; ++i)
		{
			if(m_CommonSaveData.weaponEnhanceSaveData[i].weaponTypeGroup == selectWeaponEnhanceGroupParam.weaponTypeGroup)
			{
				return m_CommonSaveData.weaponEnhanceSaveData[i].weaponEnhanceEquipSort;
			}
		}

		CommonSaveData.WeaponEnhanceSaveData newSaveData = new CommonSaveData.WeaponEnhanceSaveData();
		newSaveData.weaponTypeGroup = selectWeaponEnhanceGroupParam.weaponTypeGroup;
		newSaveData.weaponEnhanceEquipSort = new CommonSaveData.EquipSort();
		m_CommonSaveData.weaponEnhanceSaveData.Add(newSaveData);
		return newSaveData.weaponEnhanceEquipSort;
	}

	/// <summary>
	/// 現在強化対象の武器ID
	/// </summary>
	public string EnhanceUwId
	{
		get
		{
			// Reads the enhance target of the selected type group; "0" when the group has no saved
			// entry.
			int saveDataCount = m_CommonSaveData.weaponEnhanceSaveData.Count;
			for(int i = 0; i < saveDataCount; ++i)
			{
				if(m_CommonSaveData.weaponEnhanceSaveData[i].weaponTypeGroup == selectWeaponEnhanceGroupParam.weaponTypeGroup)
				{
					return m_CommonSaveData.weaponEnhanceSaveData[i].enhanceUwId;
				}
			}

			return "0";
		}
		set
		{
			// Writes only to existing entries for the group; for a group with no entry yet the
			// value is dropped, so GetWeaponEnhanceEquipSort must have created the entry first.
			int saveDataCount = m_CommonSaveData.weaponEnhanceSaveData.Count;
			for(int i = 0; i < saveDataCount; ++i)
			{
				if(m_CommonSaveData.weaponEnhanceSaveData[i].weaponTypeGroup == selectWeaponEnhanceGroupParam.weaponTypeGroup)
				{
					m_CommonSaveData.weaponEnhanceSaveData[i].enhanceUwId = value;
				}
			}
		}
	}

	/// <summary>
	/// Starts with an empty handler that no subscriber can remove, so the plain invocations below
	/// never meet a null delegate.
	/// </summary>
	public event Action OnChangeSharehouseStatus = () => { };

	public ShareHouseStatusModel.Param ShareHouseStatus
	{
		get
		{
			// Null when no area or no quest list is loaded.
			if (this.m_CurrentArea == null) return null;
			if (this.m_CurrentArea.questList == null) return null;
			return this.m_CurrentArea.questList.shareHouseStatus;
		}
	}
	public void SetSharehouseStatus(ShareHouseStatusModel.Param status)
	{
		// Does nothing when no area or quest list is loaded; listeners are notified only after a
		// real assignment.
		if (this.m_CurrentArea == null) return;
		if (this.m_CurrentArea.questList == null) return;
		this.m_CurrentArea.questList.shareHouseStatus = status;
		OnChangeSharehouseStatus();
	}

	public void UpdateSharehouseStatus(Action<ShareHouseStatusModel.Param> update)
	{
		// Runs the caller's update on the live status object, then notifies listeners; without a
		// status neither happens.
		var sharehouseStatus = this.ShareHouseStatus;	
		if (sharehouseStatus == null) return;
		update(sharehouseStatus);
		OnChangeSharehouseStatus();
	}

	public void RegisterLogCallback(UnityEngine.Application.LogCallback callback)
	{
		// Application.RegisterLogCallback takes a single handler, so the combined delegate is
		// handed to Unity again after each change.
		this.logCallback += callback;
		UnityEngine.Application.RegisterLogCallback(this.logCallback);
	}

	public void UnregisterLogCallback(UnityEngine.Application.LogCallback callback)
	{
		// Removing the last handler leaves the field null, and null is then passed to Unity.
		this.logCallback -= callback;
		UnityEngine.Application.RegisterLogCallback(this.logCallback);
	}

	/// <summary>
	/// Holder for three unsigned id counters; the instance in use is the static m_UID, replaced by
	/// CreateSaveData.
	/// </summary>
	public class UID
	{
		public ulong m_CardUID;             // カード用UID
		public ulong m_WeaponUID;             // 武器用UID
		public ulong m_BuildingUID;         // 施設用UID
	}

	//===========================================================
	public GlobalDataManager()
	{
	}
	//===========================================================
	protected override void Awake()
	{
		// base.Awake runs before the code below, which reaches this object through
		// Singleton<GlobalDataManager>.I.
		base.Awake();

		// 起動時の処理
		if (LoadSaveData() == false)
		{
			// No saved account, or any exception while reading the saved data, creates fresh data
			// and saves it over what was stored.
			CreateSaveData();
		}

        // Caps the delta time Unity reports for one frame at about a third of a second, so a long
        // stall advances time-based logic by at most that much per frame.
        Time.maximumDeltaTime = 0.3333f;
		// The frame-rate target comes from m_Config, so this must run after the config has been
		// loaded or created above.
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();

		// true restores the system sleep setting, applied through the coroutine started by
		// SetSleepTimeOutEnable.
		SetSleepTimeOutEnable(true);

		// Order matches ColorType: green for PlayerHp, red for EnemyHp, magenta for PlayerSp.
		colors = new Color[]{Color.green,Color.red,Color.magenta};
		TeamColors = new Color[]{colors[0],colors[1],Color.blue,Color.yellow};

		// Notifications scheduled at the last suspend are cancelled at start, as ApplicationResume
		// does when the app returns to the foreground.
		Native.CancelAllLocalNotification();
	}

	//===========================================================
	public void AdjustmentItems()
	{
	}

	//===========================================================
	private bool LoadSaveData()
	{
		// Returns false when no account was saved, which leads Awake to create fresh data.
		if (SaveData.HasKey(SaveData.Key.Account) == false)
		{
			return false;
		}

		try
		{
			m_Account = SaveData.GetData<Account>(SaveData.Key.Account);
			// The temporary network token is discarded and the cookie is set from the saved
			// account token.
			Singleton<NetworkManager>.I.m_TokenTemp = null;
			Cookie.setCookieToken(m_Account.token);
			// Missing config or common data is replaced with defaults instead of failing the whole
			// load.
			m_Config = SaveData.GetData<ConfigModel.Param>(SaveData.Key.Config) ?? new ConfigModel.Param();
			m_CommonSaveData = SaveData.GetData<CommonSaveData>(SaveData.Key.CommonSaveData) ?? new CommonSaveData();
		}
		catch
		{
			// Any exception aborts the load; m_Account may already hold the loaded account at that
			// point, and Awake then replaces everything through CreateSaveData.
			return false;
		}

		return true;
	}

	//===========================================================
	public void CreateSaveData()
	{
		// アカウント
		m_Account = new Account();
		// Resets every piece of saved and in-memory player state; the account is written to
		// SaveData here, the config and common data through SaveApplicationData at the end.
		Singleton<NetworkManager>.I.m_TokenTemp = null;
		SaveData.SetData(SaveData.Key.Account, m_Account);

		// UID
		m_UID = new UID();

		// コンフィグ情報
		m_Config = new ConfigModel.Param();

		// 共通セーブデータ
		m_CommonSaveData = new CommonSaveData();

		// 環境情報
		m_Environment = new Environment();

		// プレイヤー情報
		m_Player = new PlayerModel.Param();

		SaveApplicationData();
	}

	//===========================================================
	void OnApplicationQuit()
	{
		ApplicationSuspend();
	}

	//===========================================================
	void OnApplicationPause(bool pauseStatus)
	{
		// true when the app goes to the background, which saves and schedules notifications; false
		// when it returns, which cancels them.
		if (pauseStatus)
		{
			ApplicationSuspend();
		}
		else
		{
			ApplicationResume();
		}
	}
	//===========================================================
	void ApplicationSuspend()
	{
		// The PlayerPrefs entries holding a friend-link or multiplayer-invite value are deleted,
		// so the next start does not find them.
		if (Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(APPARGKEY_FRIENDLINK))
		{
			string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[APPARGKEY_FRIENDLINK];
			if(!string.IsNullOrEmpty(key))
			{
				PlayerPrefs.DeleteKey(key);
			}
		}
		if (Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(APPARGKEY_INVITETOMULTI))
		{
			string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[APPARGKEY_INVITETOMULTI];
			if(!string.IsNullOrEmpty(key))
			{
				PlayerPrefs.DeleteKey(key);
			}
		}
		// Notifications are registered before saving, and the measurement log is sent last.
		RegisterLocalNotify();
		SaveApplicationData();
		SendMeasurementLog();
	}

	/// <summary>
	/// 測定ログを送る.
	/// </summary>
	void SendMeasurementLog()
	{
		// Only sent when a TimeManager instance exists.
		if (Singleton<TimeManager>.IsValid())
		{
			Singleton<TimeManager>.I.SendMeasurementLog();
		}
	}

	//===========================================================
	public void SaveApplicationData()
	{
		// コンフィグ情報
		SaveData.SetData(SaveData.Key.Config, m_Config);

		// 共通セーブデータ
		SaveData.SetData(SaveData.Key.CommonSaveData, m_CommonSaveData);

		// Writes config and common data and commits them; within this class the account is written
		// only by CreateSaveData.
		SaveData.Save();
	}

	/// <summary>
	/// インゲーム内限定のキーだけ保存を行う
	/// </summary>
	public void SaveAndClearInGameKey()
	{
		SaveData.Save(); // ゴミを消す等の処理に使用したいので関数自体を残す
	}

	//===========================================================
	void ApplicationResume()
	{
		// Anything scheduled on suspend is dropped while the app is in the foreground.
		Native.CancelAllLocalNotification();
	}

	//===========================================================
	public void RegisterLocalNotify()
	{
		// All系のメッセージは登録するかどうかを常にチェックしており、（実行中に行われても）登録する事は可能
		if (Singleton<MessageManager>.IsValid())
		{
			// 街建設
			RegisterTownLocalNotification();

			// 探索
			RegisterExploreLocalNotification();

			// ジュエルジェネレーター通知
			RegisterJewelGeneratorLocalNotifications();

			// 行動力回復
			RegisterActionPointLocalNotification();
		}
	}

	//===========================================================
	private void RegisterTownLocalNotification()
	{
		// TownManager registers its own notification when it exists; this method then registers
		// one from localNotificationTownConstructTime as well.
		if (Singleton<TownManager>.IsValid())
		{
			// マネージャに登録してもらう
			Singleton<TownManager>.I.RegisterTownLocalNotification();
		}

		// Global変数の競合で破棄されるリスクがあるので、ここでも再登録をする

		System.TimeSpan ts = new System.TimeSpan(localNotificationTownConstructTime.Ticks - DateTime.Now.Ticks);

		// Zero ticks, the default DateTime, means no construction time was set.
		if (0 < localNotificationTownConstructTime.Ticks)
		{
			int type = (int)GlobalDataManager.LocalNotificationType.ALL_TOWN_CONSTRUCT;
			string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_TOWN_CONSTRUCT_TITLE);
			string body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_TOWN_CONSTRUCT_DETAIL);
			int interval = (int)ts.TotalSeconds;

			// ts is recomputed just before the positive check, so a time already past schedules
			// nothing; the interval keeps the first reading.
			ts = new System.TimeSpan(localNotificationTownConstructTime.Ticks - DateTime.Now.Ticks);

			if (0 < ts.TotalSeconds)
			{
				Native.RegisterLocalNotification(type, title, body, interval);
			}
		}
	}

	public void SetTownConstructLocalNotification(DateTime time = default(DateTime))
	{
		// Called without an argument it stores the default DateTime and so disables the town
		// notification.
		localNotificationTownConstructTime = time;
	}

	//===========================================================
	private void RegisterExploreLocalNotification()
	{
		// Global変数の競合で破棄されるリスクがあるので、ここでも再登録をする

		System.TimeSpan ts = new System.TimeSpan(localNotificationExploreTime.Ticks - DateTime.Now.Ticks);

		// Same pattern as the town notification: zero ticks means none, and only a time still in
		// the future is scheduled.
		if (0 < localNotificationExploreTime.Ticks)
		{
			int type = (int)LocalNotificationType.ALL_EXPLORE_COMPLETE;
			string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_EXPLORE_COMPLETE_TITLE);
			string body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_EXPLORE_COMPLETE_DETAIL);
			int interval = (int)ts.TotalSeconds;

			ts = new System.TimeSpan(localNotificationExploreTime.Ticks - DateTime.Now.Ticks);

			if (0 < ts.TotalSeconds)
			{
				Native.RegisterLocalNotification(type, title, body, interval);
			}
		}
	}

	// 外部から呼び出されて変数を設定する
	public void SetExploreLocalNotification(DateTime time)
	{
		// Stores the exact completion time; the parameterless overload derives it from the current
		// area instead.
		localNotificationExploreTime = time;
	}

	public void SetExploreLocalNotification()
	{
		// Uses now plus the largest remaining time in the current area's quest list; zero or less
		// leaves the stored time unchanged.
		if (m_CurrentArea != null && m_CurrentArea.questList != null)
		{
			int largestTimeSec = m_CurrentArea.questList.LargestLeftTimeSec;
			if (largestTimeSec > 0)
			{
				var resetTime = DateTime.Now;
				resetTime = resetTime.AddSeconds(largestTimeSec);
				localNotificationExploreTime = resetTime;
			}
		}
	}

	//===========================================================
	private void RegisterLastloginAfter3DaysLocalNotification()
	{
		// 72 hours, 259200 seconds after registration.
		int type = (int)LocalNotificationType.LASTLOGIN_AFTER_3DAYS;
		string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_3DAY_TITLE);
		string body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_3DAY_DETAIL);
		int interval = 72 * 60 * 60;

		Native.RegisterLocalNotification(type, title, body, interval);
	}

	//===========================================================
	private void RegisterLastloginAfter7DaysLocalNotification()
	{
		int type = (int)LocalNotificationType.LASTLOGIN_AFTER_7DAYS;
		string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_7DAY_TITLE);
		string body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_7DAY_DETAIL);
		// 168 hours, 604800 seconds after registration.
		int interval = 168 * 60 * 60;

		Native.RegisterLocalNotification(type, title, body, interval);
	}

	public bool IsExploreTutorialClear()
	{
		// Clear means the explore feature is open, its tutorial flag is off and
		// EnableExploreTutorialTown is false.
		bool isClear = false;
		if (Singleton<GlobalDataManager>.I.isExploreOpen &&
			!Singleton<GlobalDataManager>.I.exploreTutorial &&
			!Singleton<GlobalDataManager>.I.EnableExploreTutorialTown)
		{
			isClear = true;
		}
		return isClear;
	}

	//===========================================================
	private void RegisterJewelGeneratorLocalNotifications()
	{
		// The AM and PM slots are scheduled independently, each from its own config setting and
		// its own notification-type range.
		RegisterJewelGeneratorLocalNotification(m_Config.jewelGeneratorNotificationAm, LocalNotificationType.JEWEL_GENERATOR_AM);
		RegisterJewelGeneratorLocalNotification(m_Config.jewelGeneratorNotificationPm, LocalNotificationType.JEWEL_GENERATOR_PM);
	}

	private void RegisterJewelGeneratorLocalNotification(ConfigModel.NotificationSettingSet settings, LocalNotificationType type)
	{
		// A disabled slot schedules nothing.
		if (!settings.enable)
		{
			return;
		}

		// Uses the server time of day, not the device clock, to measure how far away the slot's
		// hour and minute are.
		DateTime now = GetServerTime();
		TimeSpan nowTime = new TimeSpan(now.Hour, now.Minute, now.Second);
		TimeSpan notifyTime = new TimeSpan(settings.hour, settings.minute, 0);
		// diff is negative once the time of day has passed: a 6:00 slot checked at 5:00 gives
		// +3600 seconds, at 7:00 gives -3600.
		TimeSpan diff = notifyTime - nowTime;

		string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_JEWEL_GENERATOR_NOTIFICATION_TITLE);
		string body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_JEWEL_GENERATOR_NOTIFICATION_BODY);
		int baseType = (int)type;

		// 本日分が生成済み、または通知時刻を過ぎていれば翌日から
		int dayOffset = 0;
		// Starts from tomorrow when today's jewels were already taken or the slot is less than a
		// second away or past.
		if (IsGeneratedToday(settings, type) || diff.TotalSeconds < 1)
		{
			dayOffset = 1;
		}

		for (int i = 0; i <= JEWEL_GENERATOR_NOTIFICATION_COUNT; ++i)
		{
			// Intervals are diff plus whole days: a 6:00 slot at 5:00 with nothing generated gives
			// 3600, 90000 and 176400 seconds; at 7:00 dayOffset is 1 and gives 82800, 169200 and
			// 255600.
			int interval = (int)diff.TotalSeconds + 24 * 60 * 60 * (i + dayOffset);
			// Non-positive intervals are skipped rather than scheduled.
			if (interval <= 0)
			{
				continue;
			}
			// Notification ids are the slot's base type plus i, so they fall within
			// JEWEL_GENERATOR_AM to AM_MAX or JEWEL_GENERATOR_PM to PM_MAX.
			Native.RegisterLocalNotification(baseType + i, title, body, interval);
		}
	}

	private bool IsGeneratedToday(ConfigModel.NotificationSettingSet settings, LocalNotificationType type)
	{
		// Decides whether today's jewels for this slot were already taken by comparing the saved
		// last-generate time with today's reset times built from the server date.
		DateTime now = GetServerTime();
		TimeSpan amReset = TownManager.JEWEL_GENERATE_RESET_TIME_AM;
		TimeSpan pmReset = TownManager.JEWEL_GENERATE_RESET_TIME_PM;
		// DateTime.Parse throws when lastJewelGenerateTime is empty or unreadable, so
		// SetLastJewelGenerateTime must have run before an enabled slot is scheduled.
		DateTime lastGenerate = DateTime.Parse(m_Config.lastJewelGenerateTime);
		DateTime amResetDate = new DateTime(now.Year, now.Month, now.Day, amReset.Hours, amReset.Minutes, amReset.Seconds);
		DateTime pmResetDate = new DateTime(now.Year, now.Month, now.Day, pmReset.Hours, pmReset.Minutes, pmReset.Seconds);

		switch (type)
		{
		case LocalNotificationType.JEWEL_GENERATOR_AM:
			// AM counts as taken when the last generation came after today's AM reset.
			if (lastGenerate > amResetDate)
			{
				return true;
			}
			break;
		case LocalNotificationType.JEWEL_GENERATOR_PM:
			// PM counts as taken only once the current hour has reached the PM reset hour and the
			// last generation came after today's PM reset.
			if (now.Hour >= pmReset.Hours && lastGenerate > pmResetDate)
			{
				return true;
			}
			break;
		}

		return false;
	}

	public void SetLastJewelGenerateTime()
	{
		// Stored with DateTime.ToString in the current culture's format, which IsGeneratedToday
		// later reads back with DateTime.Parse.
		m_Config.lastJewelGenerateTime = GetServerTime().ToString();
	}

	public void EnableJewelGeneratorNotification()
	{
		m_Config.jewelGeneratorNotificationAm.enable = true;
		m_Config.jewelGeneratorNotificationPm.enable = true;
	}

	public void EnableJewelGeneratorDefaultNotification()
	{
		// Turns both slots on and sets their times to the town's AM and PM jewel reset times,
		// hours and minutes only.
		EnableJewelGeneratorNotification();

		TimeSpan amReset = TownManager.JEWEL_GENERATE_RESET_TIME_AM;
		TimeSpan pmReset = TownManager.JEWEL_GENERATE_RESET_TIME_PM;
		m_Config.jewelGeneratorNotificationAm.hour = amReset.Hours;
		m_Config.jewelGeneratorNotificationAm.minute = amReset.Minutes;
		m_Config.jewelGeneratorNotificationPm.hour = pmReset.Hours;
		m_Config.jewelGeneratorNotificationPm.minute = pmReset.Minutes;
	}

	//===========================================================
	private void RegisterActionPointLocalNotification()
	{
		ConfigModel.NotificationSettingSet setting = m_Config.actionPointNotification;
		if (setting.enable)
		{
			// Seconds from the server's current time to the stored recovery moment; a moment
			// already past gives zero or a negative interval, which is passed on as it is.
			TimeSpan ts = new DateTime(setting.Ticks) - GetServerTime();
			int interval = (int)ts.TotalSeconds;
			int type = (int)LocalNotificationType.ACTION_POINT_RECOVERY;
			string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_WEAPON_ENHANCE_TITLE);
			string body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_WEAPON_ENHANCE_DETAIL);

			Native.RegisterLocalNotification(type, title, body, interval);
		}
	}

	public void SetActionPointNotificationTime(LocationModel.ActionPointParam actionInfo)
	{
		if (actionInfo != null)
		{
			DateTime refreshedAt = Util.DateAtomToDateTime(actionInfo.refreshedActionAt.date);
			// Full recovery is the refresh time plus the missing points times recoveryTime
			// seconds: max 10, current 7 and 300 seconds per point give 900 seconds after the
			// refresh.
			DateTime recoveredAt = refreshedAt.AddSeconds((actionInfo.maxActionPoint - actionInfo.actionPoint) * actionInfo.recoveryTime);
			// Kept as a tick-count string in m_Config, so the schedule persists through the config
			// save.
			m_Config.actionPointNotification.ticks = recoveredAt.Ticks.ToString();
		}
	}

	public void ClearCache(bool onlyOldCache = false)
	{
		// Clearing the title-skip name makes the title screen show again; data is saved, then
		// IsClearCache is set to the negation of onlyOldCache, IsClearOldCache to true, and
		// EmptyScene is loaded.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;

		SaveApplicationData();
		EmptyScene.IsClearCache = !onlyOldCache;
		EmptyScene.IsClearOldCache = true;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}

	public void ClearOldCache()
	{
		// Same as ClearCache with onlyOldCache true, which leaves IsClearCache false and
		// IsClearOldCache true.
		ClearCache( true );
	}

	public void SoftReset(bool showTitle = true)
	{
		// With showTitle false the title-skip name is kept; data is saved and EmptyScene is loaded
		// with IsClearCache false.
		if (showTitle)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
		}

		SaveApplicationData();
		EmptyScene.IsClearCache = false;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}

	public void LoadPlacementObjectDataRequest(Action onComplete)
	{
		// Starts the loader on this object; onComplete runs once the data is ready, and not on the
		// failure paths that switch to the Fatal scene.
		StartCoroutine(LoadPlacementObjectData(onComplete));
	}

	public IEnumerator LoadPlacementObjectData(Action onComplete)
	{
		string path = AssetModel.Data.GetBytesAssetPath("PlacementObject");
		// Already parsed and the file still in the cache: nothing is reloaded.
		if (placementObjectDatas != null && NetworkManager.IsCached(path))
		{
			Util.SafeInvoke( onComplete );
			yield break;
		}

		AssetModel asset = null;
		// Waits for ResourceManager's load; asset is set inside the callback.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (a) =>
			{
				asset = a;
			}, true, false, true, false));

		// A null result or a null asset switches to the Fatal scene and ends without calling
		// onComplete.
		if (asset == null)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}

		if ((UnityEngine.Object)null == asset.asset)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}

		TextAsset textAsset = (TextAsset)asset.asset;
		try
		{
			using (var stream = new MemoryStream(textAsset.bytes))
			{
				using (var br = new BinaryReader(stream))
				{
					int pos = 0;		// ストリーム上の現在位置
					// Record layout, little-endian: int32 gridY, int32 gridX, int32 byte length,
					// that many UTF-8 bytes of script name, then three bools, so each record takes
					// 15 bytes plus the string.
					int length = (int)br.BaseStream.Length;

					var dict = new Dictionary<int, Dictionary<int, PlacementObjectData>>();
					int maxGridY = 0;

					// pos mirrors the stream position by adding the size of each read, and the
					// loop stops once it reaches the file length; a truncated record throws and
					// lands in the catch.
					while (pos < length)
					{
						// グリッドY
						int gridY = br.ReadInt32();
						pos += 4;

						// グリッドX
						int gridX = br.ReadInt32();
						pos += 4;

						// Script文字列長
						int length1 = br.ReadInt32();
						pos += 4;


						// Script
						byte[] bytes = br.ReadBytes(length1);
						pos += length1;

						// Converting the UTF-8 bytes to UTF-16 and decoding those gives the same
						// text as decoding the bytes as UTF-8 directly.
						byte[] convertedBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, bytes);
						string script = Encoding.Unicode.GetString(convertedBytes);


						// データ格納
						if (false == dict.ContainsKey(gridY))
						{
							// maxGridY is raised only when a new row appears, and it sets the
							// outer array size below.
							dict.Add(gridY, new Dictionary<int, PlacementObjectData>());
							if (maxGridY < gridY)
							{
								maxGridY = gridY;
							}
						}
						if (false == dict[gridY].ContainsKey(gridX))
						{
							dict[gridY].Add(gridX, new PlacementObjectData());
						}
						// A later record with the same coordinates overwrites the earlier one's
						// fields.
						dict[gridY][gridX].script = script;
						
						// ターゲットとして判定できるか
						dict[gridY][gridX].isTargetable = br.ReadBoolean();
						pos += 1;
						
						// 壊れるか
						dict[gridY][gridX].isBreakable = br.ReadBoolean();
						pos += 1;
						
						// 攻撃が当たるか
						dict[gridY][gridX].isAttackable = br.ReadBoolean();
						pos += 1;

					}

					maxGridY += 1;		// ０基準なので1プラスが必要
					// dictを配列化する
					this.placementObjectDatas = new PlacementObjectData[maxGridY][];

					// Rows without data stay null; each present row is sized by its largest x plus
					// one, so x values need not be contiguous: a row with x 0 and 5 gets six cells
					// and cells 1 to 4 stay null.
					for (int y = 0; y < maxGridY; ++y)
					{
						if (false == dict.ContainsKey(y))
						{
							continue;
						}
						var xDict = dict[y];

						int maxGridX = 0;
						foreach (int keyX in xDict.Keys)
						{
							if (maxGridX < keyX)
							{
								maxGridX = keyX;
							}
						}

						this.placementObjectDatas[y] = new PlacementObjectData[maxGridX + 1];
						foreach (var kv in xDict)
						{
							this.placementObjectDatas[y][kv.Key] = kv.Value;
						}
					}
				}
			}
		}
		catch
		{
			// Any read or format error switches to the Fatal scene and skips onComplete.
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}

		// The raw asset is released once parsed, since only placementObjectDatas is kept.
		Singleton<ResourceManager>.I.Unload(path, this);

		Util.SafeInvoke( onComplete );
	}

	/// <summary>
	/// One placement cell: the script name and three behaviour flags read from the binary file.
	/// </summary>
	public class PlacementObjectData
	{
		public string script = null;
		public bool isTargetable = false;
		public bool isBreakable = false;
		public bool isAttackable = false;
	}


	public GlobalDataManager.PlacementObjectData GetPlacementObjectData(int id)
	{
		// The id packs coordinates as y*10000 + x, so 30012 decodes to row 3, column 12;
		// LoadPlacementObjectData must have filled the table first.
		int y = id / 10000;

		if ( this.placementObjectDatas.Length <= y )
		{
			return ( null );
		}

		if ( this.placementObjectDatas[ y ] == null )
		{
			return ( null );
		}

		GlobalDataManager.PlacementObjectData[] row = this.placementObjectDatas[ y ];

		int x = id % 10000;

		// An x past the row gives null, as does a null row; an in-range cell can also be null when
		// no record filled it.
		if ( (int)row.Length <= x )
		{
			return ( null );
		}

		return ( row[ x ] );
	}

	public List<ProjectileWeapon>	projectileWeapons = new List<ProjectileWeapon>();
	/// <summary>
	/// Deserialized from the projectile-weapon JSON under short field names; the properties expose
	/// them under readable names.
	/// </summary>
	public class ProjectileWeapon
	{
		public int burretId { get { return bid; } }
		public int prefabId { get { return pid; } }
		public bool isPerforate { get { return ipf; } }
		public bool isTrail { get { return it; } }
		public bool IsLoopSE
		{
			get
			{
				// True when the flight SE name contains "_loop".
				if (!string.IsNullOrEmpty(se) && se.Contains("_loop"))
				{
					return true;
				}

				return false;
			}
		}
		public string scriptName { get { return sn; } }
		public float lifeTime { get { return lt; } }
		public int hitCount { get { return hc; } }
		public int burstEffectId { get { return beid; } }
		public float burstRange { get { return br; } }
		public float burstHeight { get { return bh; } }
		public bool isBurstOnGround { get { return ibg; } }
		public bool isHorizontalOnBurst { get { return ihb; } }
		public bool isHorizontal { get { return ih; } }
		public bool isStartCenter { get { return isc; } }
		public bool isTargetDirection { get { return itd; } }
		public bool isDistanceAttenator { get { return ida; } }
		public bool isNotRotateWhenHit { get { return inrh; } }

		public List<Bullet> Bullets { get { return bls; } }
		public List<Burst> Bursts { get { return bs; } }

		#region Serialize property
		public int				bid;		// バレットID
		public int				pid;		// プレハブID
		public int				hc = 1;		// ヒット数=bullets.Count
		public bool				ipf;		// 貫通か：item perforate
		public bool				it;			// 飛翔中に軌跡が出るか：item trail
		public string			se;			// 飛翔中に鳴るSE
		public string			sn;			// 飛翔中のスクリプト
		public float			lt;			// 飛翔中の寿命（これを過ぎると誰にもヒットせず消滅）
		public List<Bullet>		bls = new List<Bullet>();	// 弾リスト
		public List<Burst>		bs = new List<Burst>();		// 弾更新中のパーティクルリスト

		public int				beid;		// 爆発で使用するエフェクトのID 0ならエフェクトなし
		public float			br;			// 爆発中のダメージの武器に対して掛け合わされる計算用の半径
		public float			bh;			// 爆発中の見た目に反映される半径（地面OFFの時はこちらの半径も計算に使用される)
		public bool				ibg;		// 爆発中地面OFFか：item burst on ground
		public bool				ihb;		// 爆発判定が横のみか：item horizontal burst
		public bool				ida = true;	// 距離減衰ダメージが効くか：is distance attenator is_da
		public bool				ih;			// 水平に飛翔するか：item horizontal
		public bool				isc;		// 飛翔開始座標を中心にするか：item start center
		public bool				itd;		// 攻撃者座標ではなくて発射方向に飛んで行くか：targetdirection
		public bool				inrh = true;// 着弾時に回転補正を入れないか：no rotate when hit
		#endregion Serialize property

		/// <summary>
		/// 被爆破時に生成すべきエフェクトのID.
		/// </summary>
		public int GetTransformBulletID()
		{
			// ボムバレットの場合
			if (this.scriptName == "BulletDropFixedBurstTransformController")
			{
				// 次のIDが爆発後のエフェクト定義を持ったバレットID
				return (this.burretId + 1);
			}

			// -1 means no transform bullet; callers test 0 <= id before looking it up.
			return (-1);
		}

		public List<int> GetEffectIds()
		{
			// Gathers effect ids from the burst effect, each Burst entry and, recursively, the
			// transform bullet; ids of 0 or less are skipped and duplicates are kept.
			var list = new List<int>();

			if (this.burstEffectId > 0)
			{
				list.Add(this.burstEffectId);
			}

			foreach (var burst in this.Bursts)
			{
				if (burst.EffectId > 0)
				{
					list.Add(burst.EffectId);
				}
			}

			var subWeapon = GetSubBullet();

			if (subWeapon != null)
			{
				list.AddRange(subWeapon.GetEffectIds());
			}

			return list;
		}

		public void GetSeNameList(List<string> o_seNameList)
		{
			// Appends rather than replaces, so a caller can collect names for several weapons into
			// one list; the transform bullet's names follow this weapon's.
			if (!string.IsNullOrEmpty(this.se))
			{
				o_seNameList.Add(this.se);
			}

			var burstCount = this.Bursts.Count;

			for (var i = 0; i < burstCount; ++i)
			{
				if (!string.IsNullOrEmpty(this.Bursts[i].SE))
				{
					o_seNameList.Add(this.Bursts[i].SE);
				}
			}

			var subWeapon = GetSubBullet();

			if (subWeapon != null)
			{
				subWeapon.GetSeNameList(o_seNameList);
			}
		}

		public void GetBulletPrefabIds(List<int> weaponPrefabIdList)
		{
			// Own prefab first, then the transform bullet's prefabs, then those of every Bullet
			// entry that names a different projectile; entries naming this projectile are skipped,
			// and Bullet ids the manager does not know are ignored.
			weaponPrefabIdList.Add(this.prefabId);

			var transID = GetTransformBulletID();

			if (0 <= transID)
			{
				ProjectileWeapon proj = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(transID);
				proj.GetBulletPrefabIds(weaponPrefabIdList);
			}
			for (var i = 0; i < this.Bullets.Count; ++i)
			{
				var bullet = this.Bullets[i];

				if (this.burretId != bullet.BulletId)
				{
					var weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(bullet.BulletId);

					if (weapon != null)
					{
						weapon.GetBulletPrefabIds(weaponPrefabIdList);
					}
				}
			}
		}

		private ProjectileWeapon GetSubBullet()
		{
			// 変身バレットが設定されているかを探す
			var nBulletTransID = GetTransformBulletID();

			// 変身バレットがある場合
			if (0 <= nBulletTransID)
			{
				// Looked up by id through ProjectileWeaponManager; null when no transform bullet
				// is defined.
				return Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(nBulletTransID);
			}

			return null;
		}

		#region Bullets
		/// <summary>
		/// 弾
		/// </summary>
		public class Bullet
		{
			/// <summary>
			/// One shot spawned by the weapon, again with short serialized names and readable
			/// properties below.
			/// </summary>
			public int		id;		// 弾ID
			public int		atk;	// AttackSettingのNO
			public float	spd;	// 飛翔速度
			public float	rot;	// 飛翔角度
			public float	ofx;	// 発射オフセットX
			public float	ofy;	// 発射オフセットY
			public float	ofz;	// 発射オフセットZ
			public int		bno;	// 爆発定義の番号
			public float	wti;	// 飛び始めの待ち
			public float	itv;	// バレットの時間差描画時間
			public int		cnt;	// 発射弾数 ZDepth固定の場合は発射されない
			public bool		ird = true;	// 弾存在中に発射弾の回転軸を固定するか

			public float spdrate = 1.0f;		// フィーバーモードの時の弾速度

			public int						BulletId		{ get { return id; } }			// 弾ID
			public int						AttackNo		{ get { return atk; } }
			/// <summary>
			/// spdrate scales the base speed and defaults to 1, so spd 10 with spdrate 1.5 gives
			/// 15.
			/// </summary>
			public float					Speed			{ get { return spd * spdrate; } }
			public float					Rotate			{ get { return rot; } }
			public Vector3					Offset			{ get { return new Vector3(ofx, ofy, ofz); } }	// 発射オフセット
			public int						BurstNo			{ get { return bno; } }							// 爆発定義の番号
			public float					WaitTime		{ get { return wti; } }							// 飛び始めの待ち
			public float					Interval		{ get { return itv; } }							// バレットの時間差描画時間
			public int						Count			{ get { return cnt; } }							// 発射弾数 ZDepth固定の場合は発射されない
			public bool						IsRotDepentOnMainBullet
									{ get { return ird; } }
		}
		#endregion Bullets

		#region Bursts
		/// <summary>
		/// 弾更新が始まった時に出すパーティクル及び音も同じ
		/// </summary>
		public class Burst
		{
			public int					eid;		// エフェクトID
			public string				se;			// SE

			public float				r;			// 半径
			public float				h;			// 高さ

			// 複数の場合の時間差・更新順序
			public float				i;			// 爆発開始の間隔
			public int					o;		// 爆発判定の番号
			public float				l;		// エフェクトの生存時間
			public int					bno = -1;	// 発射する弾の爆発定義の番号 -1なら弾を発射しない

			public int					EffectId		{ get { return eid; } }
			public string				SE				{ get { return se; } }
			public float				Range			{ get { return r; } }
			public float				Height			{ get { return h; } }

			// 複数の場合の時間差・更新順序
			public float				Interval		{ get { return i; } }		// 爆発開始の間隔
			public int					OrderId		{ get { return o; } }	// 爆発判定の番号
			public float				LifeTime		{ get { return l; } }	// エフェクトの生存時間
			public int					BurstNo			{ get { return bno; } }	// 発射する弾の爆発定義の番号
			/// <summary>
			/// Reads the same field i as Interval, so both names return one value.
			/// </summary>
			public float				WaitTime		{ get { return i; } }		// 爆発開始までの待ち
		}
		#endregion Bursts
	}

	public List<StageEnvironment> stageEnvironments = new List<StageEnvironment>();
	/// <summary>
	/// Look of a stage for one category, time zone and weather combination, read from the binary
	/// Environment file.
	/// </summary>
	public class StageEnvironment
	{
		public Color mulColor = Color.white;
		public Color topColor = Color.white;
		public Color backColor = Color.white;
		public string screenPrefabName = null;
		public int spaceEffectId = 0;
		public bool isSkyDome = false;
		public bool isCloudDome = false;
		public bool isFog = true;
		public string projectorName = null;
		public float projectorSpeed = 0.0f;
		/// <summary>
		/// The default projector color is white at 0.15 alpha.
		/// </summary>
		public Color projectorColor = new Color(1.0f, 1.0f, 1.0f, 0.15f);
	}

	//----------------------------------------------------------------------------
	public void LoadProjectileWeaponDataRequest(Action onComplete)
	{
		StartCoroutine(LoadProjectileWeaponData(onComplete));
	}

	public IEnumerator LoadProjectileWeaponData(Action onComplete)
	{
		string path = "Data/ProjectileWeapon.json";
		// Skips the load when weapons are already held and the JSON is still cached.
		if (Enumerable.Any(this.projectileWeapons) && NetworkManager.IsCached(path))
		{
			Util.SafeInvoke( onComplete );
			yield break;
		}

		AssetModel asset = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,									// JsonFileInPath
			this,									// this
			(a) => { asset = a; }, true, false, true, false));				//
		try
		{
			// テキストをJSONにデシリアライズ
			TextAsset text = (TextAsset)asset.asset;
			// The deserialized list replaces projectileWeapons as a whole.
			ProjectileWeaponListModel pwList = JSONSerializer.Deserialize<ProjectileWeaponListModel>(text.text);
			this.projectileWeapons = pwList.pw;
		}
		catch (Exception)
		{
			// 動作異常
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			// On a read or parse failure the Fatal scene is requested and onComplete still runs,
			// unlike the placement loader.
			Util.SafeInvoke( onComplete );
			yield break;
		}
		Singleton<ResourceManager>.I.Unload(path, this);

		Util.SafeInvoke( onComplete );
	}

	//----------------------------------------------------------------------------
	public void LoadStageEnvironmentDataRequest(Action onComplete = null)
	{
		StartCoroutine(LoadStageEnvironmentData(onComplete));
	}

	public IEnumerator LoadStageEnvironmentData(Action onComplete)
	{
		string path = AssetModel.Data.GetBytesAssetPath("Environment");
		// Skips reloading while environments are held and the file is still cached.
		if (Enumerable.Any(this.stageEnvironments) && NetworkManager.IsCached(path))
		{
			Util.SafeInvoke( onComplete );
			yield break;
		}

		AssetModel asset = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,									// JsonFileInPath
			this,									// this
			(a) => { asset = a; }, true, false, true, false));				//
		if (asset == null)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}
		if ((UnityEngine.Object)null == asset.asset)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}


		TextAsset textAsset = (TextAsset)asset.asset;
		try
		{
			// Each record, little-endian: nine int32 color components (multiply, sky top and sky
			// back, RGB each), a length-prefixed UTF-8 screen prefab name, an int32 effect id,
			// three bools, a length-prefixed projector name, a float speed and four int32
			// projector RGBA components.
			using (var stream = new MemoryStream(textAsset.bytes))
			{
				using (var br = new BinaryReader(stream))
				{
					int pos = 0;		// ストリーム上の現在位置
					int length = (int)br.BaseStream.Length;


					// The list is replaced before parsing starts, so a failure partway leaves only
					// the records read so far.
					this.stageEnvironments = new List<StageEnvironment>();
					while (pos < length)
					{
						StageEnvironment se = new StageEnvironment();


						// カラー修正値のR
						int mulR = br.ReadInt32();
						pos += 4;

						// カラー修正値のG
						int mulG = br.ReadInt32();
						pos += 4;

						// カラー修正値のB
						int mulB = br.ReadInt32();
						pos += 4;

						// Components are 0 to 255 integers scaled to 0 to 1: 255, 128, 0 becomes
						// about (1, 0.502, 0), with alpha fixed at 1.
						se.mulColor = new Color(mulR / 255.0f, mulG / 255.0f, mulB / 255.0f, 1.0f);


						// 空の上端のカラーR
						int topR = br.ReadInt32();
						pos += 4;

						// 空の上端のカラーG
						int topG = br.ReadInt32();
						pos += 4;

						// 空の上端のカラーB
						int topB = br.ReadInt32();
						pos += 4;

						se.topColor = new Color(topR / 255.0f, topG / 255.0f, topB / 255.0f, 1.0f);


						// 空の背面下端のカラーR
						int backR = br.ReadInt32();
						pos += 4;

						// 空の背面のカラーG
						int backG = br.ReadInt32();
						pos += 4;

						// 空の背面のカラーB
						int backB = br.ReadInt32();
						pos += 4;

						se.backColor = new Color(backR / 255.0f, backG / 255.0f, backB / 255.0f, 1.0f);


						// 文字列長
						int length1 = br.ReadInt32();
						pos += 4;

						// 画面スケーリングPrefab
						byte[] screenPrefabNameBytes = br.ReadBytes(length1);
						pos += length1;

						// バイト配列から文字列に変換
						byte[] convertedBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, screenPrefabNameBytes);
						se.screenPrefabName = Encoding.Unicode.GetString(convertedBytes);



						// スペースで使用するエフェクトのID
						se.spaceEffectId = br.ReadInt32();
						pos += 4;

						// スカイドーム
						se.isSkyDome = br.ReadBoolean();
						pos += 1;

						// クラウドドーム
						se.isCloudDome = br.ReadBoolean();
						pos += 1;

						// フォグ
						se.isFog = br.ReadBoolean();
						pos += 1;

						// 文字列長
						int length2 = br.ReadInt32();
						pos += 4;

						// プロジェクタスクリプト
						byte[] projectorNameBytes = br.ReadBytes(length2);
						pos += length2;

						// バイト配列から文字列に変換
						byte[] convertedBytes2 = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, projectorNameBytes);
						se.projectorName = Encoding.Unicode.GetString(convertedBytes2);



						// プロジェクタカラーの増減速度
						se.projectorSpeed = br.ReadSingle();
						pos += 4;

						// プロジェクタカラーのR
						int projR = br.ReadInt32();
						pos += 4;

						// プロジェクタカラーのG
						int projG = br.ReadInt32();
						pos += 4;

						// プロジェクタカラーのB
						int projB = br.ReadInt32();
						pos += 4;

						// プロジェクタカラーのA
						int projA = br.ReadInt32();
						pos += 4;

						// The projector color is the only one whose alpha is read from the file.
						se.projectorColor = new Color(projR / 255.0f, projG / 255.0f, projB / 255.0f, projA / 255.0f);

						// Records are appended in file order, which GetStageEnvironment relies on
						// when it computes an index.
						stageEnvironments.Add(se);
					}
				}
			}
		}
		catch
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}

		Singleton<ResourceManager>.I.Unload( path, this );
		
		Util.SafeInvoke( onComplete );
	}

	//----------------------------------------------------------------------------
	private string GetStringAndStep(BinaryReader br, ref int pos)
	{
		// Reads an int32 byte count, then that many UTF-8 bytes, and advances pos by 4 plus the
		// count.
		int length = br.ReadInt32();
		pos += 4;

        byte[] bytes = br.ReadBytes(length);
		pos += length;

		byte[] convertedBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, bytes);
		return Encoding.Unicode.GetString(convertedBytes);
	}

	//----------------------------------------------------------------------------
	public StageEnvironment GetStageEnvironment(Refer.StageCategory category, Refer.TimeZone timeZone, Refer.Weather weather)
	{
		// Index into the flat list is weather + 6*timeZone + 36*category, so category 1, time zone
		// 2 and weather 3 give 3 + 12 + 36 = 51.
		var environmentId = (int)weather + (int)timeZone * 6 + (int)category * 36;

		// Returns null when the index is past the loaded records.
		if (environmentId < this.stageEnvironments.Count)
		{
			return this.stageEnvironments [environmentId];
		}

		return null;
	}

	/// <summary>
	/// Motion names per monster id, filled by LoadMonsterMotions.
	/// </summary>
	public Dictionary<int, List<string>> monsterMotions = new Dictionary<int, List<string>>();
	public Dictionary<int, List<string>> summonMonsterMotions = new Dictionary<int, List<string>>();

	public void LoadMonsterMotionsData(List<int> monsterIds, System.Action onComplete, bool isPreload = false)
	{
		// The two-argument LoadMonsterMotions overload fills monsterMotions; summons go through
		// LoadSummonsMonsterMotions instead.
		StartCoroutine(LoadMonsterMotions(monsterIds, onComplete, isPreload));
	}

	public IEnumerator LoadMonsterMotions(Dictionary<int, List<string>> mosions, List<int> monsterIds, System.Action onComplete, bool isPreload = false)
	{
		// The target dictionary is emptied before loading, so once done it holds only the ids of
		// this call.
		mosions.Clear();

		var paths = new List<string>();

		foreach (int monsterId in monsterIds)
		{
			// The asset name is "anim_" plus the id padded to eight digits, so 1234 becomes
			// "anim_00001234".
			paths.Add(AssetModel.Data.GetBytesAssetPath("anim_" + monsterId.ToString("00000000")));
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			paths,									// JsonFileInPath
			this,									// this
			(assets) =>
			{
				// A preload only fetches the files; no motions are parsed and onComplete is not
				// called.
				if (isPreload)
				{
					return;
				}

				if (assets == null)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}

				int index = 0;

				foreach (var assetPath in paths)
				{
					// Results are looked up by path and paired with monsterIds by position, so the
					// two lists stay in step and ids must not repeat, since Dictionary.Add throws
					// on a duplicate key.
					AssetModel asset = assets.results[assetPath];

					if (asset == null)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						return;
					}
					if ((UnityEngine.Object)null == asset.asset)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						return;
					}

					var motions = new List<string>();

					TextAsset textAsset = (TextAsset)asset.asset;

					using (var stream = new MemoryStream(textAsset.bytes))
					{
						using (var br = new BinaryReader(stream))
						{
							int pos = 0;		// ストリーム上の現在位置

							// モーション個数
							int motionNum = br.ReadInt32();
							// File layout: an int32 motion count, then for each motion a
							// length-prefixed UTF-8 name read by GetStringAndStep.
							pos += 4;

							for (int i = 0; i < motionNum; ++i)
							{
								// 各モーションの文字列長とモーション名
								string motion = GetStringAndStep(br, ref pos);

								// あとで使うとき用にとっておく
								motions.Add(motion);
							}
						}
					}

					mosions.Add(monsterIds[index], motions);

					index++;
				}

				// All files are unloaded together once every one has been parsed.
				Singleton<ResourceManager>.I.Unload(paths, this);

				if (onComplete != null)
				{
					onComplete();
				}
			},
			true, isPreload, true, false));
	}

	public IEnumerator LoadMonsterMotions(List<int> monsterIds, System.Action onComplete = null, bool isPreload = false)
	{
		return LoadMonsterMotions(this.monsterMotions, monsterIds, onComplete, isPreload);
	}

	public IEnumerator LoadSummonsMonsterMotions(List<int> monsterIds, System.Action onComplete, bool isPreload = false)
	{
		return LoadMonsterMotions(this.summonMonsterMotions, monsterIds, onComplete, isPreload);
	}
	public List<string> LoadSummonsMonsterMotionDatas()
	{
		// Builds the distinct motion asset paths, from GetMotionAssetPath with each id and "anm_"
		// plus the motion name, for every loaded summon monster, skipping repeats with a linear
		// Contains check.
		var paths = new List<string>();

		foreach (var pair in this.summonMonsterMotions)
		{
			foreach (var motion in pair.Value)
			{
				var file = AssetModel.Monster.GetMotionAssetPath(pair.Key, "anm_" + motion);

				if (!paths.Contains(file))
				{
					paths.Add(file);
				}
			}
		}

		return (paths);
	}

	//============================================================================

	public enum ColorType
	{
		PlayerHp = 0,
		EnemyHp,
		PlayerSp,

		/// <summary>
		/// Count marker rather than a color; GetDefaultColor returns white for it.
		/// </summary>
		Max,
	}

	public enum LocalNotificationType
	{
		/// <summary>
		/// The values double as notification ids: 0 to 3 for the single notifications, 4 to 6 and 7
		/// to 9 for the three AM and three PM jewel notifications, and 10 for action point
		/// recovery.
		/// </summary>
		LASTLOGIN_AFTER_3DAYS = 0,
		LASTLOGIN_AFTER_7DAYS,
		ALL_TOWN_CONSTRUCT,
		ALL_EXPLORE_COMPLETE,
		JEWEL_GENERATOR_AM,
		JEWEL_GENERATOR_AM_MAX = JEWEL_GENERATOR_AM + 2,
		JEWEL_GENERATOR_PM,
		JEWEL_GENERATOR_PM_MAX = JEWEL_GENERATOR_PM + 2,
		ACTION_POINT_RECOVERY
	}

	//============================================================================
	/// <summary>
	/// スリープ処理を制御する
	/// </summary>
	/// <param name="enable">true:有効にする/false:無効にする</param>
	/// <param name="time">処理を行うまでディレイさせる</param>
	public void SetSleepTimeOutEnable(bool enable, float time = 0)
	{
		// Cancels any pending delayed change first; this works because the coroutine is always
		// started by name.
		StopCoroutine("SetSleepTimeOutEnableCoroutine");
		// enable true restores the system setting, false keeps the screen awake.
		sleepTimeout = enable ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
		sleepTimeoutChangeTimer = time;
		StartCoroutine("SetSleepTimeOutEnableCoroutine");
	}

	/// <summary>
	/// スリープ処理を制御する下請け
	/// </summary>
	IEnumerator SetSleepTimeOutEnableCoroutine()
	{
		// Waits the given number of seconds, 0 by default, before applying the setting.
		yield return new WaitForSeconds(sleepTimeoutChangeTimer);
		Screen.sleepTimeout = sleepTimeout;
	}

	int sleepTimeout = SleepTimeout.SystemSetting;
	float sleepTimeoutChangeTimer;

	/// <summary>
	/// バージョン情報の更新(差分ダウンロード用)
	/// </summary>
	public void UpdateAssetVersionInfos(List<BaseModel.AssetVersionInfo> versionInfos)
	{
		// Null input is ignored.
		if (null == versionInfos)
		{
			return;
		}

		for (int i = 0; i < versionInfos.Count; ++i)
		{
			BaseModel.AssetVersionInfo versionInfo = versionInfos[i];

			// Merges by kind name: an unknown kind is added, and a known one is updated only when
			// its version number differs.
			AssetBundleVersionInfo findInfo = m_assetBundleVersionInfos.Find((info) => { return info.VersionInfo.name == versionInfo.name; });
			if (null == findInfo)
			{
				m_assetBundleVersionInfos.Add(new AssetBundleVersionInfo(versionInfo));
			}
			else if (findInfo.VersionInfo.version != versionInfo.version)
			{
				findInfo.UpdateVersionInfo(versionInfo);
			}
		}

		// ファイルが大きいほうが効果が大きいので、サイズいりだで並び替える
		m_assetBundleVersionInfos.Sort((l, r) => r.VersionInfo.size - l.VersionInfo.size);
	}

	/// <summary>
	/// アセットバンドル情報リスト更新
	/// </summary>
	public void UpdateAssetBundleVersionRequest(Action onComplete)
	{
		// Collects the version files not yet cached at their current version, flags their entries
		// for the apply step, downloads them and then applies them.
		List<string> paths = new List<string>();

		for (int i = 0; i < m_assetBundleVersionInfos.Count; ++i)
		{
			AssetBundleVersionInfo versionInfo = m_assetBundleVersionInfos[i];
			string path = versionInfo.GetAssetVersionPath();
			string url = NetworkManager.GetRequestURL(path);

			// 既に保存してあるかのチェック
			int currentVersion = NetworkManager.GetAssetVersion(path);
			if (!NetworkManager.IsVersionCached(url, currentVersion))
			{
				paths.Add(path);
				versionInfo.isNeedUpdateBundleInfoList = true;
			}
		}

		// Apply always runs after the download step, even when nothing had to be downloaded.
		DownloadAssetBundleVersion(paths, () =>
		{
			ApplyAssetBundleVersion(onComplete);
		});
	}

	private void DownloadAssetBundleVersion(List<string> paths, Action onComplete)
	{
		// With nothing to download onComplete runs at once, inside this same call.
		if (paths.Count == 0)
		{
			onComplete();
		}
		else
		{
			StartCoroutine(DownloadAssetBundleVersionRoutine(paths, onComplete));
		}
	}

	private IEnumerator DownloadAssetBundleVersionRoutine(List<string> paths, Action onComplete)
	{
		yield return StartCoroutine(Singleton<ResourceManager>.I.DownloadBundles(paths.ToArray(), this, 5, false));
		Singleton<ResourceManager>.I.Unload(paths, this);

		// 不要になったメモリを開放できるようにしておく
		GC.Collect();
		// One frame passes after the collection before onComplete runs.
		yield return null;

		onComplete();
	}

	private void ApplyAssetBundleVersion(Action onComplete)
	{
		StartCoroutine(ApplyAssetBundleVersionRoutine(onComplete));
	}

	private IEnumerator ApplyAssetBundleVersionRoutine(Action onComplete)
	{
		// impact accumulates work in units of size/600000 before and size/200000 after each apply;
		// once it exceeds 1 a garbage collection runs, one frame passes and it resets. A
		// 300000-byte file adds 0.5 then 1.5, so a collection follows its apply.
		float impact = 0;
		for (int i = 0; i < m_assetBundleVersionInfos.Count; ++i)
		{
			AssetBundleVersionInfo info = m_assetBundleVersionInfos[i];
			// Only entries flagged by UpdateAssetBundleVersionRequest are applied.
			if (!info.isNeedUpdateBundleInfoList)
			{
				continue;
			}

			string path = info.GetAssetVersionPath();

			// Loaded synchronously from the downloaded cache and released right after its text is
			// taken.
			AssetModel asset = Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);
			TextAsset textAsset = asset.asset as TextAsset;
			string text = textAsset.text;
			Singleton<ResourceManager>.I.Unload(path, this);

			// メモリ負荷が著しいのでそこらへんで一時ガベコレを走らせる
			impact += info.VersionInfo.size / (600 * 1000.0f);
			if( 1 < impact )
			{
				GC.Collect();
				yield return null;
				impact = 0;
			}

			// text is passed by ref, so the method may change the caller's string.
			info.ApplyAssetVersionToBundleInfoList( ref text );

			impact += info.VersionInfo.size / (200 * 1000.0f);
			if( 1 < impact )
			{
				GC.Collect();
				yield return null;
				impact = 0;
			}
		}

		onComplete();
	}

	public BaseModel.AssetVersionInfo FindBundleVersionInfo(string kind)
	{
		// Null when no entry has this kind name.
		AssetBundleVersionInfo findInfo = m_assetBundleVersionInfos.Find((info) => { return info.VersionInfo.name == kind; });
		return null != findInfo ? findInfo.VersionInfo : null;
	}

	public NetworkManager.AssetBundleInfo SearchAssetBundleInfo(ref string path)
	{
		string fileName = NetworkManager.PathToName(path);
		// The kind is the file name up to its first underscore, so a name starting "weapon_" has
		// kind "weapon", and a name without an underscore is its own kind.
		string[] kindDiv = fileName.Split('_');
		string kind = kindDiv[0];

		// The lookup key is the whole file name's string.GetHashCode.
		int hashCode = fileName.GetHashCode();

		AssetBundleVersionInfo findInfo = m_assetBundleVersionInfos.Find((info) => { return info.VersionInfo.name == kind; });
		if (null == findInfo)
		{
			// An unknown kind gives a default-constructed info rather than null.
			return new NetworkManager.AssetBundleInfo();
		}

		return findInfo.SearchAssetBundleInfo(hashCode);
	}

	public UnitModel.Param GetCurrentEquipment(string ucId)
	{
		// Searches units across all decks that hold a weapon, uwId other than "0", and returns the
		// first with this ucId, or null.
		UnitModel.Param result = null;
		if (m_Player == null) return null;
		if (m_Player.decks == null) return null;

		List<UnitModel.Param> equipments = new List<UnitModel.Param>();
		m_Player.decks.ForEach(deck =>
		{
			var temp = deck.units.Where(u => u.uwId != "0");
			equipments.AddRange(temp);
		});

		var equipment = equipments.Where(u => u.ucId == ucId);
		if (equipment.Count() > 0)
		{
			result = equipment.First();
		}

		return result;
	}

	public bool IsFourStar()
	{
		// Only the current quest's eventCode decides; no quest means false.
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest == null) return false;

		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == 1)
		{
			return true;
		}
		return false;
	}

	public bool IsSpecialDeckBattle()
	{
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest == null) return false;

		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == 3)
		{
			return true;
		}
		return false;
	}

	public IEnumerator LoadRaceKillerMaster()
	{
		string path = "Data/RaceKillerMaster.json";
		// Skips when already initialized and the JSON is still cached.
		if (null != m_RaceKillerMaster && m_RaceKillerMaster.initilaized && NetworkManager.IsCached(path))
		{
			yield break;
		}

		AssetModel asset = null;

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,									// JsonFileInPath
			this,									// this
			(a) => { asset = a; }, true, false, true, false));				//

		if (asset == null)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}

		if ((UnityEngine.Object)null == asset.asset)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}


		TextAsset textAsset = (TextAsset)asset.asset;
		try
		{
			// The new object replaces the old one and is marked initialized only after a
			// successful parse.
			m_RaceKillerMaster = JSONSerializer.Deserialize<RaceKillerMasterModel.Param>(textAsset.text);
			m_RaceKillerMaster.initilaized = true;
		}
		catch (Exception)
		{
			// A parse failure requests the Fatal scene but still unloads the asset below.
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
		}

		Singleton<ResourceManager>.I.Unload(path, this);
	}
	public IEnumerator LoadTribeMaster(UnityEngine.Object owner)
	{
		// Returns ResourceManager's enumerator without starting it, so the caller must run it;
		// owner holds the loaded asset.
		return Singleton<ResourceManager>.I.LoadAsync(
			"Data/TribeMaster.json",				// JsonFileInPath
			owner,									// this
			(asset) =>								// onComplete
			{
				if (asset == null)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if ((UnityEngine.Object)null == asset.asset)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}

				TextAsset textAsset = (TextAsset)asset.asset;
				try
				{
					// テキストをJSONにデシリアライズ
					Singleton<GlobalDataManager>.I.m_TribeMaster = JSONSerializer.Deserialize<TribeMasterModel.Param>(textAsset.text);
				}
				catch (Exception)
				{
					// 動作異常
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			},
			true, false, true, false);				//
	}

	public IEnumerator LoadPassiveSkillGroupMaster()
	{
		string path = PassiveSkillModel.path;
		// Loaded once: an initialized master skips the load whatever the cache state.
		if (null != m_PassiveSkillGroupMaster && m_PassiveSkillGroupMaster.initilaized)
		{
			yield break;
		}

		AssetModel asset = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,									// JsonFileInPath
			this,									// this
			(a) => { asset = a; }, true, false, true, false));				//

		// A missing asset or a failed MsgPack unpack only leaves initilaized false; no Fatal scene
		// is requested, so callers must check the flag.
		if (null == asset || (UnityEngine.Object)null == asset.asset)
		{
			m_PassiveSkillGroupMaster.initilaized = false;
		}
		else
		{
			TextAsset textAsset = (TextAsset)asset.asset;
			try
			{
				// バイナリをデシリアライズ
				MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
				m_PassiveSkillGroupMaster = packer.Unpack<PassiveSkillModel.Param>(textAsset.bytes);
				m_PassiveSkillGroupMaster.initilaized = true;
			}
			catch (Exception)
			{
				m_PassiveSkillGroupMaster.initilaized = false;
			}
		}

		Singleton<ResourceManager>.I.Unload(path, this);
	}

	public void ClearPassiveSkillGroupMaster()
	{
		m_PassiveSkillGroupMaster = null;
	}

	public IEnumerator LoadRaceNameMaster()
	{
		string path = RaceNameMasterModel.AssetPath;
		if (null != m_RaceNameMaster && m_RaceNameMaster.initilaized)
		{
			yield break;
		}

		AssetModel asset = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,									// JsonFileInPath
			this,									// this
			(a) => { asset = a; }, true, false, true, false));				//

		if (null == asset || (UnityEngine.Object)null == asset.asset)
		{
			m_RaceNameMaster.initilaized = false;
		}
		else
		{
			TextAsset textAsset = (TextAsset)asset.asset;
			try
			{
				// バイナリをデシリアライズ
				MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
				m_RaceNameMaster = packer.Unpack<RaceNameMasterModel.Param>(textAsset.bytes);
				m_RaceNameMaster.initilaized = true;
			}
			catch (Exception)
			{
				m_RaceNameMaster.initilaized = false;
			}
		}

		Singleton<ResourceManager>.I.Unload(path, this);
	}

	public void ClearRaceNameMaster()
	{
		m_RaceNameMaster = null;
	}
	/// <summary>
	/// 他シーン遷移用の変数を使用して
	/// 該当しているエリアを現在のエリアとして設定
	/// </summary>
	public void SetCurrentAreaFromPost()
	{
		// 遷移情報のクリア
		int targetAreaId = m_CommonSaveData.postAreaId;
		// The posted id is consumed by resetting it to -1 before use, so the switch happens once
		// per posting.
		m_CommonSaveData.postAreaId = -1;

		// Runs when a target was posted or the current area is an event area; m_CurrentArea must
		// be non-null here.
		if (targetAreaId > -1 || m_CurrentArea.IsEvent)
		{

			// The posted id matches only non-event areas.
			AreaModel.Param targetArea = m_CurrentWorld.areas.Find(i => (i.areaId == targetAreaId && !i.IsEvent));

			// 遷移先が取れない場合、エリアIDが最も大きいエリアに遷移させる
			if (targetArea == null)
			{
				// Fallback picks the non-event area with the largest id that is neither reserved
				// nor closed; with areas 1, 2 and 5 where 5 is reserved, area 2 is chosen.
				int ogAreaId = -1;

				foreach (var area in m_CurrentWorld.areas)
				{
					// 予約中か閉鎖の場合は飛ばす
					if (area.AreaStatus == AreaModel.Param.Status.Reserved || area.AreaStatus == AreaModel.Param.Status.Closed)
					{
						continue;
					}

					// 他イベントの場合は飛ばす
					if (area.IsEvent)
					{
						continue;
					}

					// エリアIDが大きい方を候補に
					if (ogAreaId < area.areaId)
					{
						ogAreaId = area.areaId;
						targetArea = area;
					}
				}
			}

			// If no area qualifies, m_CurrentArea is left unchanged.
			if (targetArea != null)
			{
				m_CurrentArea = targetArea;
			}
		}
	}

	public void RefreshExploreDeck()
	{
		// Re-resolves each explore deck unit's card, weapon, accessories and EX board slots from
		// the player's stock lists by id; ids with no stock item become null or are dropped.
		if (this.m_ExploreDeckForQuest == null) return;
		foreach (var unit in this.m_ExploreDeckForQuest.units)
		{
			{ // カード設定
				var cards = this.m_Player.stockCards.Where(c => c.ucId == unit.ucId);
				unit.Card = cards.FirstOrDefault();
			}

			{ // 武器設定
				var weapons = this.m_Player.stockWeapons.Where(w => w.uwId == unit.uwId);
				unit.Weapon = weapons.FirstOrDefault();
			}

			{ // 装飾設定
				var uaids = unit.CreateUaidArray();
				unit.Accessories = this.m_Player.stockAccessories.Where(
					(accessory) =>
					{
						// An accessory is kept when its uaId occurs in the unit's uaid array; the
						// order follows the stock list, not the unit's slots.
						return (Array.Find(uaids, (id) =>
						{
							return accessory.uaId == id;
						}
							) != null);
					}
				).ToList();
			}

			// EX board slots are filled only when the board is open and the unit has a card.
			if (unit.Card != null && Singleton<GlobalDataManager>.I.m_Player.info.IsOpenExBoard)
			{
				// EXボード
				for (int i = 0; i < UnitExBoardModel.SlotNum; ++i)
				{
					var frags = this.m_Player.stockFragments.Where(e => e.UfId == unit.Card.GetEquipExBoardId(i));
					unit.ExBoard.SetExBoard(i, frags.FirstOrDefault());
				}
			}
			// Assigns the property to itself, which runs its setter with the current value.
			unit.TownParam = unit.TownParam;
		}
	}

	/// <summary>
	/// Keys into m_AppArgKeys, not PlayerPrefs keys themselves.
	/// </summary>
	public static readonly string APPARGKEY_FRIENDLINK = "friendLink";
	public static readonly string APPARGKEY_INVITETOMULTI = "inviteToMulti";
	public static readonly string APPARGKEY_QRCORE = "pcLink";

	public bool IsValidInviteToMulti()
	{
		// 街開始チュートリアルが終了していないなら無効
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal())
		{
			return false;
		}
		// Besides the portal check, needs an invite argument key and a non-empty PlayerPrefs value
		// stored under it.
		if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(APPARGKEY_INVITETOMULTI))
		{
			return false;
		}

		string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[APPARGKEY_INVITETOMULTI];
		string val = PlayerPrefs.GetString(key);

		if (string.IsNullOrEmpty(val))
		{
			return false;
		}

		return true;
	}

	public string GetInviteToMultiCode()
	{
		if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(APPARGKEY_INVITETOMULTI))
		{
			return string.Empty;
		}

		string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[APPARGKEY_INVITETOMULTI];
		string val = PlayerPrefs.GetString(key);

		if (string.IsNullOrEmpty(val))
		{
			return string.Empty;
		}

		CoopManager.GameType gameType;
		string code;
		// The returned code is the full stored value in both the parsed and the unparsed case.
		if (!TryParseInviteToMultiCode(val, out gameType, out code))
		{
			return val;
		}
		return code;
	}

	public CoopManager.GameType GetInviteToMultiType()
	{
		if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(APPARGKEY_INVITETOMULTI))
		{
			return CoopManager.GameType.Coop4;
		}

		string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[APPARGKEY_INVITETOMULTI];
		string val = PlayerPrefs.GetString(key);

		if (string.IsNullOrEmpty(val))
		{
			return CoopManager.GameType.Coop4;
		}

		CoopManager.GameType gameType;
		string code;
		// A value that does not parse leaves the default Coop4.
		TryParseInviteToMultiCode(val, out gameType, out code);
		return gameType;
	}

	private bool TryParseInviteToMultiCode(string value, out CoopManager.GameType gameType, out string code)
	{
		// Defaults are assigned first, as out parameters require, and are what callers see on
		// failure.
		gameType = CoopManager.GameType.Coop4;
		code = string.Empty;

		if (string.IsNullOrEmpty(value))
		{
			return false;
		}

		if (value.Length < 2)
		{
			return false;
		}
		// The first character must be a digit and gives the game type, and the whole value, digit
		// included, becomes the code: "2ABCD" gives type (GameType)2 and code "2ABCD".
		var str = value.Substring(0, 1);
		int tempInt;

		if (!int.TryParse(str, out tempInt))
		{
			return false;
		}
		gameType = (CoopManager.GameType)tempInt;
		code = value;

		return true;
	}

	//相互フォロー申請を行う：需要釣り上げ要素である↑の逆コンセプト
	public bool IsValidMutualFollow()
	{
		// ユーザー名が未定義なら無効
		if (!Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			return false;
		}

		// Besides a modified player name, needs a friend-link argument key and a non-empty
		// PlayerPrefs value stored under it.
		if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(APPARGKEY_FRIENDLINK))
		{
			return false;
		}

		string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[APPARGKEY_FRIENDLINK];
		string val = PlayerPrefs.GetString(key);

		// フレンドコードが存在しない時
		if (string.IsNullOrEmpty(val))
		{
			return false;
		}

		return true;
	}

	public bool IsRandomDropRewardsDataExist()
	{
		return 0 < randomDropRewards.accessory.Count;
	}

	public void ClearRandomDropRewardsData()
	{
		randomDropRewards.accessory.Clear();
	}

	public bool IsWeaponEnhanceDataExist()
	{
		return (weaponEnhanceData != null);
	}

	//============================================================================
	// 環境情報
	//----------------------------------------------------------------------------
	[Serializable]
	public class Environment
	{
		/// <summary>
		/// Replaced with a fresh instance by CreateSaveData.
		/// </summary>
		public bool autoOpenEventQuest;
		public bool autoPullMapGacha;
		public bool autoPullMapWeaponGacha;
		public bool autoOpenInnLeaderSoul;
		public bool autoOpenWeaponShop;
		public bool autoOpenWeaponShopEnhance;
		public bool autoOpenWeaponShopUpgrade;
		public bool autoOpenWeaponShopChange;
		public bool autoOpenCoop4;
		public bool autoOpenCoop2;
		public bool autoOpenSingle2P;
		public int Single2PLobbyId;
		public int coopDifficulty;
		public bool isQuestClear;
		public DefaultWeaponModel.Param defaultWeapons = new DefaultWeaponModel.Param();
		public UI_Gacha.Option gachaOption = new UI_Gacha.Option();
		/// <summary>
		/// Both ids default to -1, unlike the other numeric fields, which start at 0.
		/// </summary>
		public int autoPullMapGachaNum = -1;
		public int Single2PQuestId = -1;
	}

	//============================================================================
	// アカウント
	//----------------------------------------------------------------------------
	[Serializable]
	public class Account
	{
		/// <summary>
		/// Stored in SaveData under the Account key; LoadSaveData passes token to the cookie.
		/// </summary>
		public string token = string.Empty;
		public string userHash = string.Empty;
		public string userIdHash = string.Empty;
		public string mailAddress = string.Empty;
		public string gmailAddress = string.Empty;
		public string apHash = string.Empty;
	}

	//============================================================================
	// 共通セーブデータ
	//----------------------------------------------------------------------------
	public class CommonSaveData
	{
		/// <summary>
		/// Initial capacity of eventLocationIdRecords, not a size limit.
		/// </summary>
		private const int EventLocationIdRecordsCapacity = 32;

		/// <summary>
		/// -1 marks these last-selection ids as unset.
		/// </summary>
		public int lastWorldId = -1;
		public int lastAreaId = -1;
		public int lastLocationId = -1;
		public int lastEventListLocationId = -1;
		public int lastWarpId;
		public int lastDungeonDifficultyValue;
		public int lastQuestDifficultyValue;
		public bool isLastQuestEvent;
		public bool enableLastEventResume;
		public bool isGameCenterSignedin;
		public bool isGraphicsRecommended;
		public bool isMultiBattleRecommended_v2;
		public bool isSentGraphicOptionLog;
		public bool isEventMode;
		public bool isCrusadeMode;
		public bool isMuseumStartTutorial;
		public bool isJewelGeneratorTutorial;
		public int exploreDeckNo = 100;
		public bool hasFirstRainbow = true;
		public string townMissionAccessToken = string.Empty;
		public string townMissionClearExpire = string.Empty;
		public string townMissionNewExpire = string.Empty;
		public string runeDriverTalkScript = string.Empty;
		public int runeDriverAreaId = -1;
		public int runeDriverDifficulty = -1;
		public int postAreaId = -1;
		public string lastCheckLoginBonusClock = string.Empty;
		public ShowParam showParam = new ShowParam();
		public Sort sort_v2 = new Sort();
		public Filter filter = new Filter();
		public List<WeaponEnhanceSaveData> weaponEnhanceSaveData = new List<WeaponEnhanceSaveData>();
		public EquipSorts equipSorts = new EquipSorts();
		public AccessorySorts accessorySorts = new AccessorySorts();
		public string helperInfoTypelabel = string.Empty;
		public string m_PresentBoxFilters = string.Empty;
		public string m_PresentBoxHideFilters = string.Empty;
		public int m_PresentBoxSortOrder;
		/// <summary>
		/// Records of talks, spawns, tutorials and buildings already seen; each Set method adds a
		/// name or id only once.
		/// </summary>
		public Read read = new Read();
		public List<BuildingHaveNum> townBuildingHaveNum = new List<BuildingHaveNum>();
		/// <summary>
		/// Zero until SetTownBuildingHaveNumAccessed stores 1; IsTownBuildingHaveNumAccessFirst
		/// tests for zero.
		/// </summary>
		public sInt townBuildingHaveNumAccessed = new sInt(0);
		public List<BuildingDirection> townDecorationDirection = new List<BuildingDirection>();
		/// <summary>
		/// Ordered list of event location ids; AddEventLocationIdRecord moves an id to the end and
		/// InsertEventLocationIdRecord to a given index.
		/// </summary>
		public List<int> eventLocationIdRecords = new List<int>(EventLocationIdRecordsCapacity);
		public List<TownCameraSaveData> townCameraSaveData = new List<TownCameraSaveData>();
		public TownJukeBox jukeBox = new TownJukeBox();
		public List<int> userSawStampIds = new List<int>();
		public List<int> userDidDispNewQuestList = new List<int>();
		public List<int> userDispNewBeforeTextList = new List<int>();
		public List<int> userDispNewAfterTextList = new List<int>();
		public List<int> userDidDispNewQuestListHard = new List<int>();
		public List<int> userDispNewBeforeTextListHard = new List<int>();
		public List<int> userDispNewAfterTextListHard = new List<int>();
		public List<int> userDidDispNewQuestListNightmare = new List<int>();
		public List<int> userDispNewBeforeTextListNightmare = new List<int>();
		public List<int> userDispNewAfterTextListNightmare = new List<int>();
		/// <summary>
		/// Seen coop quests, stored as "CQ:D{difficulty}L{list}Q{quest}" keys.
		/// </summary>
		public List<string> userDidDispNewCoopQuestList = new List<string>();
		/// <summary>
		/// The in-memory set of coop quests still to be shown as new, rebuilt by
		/// UpdateIsDispNewOnPortalButton and marked NonSerialized so it is not saved.
		/// </summary>
		[NonSerialized]
		private HashSet<string> m_notDisplayedNewCoopQuestList = new HashSet<string>();
		public List<QuestEventListModel.AreaEndLocationInfo> AreaEndLocationInfoList = new List<QuestEventListModel.AreaEndLocationInfo>();
		/// <summary>
		/// Parallel lists: the difficulty at index i belongs to the location at index i.
		/// </summary>
		public List<int> m_EventDifSelectCacheLocationIdList = new List<int>();
		public List<AreaModel.Param.Difficulty> m_EventDifSelectCacheDifficultyList = new List<AreaModel.Param.Difficulty>();
		/// <summary>
		/// Three parallel lists for event groups: location, selected group and group count share
		/// one index.
		/// </summary>
		public List<int> m_EventGroupSelectCacheLocationIdList = new List<int>();
		public List<int> m_EventGroupSelectCacheGroupIdList = new List<int>();
		public List<int> m_EventGroupCountList = new List<int>();
		public List<LocationTabSaveData> locationTabData = new List<LocationTabSaveData>();
		public List<int> m_AreaHelpUrlReadCache = new List<int>();
		public List<int> m_PurchaseBannerShownCache = new List<int>();
		public List<SeriesEventModel.SaveData> m_seriesEventDataList = new List<SeriesEventModel.SaveData>();
		public List<int> m_ShowAlbumIdList = new List<int>();
		public List<int> m_DidShowChapterTitle = new List<int>();
		public List<int> m_DidShowChapter = new List<int>();
		public int m_ShareHouseMissionLastId;
		public List<ModelPositionEvent> modelPositionEvents = new List<ModelPositionEvent>();
		public List<int> m_IllustGalleryOpeningBuildingId = new List<int>();
		public bool m_CoopPortalOpenOnlineResirictConfirm;
		public CoopPortal.RoomFilter m_CoopPortalRoomFilter = new CoopPortal.RoomFilter();

		public AreaModel.Param.Difficulty LastQuestDifficulty
		{
			// Casts between the stored int and the difficulty enum.
			get { return (AreaModel.Param.Difficulty)lastQuestDifficultyValue; }
			set { lastQuestDifficultyValue = (int)value; }
		}

		public bool IsCheckRuneDriverTalk(string script, int areaId, int dif)
		{
			// True only when area, difficulty and script all match the saved rune-driver talk.
			if (runeDriverAreaId != areaId)
			{
				return false;
			}
			if (runeDriverDifficulty != dif)
			{
				return false;
			}
			if (runeDriverTalkScript != script)
			{
				return false;
			}
			return true;
		}

		public bool IsHaveRuneDriverTalkSaveData()
		{
			return true;
		}

		public void ResetLoginBonusClock()
		{
			lastCheckLoginBonusClock = string.Empty;
		}

		public bool IsCheckLoginBonusClock()
		{
			// Empty means never checked, so a check is due.
			if (string.IsNullOrEmpty(lastCheckLoginBonusClock))
			{
				return true;
			}

			try
			{
				DateTime last = DateTime.Parse(lastCheckLoginBonusClock);
				DateTime now = DateTime.Now;
				// Due once the local hour changes: a check at 10:15 blocks further checks until
				// 10:59 and allows one again at 11:00.
				if (now.Year == last.Year && now.Month == last.Month && now.Day == last.Day && now.Hour == last.Hour)
				{
					return false;
				}
				return true;
			}
			catch (FormatException)
			{
				// Unreadable stored text also counts as due.
				return true;
			}
		}

		public void UpdateCheckLoginBonusClock()
		{
			try
			{
				DateTime now = DateTime.Now;
				// Stores the start of the current local hour.
				lastCheckLoginBonusClock = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).ToString();
			}
			catch (UnityException)
			{
				lastCheckLoginBonusClock = string.Empty;
			}
		}

		public void SetPresentBoxHideFiltersString(string hideFilterTypeString)
		{
			m_PresentBoxHideFilters = hideFilterTypeString;
		}

		public string GetPresentBoxHideFiltersString()
		{
			return m_PresentBoxHideFilters;
		}

		[Obsolete("SetPresentBoxHideFiltersString を使ってください")]
		public void SetPresentBoxFiltersString(string filterTypeString)
		{
			m_PresentBoxFilters = filterTypeString;
		}

		[Obsolete("GetPresentBoxHideFiltersString を使ってください")]
		public string GetPresentBoxFiltersString()
		{
			return m_PresentBoxFilters;
		}

		public void SetPresentBoxSortOrder(int sortOrder)
		{
			m_PresentBoxSortOrder = sortOrder;
		}

		public int GetPresentBoxSortOrder()
		{
			return m_PresentBoxSortOrder;
		}

		public void SetTownBuildingHaveNum(int bId, int num)
		{
			// Updates the count of an existing building id or adds a new entry.
			BuildingHaveNum haveNum = townBuildingHaveNum.Find(i => i.bId.n == bId);
			if (haveNum != null)
			{
				haveNum.num = new sInt(num);
			}
			else
			{
				haveNum = new BuildingHaveNum();
				haveNum.bId = new sInt(bId);
				haveNum.num = new sInt(num);
				townBuildingHaveNum.Add(haveNum);
			}
		}

		public int GetTownBuildingHaveNum(int bId)
		{
			// 0 for a building id with no entry.
			int num = 0;
			BuildingHaveNum haveNum = townBuildingHaveNum.Find(i => i.bId.n == bId);
			if (haveNum != null)
			{
				num = haveNum.num.n;
			}
			return num;
		}

		public void SetTownBuildingHaveNumAccessed()
		{
			townBuildingHaveNumAccessed = new sInt(1);
		}

		public bool IsTownBuildingHaveNumAccessFirst()
		{
			return townBuildingHaveNumAccessed.n == 0;
		}

		public void SetTownBuildingDirection(int ubid, int direction)
		{
			// Sets the direction for a building instance id, creating its entry first when needed.
			BuildingDirection data = townDecorationDirection.Find(o => o.ubid.n == ubid);
			if (data == null)
			{
				data = new BuildingDirection();
				data.ubid = new sInt(ubid);
				townDecorationDirection.Add(data);
			}
			data.direction = new sInt(direction);
		}

		public void RemoveTownBuildingDirection(int ubid)
		{
			BuildingDirection data = townDecorationDirection.Find(o => o.ubid.n == ubid);
			if (data != null)
			{
				townDecorationDirection.Remove(data);
			}
		}

		public int GetTownBuildingDirection(int ubid)
		{
			BuildingDirection data = townDecorationDirection.Find(o => o.ubid.n == ubid);
			if (data == null)
			{
				// 0 when no direction is stored, the same as a stored 0;
				// IsExistTownBuildingDirection tells the two apart.
				return 0;
			}
			return data.direction.n;
		}

		public bool IsExistTownBuildingDirection(int ubid)
		{
			return townDecorationDirection.FindIndex(o => o.ubid.n == ubid) != -1;
		}

		public void CleanEventLocationIdRecord(List<LocationEventModel.Param> eventList)
		{
			// Removes ids whose location is not in eventList; i and count step back after each
			// removal so the element shifted into place is examined next.
			for (int count = eventLocationIdRecords.Count, i = 0; i < count; i++)
			{
				int locationId = eventLocationIdRecords[i];
				if (eventList.Find(e => e.locationId == locationId) == null)
				{
					eventLocationIdRecords.RemoveAt(i);
					i--;
					count--;
				}
			}
		}

		public int IndexOfEventLocationIdRecord(int eventLocationId)
		{
			return eventLocationIdRecords.IndexOf(eventLocationId);
		}

		public bool DoesExistEventLocationIdRecord(int eventLocationId)
		{
			return eventLocationIdRecords.Contains(eventLocationId);
		}

		public void AddEventLocationIdRecord(int eventLocationId)
		{
			// Removing first keeps each id once; Add then puts it at the end.
			eventLocationIdRecords.RemoveAll(id => id == eventLocationId);
			eventLocationIdRecords.Add(eventLocationId);
		}

		public void InsertEventLocationIdRecord(int eventLocationId, int index = 0)
		{
			// Same for insertion; index applies after the removal, so it counts positions in the
			// shortened list.
			eventLocationIdRecords.RemoveAll(id => id == eventLocationId);
			eventLocationIdRecords.Insert(index, eventLocationId);
		}

		public TownCameraSaveData GetTownCameraSaveData(TownModel.BasementType type)
		{
			for (int i = 0; i < townCameraSaveData.Count; i++)
			{
				TownCameraSaveData data = townCameraSaveData[i];
				if (data.type == type)
				{
					return data;
				}
			}
			return null;
		}

		public void SetTownCameraSaveData(TownModel.BasementType type, TownCameraSaveData data)
		{
			// Replaces the entry of the same basement type in place or appends a new one.
			for (int i = 0; i < townCameraSaveData.Count; i++)
			{
				if (townCameraSaveData[i].type == type)
				{
					townCameraSaveData[i] = data;
					return;
				}
			}
			townCameraSaveData.Add(data);
		}

		public void AddUserDidDispNewBeforeTextList(QuestModel.Param quest)
		{
			// Locked event quests are not recorded; each difficulty has its own list, and ids are
			// added once.
			if (quest.IsLockedEvent())
			{
				return;
			}

			switch (quest.Difficulty)
			{
			case AreaModel.Param.Difficulty.Normal:
				if (!userDispNewBeforeTextList.Contains(quest.questId))
				{
					userDispNewBeforeTextList.Add(quest.questId);
				}
				break;
			case AreaModel.Param.Difficulty.Hard:
				if (!userDispNewBeforeTextListHard.Contains(quest.questId))
				{
					userDispNewBeforeTextListHard.Add(quest.questId);
				}
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				if (!userDispNewBeforeTextListNightmare.Contains(quest.questId))
				{
					userDispNewBeforeTextListNightmare.Add(quest.questId);
				}
				break;
			}
		}

		public void AddUserDidDispNewAfterTextList(QuestModel.Param quest)
		{
			if (quest.IsLockedEvent())
			{
				return;
			}

			switch (quest.Difficulty)
			{
			case AreaModel.Param.Difficulty.Normal:
				if (!userDispNewAfterTextList.Contains(quest.questId))
				{
					userDispNewAfterTextList.Add(quest.questId);
				}
				break;
			case AreaModel.Param.Difficulty.Hard:
				if (!userDispNewAfterTextListHard.Contains(quest.questId))
				{
					userDispNewAfterTextListHard.Add(quest.questId);
				}
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				if (!userDispNewAfterTextListNightmare.Contains(quest.questId))
				{
					userDispNewAfterTextListNightmare.Add(quest.questId);
				}
				break;
			}
		}

		public void AddUserDidDispNewQuestList(List<QuestModel.Param> quests)
		{
			// Adds each quest through the single-quest overload, which applies the same lock and
			// duplicate checks.
			for (int i = 0; i < quests.Count; i++)
			{
				AddUserDidDispNewQuestList(quests[i]);
			}
		}

		public void AddUserDidDispNewQuestList(QuestModel.Param quest)
		{
			if (quest.IsLockedEvent())
			{
				return;
			}

			switch (quest.Difficulty)
			{
			case AreaModel.Param.Difficulty.Normal:
				if (!userDidDispNewQuestList.Contains(quest.questId))
				{
					userDidDispNewQuestList.Add(quest.questId);
				}
				break;
			case AreaModel.Param.Difficulty.Hard:
				if (!userDidDispNewQuestListHard.Contains(quest.questId))
				{
					userDidDispNewQuestListHard.Add(quest.questId);
				}
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				if (!userDidDispNewQuestListNightmare.Contains(quest.questId))
				{
					userDidDispNewQuestListNightmare.Add(quest.questId);
				}
				break;
			}
		}

		/// <summary>
		/// サーバーに存在しないクエストの既読情報を削除する
		/// </summary>
		public void CleanUserDidDispNewQuestList(QuestEventListModel.Param eventModel)
		{
			// Keeps only ids present in the event model's normal, hard and nightmare quest lists,
			// each checked against its own difficulty; a null model or events list leaves
			// everything as it is.
			if (eventModel == null || eventModel.events == null)
			{
				return;
			}

			int[] normalIds = eventModel.quests.Select(o => o.questId).ToArray();
			userDidDispNewQuestList.RemoveAll(o => !normalIds.Contains(o));
			userDispNewBeforeTextList.RemoveAll(o => !normalIds.Contains(o));
			userDispNewAfterTextList.RemoveAll(o => !normalIds.Contains(o));

			int[] hardIds = eventModel.hardQuests.Select(o => o.questId).ToArray();
			userDidDispNewQuestListHard.RemoveAll(o => !hardIds.Contains(o));
			userDispNewBeforeTextListHard.RemoveAll(o => !hardIds.Contains(o));
			userDispNewAfterTextListHard.RemoveAll(o => !hardIds.Contains(o));

			int[] nightmareIds = eventModel.nmQuests.Select(o => o.questId).ToArray();
			userDidDispNewQuestListNightmare.RemoveAll(o => !nightmareIds.Contains(o));
			userDispNewBeforeTextListNightmare.RemoveAll(o => !nightmareIds.Contains(o));
			userDispNewAfterTextListNightmare.RemoveAll(o => !nightmareIds.Contains(o));
		}

		public bool IsCheckQuestNew(QuestModel.Param quest, List<QuestModel.Param> questList)
		{
			// Picks the three lists for the quest's difficulty; Normal and any other value use the
			// normal lists.
			List<int> afterTextList = userDispNewAfterTextList;
			List<int> didDispList = userDidDispNewQuestList;
			List<int> beforeTextList = userDispNewBeforeTextList;
			switch (quest.Difficulty)
			{
			case AreaModel.Param.Difficulty.Hard:
				afterTextList = userDispNewAfterTextListHard;
				didDispList = userDidDispNewQuestListHard;
				beforeTextList = userDispNewBeforeTextListHard;
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				afterTextList = userDispNewAfterTextListNightmare;
				didDispList = userDidDispNewQuestListNightmare;
				beforeTextList = userDispNewBeforeTextListNightmare;
				break;
			}

			// A cleared quest counts as new only while it has an after-talk that is neither read
			// on the server nor recorded locally.
			if (quest.IsCleared)
			{
				if (string.IsNullOrEmpty(quest.afterTalkEventName))
				{
					return false;
				}
				if (quest.afterRead != 0)
				{
					return false;
				}
				if (afterTextList.Contains(quest.questId))
				{
					return false;
				}
				return true;
			}

			// An uncleared quest must be in New status, not yet seen, not locked, not waiting on a
			// before-talk already recorded but unread, and not disabled after its before-talk was
			// read.
			if (quest.QuestStatus != QuestModel.Param.Status.New)
			{
				return false;
			}
			if (didDispList.Contains(quest.questId))
			{
				return false;
			}
			if (quest.IsLockedEvent())
			{
				return false;
			}
			if (!string.IsNullOrEmpty(quest.beforeTalkEventName) && quest.beforeRead == 0 && beforeTextList.Contains(quest.questId))
			{
				return false;
			}
			if (quest.disable && quest.beforeRead != 0)
			{
				return false;
			}

			int safetyCount = 0;
			// Appear chains are followed only within the same difficulty.
			List<QuestModel.Param> sameDifficultyQuests = questList.FindAll(q => q.Difficulty == quest.Difficulty);
			if (!IsAppearQuest(quest, sameDifficultyQuests, ref safetyCount))
			{
				return false;
			}
			return true;
		}

		public bool IsAppearQuest(QuestModel.Param quest, List<QuestModel.Param> questList, ref int safetyCount)
		{
			// Walks the appear chain: a quest is visible when each predecessor is cleared and its
			// after-talk, if any, has been read.
			safetyCount = safetyCount + 1;
			if (questList == null)
			{
				return true;
			}
			// 循環参照の保険
			if (safetyCount > questList.Count + 1)
			{
				// safetyCount counts calls; more calls than the list size plus one means a loop in
				// the chain, which is treated as visible.
				return true;
			}
			// appear 0 means no predecessor.
			if (quest.appear == 0)
			{
				return true;
			}

			// A predecessor not in the list does not block the quest.
			QuestModel.Param appearQuest = GetAppearQuest(quest, questList);
			if (appearQuest == null)
			{
				return true;
			}
			if (!appearQuest.IsCleared)
			{
				return false;
			}
			if (!string.IsNullOrEmpty(appearQuest.afterTalkEventName) && appearQuest.afterRead == 0)
			{
				return false;
			}
			if (IsAppearQuest(appearQuest, questList, ref safetyCount))
			{
				return true;
			}
			return false;
		}

		private QuestModel.Param GetAppearQuest(QuestModel.Param quest, List<QuestModel.Param> questList)
		{
			for (int i = 0; i < questList.Count; i++)
			{
				QuestModel.Param target = questList[i];
				if (target != null && target.questId == quest.appear)
				{
					return target;
				}
			}
			return null;
		}

		public bool ExistsNotDisplayedNewCoopQuest
		{
			get { return m_notDisplayedNewCoopQuestList.Count > 0; }
		}

		public void ClearNotDisplayedNewCoopQuestList()
		{
			m_notDisplayedNewCoopQuestList.Clear();
		}

		public void AppendNotDisplayedNewCoopQuest(CoopQuestModel.Quest quest)
		{
			// The set ignores repeats; keys use the same format as the seen list.
			m_notDisplayedNewCoopQuestList.Add(GetCoopQuestKey(quest.difficulty, quest.listId, quest.questId));
		}

		public void AddUserDidDispNewCoopQuestList(CoopQuestModel.Quest quest)
		{
			// Recording a quest as seen also removes its key from the pending set, which can turn
			// the portal badge off.
			string key = GetCoopQuestKey(quest.difficulty, quest.listId, quest.questId);
			if (!userDidDispNewCoopQuestList.Contains(key))
			{
				userDidDispNewCoopQuestList.Add(key);
				m_notDisplayedNewCoopQuestList.Remove(key);
			}
		}

		public bool IsCheckCoopQuestNew(CoopQuestModel.Quest quest)
		{
			// Only quests in New status can count as new, and they do until recorded as seen.
			if (quest.QuestStatus != QuestModel.Param.Status.New)
			{
				return false;
			}
			string key = GetCoopQuestKey(quest.difficulty, quest.listId, quest.questId);
			return !userDidDispNewCoopQuestList.Contains(key);
		}

		private string GetCoopQuestKey(int difficulty, int listId, int questId)
		{
			return string.Format("CQ:D{0}L{1}Q{2}", difficulty, listId, questId);
		}

		public void UpdateEventDifficulty(int locationId, AreaModel.Param.Difficulty difficulty)
		{
			// Updates the difficulty at the location's index, or appends to both lists.
			if (m_EventDifSelectCacheLocationIdList.Contains(locationId))
			{
				int index = m_EventDifSelectCacheLocationIdList.IndexOf(locationId);
				m_EventDifSelectCacheDifficultyList[index] = difficulty;
			}
			else
			{
				m_EventDifSelectCacheLocationIdList.Add(locationId);
				m_EventDifSelectCacheDifficultyList.Add(difficulty);
			}
		}

		public AreaModel.Param.Difficulty GetLastSelectEventDifficulty(int locationId)
		{
			if (!m_EventDifSelectCacheLocationIdList.Contains(locationId))
			{
				// Normal when the location has no saved choice.
				return AreaModel.Param.Difficulty.Normal;
			}
			int index = m_EventDifSelectCacheLocationIdList.IndexOf(locationId);
			if (index < 0)
			{
				return AreaModel.Param.Difficulty.Normal;
			}
			return m_EventDifSelectCacheDifficultyList[index];
		}

		public void UpdateLastSelectEventGroup(int locationId, int groupId)
		{
			// An existing location updates only its group id; a new one is created with count 1.
			if (m_EventGroupSelectCacheLocationIdList.Contains(locationId))
			{
				int index = m_EventGroupSelectCacheLocationIdList.IndexOf(locationId);
				m_EventGroupSelectCacheGroupIdList[index] = groupId;
			}
			else
			{
				CreateNewEventGroupData(locationId, groupId, 1);
			}
		}

		public int GetLastSelectEventGroupId(int locationId)
		{
			if (!m_EventGroupSelectCacheLocationIdList.Contains(locationId))
			{
				return -1;
			}
			int index = m_EventGroupSelectCacheLocationIdList.IndexOf(locationId);
			if (index < 0)
			{
				return -1;
			}
			return m_EventGroupSelectCacheGroupIdList[index];
		}

		public void UpdateEventGroupCount(int locationId, int groupId, int count)
		{
			if (m_EventGroupSelectCacheLocationIdList.Contains(locationId))
			{
				int index = m_EventGroupSelectCacheLocationIdList.IndexOf(locationId);
				// For a new location the group id is recorded too; otherwise only the count
				// changes.
				m_EventGroupCountList[index] = count;
			}
			else
			{
				CreateNewEventGroupData(locationId, groupId, count);
			}
		}

		private void CreateNewEventGroupData(int locationId, int groupId, int count)
		{
			m_EventGroupSelectCacheLocationIdList.Add(locationId);
			m_EventGroupSelectCacheGroupIdList.Add(groupId);
			m_EventGroupCountList.Add(count);
		}

		public int GetEventGroupCount(int locationId)
		{
			if (!m_EventGroupSelectCacheLocationIdList.Contains(locationId))
			{
				// 1 when the location has no saved count.
				return 1;
			}
			int index = m_EventGroupSelectCacheLocationIdList.IndexOf(locationId);
			if (index < 0)
			{
				return 1;
			}
			return m_EventGroupCountList[index];
		}

		public int GetLastTabLocationIdOrDefault(int groupId, int defaultValue = 1)
		{
			// Returns defaultValue, 1 unless given, when the group has no saved tab.
			LocationTabSaveData data = locationTabData.FirstOrDefault(d => d.locationGroupId == groupId);
			return data != null ? data.locationId : defaultValue;
		}

		public void SetLastTabLocationId(int groupId, int locationId)
		{
			LocationTabSaveData data = locationTabData.FirstOrDefault(d => d.locationGroupId == groupId);
			if (data == null)
			{
				locationTabData.Add(new LocationTabSaveData(groupId, locationId));
			}
			else
			{
				data.locationId = locationId;
			}
		}

		public void RefreshLastSelectTabLocationId(List<QuestListModel.LocationGroupInfo> locations)
		{
			// Drops saved tabs whose group is absent from the given list.
			List<int> groupIdList = locations.Select(o => o.groupId).ToList();
			locationTabData = locationTabData.Where(d => groupIdList.Contains(d.locationGroupId)).ToList();
		}

		public void AddReadedUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			// Only the string hash is stored, so two URLs with equal hashes count as one; null or
			// empty URLs are never stored and read as already read.
			int hash = url.GetHashCode();
			if (!m_AreaHelpUrlReadCache.Contains(hash))
			{
				m_AreaHelpUrlReadCache.Add(hash);
			}
		}

		public bool IsReadedUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return true;
			}
			return m_AreaHelpUrlReadCache.Contains(url.GetHashCode());
		}

		public void AddShownPurchaseBanner(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			int hash = url.GetHashCode();
			if (!m_PurchaseBannerShownCache.Contains(hash))
			{
				m_PurchaseBannerShownCache.Add(hash);
			}
		}

		public bool HasShownPurchaseBanner(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				// Same hash storage as the read-URL cache; null or empty counts as already shown.
				return true;
			}
			return m_PurchaseBannerShownCache.Contains(url.GetHashCode());
		}

		public SeriesEventModel.SaveData AddSeriesEventData(int _listId, int _buttonId)
		{
			// Always appends, even when the list id already exists; GetSeriesEventData returns the
			// first match.
			SeriesEventModel.SaveData data = new SeriesEventModel.SaveData(_listId, _buttonId);
			m_seriesEventDataList.Add(data);
			return data;
		}

		public SeriesEventModel.SaveData GetSeriesEventData(int _listId)
		{
			for (int i = 0; i < m_seriesEventDataList.Count; i++)
			{
				if (m_seriesEventDataList[i].listId == _listId)
				{
					return m_seriesEventDataList[i];
				}
			}
			return null;
		}

		public void CacheShowAlbumId(int id)
		{
			if (!m_ShowAlbumIdList.Contains(id))
			{
				m_ShowAlbumIdList.Add(id);
			}
		}

		public bool IsShowAlbumId(int id)
		{
			return m_ShowAlbumIdList.Contains(id);
		}

		public void CacheShowCapterTitle(int areaId, string chapter)
		{
			// The key is the hash of the area id followed directly by the chapter text.
			int hash = string.Format("{0}{1}", areaId, chapter).GetHashCode();
			if (!m_DidShowChapterTitle.Contains(hash))
			{
				m_DidShowChapterTitle.Add(hash);
			}
		}

		public bool IsCachedShowCapterTitle(int areaId, string chapter)
		{
			int hash = string.Format("{0}{1}", areaId, chapter).GetHashCode();
			return m_DidShowChapterTitle.Contains(hash);
		}

		public void CacheShowChapter(int areaId)
		{
			if (!m_DidShowChapter.Contains(areaId))
			{
				m_DidShowChapter.Add(areaId);
			}
		}

		public bool IsCachedShowChapterAreaId(int id)
		{
			return m_DidShowChapter.Contains(id);
		}

		public bool IsCheckIllustGalleryOpeningBuildingId(int buildingId)
		{
			return m_IllustGalleryOpeningBuildingId.Contains(buildingId);
		}

		public void AddIllustGalleryOpeningBuildingId(int buildingId)
		{
			// Appends without a duplicate check, unlike the other caches here.
			m_IllustGalleryOpeningBuildingId.Add(buildingId);
		}

		[Serializable]
		public class ShowParam
		{
			public int hint;
			public int questFailedHint;
			public int unitEdit;
			public int unitDetail;
			public int weaponDetail;

			public int HintIfQuestHas
			{
				get
				{
					// In game with start tips, the start tip index; in Town just after a battle
					// with end tips, the end tip index; otherwise the saved hint.
					// m_CurrentGeneratedQuest and its tips must be set.
					if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.startId > 0 &&
						Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.InGame))
					{
						return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.startTipsIndex;
					}
					if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.endId > 0 &&
						Singleton<SceneManager>.I.IsTargetOldScene(SceneManager.Scene.InGame) &&
						Singleton<OutGameManager>.IsValid() &&
						Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Town)
					{
						return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.endTipsIndex;
					}
					return hint;
				}
			}
		}

		[Serializable]
		public class Sort
		{
			public ConfigModel.Param.SortTypeCharacter unitEditType;
			public ConfigModel.Param.SortOrder unitEditOrder;
			public ConfigModel.Param.SortOrder buildingOrder;
			public ConfigModel.Param.SortTypeBuilding buildingType;
			public ConfigModel.Param.SortTypeEvent eventType;
			public ConfigModel.Param.SortTypeExBoard exboardType;
			public ConfigModel.Param.SortOrder exboardOrder;
			public ConfigModel.Param.SortTypeMonsterBook monsterBookType = ConfigModel.Param.SortTypeMonsterBook.Complete;
			public ConfigModel.Param.SortOrder monsterBookOrder;
			public ConfigModel.Param.SortTypeEmblem emblemType;
			public ConfigModel.Param.SortOrder emblemOrder;
			public ConfigModel.Param.SortTypeTradingCardAlbum tradingCardAlbumType = ConfigModel.Param.SortTypeTradingCardAlbum.CardPack;
			public ConfigModel.Param.SortOrder tradingCardAlbumOrder;
			public ConfigModel.Param.SortTypeTradingCardAlbum tradingCardEditType = ConfigModel.Param.SortTypeTradingCardAlbum.CardPack;
			public ConfigModel.Param.SortOrder tradingCardEditOrder;
		}

		public class Filter
		{
			public List<ConfigModel.Param.FilterTypeCharacter> unitEditFilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>();
			public List<ConfigModel.Param.FilterTypeBuilding> buildingStorageFilterTypes_v2 = new List<ConfigModel.Param.FilterTypeBuilding>();
			public List<ConfigModel.Param.FilterTypeMonsterBook> monsterBookFilterTypes = new List<ConfigModel.Param.FilterTypeMonsterBook>();
			public List<ConfigModel.Param.FilterTypeEmblem> emblemFilterTypes = new List<ConfigModel.Param.FilterTypeEmblem>();
			public List<ConfigModel.Param.FilterTypeExBoard> exboardFilterTypes = new List<ConfigModel.Param.FilterTypeExBoard>();
			public List<ConfigModel.Param.FilterTypeCharacter> tradingCardEditFilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>();
		}

		[Serializable]
		public class EquipSort
		{
			/// <summary>
			/// Sort and filter state for one weapon list screen; EquipSorts holds one of these per
			/// screen.
			/// </summary>
			public ConfigModel.Param.SortTypeWeapon sortType;
			public ConfigModel.Param.SortOrder sortOrder;
			public bool showTradeWeaponOnly;
			public bool showMaterialWeaponOnly;
			public List<ConfigModel.Param.FilterTypeWeapon> filterType = new List<ConfigModel.Param.FilterTypeWeapon>();
		}

		[Serializable]
		public class WeaponEnhanceSaveData
		{
			/// <summary>
			/// Enhance target and sort settings for one weapon type group, searched linearly by
			/// weaponTypeGroup.
			/// </summary>
			public int weaponTypeGroup;
			public string enhanceUwId;
			public EquipSort weaponEnhanceEquipSort = new EquipSort();
		}

		[Serializable]
		public class EquipSorts
		{
			public EquipSort common = new EquipSort();
			public EquipSort equipment = new EquipSort();
			public EquipSort enhance = new EquipSort();
			public EquipSort evol = new EquipSort();
			public EquipSort sell = new EquipSort();
			public EquipSort sellStorage = new EquipSort();
			public EquipSort tradePrize = new EquipSort();
			public EquipSort tradeMaterial = new EquipSort();
			public EquipSort combineBase = new EquipSort();
			public EquipSort combineBaseStorage = new EquipSort();
			public EquipSort customMaterial = new EquipSort();
			public EquipSort customMaterialStorage = new EquipSort();
			public EquipSort customSelect = new EquipSort();
			public EquipSort storageIn = new EquipSort();
			public EquipSort storageOut = new EquipSort();
			public EquipSort tradeTicket = new EquipSort();
		}

		[Serializable]
		public class AccessorySort
		{
			public ConfigModel.Param.SortTypeAccessory accessoryEditType = ConfigModel.Param.SortTypeAccessory.Favorite;
			public ConfigModel.Param.SortOrderAccessory accessoryEditOrder;
			public bool showWearableOnly;
			public List<ConfigModel.Param.FilterTypeAccessory> accessoryEditFilterTypes = new List<ConfigModel.Param.FilterTypeAccessory>();
			public List<int> accessoryPassiveSkillFilterIds = new List<int>() { int.MinValue };
		}

		[Serializable]
		public class AccessorySorts
		{
			public AccessorySort common = new AccessorySort();
			public AccessorySort equipment = new AccessorySort();
			public AccessorySort sell = new AccessorySort();
			public AccessorySort sellStorage = new AccessorySort();
			public AccessorySort storageIn = new AccessorySort();
			public AccessorySort storageOut = new AccessorySort();
			public AccessorySort custom = new AccessorySort();
			public AccessorySort customStorage = new AccessorySort();
		}

		[Serializable]
		public class Read
		{
			public bool movie;
			public string titleSkipVersionName = string.Empty;
			public int lastNewsId = -1;
			public string lastRecommendUpdateVersionName = string.Empty;
			/// <summary>
			/// Names of talks and steps already seen; the Is methods treat null or empty names as
			/// already read.
			/// </summary>
			public List<string> areaTalk = new List<string>();
			public List<string> locationTalk = new List<string>();
			public List<sInt> areaSpawn = new List<sInt>();
			public List<sInt> locationSpawn = new List<sInt>();
			public List<sInt> locationSpawnHard = new List<sInt>();
			public List<sInt> locationSpawnNightMare = new List<sInt>();
			public List<string> tutorial = new List<string>();
			public List<string> townBuilding = new List<string>();
			public List<sInt> townDecoration = new List<sInt>();
			public List<string> areaUIfirstAppearEffect = new List<string>();

			public void SetAreaTalk(string name)
			{
				if (IsAreaTalk(name)) return;
				areaTalk.Add(name);
			}

			public bool IsAreaTalk(string name)
			{
				// Because empty names count as read, Set... with such a name adds nothing.
				if (string.IsNullOrEmpty(name)) return true;
				return areaTalk.Contains(name);
			}

			public void SetLocationTalk(string name)
			{
				if (IsLocationTalk(name)) return;
				locationTalk.Add(name);
			}

			public bool IsLocationTalk(string name)
			{
				if (string.IsNullOrEmpty(name)) return true;
				return locationTalk.Contains(name);
			}

			public void SetAreaSpawn(int aId)
			{
				if (IsAreaSpawn(aId)) return;
				areaSpawn.Add(new sInt(aId));
			}

			public bool IsAreaSpawn(int aId)
			{
				// Ids are wrapped in sInt and compared by their n value.
				return areaSpawn.Find(i => i.n == aId) != null;
			}

			public void SetLocationSpawn(int lId)
			{
				if (IsLocationSpawn(lId)) return;
				locationSpawn.Add(new sInt(lId));
			}

			public bool IsLocationSpawn(int lId)
			{
				return locationSpawn.Find(i => i.n == lId) != null;
			}

			public void SetLocationSpawnHard(int lId)
			{
				if (IsLocationSpawnHard(lId)) return;
				locationSpawnHard.Add(new sInt(lId));
			}

			public bool IsLocationSpawnHard(int lId)
			{
				return locationSpawnHard.Find(i => i.n == lId) != null;
			}

			public void SetLocationSpawnNightMare(int lId)
			{
				if (IsLocationSpawnNightMare(lId)) return;
				locationSpawnNightMare.Add(new sInt(lId));
			}

			public bool IsLocationSpawnNightMare(int lId)
			{
				return locationSpawnNightMare.Find(i => i.n == lId) != null;
			}

			public void SetTutorial(string name)
			{
				// A name already recorded is not added again, so repeated calls are harmless.
				if (IsTutorial(name)) return;
				tutorial.Add(name);
			}

			public bool IsTutorial(string name)
			{
				if (string.IsNullOrEmpty(name)) return true;
				return tutorial.Contains(name);
			}

			public void SetTownBuilding(string name)
			{
				if (IsTownBuilding(name)) return;
				townBuilding.Add(name);
			}

			public bool IsTownBuilding(string name)
			{
				if (string.IsNullOrEmpty(name)) return true;
				return townBuilding.Contains(name);
			}

			public void SetTownDecoration(int id)
			{
				if (IsTownDecoration(id)) return;
				townDecoration.Add(new sInt(id));
			}

			public bool IsTownDecoration(int id)
			{
				return townDecoration.Find(i => i.n == id) != null;
			}

			public void SetAreaUIFirstAppearEffect(string name)
			{
				if (IsAreaUIFirstAppearEffect(name)) return;
				areaUIfirstAppearEffect.Add(name);
			}

			public bool IsAreaUIFirstAppearEffect(string name)
			{
				if (string.IsNullOrEmpty(name)) return true;
				return areaUIfirstAppearEffect.Contains(name);
			}

			public bool IsMetKyle()
			{
				return IsLocationTalk("talk_quest_0001_after");
			}

			public bool IsMetHelena()
			{
				return IsLocationTalk("talk_quest_0002_before");
			}

			public bool IsMetBaron()
			{
				return IsLocationTalk("talk_quest_0003_after");
			}

			public bool IsMetRune()
			{
				return IsLocationTalk("talk_quest_0002_after");
			}

			public bool IsMetAiris()
			{
				return IsLocationTalk("talk_quest_0005_after");
			}

			public bool IsLeaveKyle()
			{
				return IsLocationTalk("talk_quest_0109_after");
			}
		}

		[Serializable]
		public class BuildingHaveNum
		{
			public sInt bId;
			public sInt num;
		}

		[Serializable]
		public class BuildingDirection
		{
			public sInt ubid;
			public sInt direction;
		}

		[Serializable]
		public class TownCameraSaveData
		{
			/// <summary>
			/// One saved camera per basement type; SetTownCameraSaveData replaces the entry by
			/// type.
			/// </summary>
			public TownModel.BasementType type;
			public Vector3 dragEndPos;
			public float distance;

			public TownCameraSaveData()
			{
			}

			public TownCameraSaveData(TownModel.BasementType type)
			{
				this.type = type;
			}
		}

		public class TownJukeBox
		{
			public int musicId;
			public int albumId = -1;
			public string BGMTitle = string.Empty;
			public List<int> checkdMusicIdList = new List<int>();

			public SoundManager.BGM MusicId
			{
				// Casts the stored int to the BGM enum.
				get { return (SoundManager.BGM)musicId; }
			}
		}

		public class LocationTabSaveData
		{
			public int locationGroupId;
			public int locationId;

			public LocationTabSaveData()
			{
			}

			public LocationTabSaveData(int gid, int id)
			{
				locationGroupId = gid;
				locationId = id;
			}
		}

		public class ModelPositionEvent
		{
			public int modelId;
			public Type type;
			public string value;

			public enum Type
			{
				Dialog = 0,
				Logo = 1,
				Effect = 2,
				Jingle = 3,
			}
		}
	}

	[Serializable]
	public class BoardParameter
	{
		public int globalRoomId;
		public int globalFromTime;
	}

	public class Item
	{
		/// <summary>
		/// type holds an Item.Type value as an int, which eType casts back.
		/// </summary>
		public int type;
		public int num;
		public int id;
		public int rarity;

		public Type eType
		{
			get { return (Type)type; }
		}

		public enum Type
		{
			/// <summary>
			/// The numbers are not contiguous; a value not listed still casts but matches no name.
			/// </summary>
			NONE = -1,
			CHARA = 1,
			GOLD = 2,
			JEWEL = 5,
			WEAPON = 6,
			ORNAMENT = 7,
			ITEM = 8,
			SOUL = 9,
			EXP = 10,
		}
	}

	public class RewardItem
	{
		public int targetNum;
		public int boxRarity;
		public int loop;
		public int loopNum;
		public List<Item> items = new List<Item>();
	}
}
