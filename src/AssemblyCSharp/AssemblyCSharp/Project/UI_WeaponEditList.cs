/*
 * Holds the setup and shared state of a weapon list screen that serves several modes, such as
 * enhance, sell, combine, storage transfer, ticket trade and equipment. Two values drive most
 * lookups: mMode, and m_StorageNo, which tells whether the armory or the storage side is shown.
 * Together they choose which saved sort and filter record the Config properties read and write,
 * and the storage number alone chooses which player weapon list and which capacity apply. Static
 * factories create the screen from a prefab and set its mode, and static helpers build the
 * candidate weapon and unit lists. Awake makes the page arrow sprites clickable, and OnDisable
 * destroys the spawned weapon models and the combine effect.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class UI_WeaponEditList : MonoBehaviour
{
	/// <summary>
	/// The cast makes this a float division, so green is about 0.392 (100 / 255); without it 100 /
	/// 255 is integer division giving 0, and the color would be pure red.
	/// </summary>
	private readonly Color dedicatedColor = new Color(1f, (float)100 / 255, 0f);
	private readonly Color defaultColor = Color.white;

	private const int LIST_VISIBLE_MAX = 9;
	private const int ONE_LISTPAGE_NUM = 1;
	private const float LIST_CHANGE_SWIPE_DISTANCE = 100f;
	private const float STATUS_LABEL_MOVE_VOL = 145;
	private const float ENHANCED_STATUS_LABEL_MOVE_VOL = 30;
	
	[UnityEngine.SerializeField]
	UI_WeaponIconAdjuster m_WeaponIconAdjuster = new UI_WeaponIconAdjuster();

	/// <summary>
	/// The factory methods overwrite this default, and getSortInfo switches on it, so changing the
	/// mode while the screen is open also changes which saved sort and filter settings are read and
	/// written.
	/// </summary>
	[UnityEngine.SerializeField]
	public UI_WeaponEditList.MODE mMode = UI_WeaponEditList.MODE.ENHANCE;

	
	#region Animation

	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseUnitName = null;			//! unit name ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseParam = null;				//! prm ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseGold = null;				//! gold ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseModel = null;				//! unit model ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseList = null;				//! list ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseWeaponName = null;			//! weapon name ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseWeaponObject = null;		//! weapon object ease.
	
	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseBottom = null;				//! ok button ease.

	[UnityEngine.SerializeField]
	protected GameObjectEase m_EaseCustom = null;				//! custom button ease.

	#endregion

	#region Widget

	[UnityEngine.SerializeField]
	protected UILabel m_LabelName = null;						//! 名前文字.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelDescShort = null;				//! 説明文.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelNameShort = null;				//! 名前文字(Short).
	[UnityEngine.SerializeField]
	protected UILabel m_LabelHeader = null;					//! 「武器パラメータ」「所持武器数」文字.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelLevel = null;					//! Lv.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelLimit = null;					//! / 99.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelCount = null;					//! x 1.

	[UnityEngine.SerializeField]
	protected List<UISprite> m_SpriteRare = null;				//! 武器レアリティ星アイコン.
	[UnityEngine.SerializeField]
	protected List<UISprite> m_SpriteEvolFrame = null;		//! 武器進化数フレームアイコン.
	[UnityEngine.SerializeField]
	protected List<UISprite> m_SpriteEvolIcon = null;			//! 武器進化数フレームアイコン.

	[UnityEngine.SerializeField]
	protected UILabel m_LabelAtk = null;						//! 攻撃力.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelAtkChara = null;					//! 攻撃力キャラ補正.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelDef = null;						//! 防御力.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelDefChara = null;					//! 防御力キャラ補正.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelHit = null;						//! 命中力.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelHitChara = null;					//! 命中力キャラ補正.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelAgi = null;
	[UnityEngine.SerializeField]
	protected UILabel m_LabelAgiChara = null;

	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject m_AtkPowerUpIcon = null;
	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject m_DefPowerUpIcon = null;
	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject m_HitPowerUpIcon = null;
	/// <summary>
	/// 属性名アイコンスプライト.
	/// </summary>
	[UnityEngine.SerializeField]
	protected UISprite m_SpriteElmName = null;

	[UnityEngine.SerializeField]
	protected UILabel m_LabelElm = null;						//! Naming.

	[UnityEngine.SerializeField]
	protected UISprite m_SpriteElm = null;					//! Elem.

	[UnityEngine.SerializeField]
	protected UISprite m_SpritePresent = null;				//! Present.
	[UnityEngine.SerializeField]
	protected UISprite m_SpriteBadName = null;				//! Bad St.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelBad = null;						//! Bad St.

	[UnityEngine.SerializeField]
	protected UISprite m_SpriteBad = null;					//! Bad St.
	[UnityEngine.SerializeField]
	protected UILabel m_labelEnhanceAtk = null;
	[UnityEngine.SerializeField]
	protected UILabel m_labelEnhanceDef = null;
	[UnityEngine.SerializeField]
	protected UILabel m_labelEnhanceHit = null;
	[UnityEngine.SerializeField]
	protected UILabel m_labelEnhanceElem = null;
	[UnityEngine.SerializeField]
	private UISprite m_SpriteEnhanceAtk = null;
	[UnityEngine.SerializeField]
	private UISprite m_SpriteEnhanceDef = null;
	[UnityEngine.SerializeField]
	private UISprite m_SpriteEnhanceHit = null;
	[UnityEngine.SerializeField]
	private UISprite m_SpriteEnhanceElem = null;
	[UnityEngine.SerializeField]
	protected UILabel m_LabelWeaponSkill1 = null;
	
	[UnityEngine.SerializeField]
	protected UIPanel m_WeaponList = null;					//! 武器一覧パネル.
	[UnityEngine.SerializeField]
	protected UISprite m_SpriteCursor = null;					//! 武器一覧カーソル.

	[UnityEngine.SerializeField]
	protected UILabel m_LabelWeaponCount = null;				//! 所持武器数.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelWeaponMax = null;				//! 現在の所持上限数.
	[UnityEngine.SerializeField]
	protected UILabel m_LabelPageCount = null;				//! 一覧カーソルページ保持数.
	[UnityEngine.SerializeField]
	protected UISprite m_SpriteWeaponElm = null;				//! 属性アイコン.
	[UnityEngine.SerializeField]
	protected UISprite m_SpriteCursorLeft = null;				//! 前のページ移動ボタン.
	[UnityEngine.SerializeField]
	protected UISprite m_SpriteCursorRight = null;			//! 次のページ移動ボタン.

	[UnityEngine.SerializeField]
	protected UILabel m_InnWeaponLabelNickName = null;		//!< ニックネーム.
	[UnityEngine.SerializeField]
	protected UILabel m_InnWeaponLabelName = null;			//!< 名前.
	[UnityEngine.SerializeField]
	protected UILabel m_InnWeaponLabelPlayerLV = null;		//!< プレイヤーのレベル
	[UnityEngine.SerializeField]
	protected UISprite[] m_InnWeaponSpritePlayerRarities = null;	//!< プレイヤーレアリティ.
	[UnityEngine.SerializeField]
	protected UISprite m_InnWeaponSpritePlayerElm = null;		//!< 属性.
	[UnityEngine.SerializeField]
	protected UISprite m_InnWeaponSpritePlayerElmFoot = null;		//!< 属性:足.

	[UnityEngine.SerializeField]
	UnityEngine.GameObject m_rootMoney = null;
	[UnityEngine.SerializeField]
	protected UILabel m_LabelMoney = null;					//! 所持ゴールド.

	[UnityEngine.SerializeField]
	UnityEngine.GameObject m_rootTicket = null;
	
	[UnityEngine.SerializeField]
	UILabel m_labelTickets = null;					//! 所持チケット.
	

	[UnityEngine.SerializeField]	// Inspectorで型指定をしてしまっている箇所がた多く、互換性が低いので変更するのを見送る。
	public UnityEngine.GameObject m_ModelRoot = null;	//! ユニットモデルルート.
	[UnityEngine.SerializeField]
	public UnityEngine.GameObject m_WeaponObjectParent = null;	//! 武器モデルルート.

	[UnityEngine.SerializeField]
	protected UIButton m_ButtonOK = null;						//! 決定ボタン.
	[UnityEngine.SerializeField]
	protected UIButton m_ButtonCustom = null;					//! カスタムへ遷移ボタン.
	[UnityEngine.SerializeField]
	protected UIButton m_ButtonStorageOK = null;						//! 入出庫ボタン

	[UnityEngine.SerializeField]
	protected UIScrollBar m_ScrollBar = null;					//! スクロールバー.
	
	public UnityEngine.Camera cameraPlayer;			//! キャラ撮影用カメラ.

	[UnityEngine.SerializeField]
	protected UILabel m_LabelSort = null;

	[UnityEngine.SerializeField]
	protected UILabel m_LabelNoItem = null;
	
	[UnityEngine.SerializeField]
	protected UIButton m_ButtonDescription = null;			//説明ボタン
	[UnityEngine.SerializeField]
	protected UIButton m_ButtonCustomDescription = null;		//説明ボタン
	[UnityEngine.SerializeField]
	protected UIButton m_ButtonCombineDescription = null;		//説明ボタン

	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject m_ObjButtonFavorite = null; //お気に入りボタン
	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject m_ObjButtonUnFavorite = null; //お気に入り解除ボタン

	[UnityEngine.SerializeField]
	protected UIButton m_buttonSkillDetail = null;
	[UnityEngine.SerializeField]
	protected UISprite m_spriteWeaponSkillNone = null;	//スキルなしスプライト

	[UnityEngine.SerializeField]
	private UIButton m_ButtonAccessory = null;	///< アクセサリーボタン
	[UnityEngine.SerializeField]
	private UIButton m_ButtonWeaponAppearanceChangeMenu = null;     //!< 武器装飾ボタン
    [UnityEngine.SerializeField]
    private UIButton m_ButtonWeaponElementChangeMenu = null;     //!< 武器属性変更ボタン
	[UnityEngine.SerializeField]
	private Transform m_WeaponSkillButtonParent = null;	//スキルボタン等のペアレント

	[UnityEngine.SerializeField]
	protected GameObject m_ObjStatusWeaponSkill1 = null;//武器スキル1表示ペアレント
	[UnityEngine.SerializeField]
	protected GameObject m_ObjStatusWeaponSkill2 = null;//武器スキル2表示ペアレント
	[UnityEngine.SerializeField]
	protected UIButton m_buttonSkillDetail2 = null;
	[UnityEngine.SerializeField]
	protected UISprite m_spriteWeaponSkillNone2 = null;	//スキルなしスプライト
	[UnityEngine.SerializeField]
	protected UIButton m_buttonCustomDetail2 = null;
	[UnityEngine.SerializeField]
	protected UISprite m_spriteWeaponCustomNone2 = null;	//カスタムスキルなしスプライト

	//──────────────────────────────
	/// @name 錬成
	//──────────────────────────────
	[UnityEngine.SerializeField]
	protected GameObject m_ObjGauge = null;

	[UnityEngine.SerializeField]
	UI_WeaponEditList.CombineGauge[] m_CombineGauges = null;
	
	[UnityEngine.SerializeField]
	protected UILabel m_LabelGauge = null;
	[UnityEngine.SerializeField]
	protected UILabel m_LabelCombineCost = null;
	[UnityEngine.SerializeField]
	protected UILabel m_LabelSelectNum = null;

	[UnityEngine.SerializeField]
	public UnityEngine.GameObject m_EffectObjectParent = null;	//! エフェクト用オブジェクト.
	
	/// <summary>
	/// 属性スプライト.
	/// </summary>
	[UnityEngine.SerializeField]
	UISprite m_SpriteAttribute = null;

	#endregion

	/// <summary>
	/// Unity serializes public fields, so any value stored in the prefab replaces the initializer;
	/// with no initializer this is 0 unless the prefab sets it.
	/// </summary>
	public int TRADE_SELECT_MAX;				// 一括選択数.

	/// <summary>
	/// Serialized public field, so 3 is only the default; the prefab or scene value wins.
	/// </summary>
	public int ROW_MAX = 3;					// 1ページの所持武器数.
	
	/// <summary> 売却用アイテム </summary>
	[UnityEngine.SerializeField]
	protected List<UI_WeaponCustomDetailItem> m_WeaponCustomDetails = new List<UI_WeaponCustomDetailItem>();

	/// <summary>
	/// These limits are serialized public fields too, so a value stored in the prefab overrides the
	/// number written here.
	/// </summary>
	public int SEQ_SELL_MAX		= 10;
	public int SEQ_CUSTOM_MATERIAL_MAX = 9;
	public int SEQ_STORAGE_MAX		= 10;

	/// <summary>
	/// Private but marked SerializeField, so the inspector can change these rarity thresholds
	/// without touching code.
	/// </summary>
	[UnityEngine.SerializeField]
	int RARITY_SELL_WARN			= 3;
	[UnityEngine.SerializeField]
	int RARITY_COMBINE_WARN			= 4;
	[UnityEngine.SerializeField]
	int RARITY_COMBINE_ACCESSORY_WARN	= 3;

	private WeaponModel.Param m_EquipWeapon = null;		// 装備中武器.
	List<WeaponModel.Param> m_Weapons = null;		// 所持武器リスト.
	public List<UnitModel.Param> m_Equipments = null;	// 併装可能なユニットリスト.

	int m_MaxListPageNum = 0;			// 最大リストページ数.
	int m_CurrentListPageNum = 0;		// 現在のリストページ番号.
	
	int m_TotalWeaponCount = 0;			// 現在の所持武器数.
	
	UIScrollView m_ScrollView;			// スクロールビュー.

	bool m_IsFiltered = false;			// 絞込み中.

	UnityEngine.Transform m_EquipIconParent = null;

	Vector3 m_InputDownPos = Vector3.zero;

	public System.Action<WeaponModel.Param> m_OnClose;
	public System.Action<WeaponModel.Param>		m_OnClickAccessory;
	public System.Action<WeaponModel.Param>		m_OnUpdateWeapon;
	public System.Action<WeaponModel.Param>		m_OnClickWeapon;
	public System.Action						m_OnSwitchAccessory;
	public System.Action						m_OnSwitchStorage;
	public System.Action<WeaponModel.Param>		m_OnWeaponAppearanceChange;
	public System.Action<WeaponModel.Param, UnitModel.Param>	m_OnWeaponUnEquip;

	public List<WeaponModel.Param> m_WeaponParamList = new List<WeaponModel.Param>();

	UI_Inn.StorageButtons m_StorageButtons = new UI_Inn.StorageButtons();

	public List<WeaponModel.Param>	m_SelectWeapons = null;
	public System.Action		m_OnSetupSelectWeaponList;

	/// <summary> 装備中の武器 </summary>
	public WeaponModel.Param m_EquipedWeapon; // 現在選択している武器
	protected WeaponModel.Param m_TempWeapon; // 表示用

	protected List<UI_WeaponEditListItem> m_WeaponListItems	= new List<UI_WeaponEditListItem>();
	protected UI_WeaponEditListItem m_WeaponListItemLast	= null;
	
	protected List<UI_WeaponCombineListItem> m_WeaponCombineItems = new List<UI_WeaponCombineListItem>();
	
	protected Player		m_Player = null;
	protected UnitModel.Param	m_Unit = null;

	protected string		m_TempWeaponPathMain = null;
	protected string		m_TempWeaponPathSub = null;

	protected UnityEngine.GameObject	m_FilterActiveButtonObject = null;

	protected WeaponModel.Param m_TempCustomWeapon = null;
	
	System.Collections.Generic.List<AccessoryModel.Param> m_SelectAccessoriesList = null;

	WeaponModel.Param m_TempReSkillChangeWeapon = null;

	public bool m_IsWeaponAppearanceChanged = false;

	//
	// 入出庫
	//

	/// <summary> 倉庫番号 </summary>
	private int m_StorageNo = 0;
	/// <summary> 倉庫か(Top.StorageNoと意味が逆) </summary>
	public bool IsStorage() { return ( 0 == m_StorageNo ) ? false : true; }

	//
	// ステート管理/////////////////////////////////////////
	//

	protected State mState;

	public ulong UcId
	{
		// Returns 0 when no unit is assigned rather than reading through a null m_Unit.
		get { return (m_Unit == null) ? (ulong)0 : m_Unit.UcId; }
	}

	public System.Collections.Generic.List<AccessoryModel.Param> SelectAccessoriesList
	{
		get { return m_SelectAccessoriesList; }
		set { m_SelectAccessoriesList = value; }
	}

	public WeaponModel.Param ReSkillChangeWeapon
	{
		get { return m_TempReSkillChangeWeapon; }
		set { m_TempReSkillChangeWeapon = value; }
	}

	public WeaponModel.Param TempCustomWeapon
	{
		get { return m_TempCustomWeapon; }
		set { m_TempCustomWeapon = value; }
	}

	public Player Player
	{ get { return m_Player; } }

	public int StorageNo
	{ get { return m_StorageNo; } }

	/// <summary>
	/// Always names the other side: 0 while the storage is shown and 1 while the armory is shown,
	/// e.g. with m_StorageNo = 1 this gives 0.
	/// </summary>
	public int TargetStorageNo
	{ get { return ( IsStorage() ) ? ( 0 ) : ( 1 ); } }

	/// <summary>
	/// 倉庫番号を切り替える
	/// </summary>
	public void SwitchStorage()
	{
		// Any nonzero number, not just 1, becomes 0, and 0 becomes 1, so the field only ever holds
		// 0 or 1 after the first switch.
		m_StorageNo = ( m_StorageNo != 0 ) ? ( 0 ) : ( 1 );
		// Must run after the toggle, because IsStorage now reads the new number and the buttons
		// are reset to match the side just switched to.
		m_StorageButtons.ResetStorageButton( IsStorage() );
	}

	bool	m_HasUpdateFavoriteArmory	= false;
	bool	m_HasUpdateFavoriteStorage	= false;

	/// <summary>
	/// Keeps one pending flag per side, so switching between armory and storage neither loses nor
	/// mixes a flag set on the other side.
	/// </summary>
	bool m_HasUpdateFavorite
	{
		get { return IsStorage() ? ( m_HasUpdateFavoriteStorage ) : ( m_HasUpdateFavoriteArmory ); }
		set { if ( IsStorage() ) { m_HasUpdateFavoriteStorage = value; } else { m_HasUpdateFavoriteArmory = value; } }
	}

	/// <summary>
	/// 倉庫or武器庫の所持可能数
	/// </summary>
	private int MaxWeapon
	{
		// The armory uses status.maxWeapon and the storage uses GetMaxWeaponWarehouse, so the same
		// screen shows a different capacity after SwitchStorage.
		get { return ( !IsStorage() ) ? ( Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon ) : ( Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse() ); }
	}

	public List<WeaponModel.Param> StockWeapons
	{
		// Returns the player's own list object, not a copy, so adding to or removing from the
		// result changes the player data directly.
		get { return ( !IsStorage() ) ? ( Singleton<GlobalDataManager>.I.m_Player.stockWeapons ) : ( Singleton<GlobalDataManager>.I.m_Player.storageWeapons ); }
		// Replaces the whole list on the player for the side currently shown; setting it while the
		// other side is shown writes the other list.
		set { if ( IsStorage() ) { Singleton<GlobalDataManager>.I.m_Player.storageWeapons = value; } else { Singleton<GlobalDataManager>.I.m_Player.stockWeapons = value; } }
	}

	protected bool ConfigShowTradeWeaponOnly
	{
		// Each Config property goes through getSortInfo on every access, so its value depends on
		// mMode and the storage side at that moment and is written into common save data.
		get { return getSortInfo().showTradeWeaponOnly; }
		set { getSortInfo().showTradeWeaponOnly = value; }
	}

	protected bool ConfigShowMaterialWeaponOnly
	{
		get { return getSortInfo().showMaterialWeaponOnly; }
		set { getSortInfo().showMaterialWeaponOnly = value; }
	}

	protected ConfigModel.Param.SortTypeWeapon SortType
	{
		get { return getSortInfo().sortType; }
		set { getSortInfo().sortType = value; }
	}

	protected ConfigModel.Param.SortOrder SortOrder
	{
		get { return getSortInfo().sortOrder; }
		set { getSortInfo().sortOrder = value; }
	}

	protected List<ConfigModel.Param.FilterTypeWeapon> FilterTypes
	{
		get { return getSortInfo().filterType; }
		set { getSortInfo().filterType = value; }
	}

	private GlobalDataManager.CommonSaveData.EquipSort getSortInfo()
	{
		// SELL, COMBINE_BASE, CUSTOM_MATERIAL and STORAGE keep separate records per side; the
		// other listed modes share one record across both sides.
		switch (mMode) {
		case MODE.ENHANCE:				return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.enhance;
		case MODE.EVOL:					return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.evol;
		case MODE.SELL:					return ( IsStorage() ) ? ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.sellStorage ) : ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.sell );
		case MODE.TRADE_PRIZE:			return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.tradePrize;
		case MODE.TRADE_MATERIAL:		return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.tradeMaterial;
		case MODE.COMBINE_BASE:			return ( IsStorage() ) ? ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.combineBaseStorage ) : ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.combineBase );
		case MODE.CUSTOM_MATERIAL:		return ( IsStorage() ) ? ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.customMaterialStorage ) : ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.customMaterial );
		case MODE.CUSTOM_SELECT:		return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.customSelect;
		// The names follow the transfer direction: while the storage is shown the list is for
		// taking weapons out (storageOut), while the armory is shown it is for putting them in
		// (storageIn).
		case MODE.STORAGE:				return ( IsStorage() ) ? ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.storageOut ) : ( Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.storageIn );
		case MODE.TRADE_TICKET:			return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.tradeTicket;
		case MODE.EQUIPMENT:			return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.equipment;
		// QUEST_ENHANCE is the only case that asks GlobalDataManager for its record through a
		// method instead of reading a field of equipSorts.
		case MODE.QUEST_ENHANCE:		return Singleton<GlobalDataManager>.I.GetWeaponEnhanceEquipSort(); 
		}
		// The switch has no default, so any mode not listed above falls through to the common
		// record.
		return Singleton<GlobalDataManager>.I.m_CommonSaveData.equipSorts.common;
	}

	protected System.Action<UI_WeaponSortList.Param> m_OnSortListClose;
	protected UI_WeaponSortList m_SortList;

	public System.Action m_OnClickDescription;
	protected UI_PresentPageJump m_PageJumpDialog;

	[UnityEngine.SerializeField]
	UISprite m_SpriteOK;
	[UnityEngine.SerializeField]
	UISprite m_SpriteOKText;
	[UnityEngine.SerializeField]
	UISprite m_SpriteBaseText;
	[UnityEngine.SerializeField]
	UISprite m_SpriteMaterialText;
	[UnityEngine.SerializeField]
	UISprite m_SpriteCustom;
	[UnityEngine.SerializeField]
	UISprite m_SpriteCustomText;
	[UnityEngine.SerializeField]
	UISprite m_SpriteStorageOK;
	[UnityEngine.SerializeField]
	UISprite m_SpriteToStorage;
	[UnityEngine.SerializeField]
	UISprite m_SpriteFromStorage;

	private bool m_isInOpenProcessing = false;

	private EffectController m_EffectCombineBase;

	private int m_EffectCombineBaseId = 6750;

	private string m_EffPath = string.Empty;

	private int m_UnitListIndex = 0;
	private List<UnitModel.Param> m_UnitList = null;
	private bool m_IsClose = false;
	private bool isMovingPage = false;

	private UnityEngine.GameObject m_WeaponObject = null;
	private UnityEngine.GameObject m_WeaponObjectSub = null;
	private UnityEngine.GameObject m_StartDraggingObject = null;

	private Vector2 m_DefaultLabelNamePos = new Vector2( -300.0f, 0.0f );

	private string m_LastPathMain = string.Empty;
	private string m_LastPathSub = string.Empty;

	private Color defaultMoneyColor = new Color( 0.31764707f, 0.13725491f, 0.019607844f, 1f );


	public static UI_WeaponEditList Create( UnityEngine.Transform parent, UnityEngine.Camera playerCamera)
	{
		// Loads the prefab from a Resources folder by path, so renaming or moving the asset breaks
		// this call.
		var prefab = UnityEngine.Resources.Load( "UI/Prefabs/UI_WeaponEditListEq" ) as UnityEngine.GameObject;
		var obj = UnityEngine.GameObject.Instantiate( prefab ) as UnityEngine.GameObject;
		// Setting parent keeps the world transform, so scale and position are reset next to sit
		// the screen at the parent's origin with unit scale.
		obj.transform.parent = parent;
		obj.transform.localScale = UnityEngine.Vector3.one;
		obj.transform.localPosition = UnityEngine.Vector3.zero;

		UI_WeaponEditList instance = obj.GetComponent<UI_WeaponEditList>();
		// Overrides the serialized mode so getSortInfo uses the equipment sort record for this
		// instance.
		instance.mMode = MODE.EQUIPMENT;
		// Only this factory assigns the camera; CreateTicketTradeUI leaves cameraPlayer as stored
		// in its prefab.
		instance.cameraPlayer = playerCamera;
		return instance;
	}

	/// <summary>
	/// 生成. 交換チケット界のみ
	/// </summary>
	/// <param name="parent"></param>
	/// <returns></returns>
	public static UI_WeaponEditList CreateTicketTradeUI( UnityEngine.Transform parent )
	{
		var prefab = UnityEngine.Resources.Load( "UI/Prefabs/UI_WeaponEditTradeList" ) as UnityEngine.GameObject;
		var obj = UnityEngine.GameObject.Instantiate( prefab ) as UnityEngine.GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = UnityEngine.Vector3.one;
		obj.transform.localPosition = UnityEngine.Vector3.zero;

		UI_WeaponEditList instance = obj.GetComponent<UI_WeaponEditList>();
		// A different prefab from Create, put into the ticket trade mode, which has its own sort
		// record in getSortInfo.
		instance.mMode = MODE.TRADE_TICKET;
		return instance;
	}

	/// <summary>
	/// The position in this array is the priority; reordering the entries changes the order the
	/// existing comment refers to.
	/// </summary>
	private int[] elementList =			// エレメントの優先順位
	{
		1613,
		1614,
		1615,
		1616,
		1617,
		1618,
	};

	/// <summary>
	/// Collects the weapons whose type matches the unit card's weapon type, default weapons first
	/// and stock weapons after them; a unit with no matching weapons gets an empty list.
	/// </summary>
	public static List<WeaponModel.Param> CreateUnitWeapons( List<WeaponModel.Param> stockWeapons, UnitModel.Param unit )
	{
		List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		Refer.WeaponType weaponType = unit.Card.WeaponType;

		// Default weapons come from the environment data, not the player, so they are offered
		// whatever the player owns.
		foreach ( WeaponModel.Param weapon in Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons )
		{
			if ( weapon.WeaponType == weaponType )
			{
				weapons.Add( weapon );
			}
		}
		// Appended after the defaults, so in the returned list owned weapons always follow the
		// default ones in their input order.
		foreach ( WeaponModel.Param weapon in stockWeapons )
		{
			if ( weapon.WeaponType == weaponType )
			{
				weapons.Add( weapon );
			}
		}
		return weapons;
	}

	public static List<UnitModel.Param> CreateEquipmentUnits()
	{
		List<UnitModel.Param> equipments = new List<UnitModel.Param>();
		// Only the first deck is examined; units in other decks never appear in the result.
		List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_Player.decks[0].units;
		foreach ( UnitModel.Param unit in units )
		{
			// Keeps each unit whose uwId is any value other than the string "0", so a null uwId is
			// kept too.
			if ( unit.uwId != "0" )
			{
				equipments.Add( unit );
			}
		}
		return equipments;
	}

	//
	// Unity Methods/////////////////////////////////////////
	//
	void Awake()
	{
		// スプライトに当たり判定をつける.
		UIButtonMessage bm = null;
		// The arrow sprites get a 70 by 160 box collider so that clicks on them register at all.
		m_SpriteCursorLeft.gameObject.AddComponent<UnityEngine.BoxCollider>().size = new Vector3( 70.0f, 160.0f, 1.0f );
		bm = m_SpriteCursorLeft.gameObject.AddComponent<UIButtonMessage>();
		bm.target = gameObject;
		// UIButtonMessage calls the method by its name, so renaming OnButton silently stops both
		// arrows from working.
		bm.functionName = "OnButton";

		m_SpriteCursorRight.gameObject.AddComponent<UnityEngine.BoxCollider>().size = new Vector3( 70.0f, 160.0f, 1.0f );
		bm = m_SpriteCursorRight.gameObject.AddComponent<UIButtonMessage>();
		bm.target = gameObject;
		bm.functionName = "OnButton";

		// Found by hierarchy path, so the result is null if the prefab layout lacks this child.
		m_EquipIconParent = this.transform.FindChild( "Anchor UnitName/Sprite Status/Sprite Equip" );

		{
			UnityEngine.Transform transform = this.gameObject.transform.FindChild( "Anchor WeaponName/Sprite Storage BG" );
			// The storage buttons are set up only when this child exists; prefabs without it leave
			// m_StorageButtons uninitialized.
			if ( null != transform  )
			{
				m_StorageButtons.InitStorageButton( transform );
			}
		}
	}

	protected UI_Finger m_Finger;

	void OnDisable()
	{
		// The spawned weapon models are destroyed when the screen is disabled and the fields
		// cleared, so a later enable starts with no model in place.
		if ( m_WeaponObject != null )
		{
			GameObject.Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}
		if ( m_WeaponObjectSub != null )
		{
			GameObject.Destroy( m_WeaponObjectSub );
			m_WeaponObjectSub = null;
		}

		// Cleared together with the models, so these paths never name a model that has already
		// been destroyed.
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;

		// Also releases the combine base effect so it does not stay behind while the screen is
		// disabled.
		DestroyCombineBaseEffect();
	}
}
