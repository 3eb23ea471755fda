// A stand-in for the Unity player (not Unity itself): boots the game's assembly on the engine stand-in, builds each scene's root managers by name and runs the frames.
// Usage: UnityPlayer [frames=600, before the steps of standard input (Input.cs)] [--host=http://127.0.0.1:8080/] [--img-host=<same as --host>] [--data=<device save folder>] [--server (the server stand-in at --host)]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Assembly-CSharp.Tests")]

static partial class Program
{
	// シーン名 -> ルートのオブジェクトごとに、そこへ付くゲームのクラス（src/ から割り出したもの）。
	// Register: 起動シーン (BootSceneChecker.m_StartScene)。Splash が SceneManager の無いとき Common を追加で読む。
	// Common: SceneManager の Awake が DontDestroyOnLoad(gameObject) するので、常駐マネージャは同じオブジェクトに付ける
	//   (EmptyScene はこのオブジェクトを消して Common を読み直す)。NetworkManager は GlobalDataManager.Awake より先。
	//   RegisterManager は登録確認のあと SceneManager.ChangeOutGame(Title) で OutGame へ移るので常駐させない。
	//   GestureDetector（タッチのジェスチャーの検出、外のライブラリ）と CoopManager（アウトゲームの部屋からインゲームへ持ち越す）も常駐。
	// EmptyScene: 常駐マネージャを消してからキャッシュを消す間のラベルの文言を読むので、自分の MessageManager を持つ（EmptyScene.cs:18-22, 95）。
	// OutGame: OutGameManager（Awake で camera を触る）、CharacterManager（ポータルのルームのキャラクター、人気投票の上位のモデルを出す）、CutSceneManager（はじめて開く画面のカットシーン: ジェットトラベル）。InGame: InGameManager（他のマネージャは InGameManager.CreateManagers が
	//   プレハブから作る）と、それが作らないもの。
	// "子/部品" はルートの下の子オブジェクトに付ける（UIManager は子の UIRoot を GetComponentInChildren で探す）。
	//   EffectManager は子に置く（CleanUpQuestEffects が自分の子をすべて消す: 同じオブジェクトだと UI Root やカメラまで消える）。
	static readonly Dictionary<string, string[][]> s_Scenes = new Dictionary<string, string[][]>
	{
		{ "Register", new[] { new[] { "BootSceneChecker" }, new[] { "Splash" } } },
		{ "Common", new[] {
			new[] { "SceneManager", "NetworkManager", "GlobalDataManager", "MessageManager", "TimeManager", "ResourceManager",
				"SoundManager", "GraphicsManager", "CameraManager", "UIManager", "NotificationManager", "TransitionManager",
				"EffectManager/EffectManager", "ProjectileWeaponManager", "CachedObjectManager", "CacheManager", "CharaIconManager",
				"ExtendAtlasManager", "StampManager", "ValnetixWebSocket", "CoopManager", "NativeReceiver", "ShopReceiver", "GestureDetector", "UI Root/UIRoot" },
			new[] { "RegisterManager" } } },
		{ "EmptyScene", new[] { new[] { "EmptyScene", "MessageManager" } } },
		{ "OutGame", new[] { new[] { "Camera", "OutGameManager" }, new[] { "CharacterManager", "PathFindingManager" }, new[] { "CutSceneManager" } } },
		{ "InGame", new[] { new[] { "AttackTableManager", "CutSceneManager", "LWTweenManager", "InGameManager" } } },
	};

	// シーンを読み替えても残るルート: Splash は OutGame の読み込みを越えて OutGameManager を待ち（Splash.cs:106）、自分のフェード
	// （UI_Title.cs:190、OutGameManager.cs:581）で自分を消す。その絵の読み込みの間は ResourceManager の読み込みを1つ占める（ResourceManager.cs:204-234）
	static readonly string[] s_KeptRoots = { "Splash" };

	// プレハブ名 -> 付くクラス（"プレハブ名 ... = クラス ..."。無い名前は同名のゲームのクラスがあればそれ。"子/部品" は子に付ける）。
	// UI_Common は TransitionManager が UIPanel を取る。インゲームの UIManager は子の UIRoot を探す。
	// 名前がクラスと違うプレハブ: src/ の読み込み（Resources.Load / UI_Util.CreateUI / OpenUI のパス）のあとで呼び出し側が GetComponent するクラス
	static readonly Dictionary<string, string[]> s_Prefabs = PrefabTable(
		"UI_Common = UIPanel UI_Common", "Titleback = UI_TitleBack",
		"UI_WeaponEditListEq UI_WeaponEditList_v3 UI_WeaponEditList_v4 UI_WeaponEditListStorage UI_WeaponEditTradeList "
			+ "UI_WeaponCombineList = UI_WeaponEditList",
		"UI_AccessoryEditListStorage = UI_AccessoryEditList", "UI_AccessoryCustomListStorage = UI_AccessoryCustomList",
		"UI_AccessoriesEquipList = UI_AccessoryEquipList", "WeaponShop = UI_WeaponShop", "UI_ItemList_v2 = UI_ItemList",
		"UI_InnWeaponTopMenu = UI_InnWeaponTop", "UI_WeaponEvolutionDetail = UI_WeaponDetail", "UI_SimpleTalk_v2 = UI_SimpleTalk",
		"UI_PageJumpDialog = UI_PresentPageJump", "UI_WeaponTicketTradeDetail UI_WeaponTradeDetail_v2 = UI_WeaponTradeDetail",
		"UI_Finger3D = UI_Finger", "UI_UnitDetail_v3 = UI_UnitDetail", "UI_WeaponSkillDetail_CombineOpen = UI_WeaponSkillDetail",
		"UI_WeaponAppearanceChangeMenu UI_WeaponElementChangeMenu = ChangeModelMenu", "UI_ExBoardList = UI_ExBoard",
		"UI_TradeShopEventBanner = UI_TradeShop", "UI_TradeShopListItem_v2 = UI_TradeShopListItem",
		"UI_DeckListItemRelay UI_DeckListItemNonPlayable = UI_DeckListItem",
		"UI_TalkListItemMONOLOGUE UI_TalkListItemSTRONG UI_TalkListItemSHOUT UI_TalkListItemWHISPER "
			+ "UI_TalkListItemPROLOGUE = UI_TalkListItem",
		"UI_FourStarShortSelectList = UI_FourStarSelectList",
		"UI_UnitListItemM UI_UnitListItemMM UI_UnitListItemMP UI_UnitListItemFourStar UI_UnitListItemMaterial "
			+ "UI_UnitListItemTradePrize UI_TradeListItem = UI_UnitListItem",
		"UI_FriendListItemQuest = UI_FriendListItem", "UI_FriendDetail = UI_FriendDetail UIPanel",
		"UI_TutorialComicGuidance = UI_ComicGuidanceDialog", "UI_Countdown = UI_CountdownController",
		"Roulette_Models_roulette_1 = UI_Roulette Camera",	// ログインボーナスのドカーン（バンドル Roulette/Models/roulette_1.prefab、自分のカメラを持つ）
		"OutGame_SeriesEvent_EntryButton_series = UI_SeriesEventButton", "OutGame_SeriesEvent_Atlas_series = UIAtlas",	// シリーズイベントの入口ボタンとアトラス（バンドル）
		"Event_RandomAccessory_Prefab_UI_SelectRandomAccessory = UI_SelectRandomAccessory",	// ランダムドロップのアクセサリの選択（バンドル）と、その項目・報酬・結果
		"Event_RandomAccessory_Prefab_UI_SelectRandomAccessoryItem = UI_SelectRandomAccessoryItem",
		"Event_RandomAccessory_Prefab_UI_SelectRandomAccessoryReward = UI_SelectRandomAccessoryReward",
		"Event_RandomAccessory_Prefab_UI_SelectRandomAccessoryResultDialog = UI_SelectRandomAccessoryResultDialog",
		"UI_AreaAnimationBalloon = UI_AreaBalloon", "UI_WeaponEnhanceDoor = UI_WeaponEnhanceLocationBg",
		"HandicapBar HandicapMapButton = UI_HandicapBar", "UI_AreaMonsterModelView UI_AreaDeckBG LocationBG = UITexture",
		"UI_LimitItemAlert_ItemName = UI_LimitItemAlertList", "UI_ShareHouseVisitorList = UI_ShareHouse2VisitorList",
		"UI_ShareHouseInvite = UI_ShareHouse2Invite", "UI_ShareHouseInviteResult = UI_ShareHouse2InviteResult",
		"UI_ShareHouseRenovation = UI_ShareHouse2Renovation",	// シェアハウスの内装（UI_ShareHouse2Invite.OnButtonRenovation が開く）
		"UI_EventBoardQuestUpdateDialog = UI_EventBoardQuestMenu", "UI_RewardItemInfoList = UI_RewardItemQuestInfo",
		"UI_ExploreDeckListItemQuest = UI_ExploreDeckListItem", "UI_SoulBoard = UI_UnitEnhanceTree",
		"UnitEnhanceTree = UI_UnitEnhanceTreeMenu", "UI_PartyFixDungeonDeckListItemS = UI_PartyFixDungeonDeckListItem",
		"UI_PartyFixDungeonInfoWindow = UI_InfiniteReward", "UI_SummonBattleFloorRewardItem = UI_InfiniteFloorRewardItem",
		"UI_JetTravelEventLIstItem = UI_JetTravelEventListItem", "UI_JetTravelLocationItem = UI_JetTravelLocationListItem",
		"UI_MonsterInfoView = UI_MonsterInfoListItem", "UI_TwinMonsterInfoView = UI_MonsterInfoListMonthly",
		"EventQuestDetailDialog = QuestDetailDialog", "EventQuestChangeDetailDialog = QuestChangeDetailDialog",
		"OpenOnlineShortDialog = OpenOnlineDialog", "QuestChanger = RoomQuestChangerView", "UI_StampObject = StampObject",
		"UnitEditorView = UnitEditorView Camera/Camera",	// 協力ルームのキャラ変更は自分のカメラを持つ（UnitEditorView.Awake）
		"PortalCommon = PortalCommonUI",
		"UI_GachaWeaponResult_v2 UI_GachaWeaponResult_catora = UI_GachaWeaponResult",
		"UI_GachaWeaponCrystal_v2 UI_GachaWeaponCrystal_catora = UI_GachaWeaponCrystal",
		"UI_GachaCharaCrystal_catora = UI_GachaCharaCrystal", "UI_GachaCharaResult_catora = UI_GachaCharaResult",
		"UI_GachaCharaResultMulti_catora = UI_GachaCharaResultMulti",
		"UI_GachaItemPossession_List UI_GachaItemPossession_Result = UI_GachaItemPossession",
		"UI_GachaRevivalDescriptionItem = UILabel", "UI_SpoilerAlert = UI_Dialog",
		"UI_GachaTermsWeapon = UI_GachaTermsRune",	// 武器ガチャの規約（UI_Gacha.OpenGachaWeaponTopPage が UI_GachaTermsRune を取る）
		"UI_GachaRevivalListDialog = UI_GachaRevivalListDialog TweenScale TweenScale",	// 復刻・チケットのガチャの一覧は開く・閉じるの Tween を持つ（その Awake が取る）
		"UI_ResultGetTradingCardSpBox = UI_ResultGetSpBox", "UI_ScoutSendMessage = UI_Scout",
		"UI_ShareHouseHart3 = UI_ShareHouseLocationFriendPoint2",	// シェアハウスの住人の親愛度（ロケーションを開くと出る: UI_Area.SetCurrentLocationAsset）
		"logo_guildjoined logo_guildcreated = Logo LogoTrigger", "logo_party_join = LogoPartyJoin",
		"logo_itemboost logo_itemkyoryokuboost logo_kyoryokuboost = LogoItemBoost",
		"logo_s logo_ss logo_ssp logo_sss logo_TowerResult_AllClear logo_explore_Monster logo_explore_Failure "
			+ "logo_explore_Success logo_explore_GreatSuccess logo_upgrade = Animation",	// logo_upgrade: シェアハウスの建物のレベルアップ（UI_AreaObject.PlayEvent が動きの終わりを待つ）
		"UI_SubMissionProgress = UI_SubmissionProgress", "UI_InGamePauseRetryMenu = UI_InGamePauseMenu",
		"UI_InGameCannonSnipe = UI_InGameSnipe", "UI_InGameOverKillPlayingTimer = UI_InGamePlayingTimer",
		"UI_InGameHpGaugeMonthlyBoss UI_InGameHpGaugeEndPoint UI_InGameHpGaugeEndPoint4 UI_InGameHpGaugeMultiGauge = "
			+ "UI_InGameHpGauge",
		"ScreenEffectPlaceEffectGasBlind = ScreenEffect_PlaceEffectGasBlind",
		"ScreenEffectPlaceEffectGasDamage = ScreenEffect_PlaceEffectGasDamage", "TrialQuestNum = UISprite",
		"JustTouchAttackIcon = JustTouchIcon", "UserPosCursor EnemyPosCursor = exSprite CharaPosCursor",
		"WeakFont ResistFont = WeakResistFont", "VirtualJoyStick = VirtualStick", "Shadow = CircleShadow",
		"SpawnPoint = EnemySpawnPoint", "CharacterHit = SphereCollider Rigidbody AttackCollision",
		"CharacterHitCapsule = CapsuleCollider Rigidbody AttackCollision", "wep_blt_00000003 wep_blt_obj_00020012fire = BoxCollider",
		"UI_TravelList = TravelListMenu", "UI_ShopList = ShopBuildingList", "UI_ShopTownBuildingList = ShopTownBuildingList",
		"UI_TownTargetBalloon = TownTargetBalloon", "UI_CompleteLogo = CompleteLogo",
		"RectArea = MeshRenderer",	// 街の建物を動かすときの置き場の枠（Building.OnMoving がそのマテリアルに色を付ける）
		"UI_TownMissionBalloon = TownMissionBalloon", "UI_ExploreBalloon = ExploreBalloon",
		"UI_TownCommonBalloon = TownBalloonBase", "UI_TradeBalloon = TradeBalloon",
		"UI_ProductionValueIcon = ProductionValueIcon", "UI_ConstructionGauge = UISlider", "UI_JukeBoxMenu = UI_JukeBox",
		"UI_BuildingInfo = BuildingInfoMenu", "UI_BuildingMenu = BuildingMenu", "CharacterDialog = UI_CharaName",
		"UIManager = UIManager UIRoot/UIRoot", "AngleArea = AngleArea MeshRenderer",
		"coins soul cards SphereSP SphereHP = DropItem",	// 落ちる物（お金・ソウル・カード・回復）
		"OutGame_Portal_Portal_v2 = UI_PortalCounter",	// バンドル OutGame/Portal/Portal_v2.prefab（PortalBaseView が読む）
		"OutGame_CharaEvolu_CharaEvolu = UI_CharaEvoluActing",	// バンドル OutGame/CharaEvolu/CharaEvolu.prefab（UI_CharaEvolu の進化の演出）
		"OutGame_Explore_ExploreBG = UI_ExploreCounter",	// バンドル OutGame/Explore/ExploreBG.prefab（探索の背景のカメラの演出）
		"UI_ResultDropItem = UI_ResultDropItem ItemBG/BoxCollider",	// 成果の品（UI_ExploreResult が ItemBG のコライダーを入れる）
		"InnBG = BGCamera/Camera PlayerCamera/Camera",	// 宿屋の背景の2つのカメラ（UI_Inn.LoadAsync が名前で探す）
		"Location_Prefab_ = BGCamera/Camera",	// ロケーションの背景（iconName の無いロケーションの Location/Prefab/.prefab）のカメラ: その絵を待って一覧が開き終わる（UI_Area.SetLocationBGTexture、WaitLocationTextureLoad）
		"OutGame_WeaponShop_weapon_gousei = UI_WeaponCustomShop",	// 武器の合成の演出（UI_WeaponShop.PlaySlotOpen が取る）
		"Logo_Prefabs_WeaponShop_logo_weaponshop_Success Logo_Prefabs_WeaponShop_logo_weaponshop_GreatSuccess "
			+ "Logo_Prefabs_WeaponShop_logo_fullslot = Animation",	// その結果のロゴは動く（UI_WeaponSlotOpenResult が終わりを待つ）
		"OutGame_CharacterGacha_Prefabs_CharaGacha_BG = Animation",	// ガチャの背景（アセットバンドルの中の名前）と演出のカット
		"OutGame_CharacterGacha_Prefabs_CharacterGacha_Cut01 = ply_courtmodel/Animation",
		"OutGame_CharacterGacha_Prefabs_CharacterGacha_Cut02 = ply_courtmodel/Animation ply_courtmodel/body/SkinnedMeshRenderer",
		"OutGame_CharacterGacha_Prefabs_CharacterGacha_Cut03 = gacha_cut03_camera/Animation",
		"OutGame_WeaponGacha_Prefabs_WeaponGacha_v4 = WeaponGacha",	// 武器ガチャの演出（UI_Gacha.OpenGachaWeaponEffectPage_Impl が取る）
		"ScalableRotateAngleArea = ScalableRotateAngleArea MeshRenderer",
		"FieldPanel UI_TownPanel = UIPanel", "UI_UnitSortList = UI_UnitSortList UIPanel",	// 並べ替えの窓は自分のクラスも（UI_UnitSelectList.Awake）
		// アセットのプレハブ: ダンジョンの景色は自分のカメラを、固定パーティのチーム名の札は文字を持つ
		// （人気投票の上位のキャラのモデルのモーションは s_Models のモデルが持つ）
		"Infinite_Location_infinite_loc = Camera", "OutGame_Dungeon_dungeon_bb4_team_title = UILabel",
		// ステージの宝箱（配置物 1、TreasureBoxSpawnPoint が出す）は当たりの箱と開くアニメーションを持つ（TreasureBoxStateCrush）、
		// ワープの箱は触れるトリガー（TouchWarpBox.OnTriggerEnter）
		"StagePlacementObject_0000_Prefabs_obj_00000001 = BoxCollider Animation", "TouchWarpBox = TouchWarpBox BoxCollider",
		// エリアのオブジェクトのロケーション（locationDialogParam の AssetName）、触れて開くメニュー（touchOpenAsset）とその強化の窓
		"Area_2_UI_AreaLocation = UI_AreaLocation", "Area_2_UI_EventLocationMenu = UI_EventLocationMenu",
		"Area_2_UI_UseItemEnhanceDialog = UI_UseItemEnhanceDialog");

	static Dictionary<string, string[]> PrefabTable(params string[] rows)
	{
		Dictionary<string, string[]> table = new Dictionary<string, string[]>();
		foreach (string row in rows)
		{
			string[] sides = row.Split('=');
			foreach (string prefab in sides[0].Split(' ', StringSplitOptions.RemoveEmptyEntries))
				table.Add(prefab, sides[1].Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}
		return table;
	}
	// プレハブの中の子（"子/孫/クラス"、無い子は作る。名前に空白のあるもの）: コードが名前で探す部品
	static readonly Dictionary<string, string[]> s_PrefabParts = new Dictionary<string, string[]>
	{
		// 街: TownManager.InitializeTownPanel と各メニューの Awake が子を名前で探す
		{ "UI_TownPanel", new[] { "MainMenu/TownMainMenu", "ChangeModel/ChangeModelMenu", "OdekakeMenu/OdekakeMenu",
			"BuildingMoveMenu/BuildingMoveMenu", "UI_CarpenterMenu/CarpenterMenu", "GalleryHelpItem/GalleryHelpItem",
			"UI_RegionUpgrade/UI_RegionUpgrade", "UI_BuildingCompose/UI_BuildingCompose", "BuildingSkipMenu/BuildingSkipMenu",
			"MainMenu/Button Top Back/UIKeyBinding", "MainMenu/shopMenu/frameObject/Title/CloseButton/UIKeyBinding",
			"ChangeModel/Dialog/DetailInfo/Scroll View/UIScrollView" }.Concat(ComposeParts()).ToArray() },
		{ "UI_ConstructionGauge", new[] { "Label/UILabel" } },
		{ "TownManager", new[] { "TownObjectRecycle/TownObjectRecycle" } },	// 街の収納した建物の置き場（TownManager.CoroutineRequestServerStorageBuilding）
		{ "logo_guildjoined", new[] { "Animation" } },	// ギルド入会のロゴは動き、終わると LogoTrigger が完了を知らせる（UI_GuildShowInfo.ShowJoinGuildLogo）
		{ "UI_SelectWeaponEnhanceDialog", new[] { "m_decideWindow/Decide Button/UIButton", "elementFrame/UISprite" } },	// 武器強化の決める窓の決定ボタン、属性の枠
		// ランダムドロップの受け取りの結果（UI_ResultAccessoryDialog.Awake が道の名前で探す）
		{ "Event_RandomAccessory_Prefab_UI_SelectRandomAccessoryResultDialog", new[] { "Sprite BG Collider Dialog/UISprite", "Anchor/Sprite Accessory/UITexture",
			"Anchor/Anchor Dialog/Accessory Name/Boarder/Label Name/UILabel", "Anchor/Anchor Dialog/Sale Gold Counter/Sprite Sale Gold BG/Label Sale Gold Title/Label Sale Gold Value/UILabel",
			"Anchor/Anchor Dialog/ItemsRoot/Passive Skill 1/UI_WeaponSkillDetailItem", "Anchor/Anchor Dialog/ItemsRoot/Passive Skill 2/UI_WeaponSkillDetailItem",
			"Anchor/Anchor Dialog/ItemsRoot/Passive Skill 3/UI_WeaponSkillDetailItem" } },
		// ドカーンの板（UI_Roulette.Setup が m_Root の下から集め、順に光らせる: 絵のレンダラーを持つ）
		{ "Roulette_Models_roulette_1", new[] { 1, 2, 3 }.SelectMany(i => new[] { "m_Root/board" + i + "/MeshRenderer", "m_Root/board" + i + "/UI_RouletteSection" }).ToArray() },
		{ "logo_guildcreated", new[] { "Animation" } },	// ギルド作成のロゴも（UI_GuildCreate.ShowCreateGuildLogo）
		// ランキングクエストの結果のカットシーンの背景: 上位と自分の順位の札が出る4つの場所（TournamentStateResult.OnCompletePlay）
		{ "CutScene_Tournament_bg_tournament_result", new[] { "location1/Transform", "location2/Transform", "location3/Transform", "location4/Transform" } },
	};
	// 建物の合成のダイアログ（UI_BuildingCompose.Awake が名前で探す）: 名前・説明・所持金・費用、パラメータ、素材のアイテム5つと建物10、ボタン
	static IEnumerable<string> ComposeParts()
	{
		return new[] { "1_1_Title/Label Title/UILabel", "1_2_Info/Info/Comment/Label/UILabel", "1_2_Info/Info/Building/Texture/UITexture",
			"2_2_Resource/Resources/1_Gold/ProcesseLabel/UILabel", "2_2_Resource/Resources/1_Gold/ProcesseValueLabel/UILabel",
			"2_2_Resource/Resources/1_Gold/Label/UILabel", "1_3_Param/UI_BuildingConfirmParam", "2_3_Buildings/Buildings/UIScrollView",
			"3_Button/BuildButton_Enable/UIButton", "3_Button/BuildButton_Disable/UIButton" }
			.Concat(Enumerable.Range(1, 5).SelectMany(i => new[] { "Texture/UITexture", "NumLabel/UILabel", "PossessionLabel/UILabel",
				"PossessionValueLabel/UILabel" }.Select(p => "2_1_Item/Items/" + i + "_Item/" + p)))
			.Concat(Enumerable.Range(1, 10).SelectMany(i => new[] { "Building/UISprite", "Building/Texture/UITexture", "Building/LevelLabel/UILabel" }
				.Select(p => "2_3_Buildings/Buildings/" + i + "_Building/" + p)))
			.Select(p => "UI_BuildingCompose/Dialog/" + p);
	}
	// Resources の文字データ（拡張子の無いパスで型を言わずに読まれる）。中身は src/ に無いので空の TextAsset
	static readonly string[] s_TextAssets = { "UI/Data/ExtendAtlasList", "Register/FirstDownload" };
	// Resources のそれ以外の資産（型を言わずに読まれる。"/" で終わるのはそのフォルダの下）: ステージのイベントの AI（中身は
	// src/ に無いので空）、ジングル
	static readonly Dictionary<string, string> s_Assets = new Dictionary<string, string>
	{
		{ "AISystem/StageEvent/", "AISystem.AIController" },
		{ "Sound/Jingle/", "UnityEngine.AudioClip" },
		{ "Common/Textures/", "UnityEngine.Texture2D" },	// 画面の共通のテクスチャ（ダンジョンの背景など）
		{ "Building/Shaders/", "UnityEngine.Shader" },	// 動く建物（ExtBuilding.Awake）のシェーダー
	};
	// シリアライズされたリストの要素数（"クラス.フィールド" -> 添字に使う enum の Max、または数）
	static readonly Dictionary<string, string> s_ListSizes = new Dictionary<string, string>
	{
		{ "UI_Common.m_ObjectLayer", "UI_Common+Layer" },
		{ "UI_QuestListItem.m_SpriteSubMissions", "3" },	// クエストのサブミッション3つ（QuestModel.Param.SubMissions）
		{ "UI_UnitListItem.m_Starts", "5" },	// レアリティの星
		{ "UI_DeckListItem.m_HandUnitListItemParents", "4" },	// デッキの手札4枠（DeckModel.Param.HandUnits）
		{ "UI_DeckListItem.m_HandUnitSpriteRestrictIcons", "4" },
		{ "CoopInfo.partySlotObjects", "2" },	// エリアの協力ルーム（2人: CoopManager.GameType.Single2p）の参加者の枠と、そのレアリティの星
		{ "UI_PortalLobbyPlayerItem.starSprites", "5" },
		// 塔のクエスト情報の階数（3つ）・武器（4つ）・種族の文字（2つ: UI_EventTowerListItem.Open）
		{ "UI_EventTowerListItem.m_LabelFloors", "3" }, { "UI_EventTowerListItem.m_SpriteWeaponIcons", "4" }, { "UI_EventTowerListItem.m_LabelTribes", "2" },
		{ "UI_EmotionMenu.buttons", "6" },	// エモーションの6つ
		{ "UI_EmotionMenu.stampButtons", "6" },
		{ "UI_InGame.myCharaHpLabel", "5" },	// HP・SP の桁
		{ "UI_InGame.myCharaMaxHpLabel", "5" },
		{ "UI_InGame.myCharaSpLabel", "5" },
		{ "UI_InGame.myCharaMaxSpLabel", "5" },
		{ "UI_FooterMainButton.m_subButtons", "1" },	// フッターのボタンの1つ目のサブボタン（ポータルはイベントの一覧、UI_FooterMainButtonPortal.SubCategory）
		{ "UI_FooterMainButtonGacha.m_subButtons", "6" },	// ガチャのボタンはサブボタン6つ（UI_FooterMainButtonGacha.SubCategory の CHARA..JEWEL）
		{ "UI_FooterMainButtonQuest.m_subButtons", "4" },	// クエストのボタンはサブボタン4つ（UI_FooterMainButtonQuest.SubCategory の TOP..MEMORY: チュートリアルの World はその3つ目）
		{ "UI_TradingCardAlbumIcon.m_rarityIcons", "6" },	// レアリティ 1..6 (TradingCardDetailModel)
		{ "BuildingMenu.allButtonArray", "BuildingMenu+BUTTON_INDEX" },	// 配列も: 建物メニューのボタン
		{ "ShopMenuTab.m_TabButtonList", "4" },	// ShopMenuTab.Type の Build..Strage（初期化子は空の配列）
		{ "ExploreDeckInfo.m_SpritePageIcons", "3" },	// 探索の部隊（ページ）の印: 3部隊（UI_ExploreMenu）
		{ "UI_ExploreResult.m_ResultLoveListItems", "4" },	// 探索の成果の部隊の4人
		{ "UI_GachaCharaResult.charaPanelList", "1" },	// ガチャの結果のキャラの枠（1回引き）
		{ "WeaponGacha.m_ObjPivots", "11" },	// 武器ガチャの演出の武器の置き場: 武器の種類ごと（Refer.WeaponType の Sword..RuneSaber）
		{ "WeaponGacha.m_ObjSubPivots", "11" },
		{ "UI_UnitDetail.m_SpritePageIcons", "4" },	// ユニットの詳細のページの印（UI_UnitDetail.Page の Param..Record）
		{ "DeckInfo.m_Crown", "3" }, { "DeckInfo.m_CrownShine", "3" }, { "DeckInfo.m_CrownDetail", "3" },	// デッキのクエスト情報のサブミッション3つ（QuestModel.Param.SubMissions）
		{ "DeckInfo.m_CrownDetailShaines", "3" }, { "DeckInfo.m_LabelSubMissions", "3" },
		{ "UI_GachaWeaponResult.weaponPanelList", "1" },	// 武器ガチャの結果の武器の枠（1回引き）と武器の種類ごとの置き場、その星、武器スキル4つ
		{ "UI_GachaWeaponResult.weaponModelParents", "11" },
		{ "UI_GachaWeaponResult.weaponModelSubParents", "11" },
		{ "WeaponInfo.rarity", "5" },
		{ "WeaponInfo.weaponSkillNameList", "4" },
		{ "CharaInfo.rarity", "5" },	// その星
		{ "UI_UnitSelectList.m_SlotUnits", "4" },	// パーティの4枠（枠のキャラ、項目、空きの印: UI_UnitEditList.Awake が項目を置く）
		{ "UI_UnitSelectList.m_SlotItems", "4" },
		{ "UI_UnitSelectList.m_SelectEmptyItems", "4" },
		{ "UI_UnitSelectList.m_anchorWeaponAttributes", "4" },	// その武器属性の印の置き場（召喚バトルのカード編成が枠ごとにレアの印を置く: UI_RentalUnitSelectList.Awake）
		{ "UI_LeaderUnitSelectList.m_SlotUnits", "1" }, { "UI_LeaderUnitSelectList.m_SlotItems", "1" },	// 召喚バトルのリーダーの編成は1枠（UI_LeaderUnitSelectList.Awake）
		{ "UI_LeaderUnitSelectList.m_SelectEmptyItems", "1" }, { "UI_LeaderUnitSelectList.m_anchorWeaponAttributes", "1" },
		{ "UI_WeaponEditListItem.m_Starts", "5" },	// 武器の一覧の項目: レアリティの星、カスタムスキルの3枠（WeaponModel.Combine.SLOT_COUNT）
		{ "UI_WeaponEditListItem.m_SpriteCustomIcons", "3" },
		{ "UI_WeaponCombineListItem.m_Starts", "5" },	// 合成の確認の項目も同じ
		{ "UI_WeaponCombineListItem.m_SpriteCustomIcons", "3" },
		{ "UI_WeaponShop.m_ParentOutputWeapons", "11" },	// 武器屋の出来上がりの置き場: 武器の種類ごと（Refer.WeaponType の Sword..RuneSaber）
		{ "UI_WeaponSlotOpenResult.m_SliderGauges", "3" },	// 合成の結果: 合成レベルごとのゲージ、カスタムスキルの3枠
		{ "UI_WeaponSlotOpenResult.m_SkillDetailItems", "3" },
		{ "UI_VoteTopView.m_UnitInfos", "3" },	// 人気投票の上位3人
		{ "UI_VoteMatchUpTopView.m_UnitInfo", "2" },	// 対戦の左右
		{ "UI_VoteMatchUpTopView.m_UIButtons", "2" },
		{ "UI_VoteMatchUpTopView.m_RestVoteLabels", "2" },	// セクションごとの残り票
		{ "UI_TownMissionIcon.m_SpriteRarities", "5" },
		{ "UI_TownMission.m_CategoryNew", "3" },	// 街ミッションのタブ（デイリー・イベント・通常）ごとの NEW・達成・初心者の印
		{ "UI_TownMission.m_CategoryClear", "3" }, { "UI_TownMission.m_CategoryBeginner", "3" },
		{ "UI_BidGame.m_difficulityIcons", "5" },	// 4つの難易度と合計
		{ "UI_InfiniteRestrictItem.m_HeartSprits", "2" },	// スタミナのハート2つ
		{ "UI_SelectRandomAccessory.rewardTransforms", "3" },	// ランダムドロップの報酬の枠
		{ "UI_SelectRandomAccessoryItem.autoSkillTexts", "3" },	// その項目のオートスキル3つ（AccessoryModel.Param の sName1..3）
		{ "UI_SelectRandomAccessoryItem.autoSkillIcons", "3" },
		{ "UI_SelectWeaponEnhanceDialog.weaponStatusUI", "2" },	// 武器強化の今と新しい値（Order の Old, New）、確かめる窓のも
		{ "UI_SelectWeaponEnhanceDialog.confirmWeaponStatusUI", "2" },
		{ "SelectableButtonGroup.m_ButtonList", "1" },	// 協力ルームの公開の窓のタグのボタン（OpenOnlineDialog.Open が1つ目を選ぶ）
		{ "RoomQuestInfo.m_TagList", "3" }, { "RoomListItem.m_TagList", "3" },	// 協力ルームとルーム一覧の行のタグの枠: ルームが持つタグは3つまで（公開の窓の m_TagButtonGroup.Setup(1, 3, ...)）
		{ "QuestDetailDialog.m_RoomTagList", "3" },	// ルームのクエストの詳細（RoomQuestInfo.OnChangePage が開く）もそのタグを出す
		{ "UI_StampDeckMenu.equipStampItems", "6" },	// スタンプのデッキの6枠
		{ "UI_UnitEnhanceTree.bgTextures", "1" },	// ソウルボードの背景の円の絵（進化段階ごと: UI_UnitEnhanceTree.SetupBGCircles、1つなら全段階がそれ）
		{ "UI_UnitEnhanceTreeMenu.menus", "UI_UnitEnhanceTreeMenu+MenuType" },	// ソウルボードのメニューの窓（s_Concrete）
		// EXソウルボードの4枠（右上・左上・右下・左下: UI_UnitEnhanceTree.OnExBoardEdit）の背景・ボード・選択の絵、エフェクトと魔球の置き場
		{ "UI_UnitEnhanceTree.m_TextureExBGs", "4" }, { "UI_UnitEnhanceTree.m_TextureExBoards", "4" }, { "UI_UnitEnhanceTree.m_TextureSelects", "4" },
		{ "UI_UnitEnhanceTree.m_ExBoardEffectParents", "4" }, { "UI_UnitEnhanceTree.m_ExBoardModelParents", "4" },
		{ "UI_WeaponCustomDetail.m_SkillDetailItems", "3" },	// 武器のカスタムの詳細とその結果: カスタムスキルの3枠（WeaponModel.Combine.SLOT_COUNT）
		{ "UI_WeaponSkillCustomResult.m_SkillDetailItems", "3" },
		{ "UI_WeaponSkillCustomResult.m_ObjSlotOpenAnim", "3" },
		{ "UI_EliteInfo.rankLocators", "1" }, { "RewardInfoLocator.iconLocators", "2" },	// エリートの報酬: ランクごとの欄（EliteRank）とその報酬の置き場
		{ "UI_AreaTalkReadReward.m_itemList", "1" },	// 会話を読んだ報酬の行（UI_AreaTalkReadReward.NextItems が1つずつ出す）
		{ "UI_AreaMenu.m_RowList", "1" },	// エリアのメニューの1段目（イベントボタンのリストがその動きを受ける: UI_AreaEventUIList.Setup）
		{ "UI_ShareHouseStatus.m_status", "2" }, { "UI_ShareHouseStatus.m_StatusIcon", "2" }, { "UI_ShareHouseStatus.m_statusMax", "2" },	// シェアハウスの全体ステータスの欄（ShareHouseStatusModel.Param.playerStatus）
		{ "UI_ShareHouseMessageBox.m_dialogs", "6" }, { "UI_ShareHouseMessageBox.m_titleText", "1" }, { "UI_ShareHouseMessageBox.m_messageText", "1" }, { "UI_ShareHouseMessageBox.m_costText", "1" },	// シェアハウスの窓（UI_ShareHouseMessageBox.Type の None の前まで）
		{ "UI_ShareHouseSns.m_Buttons", "1" },	// シェアハウスの SNS のフッターのボタン（ミッション: 未読の数を出す）
		{ "UI_ShareHouseStatus.m_charaHartBar", "1" }, { "UI_ShareHouseStatus.charaHartMax", "1" }, { "UI_ShareHouseStatus.charaImages", "1" },	// キャラクターの親愛度の欄（characters）
		// エリアのオブジェクトの強化のメニュー: 強化する項目のボタンとその強化度・値の欄（objectLevelInfo）、強化の窓の素材の3枠
		{ "UI_EventLocationMenu.buttons", "1" }, { "UI_EventLocationMenu.statusLevelLabels", "1" }, { "UI_EventLocationMenu.statusMaxLevelLabels", "1" },
		{ "UI_EventLocationMenu.statusBgSprites", "1" }, { "UI_EventLocationMenu.statusLanguageSprites", "1" }, { "UI_EventLocationMenu.statusVolLabels", "1" },
		{ "UI_EventObjectEnhanceDialog.m_ViewCostItems", "3" },
		{ "UI_FaceIconStatus.m_StartList", "5" },	// 顔アイコンのレアリティの星（ランキングクエストの結果の順位の行）
	};
	// プレハブが持つ配列の要素数（"クラス.フィールド" -> 数。実行中に入る物の参照は空）: クエスト一覧の行は説明の行数ごとの配置
	// （1つ目を使う）、インゲームのプレイヤーの枠（InGameManager.MaxPlayerNum）
	static readonly Dictionary<string, int> s_ArraySizes = new Dictionary<string, int>
	{
		{ "UI_QuestListItem.m_Layouts", 1 },
		{ "InGameManager.players", 8 },
	};

	// リストの要素が持つ自分の添字（"持ち主のクラス.フィールド" -> 要素のフィールド）: ガチャのサブボタンの種類（m_subCategoryIndex）
	static readonly Dictionary<string, string> s_ListIndices = new Dictionary<string, string>
	{
		{ "UI_FooterMainButtonGacha.m_subButtons", "m_subCategoryIndex" },
		{ "UI_FooterMainButtonQuest.m_subButtons", "m_subCategoryIndex" },
	};

	// 表のリストの要素が置かれる、同じ部品の別の参照（"クラス.フィールド" -> フィールド）: フッターのサブボタンは閉じているリストの下
	static readonly Dictionary<string, string> s_ListParents = new Dictionary<string, string>
	{
		{ "UI_FooterMainButton.m_subButtons", "m_subButtonListRoot" },
		// デッキのクエスト情報の王冠は情報の窓に、詳細の王冠とサブミッションの名前は詳細の窓に（UI_Area.DeckInfo.ShowQuestDetail が入れ替える）
		{ "DeckInfo.m_Crown", "m_QuestInfoWindow" }, { "DeckInfo.m_CrownShine", "m_QuestInfoWindow" },
		{ "DeckInfo.m_CrownDetail", "m_QuestInfoDetailWindow" }, { "DeckInfo.m_CrownDetailShaines", "m_QuestInfoDetailWindow" },
		{ "DeckInfo.m_LabelSubMissions", "m_QuestInfoDetailWindow" },
	};
	// 参照先のオブジェクトの子のボタン（"クラス.フィールド" -> ボタンの名前）: コライダーと、持ち主の OnButton へ送る UIButtonMessage を持つ。
	// デッキのクエスト情報の窓・その詳細の窓を押すと入れ替わる（UI_Area.OnButton、クエストにサブミッションが無いと情報の窓のは押せない: UI_Area.DeckInfo.SetQuestInfo）
	static readonly Dictionary<string, string> s_Buttons = new Dictionary<string, string>
	{
		{ "DeckInfo.m_QuestInfoWindow", "DeckSelect QuestInfo" }, { "DeckInfo.m_QuestInfoDetailWindow", "DeckSelect QuestInfo Detail" },
	};

	// 参照先のオブジェクトに一緒に付く部品（"クラス.フィールド"、フィールド名、型名の順に引く）:
	// ダイアログの m_AnchorObject は開く・閉じるの2つの Tween、NGUI のボタンはコライダーで押される、HPバーの親はパネル
	static readonly Dictionary<string, string[]> s_With = new Dictionary<string, string[]>
	{
		{ "m_AnchorObject", new[] { "TweenScale", "TweenScale" } },
		{ "UIButton", new[] { "BoxCollider" } },
		{ "UI_Dialog.m_ButtonYes", new[] { "BoxCollider", "UISprite" } },	// ダイアログのボタンは絵を持つ（コンティニューが並べ直す: UI_ContinueDialog.SetupDialogState）
		{ "UI_Dialog.m_ButtonNo", new[] { "BoxCollider", "UISprite" } },
		{ "MissionNote.m_SpriteBG", new[] { "BoxCollider" } },	// ミッションの行は背景を押す
		{ "UI_DeckInfo.m_QuestRestrict", new[] { "TweenAlpha" } },	// 制限の文字は点滅する
		{ "UI_InfinitePortal.m_RestrictLabel", new[] { "UIWidgetAnimationHelper", "Animation" } },
		{ "UI_InfinitePortal.m_DisableSummon", new[] { "UIWidgetAnimationHelper" } },
		{ "UI_SummonBattle.m_RestrictLabel", new[] { "UIWidgetAnimationHelper", "Animation" } },
		{ "UI_SummonBattle.m_DisableSummon", new[] { "UIWidgetAnimationHelper" } },
		{ "UI_InfinitePortal.m_DiaryButton", new[] { "UITexture", "BoxCollider" } },	// ダンジョンの日記のボタンは絵（UpdateDiaryButtonState）、押すと読んだ会話の一覧
		{ "UI_SummonBattle.m_DiaryButton", new[] { "UITexture", "BoxCollider" } },
		{ "UI_ExploreMenu.m_ExploreResetButton", new[] { "BoxCollider" } },	// 探索の依頼の引き直しボタンと、その窓の OK（お金が足りないと押せない方）
		{ "UI_ExploreResetMenu.m_ButtonOkNormal", new[] { "BoxCollider" } }, { "UI_ExploreResetMenu.m_ButtonOkDisable", new[] { "BoxCollider" } },
		{ "LocationInfo.CommonBG", new[] { "UITexture", "UI_CommonBG" } },	// エリアの一覧の共通背景
		{ "UIManager.uiHpBars", new[] { "UIPanel" } },
		{ "UIManager.uiEnvironmentScreenEffect", new[] { "UIAnchor" } },
		{ "UI_Gacha.m_PanelGacha", new[] { "UIScrollView" } },
		{ "UI_AccountLogin.m_PlaceReminder", new[] { "UI_AccountReminder" } },
		{ "UI_UnitDetail.parameterWindow", new[] { "UIDragScrollView" } },	// ユニットの詳細の能力値のページはめくれる（UI_UnitDetail.OpenImmediate）
		{ "UI_UnitDetail.m_UICenterOfChild", new[] { "UIPanel", "UIScrollView" } },	// そのページはスクロールビューの中で真ん中に寄る	// 引き継ぎの問い合わせの画面（UI_AccountLogin.ChangeState(Remind) が取る）
		{ "WeaponInfo.obj", new[] { "BoxCollider" } },	// 武器ガチャの結果の武器の枠は押せる（UI_GachaWeaponResult.PutWeaponInfo が切る）
		{ "UI_WeaponEditList.m_WeaponList", new[] { "UIScrollView" } },	// 武器の一覧（UI_WeaponEditList.Open が取る）
		{ "UI_UnitEnhanceDetail.listPanel", new[] { "UIScrollView" } },
		{ "UI_UnitEnhanceTree.m_ExBoardList", new[] { "UIScrollView" } },	// EXソウルボードの盤はスクロールする（UI_UnitEnhanceTree.ReleseExBoard が解放の間止める）	// ソウルボードの習得の詳細の素材の一覧（UI_UnitEnhanceDetail.ResetScrollView が取る）
		{ "UI_WeaponCustomMaterialDetail.m_ListPanel", new[] { "UIScrollView" } },	// 武器のカスタムの素材の一覧（ResetScrollView が取る）
		{ "UI_WeaponCustomDetailItem.m_ObjSkillIcon", new[] { "UISprite" } },	// カスタムスキルの枠のアイコン（SetupUI がその絵を取る）
		{ "UI_UnitEnhanceTreeItem.openLight", new[] { "MeshRenderer" } },	// ソウルボードの習得済みの光（UI_UnitEnhanceTreeItem.Update が色を付ける）
		{ "UI_UnitEnhanceDetail.m_ButtonOKCrystal", new[] { "BoxCollider" } },	// その水晶で習得するボタンは押される（UI_UnitEnhanceDetail.Setup がコライダーを切り替える）
		{ "PagerInfo.m_ButtonPageP", new[] { "BoxCollider", "TweenPosition" } },	// UI_RuneTab のページ送り
		{ "PagerInfo.m_ButtonPageM", new[] { "BoxCollider", "TweenPosition" } },
		{ "FieldCamera", new[] { "Camera" } },
		{ "UICamera", new[] { "Camera" } },
		{ "UIManager.m_UICamera", new[] { "Camera", "UIPanel" } },	// UI カメラはパネルも持つ（ボス出現のログがその幅で入ってくる: InGameManager.AddBossAppearLog）
		{ "ChainLogo", new[] { "UISprite" } },
		{ "MiniMap.tex", new[] { "MeshRenderer" } },
		{ "MapInfo.m_3DCameraRenderTexture", new[] { "BlurEffect" } },	// エリアの地図をぼかすカメラ
		{ "UI_AreaLocation.m_UISprite", new[] { "UIButton", "BoxCollider" } },	// 地図のロケーションボタン
		{ "UI_AreaLocation.m_UITexture", new[] { "UIButton", "BoxCollider" } },	// 絵のあるロケーションは絵が押される（UI_AreaLocation.SetEnableCollider）
		{ "TownManager.townCamera", new[] { "Camera" } },	// 街のカメラ、ショップのリスト、カテゴリ、心の進化の一覧
		{ "ShopTownBuildingList.listPanel", new[] { "UIScrollView" } },
		{ "ShopBuildingList.listPanel", new[] { "UIScrollView" } },	// ショップの建てる・倉庫のリスト（ShopBuildingList.ResetScrollView）
		{ "BuildingInfoMenu.originalWeaponStatusCell", new[] { "WeaponStatusCell" } },	// 建物の情報の能力の上がり幅の欄の雛形
		{ "UI_TownStorage.m_ListRoot", new[] { "UIScrollView" } },	// 倉庫のタブの一覧
		{ "UI_ShopCategory.decoObject", new[] { "UISprite", "UIButton", "BoxCollider" } },
		{ "TownEvolMenu.m_ScrollView", new[] { "UIScrollView" } },
		{ "allButtonArray24", new[] { "BuildingMenuButtonController" } },	// 建物メニューの建設時間短縮チケットのボタン（BUTTON_INDEX.BUILD_TIME_TICKET）
		{ "UI_ExploreMenu.m_TopBtnObj", new[] { "UI_ExploreTopButton" } },	// 探索: 依頼の種類のボタンの雛形、その並び
		{ "UI_ExploreMenu.m_TopScrollView", new[] { "UIGrid" } },
		{ "UI_ExploreMenu.m_eventHeader", new[] { "UI_ExploreEventHeader" } },	// 探索の依頼の種類の見出し
		{ "UI_ExploreResult.m_PlaceCard", new[] { "UIScrollView" } },	// 探索の成果の品の並び
		{ "CommonBG", new[] { "UITexture", "UI_CommonBG" } },	// エリアのロケーション・ヘルパー・デッキの変形する共通背景
		{ "UI_PortalCounter.m_Camera", new[] { "BlurEffect" } },	// ポータルの背景カメラのぼかし（Blur3D）
		{ "UI_ExploreCounter.m_Camera", new[] { "BlurEffect" } },	// 探索の背景カメラのぼかし（Blur3D）
		{ "UI_Talk.m_SkipButton", new[] { "UIButton" } },	// 会話のスキップボタン
		{ "UI_QuestListItem.m_DescriptionLabelOriginal", new[] { "UISprite" } },	// 説明の行（見出しのスプライト）
		{ "RoomList.m_ScrollPanel", new[] { "UIScrollView" } },	// 公開ルーム一覧のスクロール
		{ "UI_NewIconController", new[] { "UISprite" } },	// NEW の印の持ち主は絵を持つ（UI_NewIconController.Create がその一番上の深さに印を重ねる）
		{ "CompleteLogo.upgradeLogo", new[] { "Animation" } },	// 建物の完成・レベルアップのロゴは動く（CompleteLogo.PlayLogo がそのクリップの終わりを待つ）
		{ "CompleteLogo.completeLogo", new[] { "Animation" } },
		{ "MapInfo.m_FunctionContainer_TW", new[] { "UI_FunctionBarMenu_TW" } },	// エリアの機能バー（ギルド・チャット。同じ _TW の入れ物）
		{ "UI_GuildSearch.m_SearchInputLabel", new[] { "UIInput" } },	// ギルド検索の入力欄はその文字（m_SearchInputLabel）を持つ: 打った文字が検索に入る
		{ "UI_Friend.m_SearchInput", new[] { "UIInput" } },	// フレンドの名前検索の入力欄も、その文字（m_SearchInput）を持つ
		{ "UI_GuildCreate.m_CreateNameLabel", new[] { "UIInput" } },	// ギルド作成の名前・説明、ギルド編集の説明の入力欄も、その文字を持つ
		{ "UI_GuildCreate.m_CreateDescriptionLabel", new[] { "UIInput" } }, { "UI_EditGuild.m_DescriptionLabel", new[] { "UIInput" } },
		{ "UI_UserStatus.m_EmblemEditButton", new[] { "UIButton", "BoxCollider" } },	// プロフィールの紋章の編集ボタン（押せない方はダイアログを出す）
		{ "UI_UserStatus.m_EmblemNotEditButton", new[] { "UIButton", "BoxCollider" } },
		{ "UI_GuildSkillTreeItem.openLight", new[] { "MeshRenderer" } },	// ギルドスキルツリーの習得済みの光（UI_GuildSkillTreeItem.Update が色を付ける）
		{ "UI_WeaponStatus.rootObj", new[] { "UIButtonScale" } },	// 武器強化の値の枠は押すと縮む（初めての強化では止める: UI_SelectWeaponEnhanceDialog.Init）
		{ "UI_StampButton", new[] { "UITexture", "UIButton", "BoxCollider" } },	// スタンプのボタンはその絵を持つ（UI_EmotionMenu.SetStampButtons）
		{ "AlbumList.m_Grid", new[] { "UICenterOnChild" } },	// ジュークボックスのアルバムの並びは中央に寄せる（AlbumList.Open_Imp が取る）
		{ "UI_ShareHouseAlbumMain.m_OriginItem", new[] { "UI_ShareHouseAlbumMainListItem" } },	// アルバムの写真の項目の雛形、その詳細の並びの項目の雛形
		{ "UI_ShareHouseAlbumDetailList.m_OriginItem", new[] { "UI_ShareHouseAlbumDetailListItem" } },
		{ "UI_ShareHouseMissionList.m_OriginItem", new[] { "UI_ShareHouseMissionListItem" } },	// シェアハウスのミッションの行の雛形、その会話の左右の吹き出しの雛形
		{ "UI_ShareHouseMissionMsgList.m_OriginLeftItem", new[] { "UI_ShareHouseMissionMsgItem" } }, { "UI_ShareHouseMissionMsgList.m_OriginRightItem", new[] { "UI_ShareHouseMissionMsgItem" } },
		{ "UI_ShareHouse2InviteResult.m_peopleOldText", new[] { "TweenAlpha" } },	// 招待の結果の行き来と人数の文字は順に出る（UI_ShareHouse2InviteResult._OpenImpl の tweens[0], [1]）
		{ "UI_ShareHouse2InviteResult.m_peopleNewText", new[] { "TweenAlpha" } },
		{ "UI_Friend.m_MessageDetailInputLabel", new[] { "UIInput" } },	// メッセージの入力欄はその文字（m_MessageDetailInputLabel）を持つ: 打った文字が送られる
		{ "UI_InputBirthday.m_LabelYear", new[] { "UI_NumSelector" } },	// 誕生日の年・月の文字はその選択（UI_NumSelector）の表示: 選んだ値が送られる
		{ "UI_InputBirthday.m_LabelMonth", new[] { "UI_NumSelector" } },
		{ "UI_InGameTournamentMember.m_OriginalItem", new[] { "UI_InGameTournamentMemberListItem" } },	// ランキングクエストの順位の行の雛形（ゴーストと自分）
		{ "UI_InGameTournamentMember.m_OriginalSelfItem", new[] { "UI_InGameTournamentMemberListItem" } },
		{ "UI_InGameTournamentResult.m_OriginalRankInfo", new[] { "UI_InGameTournamentResultRankInfo" } },	// その結果の上位と自分の札、順位の一覧の行の雛形
		{ "UI_InGameTournamentResult.m_OriginalMyRankInfo", new[] { "UI_InGameTournamentResultRankInfo" } },
		{ "UI_InGameTournamentResultRankList.m_OriginalItem", new[] { "UI_InGameTournamentResultRankListItem" } },
		{ "UI_InGameTournamentResultRankList.m_OriginalSelfItem", new[] { "UI_InGameTournamentResultRankListItem" } },
	};
	// 別の参照の物に一緒に付いた部品を指す参照（"クラス.フィールド" -> 持ち主のそのフィールド）: 誕生日の年・月の選択は、その文字の選択
	static readonly Dictionary<string, string> s_OnFieldOf = new Dictionary<string, string>
	{
		{ "UI_InputBirthday.m_YearSelector", "m_LabelYear" }, { "UI_InputBirthday.m_MonthSelector", "m_LabelMonth" },
	};
	// 一緒に付いた Tween の onFinished にプレハブが繋ぐ持ち主のメソッド（フィールド名 -> Tween の順に）。Tween は止めて置かれ、
	// ダイアログが有効にして再生する: 閉じ終わりの OnCloseComplete が答えを呼び出し側へ返す（UI_Dialog.cs:254-274）
	static readonly Dictionary<string, string[]> s_Finished = new Dictionary<string, string[]>
	{
		{ "m_AnchorObject", new[] { "OnOpenComplete", "OnCloseComplete" } },
	};
	// シーンに無く、ゲームが実行中に入れる参照（"クラス.フィールド"）: ソウルボードは開くときに UI_GuildShowInfo が作って入れる
	// （UI_GuildShowInfo.cs:558-563）、クロスフェードの板はインゲームの UI のもの（TransitionManager.cs:436）、
	// エリアの地図・ロケーションのキャラクターは CharacterManager が出して入れる（UI_AreaPanel.cs:260-263）
	// キャラクターやステージの物（StageObject）と、InGameManager が作ったインゲームの UI から取るもの・弾も同じ。
	// エモーションのメニューのインゲームの UI はそれを持つ UI の外（ポータルのルームのメニューには無い）
	static readonly string[] s_SetAtRunTime = { "OutGameManager.m_GuildSkillTree", "TransitionManager.crossFadePlane",
		"MapInfo.m_Character", "LocationInfo.m_Character", "StageObject", "InGameManager.virtualStick", "InGameManager.cutin",
		"UI_InGame.snipe", "AttackCollision.bulletComponent", "UI_EmotionMenu.inGameUI", "UI_FunctionBarMenu_TW.inGameUI", "Character.controller", "Character.CurrentMoveFloor",
		"TownManager.MuseumUI", "TownManager.m_Talk", "TownManager.targetBalloonObject", "TownManager.m_currentTarget",	// 街: 開いた UI・会話・吹き出し
		"MapInfo.m_SeriesEventButton",	// シリーズイベントの入口ボタンはクエスト一覧が名前を出すとき作る（UI_Area.CreateSeriesEventListEntryButton）
		"LocationInfo.m_BtnUpdate",	// イベントボードの更新ボタンはボードのロケーションに入るとき作る（UI_Area.SetupEventBoardQuestObjects）
		"UI_Area.m_AreaViewMode",	// エリアの表示モードは開くときに AddComponent される（UI_ShareHouse.cs:147、無いことが通常の表示: UI_Area.IsViewMode）
		"MapInfo.m_AreaMenu",	// エリアのメニューは Awake がプレハブ（m_AreaMenuPreab）を複製して入れる（UI_Area.cs:601-604）
		"HelperViewInfo.nextDeckInfo",	// ヘルパー選択の次のデッキの情報は Awake がエリアのデッキの情報を入れる（別の窓やボタンを作らない: UI_Area.cs:592）
		// ギルドスキルツリー: メニューと中心の宝石は開くときに作る、項目の宝石・前の項目・札・カメラは作るときに入れる（UI_GuildSkillTree.Open）
		"UI_GuildSkillTree.m_Menu", "UI_GuildSkillTree.m_StartItem", "UI_GuildSkillTreeItem.m_Gem", "UI_GuildSkillTreeItem.m_GemStone",
		"UI_GuildSkillTreeItem.m_PrevItem", "UI_GuildSkillTreeItem.m_ParentTree", "UI_GuildSkillTreeItem.m_Label", "UI_GuildSkillTreeItem.parentCamera",
		"UI_GuildSkillTreeItemLabel.parent", "UI_GuildSkillTreeItemLabel.parentCamera",
		// 宿屋のソウルボードも同じ: メニュー・中心の宝石・メニューのキャラと詳細は開くときに作る、項目の宝石・前の項目・札・カメラは作るときに入れる
		// （UI_UnitEnhanceTree.Open, UI_UnitEnhanceTreeMenu.Open/OpenDetail, UI_UnitEnhanceTreeItem.Setup）
		"UI_UnitEnhanceTree.m_Menu", "UI_UnitEnhanceTree.m_StartItem", "UI_UnitEnhanceTreeMenu.m_Character", "UI_UnitEnhanceTreeMenu.m_UI_UnitEnhanceDetail",
		"UI_UnitEnhanceTreeMenu.m_UI_UnitEnhanceExBoardDetail", "UI_UnitEnhanceDetail.treeItem", "UI_UnitEnhanceExBoardDetail.treeItem",
		"UI_UnitEnhanceTreeItem.m_Gem", "UI_UnitEnhanceTreeItem.m_GemStone", "UI_UnitEnhanceTreeItem.m_PrevItem", "UI_UnitEnhanceTreeItem.m_ParentTree",
		"UI_UnitEnhanceTreeItem.m_Label", "UI_UnitEnhanceTreeItem.parentCamera", "UI_UnitEnhanceTreeItemLabel.parent", "UI_UnitEnhanceTreeItemLabel.parentCamera" };
	// 一緒に付くアニメーションが自分のクリップ（その名前の、長さのない）を持つ参照（CompleteLogo.PlayLogo が clip.name を再生する）
	static readonly string[] s_Clipped = { "CompleteLogo.upgradeLogo", "CompleteLogo.completeLogo" };
	// プレハブのアニメーションが持つクリップ（長さのない、"_loop" で終わるものは繰り返す）: 武器のカスタムの演出は繰り返しのクリップの
	// 終わりを待ってまた再生する（UI_WeaponCustomShop.PlayGingaLoopAnim, PlaySkillChangeOutLoopAnim）
	static readonly Dictionary<string, string[]> s_Clips = new Dictionary<string, string[]>
	{
		{ "UI_WeaponCustomShop.m_AnimationGinga", new[] { "weaponshop_skillchange_ginga", "weaponshop_skillchange_ginga_loop" } },
		{ "UI_WeaponCustomShop.m_AnimationSkillChange", new[] { "weapon_skillchange", "weapon_out", "weapon_out_loop" } },
	};
	// プレハブで閉じて（非アクティブで）置かれる参照（"クラス.フィールド"）と、持ち主の別の参照の下に置かれる参照（-> そのフィールド）:
	// エリアの協力ルームの画面は ChangePlace(Coop) で開き、その感情メニューはルームに入ってから起きる（UI_Area_CoopInfo.cs:193-226）
	// 探索の編成の一覧は編成を開くとき有効になる（UI_ExploreMenu.cs:454）
	static readonly string[] s_Inactive = { "UI_Area.m_PlaceCoop", "UI_ExploreMenu.m_UI_ExploreDeckEditList",
		"UI_SelectWeaponEnhanceDialog.m_decideWindow",	// 武器強化の決める窓は値を選ぶと開く
		"UI_Roulette.m_RewardDialog",	// ドカーンの報酬は当たりで開く（UI_RouletteRewardDialog.Open）
		// ダイアログの OK・やめるは開くとき種類ごとに出し分ける（UI_Dialog.SetupButtons）: コンティニューは はい・いいえ・リトライだけ（UI_ContinueDialog.SetupButtons）
		"UI_Dialog.m_ButtonOK", "UI_Dialog.m_Cancel",
		// プロフィールの紋章の押せない編集ボタン・「紋章なし」は開くとき出す（UI_UserStatus.Open）
		"UI_UserStatus.m_EmblemNotEditButton", "UI_UserStatus.m_LabelNoEmblem",
		// ロケーションの会話の選択肢のボタンは選ぶときに出す（UI_LocationTalk.OpenSelector）
		"UI_LocationTalk.m_SelectButton0", "UI_LocationTalk.m_SelectButton1",
		// ジュークボックス: 曲の並びと購入の窓はアルバム・曲を選ぶと開き、項目の雛形は複製が有効になる（MusicList.Open, CreateItems）
		"AlbumList.m_MusicList", "MusicList.m_PurchaseUI", "AlbumList.m_ItemPrefab", "MusicList.m_ItemPrefab",
		// 探索の依頼の引き直しの窓は引き直しボタンで開く（UI_ExploreResetMenu.Open）
		"UI_ExploreMenu.m_ExploreResetMenu",
		// ランキングクエストの順位の行の雛形は複製が有効になる（UI_InGameTournamentMember.Setup）
		"UI_InGameTournamentMember.m_OriginalItem", "UI_InGameTournamentMember.m_OriginalSelfItem",
		"UI_InGameTournamentResult.m_OriginalRankInfo", "UI_InGameTournamentResult.m_OriginalMyRankInfo",
		"UI_InGameTournamentResultRankList.m_OriginalItem", "UI_InGameTournamentResultRankList.m_OriginalSelfItem",

		"DeckInfo.m_QuestInfoDetailWindow" };	// デッキのクエスト情報の詳細の窓は押して開く
	static readonly Dictionary<string, string> s_UnderField = new Dictionary<string, string> { { "CoopInfo.emotionMenu", "m_PlaceCoop" },
		// エリアの協力ルームのボタンはルームの画面（m_PlaceCoop）の中: 地図やデッキでは隠れている（ChangePlace(Coop) で開く）
		{ "CoopInfo.decideButton", "m_PlaceCoop" }, { "CoopInfo.inviteButton", "m_PlaceCoop" }, { "CoopInfo.changeButton", "m_PlaceCoop" },
		{ "CoopInfo.changeButtonRestricted", "m_PlaceCoop" }, { "SearchNumInfo.m_SearchNum", "m_PlaceSearchNum" },	// 部屋番号の入力も自分の画面の中
		// ルームの番号とクエスト情報（その窓の番号・名前・クリア条件）もルームの画面の中
		{ "CoopInfo.partyNumberLabel", "m_PlaceCoop" }, { "CoopInfo.m_QuestInfo", "m_PlaceCoop" }, { "CoopInfo.m_QuestInfoWindow", "m_QuestInfo" },
		{ "CoopInfo.m_QuestInfoDetailWindow", "m_QuestInfo" }, { "CoopInfo.m_QuestLabel", "m_QuestInfoWindow" },
		{ "CoopInfo.m_QuestTitle", "m_QuestInfoWindow" }, { "CoopInfo.m_QuestClearCondition", "m_QuestInfoWindow" },
		// プロフィールの紋章の絵・「紋章なし」・編集ボタンは紋章の欄の中: 紋章が開いていないと欄ごと隠れる（UI_UserStatus.Open）
		{ "UI_UserStatus.m_TextureEmblem", "m_GroupEmblem" }, { "UI_UserStatus.m_LabelNoEmblem", "m_GroupEmblem" },
		{ "UI_UserStatus.m_EmblemEditButton", "m_GroupEmblem" }, { "UI_UserStatus.m_EmblemNotEditButton", "m_GroupEmblem" },
		// ドカーンのログイン日数は板の根の下: 報酬を閉じると一緒に隠れる（UI_Roulette.Play）
		{ "UI_Roulette.m_LoginCountLabel", "m_Root" },
		// ロケーションの会話の選択肢の文字はそのボタンの上（選ぶと一緒に隠れる: UI_LocationTalk.CloseSelector）
		{ "UI_LocationTalk.m_SelectLabel0", "m_SelectButton0" }, { "UI_LocationTalk.m_SelectLabel1", "m_SelectButton1" },
		// ユニットの詳細のページは真ん中に寄せる部品（m_UICenterOfChild）の子
		{ "UI_UnitDetail.parameterWindow", "m_UICenterOfChild" }, { "UI_UnitDetail.skillWindow", "m_UICenterOfChild" },
		{ "UI_UnitDetail.descriptionWindow", "m_UICenterOfChild" }, { "UI_UnitDetail.recordWindow", "m_UICenterOfChild" },
		// デッキのクエストの番号・名前・クリア条件はクエスト情報の窓の中（詳細を開くと隠れる）
		{ "DeckInfo.m_QuestLabel", "m_QuestInfoWindow" }, { "DeckInfo.m_QuestTitle", "m_QuestInfoWindow" },
		{ "DeckInfo.m_QuestClearCondition", "m_QuestInfoWindow" },
		// ギルドスキルツリーのメニューの詳細（種類・効果・費用・習得ボタン）は詳細の窓の中: 閉じると隠れる（UI_GuildSkillTreeMenu.CloseDetails）
		{ "UI_GuildSkillTreeMenu.m_ParameterIcon", "m_DetailRoot" }, { "UI_GuildSkillTreeMenu.m_SkillIcon", "m_DetailRoot" },
		{ "UI_GuildSkillTreeMenu.m_TypeNameLabel", "m_DetailRoot" }, { "UI_GuildSkillTreeMenu.m_EffectNameLabel", "m_DetailRoot" },
		{ "UI_GuildSkillTreeMenu.m_EffectValueLabel", "m_DetailRoot" }, { "UI_GuildSkillTreeMenu.m_CostLabel", "m_DetailRoot" },
		{ "UI_GuildSkillTreeMenu.m_LearnButton", "m_DetailRoot" },
		// ギルド検索の欄・ボタン・一覧は検索の側（m_SearchObj）にあり、ギルドの詳細を開くと隠れる（UI_GuildSearch.ChangeInfoType）
		{ "UI_GuildSearch.m_SearchInputLabel", "m_SearchObj" }, { "UI_GuildSearch.m_SearchButton", "m_SearchObj" },
		{ "UI_GuildSearch.m_SearchOptionButton", "m_SearchObj" }, { "UI_GuildSearch.m_PanelItemList", "m_SearchObj" },
		{ "UI_GuildSearch.m_LabelNotFound", "m_SearchObj" },
		// ギルドランキング: 一覧・残り時間・累積報酬は各ページの下、報酬の一覧はそのタブのページの下、一覧の行の文字はギルド情報／
		// ギルド長（プレイヤー情報／プロフィール）の背景の下（表示切替で入れ替わる: UI_GuildRanking.ChangeRankingType, SwitchDisplayedInfo）
		{ "UI_GuildRanking.m_ContentsObj", "m_RankingObj" }, { "UI_GuildRanking.m_GuildListObj", "m_ContentsObj" },
		{ "UI_GuildRanking.m_PlayerListObj", "m_ContentsObj" }, { "UI_GuildRanking.m_RuleListObj", "m_ContentsObj" },
		{ "UI_GuildRanking.m_GuildPanelItemList", "m_GuildListObj" }, { "UI_GuildRanking.m_PLayerPanelItemList", "m_PlayerListObj" },
		{ "UI_GuildRanking.m_RulePanelItemList", "m_RuleListObj" }, { "UI_GuildRanking.m_RemainTitleLabel", "m_RemainTime" },
		{ "UI_GuildRanking.m_RemainTimeLabel", "m_RemainTime" }, { "UI_GuildRanking.m_NextTotalPointLabel", "m_NextTotalRewardObj" },
		{ "UI_GuildRanking.m_NextTotalRewardSlider", "m_NextTotalRewardObj" }, { "UI_GuildRanking.m_NextTotalRewardIconBgObj", "m_NextTotalRewardObj" },
		{ "UI_GuildRankingReward.m_RankingRewardList", "m_RankingObj" },
		{ "UI_GuildRankingReward.m_TotalRewardList", "m_TotalObj" }, { "UI_GuildRankingListItem.m_GuildLevelLabel", "m_GuildInfoBg" },
		{ "UI_GuildRankingListItem.m_MemberNumLabel", "m_GuildInfoBg" }, { "UI_GuildRankingListItem.m_BpLabel", "m_GuildInfoBg" },
		{ "UI_GuildRankingListItem.m_AcceptTypeLabel", "m_GuildInfoBg" }, { "UI_GuildRankingListItem.m_MasterNameLabel", "m_GuildMasterInfoBg" },
		{ "UI_GuildRankingListItem.m_MasterRankLabel", "m_GuildMasterInfoBg" }, { "UI_GuildRankingListItem.m_MasterCommentLabel", "m_GuildMasterInfoBg" },
		{ "UI_GuildRankingListItem.m_MasterDateLabel", "m_GuildMasterInfoBg" }, { "UI_UserGuildListItem.m_BpBg", "m_GuildInfoBg" },
		{ "UI_UserGuildListItem.m_RoleLabel", "m_GuildInfoBg" }, { "UI_UserGuildListItem.m_BpLabel", "m_BpBg" },
		{ "UI_UserGuildListItem.m_EliteBg", "m_ProfileInfoBg" }, { "UI_UserGuildListItem.m_EliteLabel", "m_EliteBg" },
		{ "UI_UserGuildListItem.m_CommentLabel", "m_ProfileInfoBg" }, { "UI_UserGuildListItem.m_DateLabel", "m_ProfileInfoBg" },
		// フレンドのメッセージ: 送る相手の一覧・並べ替えはメッセージのページ、履歴・送信ボタンは履歴のページ、その入口はトップのページの中
		// （ページを切り替えると隠れる: UI_Friend.disableAllPages）。入力の文字は一覧の全員へ送るときも使う（ExeSendMessageAll）
		{ "UI_Friend.m_TopMessageButton", "m_TopPage" }, { "UI_Friend.m_MessagePlaceFriendList", "m_MessagePage" },
		{ "UI_Friend.m_messageFriendSortButtonLabel", "m_MessagePage" }, { "UI_Friend.m_messageFriendSortButton", "m_MessagePage" },
		{ "UI_Friend.m_MessageDetailInput", "m_MessageDetailPage" }, { "UI_Friend.m_MessageDetailSendButton", "m_MessageDetailPage" },
		{ "UI_Friend.m_MessageDetailPlaceMessageList", "m_MessageDetailPage" },
		{ "UI_ShareHouse2RenovationItem.m_costText", "m_costFrame" },	// シェアハウスの内装の品の値段は値段の枠の中（持っている品では隠れる: UpdateModel）
	};
	// ボタンの UIButtonMessage がプレハブで送るメッセージ（"クラス.フィールド" -> 持ち主のメソッド）: 押すと持ち主へ届く
	static readonly Dictionary<string, string> s_Messages = new Dictionary<string, string>
	{
		{ "UI_AreaLocation.m_UISprite", "OnButton" },	// 地図のロケーションボタン（UI_AreaLocation.cs:414）
		{ "UI_AreaLocation.m_UITexture", "OnButton" },
		{ "UI_QuestListItem.m_ButtonBG", "OnButton" },	// クエスト一覧の行（UI_QuestListItem.cs:872）
		{ "UI_UserStatus.m_EmblemEditButton", "OnButton" },	// プロフィールの紋章の編集ボタン（UI_UserStatus.OnButton が名前で見分ける）
		{ "UI_UserStatus.m_EmblemNotEditButton", "OnButton" },
		{ "RoomHeaderButtonControl.m_EditChara", "OnButtonCharaChange" },	// 協力ルームの編成ボタン（RoomHeaderButtonControl がそれぞれ受ける）
		{ "RoomHeaderButtonControl.m_EditDeck", "OnButtonCardEdit" }, { "RoomHeaderButtonControl.m_Coop4OnlineButton", "OnButtonOpenOnline" },
		{ "UI_PurchaseWithResources.m_ButtonPurchase", "OnPurchase" },	// ジュークボックスの曲の購入の窓のボタン、町のBGMに設定するボタン
		{ "UI_PurchaseWithResources.m_ButtonPurchaseDisable", "OnPurchaseDisable" }, { "UI_PurchaseWithResources.m_ButotnCancel", "OnReturn" },
		{ "MusicList.m_MusicSelectButton", "OnMusicSelect" },
		{ "UI_InfinitePortal.m_DiaryButton", "OnButton" }, { "UI_SummonBattle.m_DiaryButton", "OnButton" },	// ダンジョンの日記のボタン（OnButton が名前で見分ける）
		{ "UI_ExploreMenu.m_ExploreResetButton", "OnButton" }, { "UI_ExploreResetMenu.m_ButtonOkNormal", "OnButton" },	// 探索の依頼の引き直し（名前で見分ける）
		{ "UI_ExploreResetMenu.m_ButtonOkDisable", "OnButton" },
		{ "UI_EventLocationMenu.buttons0", "OnButton" },	// エリアのオブジェクトのメニューと強化の窓のボタン（OnButton が名前で見分ける）
		{ "UI_EventObjectEnhanceDialog.m_ButtonOK", "OnButton" }, { "UI_EventObjectEnhanceDialog.m_ButtonLevelP", "OnButton" },
		{ "UI_EventObjectEnhanceDialog.m_ButtonLevelM", "OnButton" }, { "UI_EventObjectEnhanceDialog.m_ButtonBack", "OnButton" },
		{ "UI_EventObjectEnhanceDialog.m_ButtonBackArrow", "OnButton" },
	};
	// コードが名前で見分けるプレハブの中のオブジェクトの名前（"クラス.フィールド" -> 名前）: 探索の依頼の種類のボタンの雛形
	// （複製は "TopBtn(Clone)"、UI_ExploreMenu.OnButton）
	static readonly Dictionary<string, string> s_ObjectNames = new Dictionary<string, string>
	{
		{ "UI_ExploreMenu.m_TopBtnObj", "TopBtn" },
		{ "UI_ExploreMenu.m_ButtonChallenge", "Button (btn_challenge) Deck" },	// 探索の出発ボタン（UI_ExploreMenu.OnButton が名前で見分ける）
		{ "UI_SelectWeaponEnhanceDialog.m_okButton", "OK Button" }, { "UI_SelectWeaponEnhanceDialog.m_backButton", "Back Button" },	// 武器強化のボタン（OnButton が名前で見分ける）
		{ "UI_UserStatus.m_EmblemEditButton", "Button Emblem Edit" }, { "UI_UserStatus.m_EmblemNotEditButton", "Button Emblem Not Edit" },
		{ "UI_InfinitePortal.m_DiaryButton", "Button (btn_story)" }, { "UI_SummonBattle.m_DiaryButton", "Button (btn_story)" },	// ダンジョンの日記のボタン
		{ "UI_ExploreMenu.m_ExploreResetButton", "ButtonReset" }, { "UI_ExploreResetMenu.m_ButtonOkNormal", "Button OK" },	// 探索の依頼の引き直し
		{ "UI_ExploreResetMenu.m_ButtonOkDisable", "Button OK Disable" },
		{ "UI_EventLocationMenu.buttons0", "Button 1" },	// エリアのオブジェクトのメニューと強化の窓のボタン
		{ "UI_EventObjectEnhanceDialog.m_ButtonOK", "Button OK" }, { "UI_EventObjectEnhanceDialog.m_ButtonOKDisable", "Button OK Disable" },
		{ "UI_EventObjectEnhanceDialog.m_ButtonLevelP", "Button Count +" }, { "UI_EventObjectEnhanceDialog.m_ButtonLevelM", "Button Count -" },
		{ "UI_EventObjectEnhanceDialog.m_ButtonBack", "Button Back" }, { "UI_EventObjectEnhanceDialog.m_ButtonBackArrow", "Button Back Arrow" },
		// ユニットの詳細のページ（UI_UnitDetail.OnCenterOfChild が真ん中のページの名前の "Page " のあとを UI_UnitDetail.Page として読む）
		{ "UI_UnitDetail.parameterWindow", "Page Param" }, { "UI_UnitDetail.skillWindow", "Page Skill" },
		{ "UI_UnitDetail.descriptionWindow", "Page Description" }, { "UI_UnitDetail.recordWindow", "Page Record" },
		{ "UI_UnitEnhanceDetail.m_ButtonOKNormal", "Button OK Normal" },	// ソウルボードの習得ボタン（UI_UnitEnhanceDetail.OnButton が名前で見分ける）
		// EXソウルボードの枠のボード（UI_UnitEnhanceTree.OnExBoardEdit が名前で枠を見分ける）
		{ "UI_UnitEnhanceTree.m_TextureExBoards0", "Texture ExBoard UR" }, { "UI_UnitEnhanceTree.m_TextureExBoards1", "Texture ExBoard UL" },
		{ "UI_UnitEnhanceTree.m_TextureExBoards2", "Texture ExBoard DR" }, { "UI_UnitEnhanceTree.m_TextureExBoards3", "Texture ExBoard DL" },
	};
	// プレハブ（資産）を指す Object 型の参照 -> そのプレハブの名前（付くクラスは同名）: エリアのメニューは Awake が複製する
	static readonly Dictionary<string, string> s_PrefabAssets = new Dictionary<string, string>
	{
		{ "UI_Area.m_AreaMenuPreab", "UI_AreaMenu" },
		{ "UI_Friend.m_FriendListPrefab", "UI_FriendList" },	// フレンドのリストと項目、詳細のダイアログ（Instantiate の元）
		{ "UI_Friend.m_FriendListSearchPrefab", "UI_FriendList" },
		{ "UI_Friend.m_FriendDetailPrefab", "UI_FriendDetail" },
		{ "UI_FriendList.m_ItemPrefab", "UI_FriendListItem" },
		{ "UI_FriendList.m_ItemSearchPrefab", "UI_FriendListItem" },
		{ "UI_Friend.m_FriendMessageListPrefab", "UI_FriendMessageList" },	// メッセージの履歴と、その自分・相手の吹き出し
		{ "UI_FriendMessageList.m_ItemPrefab", "UI_FriendMessageListItem" }, { "UI_FriendMessageList.m_FriendItemPrefab", "UI_FriendMessageListItem" },
		{ "ShopMenuBuild.m_CategoryMenuPrefab", "UI_ShopCategory" },	// 街のショップのカテゴリメニューとリストの項目、心の進化の一覧の項目
		{ "ShopMenuLevelUp.m_CategoryMenuPrefab", "UI_ShopCategory" },
		{ "ShopTownBuildingList.listItemPrefab", "ShopLevelUpListItem" },
		{ "ShopBuildingList.listItemPrefab", "ShopBuildingListItem" },	// ショップの建てる・倉庫のリストの項目、お出かけのフレンドの項目
		{ "TravelListMenu.itemPrefab", "TravelListItem" },
		{ "ShopMenuStorage.m_StoragePrefab", "UI_TownStorage" },	// ショップの倉庫のタブ（一括で収納する建物の一覧）
		{ "TownEvolMenu.m_ItemPrefab", "TownEvolMenuItem" },
		{ "UI_PurchaseWithResources.m_ResourceItemPrefab", "UI_PurchaseWithResourcesItem" },	// 曲の購入に要る資材の項目
		{ "UI_WeaponCustomMaterialDetail.m_ListItemPrefab", "UI_WeaponCustomMaterialDetailRune" },	// 武器のカスタムの素材の項目
	};
	// プレハブが指すアート（アトラス、描画部品のマテリアル）は無いので空の代わり
	static readonly string[] s_Art = { "exAtlas", "Material" };
	// シーンが指すシェーダー（アート: 名前だけの空のもの）: キャラクターの輪郭のシェーダー（Character.SetupDefaultShader がマテリアルに
	// 入れ、複製されたキャラクター（宿屋のソウルボードのメニューのキャラ）の Start がその名前を読む）
	static readonly string[] s_Shaders = { "CharacterManager.outlineShader", "CharacterManager.outlineShaderZTest" };
	// マップチップのモデル（アート）の代わりは、キャラクターが立つ平らな地面の1マス（FieldModel.meter 四方）。
	// その面はマップチップの当たりの部分（マテリアル HIT_allhit）
	static readonly string[] s_Ground = { "mdl_bg_" };
	// 街のフィールドのモデル（アート）の代わりは、その床（当たりの部分）: レイヤー Stage の平らな箱（TownManager がタッチした
	// 地面の位置から建物を探す）
	static readonly string[] s_Floors = { "field_chips_" };
	// 建物のモデルは当たりの箱を持つ（大工が跳び乗る屋根の高さ、完成のロゴの位置）
	static readonly string[] s_Boxed = { "bld_" };
	// キャラクターのモデル（アート）の代わりは、骨格の根（Root）だけを持つ。モンスターの CharacterController は足元が原点
	static readonly string[] s_Models = { "ply_", "mns_" };
	static readonly string[] s_Standing = { "mns_" };
	// コライダーがトリガーのプレハブ
	static readonly string[] s_Triggers = { "CharacterHit", "CharacterHitCapsule", "TouchWarpBox" };
	// 配列の要素ごとに派生クラスの違う参照（"クラス.フィールド" -> 添字順のクラス）: フッターのボタンは FooterMainCategory の順
	static readonly Dictionary<string, string[]> s_Elements = new Dictionary<string, string[]>
	{
		{ "UI_FooterMenu.m_mainButtons", new[] { "UI_FooterMainButtonQuest", "UI_FooterMainButtonTown", "UI_FooterMainButtonParty",
			"UI_FooterMainButtonPortal", "UI_FooterMainButtonGacha" } },
		{ "SelectableButtonGroup.m_ButtonList", new[] { "SelectableRoomTagButton" } },	// 公開の窓のタグのボタン（OpenOnlineDialog.GetCurrentTagList）
	};
	// 装備品の一覧のプレハブの子（UI_AccessoryListBase.Awake が道の名前で探す札・ボタン・パネル）
	static readonly string[] s_AccessoryListParts = { "Anchor AccessoryName/Sprite Name BG/Label Name:UILabel",
			"Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill 1/Label Auto Skill Name:UILabel",
			"Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill 1/Sprite Auto Skill Icon:UISprite",
			"Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill 2/Label Auto Skill Name:UILabel",
			"Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill 2/Sprite Auto Skill Icon:UISprite",
			"Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill 3/Label Auto Skill Name:UILabel",
			"Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill 3/Sprite Auto Skill Icon:UISprite",
			"Anchor AccessoryName/Button Favorite:UIButton", "Anchor AccessoryName/Button UnFavorite:UIButton",
			"Anchor Bottom/Sprite Footer BG 1/Sprite Frame Count/Label Count:UILabel", "Anchor Bottom/Sprite Footer BG 1/Button PageNum/Label PageNum:UILabel",
			"Anchor Bottom/Sprite Footer BG 1/Sprite (bg_portalroom_ring)/Label Max:UILabel", "Anchor Bottom/Sprite Footer BG 1/Button Decide:UIButton",
			"Anchor Bottom/Sprite Footer BG 1/Button Decide:UISprite", "Anchor Bottom/Sprite Footer BG 1/Button Decide:BoxCollider", "Anchor Bottom/Sprite Footer BG 1/Button Decide/Sprite (bg_basecolor01):UISprite",
			"Anchor List/Sprite List BG/Panel AccessoryListItem:UIPanel", "Anchor List/Sprite List BG/Panel AccessoryListItem:UIScrollView", "Anchor List/Sprite List BG/Panel AccessoryListItem/Sprite Cursor", "Anchor Bottom/Sprite Footer BG 0/Scroll Bar:UIScrollBar",
			"Anchor List/Sprite List BG/Label No Item:UILabel", "Anchor List/Sprite List BG/Panel/cursor_right", "Anchor List/Sprite List BG/Panel/cursor_left",
			"Anchor Bottom/Button Rotation/Label Sort:UILabel", "Anchor AccessoryName/Sprite Name BG/Label Desc:UILabel",
			"Anchor AccessoryName/Sprite Name BG/Label Count:UILabel", "Anchor Sprite/Accessory Sprite:UITexture", "Anchor Gold/Sprite Money/Sprite (fl_money)/Label Money:UILabel" };

	// 装備する一覧のプレハブの子（UI_AccessoryEquipList.Awake が道の名前で探すキャラの名前・レアリティ・能力値の札）
	static readonly string[] s_AccessoryEquipListParts = new[] { "Anchor UnitName/Sprite Status/Sprite (base_name)/Label Name:UILabel", "Anchor UnitName/Sprite Status/Label LV/Label LV Value:UILabel", "Anchor UnitName/Sprite Status/Sprite Rarity 1:UISprite", "Anchor UnitName/Sprite Status/Sprite Rarity 1/Sprite Rarity 2:UISprite", "Anchor UnitName/Sprite Status/Sprite Rarity 1/Sprite Rarity 2/Sprite Rarity 3:UISprite", "Anchor UnitName/Sprite Status/Sprite Rarity 1/Sprite Rarity 2/Sprite Rarity 3/Sprite Rarity 4:UISprite", "Anchor UnitName/Sprite Status/Sprite Rarity 1/Sprite Rarity 2/Sprite Rarity 3/Sprite Rarity 4/Sprite Rarity 5:UISprite", "Anchor UnitName/Sprite Status/Sprite (elm):UISprite", "Anchor Model/ModelRoot", "Anchor UnitName/Sprite Status/Sprite Equip", "Anchor UnitParam/Sprite Status BG/Scaler/Status Hp/Sprite (pl_commonbg)/Label Hp Chara Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Hp/Sprite (pl_commonbg)/Label Hp Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Sp/Sprite (pl_commonbg)/Label Sp Chara Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Sp/Sprite (pl_commonbg)/Label Sp Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Atk/Sprite (pl_commonbg)/Label Atk Chara Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Atk/Sprite (pl_commonbg)/Label Atk Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Def/Sprite (pl_commonbg)/Label Def Chara Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Def/Sprite (pl_commonbg)/Label Def Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Hit/Sprite (pl_commonbg)/Label Hit Chara Value:UILabel", "Anchor UnitParam/Sprite Status BG/Scaler/Status Hit/Sprite (pl_commonbg)/Label Hit Value:UILabel" };

	// 名前で探される子（アートの一部、空の位置）: ポータルのルームの背景は4人の立ち位置とカメラの位置（RoomBackgroundView.ParseLocatorList）
	static readonly Dictionary<string, string[]> s_Children = new Dictionary<string, string[]>
	{
		{ "OutGame_Portal_Room_Prefab_bg_portalroom", new[] { "location1", "location2", "location3", "location4",
			"camera location1", "camera location2", "camera location3", "camera location4" } },
		{ "OutGame_CharacterGacha_Prefabs_CharacterGacha_Cut03", new[] { "light_back_star02", "light_back_star03", "light_back_star04" } },
		{ "OutGame_CharacterGacha_Prefabs_logo_rarity", new[] { "star_01", "star_02", "star_03", "star_04", "star_05", "rainbow_lune",
			"rainbow_highlune", "raobow_starlune", "new", "get" } },	// ガチャのレアリティの演出（UI_Gacha.SetupEffectRarity が名前で探す）
		// ロケーションの景色（アセットバンドル Location/Prefab/<iconName>）は自分の背景カメラを持つ: ロケーションの絵はその描く先（UI_Area.SetLocationBGTexture）
		{ "Location_Prefab_board", new[] { "BGCamera:Camera" } }, { "Location_Prefab_tower", new[] { "BGCamera:Camera" } },
		{ "logo_missioncomplete_island", new[] { "logo_missioncomplete_island/base/posision" } },	// エリアクリアのロゴ（UI_AreaClear.OpenImp が報酬の置き場を名前で探す）
		{ "UI_UnitListItem", new[] { "Root/Sprite elm:UISprite" } },	// 無限ダンジョンのデッキは属性の背景を名前で探す（UI_InfiniteDeckListItem）
		{ "UI_AccessoriesEquipList", s_AccessoryListParts.Concat(s_AccessoryEquipListParts).ToArray() }, { "UI_AccessoryEditListStorage", s_AccessoryListParts },
		{ "UI_AccessoryCustomListStorage", s_AccessoryListParts },
		// ソウルボードの宝石（アセットバンドル SoulBoard/Prefabs）は光る石の部分を名前で探す（GuildSoulBoardGem.Start が色を付ける）
		{ "SoulBoard_Prefabs_AtkGem_v2", new[] { "lunerare:MeshRenderer" } }, { "SoulBoard_Prefabs_HitGem_v2", new[] { "lunerare:MeshRenderer" } },
		{ "SoulBoard_Prefabs_AgiGem_v2", new[] { "lunerare:MeshRenderer" } }, { "SoulBoard_Prefabs_SPGem_v2", new[] { "lunerare:MeshRenderer" } },
		{ "SoulBoard_Prefabs_HPGem_v2", new[] { "lunerare:MeshRenderer" } }, { "SoulBoard_Prefabs_DefGem_v2", new[] { "lunerare:MeshRenderer" } },
		{ "SoulBoard_Prefabs_SkillGem_v2", new[] { "lunerare:MeshRenderer" } },
		// ぷにコン: 溜めで出るスキルのアイコンは、指を離したところのコライダーの名前で見分ける（UserController.ControlInvokeSkill: UICamera.lastHit）
		{ "VirtualJoyStick", new[] { "Skill1:BoxCollider", "Skill2:BoxCollider", "Skill3:BoxCollider", "Skill4:BoxCollider" } },
	};

	// 根のコライダーが押されるプレハブ: その UIButtonMessage が押す・離す・クリックを持ち主へ送る（UI_UnitListItem の OnDragOut は根が受ける。
	// クリックの OnButton は押したときの OnPressButton のあとで m_OnClick を呼ぶ: デッキ・宿屋・ヘルパーのユニットの詳細）
	static readonly Dictionary<string, string[]> s_RootMessages = new Dictionary<string, string[]>
	{
		{ "UI_UnitListItem", new[] { "OnPressButton", "OnReleaseButton", "OnButton" } },
		{ "UI_UnitListItemM", new[] { "OnPressButton", "OnReleaseButton", "OnButton" } },	// パーティの枠の項目も（下へ払うと枠から外れる: UI_UnitSelectList.OnDragOut）
		{ "UI_UnitListItemMM", new[] { "OnPressButton", "OnReleaseButton", "OnButton" } },
		{ "UI_EventBoardQuestListUpdateButton", new[] { "OnButton" } },	// イベントボードの更新ボタン: 押すとエリアの OnButton へ（送り先はエリアが入れる）
		{ "OutGame_SeriesEvent_EntryButton_series", new[] { "OnButton" } },	// シリーズイベントの入口ボタン（UI_SeriesEventButton.OnButton）
	};
	// 横に並ぶリストの要素（"クラス.フィールド" -> 名前の頭、空ならそのまま）: パーティの4枠は上に横並び、空きの印は枠に重なり
	// ドロップを受ける（UI_UnitSelectList.OnDropItem が Empty0.. の名前で見分ける）
	static readonly Dictionary<string, string> s_Rows = new Dictionary<string, string>
	{
		{ "UI_UnitSelectList.m_SlotUnits", "" }, { "UI_UnitSelectList.m_SelectEmptyItems", "Empty" },
	};

	// 参照が置かれる子の子（"クラス.フィールド" -> 持ち主の下の道、無ければ作る）: コードが親の親を隠すもの
	//（ガチャの結果のスキルの欄は、スキルの無いカードでは枠ごと隠れる）
	static readonly Dictionary<string, string> s_Under = new Dictionary<string, string>
	{
		{ "CharaInfo.attackSkill", "attackSkillBox/window" },
		{ "UI_WeaponStatus.elementLangSprite", "elementFrame" },	// 武器強化の属性の文字は枠の中（属性の無い武器では枠ごと消す: UI_SelectWeaponEnhanceDialog.SetWeaponStatusUI）
		{ "UI_ShareHouseMissionMsgItem.m_EmotionSprite", "Emotion" },	// 会話の吹き出しの表情はその枠の中（文字の吹き出しでは枠ごと隠す: UI_ShareHouseMissionMsgItem.SetupMessage）
		{ "CoopInfo.m_QuestInfoWindow", "QuestInfo" },	// 塔のルームのクエスト情報はルームのクエスト情報の QuestInfo の中に出す（UI_Area_CoopInfo.cs:262-272）
		{ "DeckInfo.m_LocationNameLabel", "LocationNamePanel" },	// デッキのロケーション名は自分のパネルの中（モンスターのモデルを出すとパネルごと隠す: DeckInfo.SetActiveLocationName）
	};

	// プレハブが持つ数の値（"クラス.フィールド" -> 値）: ジュークボックスのアルバムの並びは5枚、中央の1枚（位置の差が
	// m_DispPosLarge の m_CenteringDig 倍まで）が押せる（AlbumList.UpdateItemConditions）
	static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>
	{
		{ "AlbumList.m_ItemNumMax", 5 }, { "AlbumList.m_DispPosLarge", 200f }, { "AlbumList.m_CenteringDig", 0.5f },
		{ "UI_EventLocationMenu.decidePrefabPath", new List<string> { "Area/2/UI_UseItemEnhanceDialog" } },	// エリアのオブジェクトのメニューのボタン1が開く強化の窓
	};

	// プレハブの中で横に並ぶ部品どうしの参照（"クラス.フィールド" -> 持ち主のフィールドの道）: 先に作った部品が指す同じ部品
	// （ジュークボックスのアルバムの並び・曲の並び・購入の窓は互いを指す）
	static readonly Dictionary<string, string> s_Shared = new Dictionary<string, string>
	{
		{ "UI_JukeBox.m_MusicList", "m_AlbumList.m_MusicList" }, { "UI_JukeBox.m_PurchaseUI", "m_MusicList.m_PurchaseUI" },
	};

	// 抽象型で参照される部品の、プレハブが持つ具体的な型
	static readonly Dictionary<string, string> s_Concrete = new Dictionary<string, string>
	{
		{ "UITweener", "TweenAlpha" },
		// ソウルボードのメニューの窓（UI_UnitEnhanceTreeMenu.MenuType の順: ChangeDispMenu がその番号で引く）
		{ "UI_UnitEnhanceTreeMenu.menus0", "UI_UnitEnhanceTreeMenuParameterWindow" }, { "UI_UnitEnhanceTreeMenu.menus1", "UI_UnitEnhanceTreeMenuStatusBlockWindow" },
		{ "UI_UnitEnhanceTreeMenu.menus2", "UI_UnitEnhanceTreeMenuSkillWindow" }, { "UI_UnitEnhanceTreeMenu.menus3", "UI_UnitEnhanceTreeMenuExBoardWindow" },
		{ "UI_UnitEnhanceTreeMenu.menus4", "UI_UnitEnhanceTreeMenuExBoardSkillWindow" },
	};

	/// <summary>
	/// Loaded by Install; every type name in the tables is resolved against this assembly first.
	/// </summary>
	static Assembly s_Game;
	static string s_AppHost, s_ImgHost;	// 無ければ（テスト）NetworkManager のホストはシーンのまま空: 通信は外へ出ずに失敗する
	/// <summary>
	/// Each component added to a scene root is recorded here, and entries are never removed;
	/// StartCommon and the end-of-run summary read it and skip entries that compare equal to null.
	/// </summary>
	static readonly List<Component> s_Made = new List<Component>();

	static int Main(string[] args)
	{
		// A Unity player runs until the app quits; this one runs a fixed number of frames (600
		// unless a number is given), then the redirected steps, then returns.
		int frames = 600;
		s_AppHost = "http://127.0.0.1:8080/";
		bool server = false;
		foreach (string a in args)
		{
			if (a == "--server") server = true;
			else if (a.StartsWith("--host=")) s_AppHost = a.Substring(7);
			else if (a.StartsWith("--img-host=")) s_ImgHost = a.Substring(11);
			else if (a.StartsWith("--data=")) Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", System.IO.Path.GetFullPath(a.Substring(7)));	// 端末の保存先（2台並べるとき）
			else if (!int.TryParse(a, out frames)) { Console.Error.WriteLine("usage: UnityPlayer [frames] [--host=URL] [--img-host=URL] [--data=DIR] [--server]"); return 2; }
		}
		if (!s_AppHost.EndsWith("/")) s_AppHost += "/";	// 末尾は/
		// In Unity these hosts would be the scene's saved NetworkManager values; here they come
		// from the command line, and the image host defaults to the API host.
		s_ImgHost = s_ImgHost ?? s_AppHost;
		if (!s_ImgHost.EndsWith("/")) s_ImgHost += "/";
		using GameServer gameServer = server ? new GameServer(s_AppHost) : null;	// ゲームのサーバーの代わり（このマシンの --host で待つ）
		gameServer?.Start();

		Install();

		// 起動シーン: BootSceneChecker.m_StartScene（無ければ Register）
		string first = "Register";
		// A Unity player starts from the first scene in its build settings; no such list exists
		// here, so the static field is read by reflection with GetValue(null).
		FieldInfo start = Find("BootSceneChecker")?.GetField("m_StartScene", BindingFlags.Public | BindingFlags.Static);
		if (start != null) first = start.GetValue(null).ToString();
		Log("boot: scene '" + first + "', " + frames + " frames, API host " + s_AppHost + ", asset host " + s_ImgHost);
		Application.LoadLevel(first);
		// 端末と同じく1フレームは実時間で frameTime（通信などの裏の処理が進む）
		Frames(frames, null);
		// 画面に出ている文字（開いている画面・ダイアログ）、そのあとプレイヤーの操作（標準入力がリダイレクトされているとき、1行に1つ）
		PrintScreen();
		if (Console.IsInputRedirected) RunSteps(Console.In);
		List<string> up = s_Made.Where(c => c != null).Select(c => c.GetType().Name).Distinct().ToList();
		Log("end at " + Time.time.ToString("F1") + " s: scene '" + Application.loadedLevelName + "'; up: " + string.Join(", ", up));
		return 0;
	}

	// シーンとプレハブの組み立てをエンジンへ差し込む
	static void Install()
	{
		s_Game = Assembly.Load("Assembly-CSharp");
		// Unity reports the device's real resolution; here the screen is fixed at 720×1280
		// portrait, which the UI camera's orthographic size and the pixel coordinates of touch
		// steps depend on.
		Screen.width = 720;
		Screen.height = 1280;
		// Scene loads and Resources loads are routed to LoadScene and BuildPrefab, which assemble
		// objects from the tables above instead of reading saved scene and prefab data as a Unity
		// player does.
		Application.sceneLoader = LoadScene;
		Resources.prefabBuilder = BuildPrefab;
		Resources.dataFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");	// ビルドの Resources の資産（ヘルパーの AI）
		// Resources.Load is called without a type for these paths, and Unity would know each
		// asset's type from the asset itself, so each path or folder is registered with a type. A
		// name the game assembly lacks is looked up in the engine's assembly.
		foreach (string path in s_TextAssets) Resources.assetTypes[path] = typeof(TextAsset);
		foreach (var (path, type) in s_Assets) Resources.assetTypes[path] = s_Game.GetType(type) ?? typeof(Component).Assembly.GetType(type);
	}

	/// <summary>テストの入口: 組み立てを差し込み、Common の常駐マネージャ（1つ目のルート）を今組む。API サーバーは host（無ければ置かない）、
	/// サーバーへの登録確認（RegisterManager）は組まない: 画面はゲームと同じく SceneManager.ChangeOutGame で開く。戻り値はそのルート</summary>
	internal static GameObject StartCommon(string host = null)
	{
		// With no host, s_AppHost stays null, so LoadScene skips SetHosts and NetworkManager keeps
		// the hosts its scene fields give it.
		s_AppHost = s_ImgHost = host;
		Install();
		LoadScene("Common", true, 1);
		return s_Made.Last(c => c != null && c.GetType().Name == "SceneManager").gameObject;
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	static void Log(string text) { Console.WriteLine("[player] " + text); }

	static readonly Dictionary<string, Type> s_Found = new Dictionary<string, Type>();	// 名前から引いた型（引くたびに全部の型を並べない）
	static Type Find(string name)
	{
		// Unity binds scripts to objects by saved script references, not by name; here each type
		// is found by its short name once and cached, a null result included, so a missing name is
		// searched only once.
		if (!s_Found.TryGetValue(name, out Type found)) s_Found[name] = found = FindType(name);
		return found;
	}
	static Type FindType(string name)
	{
		// Lookup order: the full name in the game assembly, then a MonoBehaviour there with that
		// short name, then UnityEngine.<name>, then each referenced assembly not named System*.
		// Abstract or non-Component results give null.
		Type t = s_Game.GetType(name);
		if (t == null)
		{
			Type[] all;
			// When some types fail to load, the exception's Types array holds null for them, hence
			// the null check below.
			try { all = s_Game.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
			t = all.FirstOrDefault(x => x != null && x.Name == name && typeof(MonoBehaviour).IsAssignableFrom(x));
		}
		if (t == null) t = typeof(Component).Assembly.GetType("UnityEngine." + name);	// エンジンの部品（Camera など）
		foreach (AssemblyName an in s_Game.GetReferencedAssemblies())	// 外のライブラリの部品（NGUI の UIRoot など）
			if (t == null && !an.Name.StartsWith("System")) t = Assembly.Load(an).GetType(name);
		return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
	}

	// シーンを組む: ルートごとに非アクティブで部品を付け、シーンの持つ参照を埋めてからアクティブにする（Awake は値が入ってから）
	static void LoadScene(string scene, bool additive)
	{
		// タイトルへ戻る（Register の読み直し、UI_Menu の Title）: 常駐の SceneManager があると Splash は Common を読まないので、
		// Common の常駐しないルート（登録確認の RegisterManager）は Register と一緒に組む
		bool again = scene == "Register" && s_Made.Any(c => c != null && c.GetType().Name == "SceneManager");
		LoadScene(scene, additive, int.MaxValue);
		if (again) LoadScene("Common", true, int.MaxValue, 1);
	}
	static void LoadScene(string scene, bool additive, int rootCount, int firstRoot = 0)
	{
		// A scene missing from s_Scenes loads as nothing, with a log line; Unity instead refuses
		// to load a scene that is not in the build.
		if (!s_Scenes.TryGetValue(scene, out string[][] roots)) { Log("scene '" + scene + "': not in the table, empty"); return; }
		List<string> made = new List<string>(), missing = new List<string>();
		// A Unity scene stores its whole object tree; here each row yields one root named after
		// its first entry, and Skip/Take pick rows: StartCommon builds only Common's first row, a
		// Register reload only its second.
		foreach (string[] names in roots.Skip(firstRoot).Take(rootCount))
		{
			GameObject root = new GameObject(names[0]);
			root.SetActive(false);
			foreach (string path in names)
			{
				int slash = path.LastIndexOf('/');
				string name = path.Substring(slash + 1);
				GameObject go = root;
				// An entry "child/Type" puts Type on a new child named child; every other entry
				// goes on the root.
				if (slash > 0) (go = new GameObject(path.Substring(0, slash))).transform.parent = root.transform;
				Type t = Find(name);
				if (t == null) { missing.Add(name); continue; }
				Component c;
				try { c = go.AddComponent(t); }
				catch (Exception e) { Log(name + ": " + (e.InnerException ?? e).Message); continue; }
				s_Made.Add(c);
				made.Add(name);
				FillReferences(c);
				// Overwritten before the root is activated, so NetworkManager's Awake already sees
				// these hosts.
				if (name == "NetworkManager" && s_AppHost != null) SetHosts(c);
			}
			// A Unity player never keeps objects across loads on its own; here the player itself
			// marks the roots in s_KeptRoots, before activation.
			if (s_KeptRoots.Contains(names[0])) UnityEngine.Object.DontDestroyOnLoad(root);
			root.SetActive(true);
		}
		Log("scene '" + scene + "'" + (additive ? " (additive)" : "") + ": up " + (made.Count > 0 ? string.Join(", ", made) : "nothing")
			+ (missing.Count > 0 ? "; not in the build: " + string.Join(", ", missing) : ""));
	}

	// プレハブの読み込み: 空の代わりに、プレハブの持つクラスを付けて参照を埋める（Awake は Instantiate されてから）
	static void BuildPrefab(GameObject prefab)
	{
		// Unity fills a prefab from its stored hierarchy; here the prefab arrives empty and gets,
		// in this order, named children, root button messages, flat meshes and colliders in place
		// of art, then the components from s_Prefabs (or the one named like the prefab) plus
		// s_PrefabParts.
		if (s_Children.TryGetValue(prefab.name, out string[] children))
			foreach (string child in children)	// "子/孫:部品" は孫まで作り、部品を付ける
			{
				string[] named = child.Split(':');
				Transform at = prefab.transform;
				foreach (string part in named[0].Split('/'))
				{
					Transform found = at.Find(part);
					if (found == null) (found = new GameObject(part).transform).SetParent(at, false);
					at = found;
				}
				// Each path step reuses an existing child of that name, so two entries sharing a
				// parent share one object; the text after ':' is the component added to the last
				// step.
				if (named.Length > 1 && Find(named[1]) is Type kind) at.gameObject.AddComponent(kind);
			}
		if (s_RootMessages.TryGetValue(prefab.name, out string[] sends))
		{
			prefab.AddComponent<BoxCollider>();
			foreach (string send in sends)
			{
				UIButtonMessage m = prefab.AddComponent<UIButtonMessage>();
				m.target = prefab;
				m.functionName = send;
				FieldInfo trigger = typeof(UIButtonMessage).GetField("trigger", BindingFlags.Instance | BindingFlags.NonPublic);
				// The trigger field is not public in NGUI's UIButtonMessage, so it is set by
				// reflection: a message name with "Press" fires on OnPress, with "Release" on
				// OnRelease, any other on OnClick.
				trigger.SetValue(m, Enum.Parse(trigger.FieldType, send.Contains("Press") ? "OnPress" : send.Contains("Release") ? "OnRelease" : "OnClick"));
			}
		}
		if (s_Ground.Any(g => prefab.name.Contains(g)))
		{
			// A flat 2×2 quad (corners at ±1 in x and z, y = 0) replaces the map chip model.
			Mesh ground = new Mesh { vertices = new[] { new Vector3(-1, 0, -1), new Vector3(-1, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, -1) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
			prefab.AddComponent<MeshFilter>().sharedMesh = ground;
			prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "HIT_allhit" };
		}
		if (s_Floors.Any(g => prefab.name.Contains(g)))
		{
			// A 200×0×200 box collider on layer Stage replaces the town field model.
			prefab.AddComponent<BoxCollider>().size = new Vector3(200, 0, 200);
			prefab.layer = LayerMask.NameToLayer("Stage");
		}
		if (s_Boxed.Any(g => prefab.name.Contains(g))) prefab.AddComponent<BoxCollider>();
		if (s_Models.Any(g => prefab.name.Contains(g)))	// キャラのモデル: 骨の根とアニメーション（ガチャの演出はモデルのものにクリップを足す）
		{
			new GameObject("Root").transform.parent = prefab.transform;
			prefab.AddComponent<Animation>();
		}
		// With Unity's default controller height of 2, a centre one unit up puts the capsule's
		// bottom at the model's origin.
		if (s_Standing.Any(g => prefab.name.Contains(g))) prefab.AddComponent<CharacterController>().center = Vector3.up;
		if (!s_Prefabs.TryGetValue(prefab.name, out string[] names)) names = new[] { prefab.name };
		if (s_PrefabParts.TryGetValue(prefab.name, out string[] parts)) names = names.Concat(parts).ToArray();
		foreach (string path in names)
		{
			int slash = path.LastIndexOf('/');
			Type t = Find(path.Substring(slash + 1));
			// For a prefab not in s_Prefabs, a path-less name is used only if it names a game
			// class; a prefab named UISprite, for example, gets no UISprite unless a table row
			// lists one.
			if (t == null || (!s_Prefabs.ContainsKey(prefab.name) && slash < 0 && t.Assembly != s_Game)) continue;
			GameObject go = prefab;
			if (slash > 0)
				foreach (string part in path.Substring(0, slash).Split('/'))	// 子の子も名前で: 無ければ作る
				{
					Transform child = go.transform.Find(part);
					if (child == null) (child = new GameObject(part).transform).parent = go.transform;
					go = child.gameObject;
				}
			// BuildPrefab can be re-entered while references are filled (a field pointing at
			// another prefab loads it through Resources.Load), so the outer depth is saved and
			// restored in finally.
			int outer = s_Nesting;	// 別のプレハブを組む途中（そのプレハブを指す参照）からも呼ばれる
			s_Nesting = 1;
			try
			{
				Component c = go.AddComponent(t);
				// Unity keeps the material stored in the prefab; here every renderer added this
				// way gets a blank Diffuse material.
				if (c is Renderer r) r.sharedMaterial = (Material)Art(typeof(Material));
				// Unity takes isTrigger from the prefab; here it is true only for the prefab names
				// in s_Triggers.
				if (c is Collider col) col.isTrigger = s_Triggers.Contains(prefab.name);
				FillReferences(c);
			}
			catch (Exception e) { Log("prefab " + prefab.name + ": " + (e.InnerException ?? e).Message); }
			finally { s_Nesting = outer; }
		}
	}

	// シーンに置かれたときの参照（空の GameObject / 部品）を子オブジェクトで用意する。
	// エンジンの読み込みと同じく、シリアライズされるクラスのフィールドは中身ごと、リストは空（表の要素数）で作る
	static void FillReferences(Component owner) { FillFields(owner, owner.GetType(), owner, 0); }

	/// <summary>
	/// Walks the type and its bases up to MonoBehaviour, so base-class fields are filled too, each
	/// under its declaring class's name for table keys; one field's failure is logged and the
	/// others still get filled.
	/// </summary>
	static void FillFields(Component owner, Type type, object target, int depth)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true);
				if (!serialized || f.IsInitOnly) continue;
				try { Fill(owner, t, target, f, depth); }
				catch (Exception e) { Log(owner.GetType().Name + "." + f.Name + ": " + (e.InnerException ?? e).Message); }
			}
	}

	static int s_Nesting;	// 0: シーン、1～: プレハブの中の参照の深さ

	static bool IsReference(Type ft)
	{
		// Checked on every base type's name, so a field typed as StageObject or any subclass of it
		// stays null, as an unset reference does in Unity.
		for (Type t = ft; t != null; t = t.BaseType) if (s_SetAtRunTime.Contains(t.Name)) return false;
		return !ft.IsAbstract && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft));
	}

	/// <summary>
	/// Unity leaves an unassigned reference null; here each one gets a new child GameObject of the
	/// owner, named after the field (or by s_ObjectNames) and carrying the field's type, then the
	/// table-driven setup: hidden, moved under another field's object or a made path, a button
	/// child, extra components, button messages, tween callbacks.
	/// </summary>
	static object NewReference(Component owner, string key, string name, Type ft, object holder = null)
	{
		// 部品が自分と同じ型を指す参照（中のクラスの m_Owner など）はその部品自身
		if (ft.IsInstanceOfType(owner)) return owner;
		// List elements come with keys such as "UI_UnitEnhanceTreeMenu.menus0", so each position
		// of an abstract-typed list can get its own concrete class from s_Concrete.
		if (ft.IsAbstract && s_Concrete.TryGetValue(key, out string concrete)) ft = Find(concrete);	// 抽象型のリストの要素: その位置の具体的な部品
		// Returns the component already on the object another field points to: m_YearSelector
		// gives the UI_NumSelector that s_With put on m_LabelYear's object, but only if
		// m_LabelYear is already set; otherwise a new child is made.
		if (s_OnFieldOf.TryGetValue(key, out string of) && owner.GetType().GetField(of, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(owner) is Component on && on.GetComponent(ft) is Component same) return same;
		// プレハブの中の部品から上の部品への参照（持ち主など）は、新しく作らずその部品を指す
		if (s_Nesting > 1 && ft.Assembly == s_Game)
			for (Transform up = owner.transform; up != null; up = up.parent)
				if (up.GetComponent(ft) is Component above) return above;
		GameObject child = new GameObject(s_ObjectNames.TryGetValue(key, out string named) ? named : name);
		child.transform.parent = owner.transform;
		// The target field is looked up first on the holder (a nested serializable class), then on
		// the owner; if neither is set yet the child stays under the owner. For
		// CoopInfo.decideButton, CoopInfo has no m_PlaceCoop, so the owner's is used when the
		// owner declares it.
		if (s_UnderField.TryGetValue(key, out string field) && ((holder ?? owner).GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(holder ?? owner)
			?? owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(owner)) is object held	// 中のクラスに無ければ持ち主の参照
			&& (held as GameObject ?? (held as Component)?.gameObject) is GameObject place)
			child.transform.parent = place.transform;
		// Unity would take the active flag from the prefab; these objects start inactive until the
		// game shows them.
		if (s_Inactive.Contains(key)) child.SetActive(false);
		if (s_Buttons.TryGetValue(key, out string button))
		{
			GameObject pressed = new GameObject(button);
			pressed.transform.parent = child.transform;
			pressed.AddComponent<BoxCollider>();
			UIButtonMessage send = pressed.AddComponent<UIButtonMessage>();
			send.target = owner.gameObject;
			send.functionName = "OnButton";
		}
		if (s_Under.TryGetValue(key, out string under))
			foreach (string step in under.Split('/'))
			{
				// Each step is reused if present, else made under the current parent: for
				// CharaInfo.attackSkill the chain is owner/attackSkillBox/window/attackSkill, so
				// hiding attackSkillBox hides the field's object too.
				Transform box = child.transform.parent.Find(step);
				if (box == null) (box = new GameObject(step).transform).parent = child.transform.parent;
				child.transform.parent = box;
			}
		object made = ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft);
		if (made is UISprite sprite) sprite.atlas = Resources.Load<UIAtlas>("Atlas");	// プレハブのスプライトは絵のアトラスを持つ（絵は無いので空の仮のもの）
		if ((made as Component)?.GetComponent<Renderer>() is Renderer renderer) renderer.sharedMaterial = (Material)Art(typeof(Material));	// プレハブのレンダラーは自分のマテリアルを持つ（部品が求めて付いたものも: StatusGraph）
		if (s_With.TryGetValue(key, out string[] with) || s_With.TryGetValue(name, out with) || s_With.TryGetValue(ft.Name, out with))
			foreach (string w in with)
			{
				Type wt = Find(w);
				if (wt == null) continue;
				Component extra = child.AddComponent(wt);
				// orthographicSize is half the view height in world units: 1280 / 2 = 640, so one
				// world unit maps to one screen pixel.
				if (extra is Camera eye && made is UICamera)	// NGUI の UI カメラは正射影: UI の画素をそのまま映す
				{
					eye.orthographic = true;
					eye.orthographicSize = Screen.height / 2f;
				}
				if (extra is Renderer r) r.sharedMaterial = (Material)Art(typeof(Material));
				if (extra is Animation moving && s_Clipped.Contains(key)) moving.clip = new AnimationClip { name = name };
				// 一緒に付く部品の参照は、同じオブジェクトの部品を指す（UIWidgetAnimationHelper の m_targetWidget など）
				foreach (FieldInfo pf in wt.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
					if (typeof(Component).IsAssignableFrom(pf.FieldType) && pf.GetValue(extra) == null && child.GetComponent(pf.FieldType) is Component own)
						pf.SetValue(extra, own);
				// From scene level (depth 0) the depth becomes 2, so inside that fill NewReference
				// treats the object as nested and looks for an existing component above before
				// making one; the cap of 4 stops runaway recursion.
				if (wt.Assembly == s_Game && s_Nesting < 4)	// ゲームの部品ならその参照も埋める（プレハブの外で作る参照の部品も）
				{
					int outer = s_Nesting;
					s_Nesting = Math.Max(1, outer) + 1;
					try { FillReferences(extra); } finally { s_Nesting = outer; }
				}
			}
		if (s_Messages.TryGetValue(key, out string message))
		{
			UIButtonMessage send = child.AddComponent<UIButtonMessage>();
			send.target = owner.gameObject;
			send.functionName = message;
		}
		// Tweens are matched to method names by position: for m_AnchorObject the first TweenScale
		// calls OnOpenComplete and the second OnCloseComplete, each only if the owner has a
		// parameterless method of that name.
		if (s_Finished.TryGetValue(name, out string[] calls))
		{
			UITweener[] tweens = child.GetComponents<UITweener>();
			for (int i = 0; i < tweens.Length; i++)
			{
				tweens[i].enabled = false;
				if (i < calls.Length && owner.GetType().GetMethod(calls[i], Type.EmptyTypes) != null)
					tweens[i].onFinished.Add(new EventDelegate((MonoBehaviour)owner, calls[i]));
			}
		}
		// プレハブの中では、参照先もゲームの部品ならその参照も同じく埋める（プレハブの中の部品は互いに繋がっている）。アートは空の代わり
		foreach (FieldInfo f in ft.GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (s_Art.Contains(f.FieldType.Name) && made is Component c && f.GetValue(c) == null) f.SetValue(c, Art(f.FieldType));
		// Only inside prefabs (depth 1 to 5) and only for game components are the new reference's
		// own fields filled; a reference made directly for a scene root keeps its fields as
		// constructed.
		if (made is Component part && ft.Assembly == s_Game && s_Nesting > 0 && s_Nesting < 6)
		{
			s_Nesting++;
			try { FillReferences(part); } finally { s_Nesting--; }
		}
		return made;
	}

	// 持ち主のフィールドの道（"a.b"）の先の部品
	static object Shared(Component owner, string path)
	{
		// Walks a dotted path of fields such as "m_AlbumList.m_MusicList"; a missing field or null
		// value at any step makes the result null.
		object at = owner;
		foreach (string step in path.Split('.'))
			at = at?.GetType().GetField(step, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(at);
		return at;
	}

	/// <summary>
	/// Unity would load the real asset; here a material gets the Diffuse shader, and any other art
	/// type is a fresh, empty ScriptableObject.
	/// </summary>
	static object Art(Type t) { return t == typeof(Material) ? new Material(Shader.Find("Diffuse")) : ScriptableObject.CreateInstance(t); }

	static void Fill(Component owner, Type declaring, object target, FieldInfo f, int depth)
	{
		Type ft = f.FieldType;
		if (ft.IsAbstract && s_Concrete.TryGetValue(ft.Name, out string concrete)) ft = Find(concrete);	// プレハブが持つ具体的な部品
		if (ft.IsArray && ft.GetElementType().IsArray) return;	// 配列の配列は保存されない: そのまま（空ならゲームが読んで作る）
		object v = f.GetValue(target);
		// A value from s_Values replaces whatever the field holds, even a value set in its
		// initializer.
		if (s_Values.TryGetValue(declaring.Name + "." + f.Name, out object value)) { f.SetValue(target, value); return; }
		if (v == null && s_Shared.TryGetValue(declaring.Name + "." + f.Name, out string path) && Shared(owner, path) is Component shared)
		{
			shared.transform.parent = owner.transform;	// 横並びの部品: 先に作った部品の下から持ち主の下へ
			f.SetValue(target, ft == typeof(GameObject) ? shared.gameObject : shared);
			return;
		}
		// The asset is built on the spot by BuildPrefab, through Resources.Load, before this
		// field's fill returns.
		if (v == null && s_PrefabAssets.TryGetValue(declaring.Name + "." + f.Name, out string asset)) f.SetValue(target, Resources.Load(asset));
		else if (IsReference(ft))
		{
			// A live object already in the field is kept, and a field listed in s_SetAtRunTime is
			// left as it is.
			if (!(v is UnityEngine.Object o && o != null) && !s_SetAtRunTime.Contains(declaring.Name + "." + f.Name)) f.SetValue(target, NewReference(owner, declaring.Name + "." + f.Name, f.Name, ft, target));
			if (f.GetValue(target) is Animation clipped && s_Clips.TryGetValue(declaring.Name + "." + f.Name, out string[] clips))
				foreach (string c in clips) clipped.AddClip(new AnimationClip { name = c, wrapMode = c.EndsWith("_loop") ? WrapMode.Loop : WrapMode.Once }, c);
		}
		else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && (v == null || s_ListSizes.ContainsKey(declaring.Name + "." + f.Name)))
		{
			Type et = ft.GetGenericArguments()[0];
			System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(ft);
			// The owner's runtime class is checked before the declaring class, so a subclass can
			// have its own count: UI_FooterMainButtonGacha gets 6 sub-buttons where other
			// UI_FooterMainButton owners get 1.
			if (IsReference(et) && (s_ListSizes.TryGetValue(owner.GetType().Name + "." + f.Name, out string sizeEnum) || s_ListSizes.TryGetValue(declaring.Name + "." + f.Name, out sizeEnum)))
			{
				// A number is used as is; otherwise the name is an enum (nested types written with
				// '+') and its Max member's value is the count.
				int n = int.TryParse(sizeEnum, out int count) ? count : (int)Enum.Parse(s_Game.GetType(sizeEnum), "Max");
				for (int i = 0; i < n; i++) list.Add(NewReference(owner, declaring.Name + "." + f.Name + i, f.Name + i, et));
				if (s_ListIndices.TryGetValue(owner.GetType().Name + "." + f.Name, out string indexField))
					for (int i = 0; i < n; i++) et.GetField(indexField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(list[i], i);
				if (s_Rows.TryGetValue(declaring.Name + "." + f.Name, out string row))
					for (int i = 0; i < n; i++)
					{
						GameObject slot = (GameObject)list[i];
						// Slots are spread 135 px apart around x = 0 at y = 300 (for 4 slots, x =
						// -202.5, -67.5, 67.5 and 202.5), a layout made here, not read from a
						// prefab; the cast needs GameObject elements.
						slot.transform.localPosition = new Vector3((i - (n - 1) / 2f) * 135f, 300f, 0f);
						// With a prefix the slots become Empty0, Empty1, … and get box colliders,
						// so drops can hit them.
						if (row.Length > 0) { slot.name = row + i; slot.AddComponent<BoxCollider>(); }
					}
				if (s_ListParents.TryGetValue(declaring.Name + "." + f.Name, out string parent) && declaring.GetField(parent, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(target) is GameObject under)
					foreach (Component c in list) c.transform.parent = under.transform;
			}
			else if (et == typeof(Texture2D) && s_ListSizes.TryGetValue(declaring.Name + "." + f.Name, out string pictures))
				for (int i = 0; i < int.Parse(pictures); i++) list.Add(new Texture2D(4, 4));	// 絵のリストは、その数だけ空の絵
			else if (depth < 2 && et.IsClass && et.IsSerializable && et.Assembly == s_Game && s_ListSizes.TryGetValue(declaring.Name + "." + f.Name, out string size))
				for (int i = 0; i < int.Parse(size); i++)	// ゲームのクラスの要素（パネルの部品の組など）は、その参照も埋める
				{
					// Elements of a game class are created even without a public constructor and
					// filled one level deeper.
					object e = Activator.CreateInstance(et, true);
					FillFields(owner, et, e, depth + 1);
					list.Add(e);
				}
			f.SetValue(target, list);
		}
		else if (v == null && ft == typeof(Shader) && s_Shaders.Contains(declaring.Name + "." + f.Name)) f.SetValue(target, Shader.Find(f.Name));
		else if (v == null && s_Art.Contains(ft.Name)) f.SetValue(target, Art(ft));
		else if (ft.IsArray && (v == null || ((Array)v).Length == 0 && s_ListSizes.ContainsKey(declaring.Name + "." + f.Name)) && !ft.GetElementType().IsArray)	// 配列の配列は保存されない
		{
			Type et = ft.GetElementType();
			// The size comes from s_ListSizes (a number or an enum's Max, parsed without case
			// here), else s_ArraySizes (InGameManager.players gets 8), else 0, matching the empty
			// array Unity gives an unset field.
			bool held = s_ListSizes.TryGetValue(declaring.Name + "." + f.Name, out string count);	// リストの表の配列は、プレハブが持つ参照ごと
			int size = held ? (int.TryParse(count, out int n) ? n : (int)Enum.Parse(s_Game.GetType(count), "Max", true))
				: s_ArraySizes.TryGetValue(declaring.Name + "." + f.Name, out int slots) ? slots : 0;
			Array array = Array.CreateInstance(et, size);
			for (int i = 0; i < array.Length; i++)
				if (!typeof(UnityEngine.Object).IsAssignableFrom(et)) array.SetValue(Activator.CreateInstance(et, true), i);
				else if (held && IsReference(et)) array.SetValue(NewReference(owner, "", f.Name + i, s_Elements.TryGetValue(declaring.Name + "." + f.Name, out string[] kinds) ? Find(kinds[i]) : et), i);
			f.SetValue(target, array);
			// The second pass finds a non-empty array and takes the branch that fills each
			// serializable element, at the same depth.
			if (held && !typeof(UnityEngine.Object).IsAssignableFrom(et)) Fill(owner, declaring, target, f, depth);	// 要素をプレハブの部品として
		}
		else if (ft.IsArray && s_Art.Contains(ft.GetElementType().Name))	// 初期化子で要素数の決まったアートの配列（ソウルボードの宝石のマテリアル）も、その数だけ空の代わり
		{
			Array array = (Array)v;
			for (int i = 0; i < array.Length; i++) if (array.GetValue(i) == null) array.SetValue(Art(ft.GetElementType()), i);
		}
		else if (ft.IsArray && IsReference(ft.GetElementType()))	// 初期化子で要素数の決まった配列は、その数だけ参照を用意する
		{
			Array array = (Array)v;
			for (int i = 0; i < array.Length; i++)
				if (!(array.GetValue(i) is UnityEngine.Object e && e != null))
					array.SetValue(NewReference(owner, "", f.Name + i, s_Elements.TryGetValue(declaring.Name + "." + f.Name, out string[] kinds) ? Find(kinds[i]) : ft.GetElementType()), i);
		}
		else if (ft.IsArray && depth < 2 && ft.GetElementType().IsSerializable && ft.GetElementType().Assembly == s_Game && !ft.GetElementType().IsValueType)
		{
			Array array = (Array)v;	// シリアライズされるクラスの配列は、要素ごと中身を埋める
			for (int i = 0; i < array.Length; i++)
			{
				if (array.GetValue(i) == null) array.SetValue(Activator.CreateInstance(ft.GetElementType(), true), i);
				FillFields(owner, ft.GetElementType(), array.GetValue(i), depth + 1);
			}
		}
		else if (depth < 2 && ft.IsClass && ft.IsSerializable && !ft.IsAbstract && ft.Assembly == s_Game && !typeof(Delegate).IsAssignableFrom(ft) && !s_SetAtRunTime.Contains(declaring.Name + "." + f.Name))
		{
			// A nested class is created when null and filled one level deeper; below depth 2
			// nothing more is filled, where Unity's serializer goes deeper.
			if (v == null) f.SetValue(target, v = Activator.CreateInstance(ft, true));
			FillFields(owner, ft, v, depth + 1);
		}
	}

	// API・アセットのサーバーはこのマシンを指す（src/ に固定のアドレスは無く、シーンの m_AppHost / m_ImgHost から取る）
	static void SetHosts(Component network)
	{
		// A field missing on the component is passed over without error.
		foreach (var (field, value) in new[] { ("m_AppHost", s_AppHost), ("m_ImgHost", s_ImgHost) })
			network.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(network, value);
	}
}
