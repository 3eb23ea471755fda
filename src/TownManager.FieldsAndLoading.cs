/*
 * Holds the town scene's fields and runs its loading steps. Awake builds the UI: the field panel,
 * the town panel with its child menus, the overall object and the gift menu. Start then loads an
 * optional cut scene, opens the carpenter menu and runs Setup in MyHome mode. The static master
 * loaders unpack MsgPack assets into GlobalDataManager, and any failed or unreadable asset sends
 * the game to the Fatal out-game scene. Each network step pairs a callback-based Request method
 * with a coroutine that checks a flag at every frame end until that callback fires. A failed
 * request offers a Yes/No dialog: Yes repeats the same request and No goes to the Fatal scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MsgPack;

public partial class TownManager : Singleton<TownManager>
{
    /// <summary>
    /// Paired min/max outline distance sizes, one pair for edit mode and one for walk mode.
    /// </summary>
    private const float outlineEditMinDistanceSize = 0.0005f;
    private const float outlineEditMaxDistanceSize = 0.0001f;
    private const float outlineWalkMinDistanceSize = 0.001f;
    private const float outlineWalkMaxDistanceSize = 0.002f;

    /// <summary>
    /// Created in Awake from a Resources prefab and parented under the UI root, beside TownPanel
    /// rather than inside it.
    /// </summary>
    private GameObject fieldPanel;
    //大工リスト
    private List<Character> carpenterList = new List<Character>();

    #region Serialize variables.

    /// <summary>
    /// Assigned in the inspector; other code reads it through the read-only BuildingRoot property.
    /// </summary>
    [SerializeField]
    private GameObject buildingRoot;

    [SerializeField]
    private TownCamera townCamera;

    [SerializeField]
    public TownModel.Param Data { get; private set; }
    #endregion

    //街シーンが中断中かどうか
    public bool IsSuspend { get; set; }
    
    //街の描画カメラ　建物UIはこっち
    public Camera BuildingCamera;


    //踊り子の描画カメラ
    public Camera PlayerCanera;

    //街のPanel 一番外側
    public GameObject TownPanel { get; private set; }

    //建物のルートオブジェクト
    public GameObject BuildingRoot { get { return buildingRoot; } }

    //街カメラを取得
    public TownCamera MainCamera { get { return townCamera; } }

    //おでかけメニューを取得
    private OdekakeMenu odekakeMenu;

    //大工メニューを取得
    private CarpenterMenu carpenterMenu;
    //メインメニューを取得
    public TownMainMenu MainMenu { get; private set; }

    //建物メニュー　進捗だったりスキップだったり
    public BuildingMenu BuildingMenu { get; private set; }

    //建物情報のメニューを取得
    public BuildingInfoMenu BuildingInfoMenu { get; private set; }

    //建物のモデル変更のメニュー
    public ChangeModelMenu ChangeModelMenu { get; private set; }

    //確認メニュー　ここから色々派生してる
    public UI_BuildingConfirm BuildingConfirmMenu { get; private set; }

    //移動メニューメニュー
    public BuildingMoveMenu MoveMenu { get; private set; }

    //ギャラリーメニュー
    public UI_Museum MuseumUI;
    //おもちゃ箱UI
    private GalleryHelpItem galleryHelpItem;
    //建てる予定の建物
    private Building constructBuilding;

    /// <summary>
    /// Instantiated in Awake under the system GUI parent, so it is not a child of TownPanel and is
    /// not affected by that panel's transform.
    /// </summary>
    public GameObject OverAllObject;

    //ジュークボックスUI
    public UI_JukeBox JukeBoxMenu { get; private set; }
    /// <summary>
    /// 宝石通知設定UI
    /// </summary>
    public UI_JewelGeneratorNotificationSettings JewelGenaeratorNotificationSettings { get; private set; }

    /// <summary>
    /// プレゼントメニュー
    /// </summary>
    public UI_GiftMenu GiftMenu { get; private set; }

    #region 建物アップグレード用

    //エリア解放用UI
    private UI_RegionUpgrade regionUpgradeMenu;
    
    //建築時間短縮チケットダイアログ
    private UI_BuildTimeShortenTicketDialog m_buildTimeShortenTicketdialog;

    // Web遷移ボタン表示用
    private UI_WebViewButton m_WebViewButton;

    #endregion

    #region 建物合成用

    /// <summary>
    /// 建物合成メニュー
    /// </summary>
    public UI_BuildingCompose BuildingComposeMenu { get; private set; }
    #endregion




    //施設リスト
    public List<Building> Buildings { get { return buildings; } set { buildings = value; } }
    /// <summary>
    /// Backing list for Buildings; its public setter replaces the list reference itself rather than
    /// copying items into it.
    /// </summary>
    List<Building> buildings = new List<Building>();
    private bool m_allBuildingReflect;
    /// <summary>
    /// Read-only outside this class; its value is only assigned from allBuildingReflect in a
    /// successful town info response.
    /// </summary>
    public bool AllBuildingReflect
    {
        get
        {
            return (m_allBuildingReflect);
        }
    }

    public Building CityBases { get; private set; }
    private TownExtendData m_extendData;



	//踊り子一覧復帰用
	public FriendInfo OdekakeFriendInfo {get;set;}

	/// <summary>
	/// Backing field for IsWalkingMode, which has no side effects when set.
	/// </summary>
	private bool isWalkingMode = false;
	public bool IsWalkingMode { get{return isWalkingMode;} set{isWalkingMode=value;}}

    /// <summary>
    /// Starts empty; the public setter swaps in a new list reference.
    /// </summary>
    private List<TownModel.WalkCardInfo> m_DummyWalkCardInfoList = new List<TownModel.WalkCardInfo>();
    /// <summary>
    /// お出かけモード用転送用ダミーパラメータ
    /// </summary>
    public List<TownModel.WalkCardInfo> DummyWalkCardInfoList
    {
        get { return m_DummyWalkCardInfoList; }
        set { m_DummyWalkCardInfoList = value; }
    }

	public bool isMultiStorageMode{ get;private set;}

	//SS撮影モード
	public bool isScreenShotMode{ get;private set;}
	/// <summary>
	/// Screen-shot mode bookkeeping: a start time, a full-screen flag and an accumulated timer, all
	/// starting at zero or false.
	/// </summary>
	private float screenOutBeginTime = 0f;
    private bool isFullScreenMode = false;

    private float timeForScreenShotMode = 0;

    public Vector3 CharactorScale { get; private set; }
    /// <summary>
    /// Uniform scale of 2 on every axis for characters in walking mode, kept apart from the
    /// CharactorScale property.
    /// </summary>
    private Vector3 walkCharactorScale = new Vector3(2f, 2f, 2f);

    private Building tapTarget;
    /// <summary>
    /// Single state machine for the scene; IsChangingScene inspects its current state.
    /// </summary>
    private StateContext<TownManager> state = new StateContext<TownManager>();
    public StateContext<TownManager> State { get { return state; } }

    public Rect FieldValidRect { get; private set; }

    //我が家プレイモード: ここでは。
    //city=自分の家  friend=お友達の家
    public PlayingMode NowPlayingMode = PlayingMode.MyHome;

    public NextScene nextScene = new NextScene();

    private GameObject completeLogo;
    private GameObject rankUpLogo;

    private GameObject skyModel;
    private GameObject shipModel;
    private GameObject fieldMode;
    /// <summary>
    /// LoadCommonBuildingModels resolves each of these six names through GetPrefabPath and preloads
    /// them, together with the six complete-model names below.
    /// </summary>
    static public string[] constructModelNames = { "bld_00006910", "bld_00006900", "bld_00007000", "bld_00007100", "bld_00007200", "bld_00007300" };
    static public string[] completeModelNames = { "bld_00007410", "bld_00007400", "bld_00007500", "bld_00007600", "bld_00007700", "bld_00007800" };

    /// <summary>
    /// Loaded in Start only while one of the two tutorial checks holds.
    /// </summary>
    public const string pathCutScene = "CutScene/Prefabs/CutScene_0001.prefab";
    public const string defaultSkyModel = "mdl_obj_9000_sky";
    public const string defaultShipModel = "mdl_obj_9000_ship";
    public const string defaultField1Model = "field_chips_40x41_1";
    public const string defaultField2Model = "field_chips_40x41_2";
    public const string defaultField3Model = "field_chips_40x41_3";
    public const string defaultField4Model = "field_chips_40x41_4";
    public const string defaultField5Model = "field_chips_40x41_5";
    public const string defaultField6Model = "field_chips_40x41_6";
    public const string defaultField7Model = "field_chips_40x41_7";
    public const string defaultField8Model = "field_chips_40x41_8";
    /// <summary>
    /// Default asset names for the sky, the ship, eight field chip models and the BGM.
    /// </summary>
    public const string defaultBgm = "Town";

    //環境エフェクト(キラキラ、ホコリなど）
    private List<EffectController> m_environmentEffects = new List<EffectController>();

    //会話メニュー
    public UI_Talk m_Talk;
    
    //エリア解放の場所のリスト　床と一部の外壁が入ってる
    public List<TownMasterModel.RegionPos> RoadPosList = new List<TownMasterModel.RegionPos>();
    //一度に開放できる場所のリスト　床だけが入ってる
	public List<TownMasterModel.RegionPos> RegionPosList = new List<TownMasterModel.RegionPos>();

    //お風呂にいるキャラのキャラ管理クラスのリスト(エフェクトやビヘイビアをつける）
    private List<TownCharacter> bathCharas = new List<TownCharacter>();

    //お出かけモードで歩いているキャラのリスト
    private List<TownCharacter> walkCharas = new List<TownCharacter>();
    /// <summary>
    /// Exposes the live list itself, so callers that change it change the manager's list.
    /// </summary>
    public List<TownCharacter> WalkCharas { get { return walkCharas; } }

	//建築完了ロゴだったり昇格ロゴだったり
    private bool IsConstructComplete;
    private bool IsConstructRankup;
    #region WATER

    public Texture2D waterNormal;
    public Texture2D waterProjector;

    //水の動きに合わせて動く奴
    List<Material> waterMaterials = new List<Material>();

    #endregion

    #region CarpenterMenu有効化関連機能

    /// <summary>
    /// Flags that gate when the carpenter menu may become active; IsFirstTown starts true.
    /// </summary>
    private bool bGreetRequest = false;
    public bool IsFirstTown = true;

    private bool bNetworkRequest;

    #endregion

    /// <summary>
    /// These can be set only here or in derived classes; other classes can only read them.
    /// </summary>
    public bool IsRegulateUI { get; protected set; }
    public bool IsRegulateCamera { get; protected set; }
    public bool IsEvolu { get; protected set; }
    public int EvoluCardId { get; protected set; }
    public int EvoluRarity { get; protected set; }

    #region ジェム取得キュー

    /// <summary>
    /// ジェム取得Queue処理間隔
    /// </summary>
    private const float queueRequestGetGoldWaitTime = 1.0f;
    /// <summary>
    /// 現在の残り時間をカウント
    /// </summary>
    private float queueRequestGetGoldRemainingTime = 0.0f;
    /// <summary>
    /// Pending gem-get request flag and the queued amounts, processed at the wait-time interval
    /// declared above.
    /// </summary>
    private bool bQueueGetGoldRequest = false;
    private List<int> queueRequestGetGoldValue = new List<int>();
    #endregion
    #region 非同期ダウンロード管理用


    /// <summary>セットアップ中の非同期ダウンロードハッシュ格納先</summary>
    private List<int> m_SetupAsyncDownloadRequestHashList = new List<int>();

    #endregion

    #region 矢印部分

    /// <summary>
    /// Number of move arrows; buildingMoveArrows is meant to hold this many instances of
    /// arrowPrefab.
    /// </summary>
    private const int ARROW_NUM = 4;
    //矢印
    private GameObject[] buildingMoveArrows;
    [SerializeField]
    private GameObject arrowPrefab;

    #endregion

    //assetbunduleのアセット名が入ってる
    public List<SoundManager.BGM> bgmList = new List<SoundManager.BGM>();
    /// <summary>
    /// Material list and a texture cache keyed by name.
    /// </summary>
    private List<Material> matList = new List<Material>();
    public Dictionary<string, Texture2D> m_TextureResources = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Backing field for IsExploreTransition, which also feeds IsChangingScene.
    /// </summary>
    private bool isExploreTransition = false;
    public bool IsExploreTransition { get { return isExploreTransition; } }

    public List<Building> m_checkedBuildingList = new List<Building>();

    #region 衣装数増加関連

    /// <summary>
    /// Default of 10, replaced by multipleKeepLimit from each successful town info response.
    /// </summary>
    private int m_multipleKeepLimit = 10;
    public TownModel.BasementType lastBasementTypeBeforeGallery;
    /// <summary>
    /// Lower bound on the number of gallery rooms, kept as a public constant.
    /// </summary>
    public const int GALLERY_ROOM_NUM_MIN = 5;

    #endregion

    #region CharacterEventIcon用

    /// <summary>
    /// Each member is its own bit, so the values can be OR-ed together; both set gives 1 | 2 = 3.
    /// </summary>
    [System.Flags]
    public enum TownCharacterTapActionCheckType
    {
        CHARA_EVENT = (1 << 0), // キャラとお出かけが発生
        FUNDS_GENERATION = (1 << 1),    // 資金が生成
    }

    /// <summary>
    /// クールタイム表示文字列をキャッシュしておく
    /// </summary>
    private string m_coolTimeStringCache = System.TimeSpan.Zero.ToString();
    /// <summary>
    /// クールタイム表示文字列内の時間をキャッシュしておく
    /// </summary>
    private System.TimeSpan m_coolTimeSpanCache = System.TimeSpan.Zero;

    #endregion

    #region アセット読み込みを非同期で行うセットアップ

    /// <summary>
    /// 非同期でセットアップ中のコルーチン
    /// </summary>
    private Coroutine m_SetupAsyncCoroutine;

    /// <summary>
    /// None means no async setup is running; LoadBuilding marks the building phase.
    /// </summary>
    private SetupASyncState m_SetupASyncState;
    public bool IsInitialSuppressDsableCharaEventIcon;
    #endregion

    /// <summary>
    /// True in every setup state except None, so it also covers the building phase.
    /// </summary>
    public bool IsSetupASync
    {
        get
        {
            return (this.m_SetupASyncState != SetupASyncState.None);
        }
    }

    public bool IsSetupASyncBuilding
    {
        get
        {
            return (this.m_SetupASyncState == SetupASyncState.LoadBuilding);
        }
    }

    public bool IsChangingScene
    {
        get
        {
            // True during an explore transition or while the state machine is in
            // TownStateActionMove; the null check covers the time before any state has been set.
            return IsExploreTransition || (State.CurrentState != null && State.CurrentState is TownStateActionMove);
        }
    }


    #region 進化処理
    /// <summary>
    /// Evolution data: menu, tint colors for buildings and characters, a water UV offset and the
    /// event details.
    /// </summary>
    private TownEvolMenu m_TownEvolMenu;
    public Color buildingColor = Color.white;
    public Color characterColor = Color.white;
    private Vector2 waterOffset = Vector2.zero;
    private TownCitizenGreetModel.ActionDetail CharaEventActionDetail;
    public CardModel.Param MemoryEventCardParam;
    #endregion //進化処理

    /// <summary>
    /// Talk and finger-guide UI references.
    /// </summary>
    private UI_SimpleTalk m_SimpleTalk;
    private UI_Finger m_Finger;

    #region BGM変更
    /// <summary>
    /// Juke box playback flag and the index of the current entry in bgmList.
    /// </summary>
    private bool isRunningJukeBox = false;
    private int currentBGMIndex = 0;
    #endregion

    /// <summary>
    /// Reads from m_extendData, which LoadTownExtendData fills in, so calling this before that load
    /// finishes dereferences null.
    /// </summary>
    private TownThemeColor GetThemeColor()
    {
        return m_extendData.themeColor;
    }

    public GameObject targetBalloonObject;
    public TownTargetBalloon targetBalloon;
    public GameObject m_currentTarget;
    /// <summary>
    /// Set to the local time when the manager object is constructed.
    /// </summary>
    private DateTime  LastAllPickupTime = DateTime.Now;
    private bool m_isProgressJewelGetConnecting = false;

    /// <summary>
    /// Jewel generation reset points at 7:00 and 19:00 as time-of-day offsets.
    /// </summary>
    public static readonly System.TimeSpan JEWEL_GENERATE_RESET_TIME_AM = new System.TimeSpan(7, 0, 0);
    public static readonly System.TimeSpan JEWEL_GENERATE_RESET_TIME_PM = new System.TimeSpan(19, 0, 0);
    /// <summary>
    /// A single static builder with an initial capacity of 32 characters, shared by every caller of
    /// the remaining-time formatting.
    /// </summary>
    private static StringBuilder m_remainingTimeStringBuilder = new StringBuilder(string.Empty, 32);

    public JewelGeneratorInfoModel.Param JewelGeneratorParam { get; private set; }
    public DateTime LastJewelGeneratorListRequestTime { get; private set; }

    /// <summary>
    /// ゆかりのの着替えイベントときに保持する進化情報
    /// </summary>
    private List<TownCharacterEvolveList.EvolveCardModel> m_EvolveListData = new List<TownCharacterEvolveList.EvolveCardModel>();
    /// <summary>
    /// Set when the evolve menu should reopen after the event ends.
    /// </summary>
    private bool IsTownEvolMenuReopen = false;

    /// <summary>
    /// base.Awake runs first so the singleton base finishes its own setup before any UI is created.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Black background for the town camera until the scene content draws over it.
        this.MainCamera.camera.backgroundColor = Color.black;

        //フィールド情報を初期化
        fieldPanel = Instantiate(Resources.Load("Town/Prefabs/FieldPanel")) as GameObject;
        // Each created object is reparented and then has its local scale and position reset, so it
        // sits at the parent's origin at unit scale whatever the parent's transform is.
        fieldPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        fieldPanel.transform.localScale = Vector3.one;
        fieldPanel.transform.localPosition = Vector3.zero;
        fieldPanel.name = "FieldPanel";
        
        // Must run before the gift menu and the menu lookups below, because they parent under or
        // search TownPanel.
        this.InitializeTownPanel();

		//OVER ALL情報を初期化
        OverAllObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownOverAll")) as GameObject;
        OverAllObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        OverAllObject.transform.localScale = Vector3.one;
        OverAllObject.transform.localPosition = Vector3.zero;

        // ギフトメニュー（reference TownPanel at InitializeTownPanel()）
        GameObject giftMenu = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_GiftMenu"));
        giftMenu.transform.parent = this.TownPanel.transform;
        giftMenu.transform.localScale = Vector3.one;
        giftMenu.transform.localPosition = Vector3.zero;
        this.GiftMenu = giftMenu.GetComponent<UI_GiftMenu>();
        // Kept inactive until a gift flow opens it.
        this.GiftMenu.gameObject.SetActive(false); // 最初は非表示にしておく

        //解放アップグレードメニュー
        this.regionUpgradeMenu = this.TownPanel.transform.FindChild("UI_RegionUpgrade").gameObject.GetComponent<UI_RegionUpgrade>();
        //建物合成メニュー
        this.BuildingComposeMenu = this.TownPanel.transform.FindChild("UI_BuildingCompose").gameObject.GetComponent<UI_BuildingCompose>();
        // コンポーズの主体がスクロールメニューがオープンしている Panel に依る為 PopupCheck を見られるようにしておく
        this.BuildingComposeMenu.Panel = this.TownPanel.GetComponent<UIPanel>();
        // WebViewボタン
        this.m_WebViewButton = this.gameObject.AddComponent<UI_WebViewButton>();
    }
    /// <summary>
    /// Instantiates the town panel and fills the menu properties, either by finding named children
    /// of the prefab or by instantiating extra prefabs under it.
    /// </summary>
    private void InitializeTownPanel()
    {
        //街Panelを生成
		TownPanel = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownPanel")) as GameObject;
        // The panel lives under the UI root, and every menu below is found or parented inside it.
        TownPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        TownPanel.transform.localScale = Vector3.one;
        TownPanel.transform.localPosition = Vector3.zero;

        //各種メニュー取得
        this.MainMenu = TownPanel.transform.FindChild("MainMenu").gameObject.GetComponent<TownMainMenu>();
        // FindChild returns null when the name is absent, so .gameObject then throws; the prefab
        // must contain each of these names.
        this.ChangeModelMenu = TownPanel.transform.FindChild("ChangeModel").gameObject.GetComponent<ChangeModelMenu>();
        this.odekakeMenu = TownPanel.transform.FindChild("OdekakeMenu").gameObject.GetComponent<OdekakeMenu>();
        this.MoveMenu = TownPanel.transform.FindChild("BuildingMoveMenu").gameObject.GetComponent<BuildingMoveMenu>();
        this.carpenterMenu = TownPanel.transform.FindChild("UI_CarpenterMenu").gameObject.GetComponent<CarpenterMenu>();
        
        // ギャラリーだけのメニュー
        this.galleryHelpItem = TownPanel.transform.FindChild("GalleryHelpItem").gameObject.GetComponent<GalleryHelpItem>();

        // 建物情報
        GameObject BuildingInfoMenu = Instantiate(Resources.Load("UI/Prefabs/Town/TownPanel/UI_BuildingInfo")) as GameObject;
        // One transform variable is reused for the three instantiated menus in turn.
        Transform prTransform = BuildingInfoMenu.transform;
        prTransform.parent = TownPanel.transform;
        prTransform.localPosition = Vector3.zero;
        prTransform.localScale = Vector3.one;
        // global:: is needed because a local variable here has the same name as the
        // BuildingInfoMenu type.
        this.BuildingInfoMenu = BuildingInfoMenu.GetComponent<global::BuildingInfoMenu>();

        // 建設・進捗情報
        GameObject BuildingMenu = Instantiate(Resources.Load("UI/Prefabs/Town/TownPanel/UI_BuildingMenu")) as GameObject;
        prTransform = BuildingMenu.transform;
        prTransform.parent = TownPanel.transform;
        prTransform.localPosition = Vector3.zero;
        prTransform.localScale = Vector3.one;
        this.BuildingMenu = BuildingMenu.GetComponent<global::BuildingMenu>();

        // Passing true also finds inactive children; only the first skip menu found is attached,
        // and none leaves BuildingMenu without one.
        global::BuildingSkipMenu[] bss = TownPanel.GetComponentsInChildren<global::BuildingSkipMenu>(true);
        if (bss != null && bss.Length > 0)
        {
            this.BuildingMenu.SetBuidingSkipMenu(bss[0]);
        }

        // 強制選択or移動の設定をするポップアップ
        GameObject BuildingConfirmMenu = Instantiate(Resources.Load("UI/Prefabs/Town/TownPanel/UI_BuildingConfirm")) as GameObject;
        prTransform = BuildingConfirmMenu.transform;
        prTransform.parent = TownPanel.transform;
        prTransform.localPosition = Vector3.zero;
        prTransform.localScale = Vector3.one;
        this.BuildingConfirmMenu = BuildingConfirmMenu.GetComponent<UI_BuildingConfirm>();
        // The confirm menu is given the town panel's UIPanel.
        this.BuildingConfirmMenu.panel = TownPanel.GetComponent<UIPanel>();
    }

    /// <summary>
    /// Coroutine entry point; each yield waits for the previous load step, so the setup steps run
    /// in order.
    /// </summary>
    IEnumerator Start()
    {
        // Hides the shared out-game top and bottom menus while the town scene is shown.
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // Starts empty, so outside the two tutorial cases LoadAsync receives an empty path list.
        List<string> paths = new List<string>();
        if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() ||
            Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial())
        {
            paths.Add(pathCutScene);
        }

        yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(paths, this) );

        // ラブパレットフォグをオフにする
        RenderSettings.fog = false;

        // The carpenter menu always opens; the gallery help item opens only when the current
        // basement type is Gallery.
        carpenterMenu.Open();
        if (Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery)
        {
            galleryHelpItem.Open();
        }
        // Setup runs after the cut scene load has finished.
        yield return StartCoroutine(Setup(PlayingMode.MyHome));

        //街起動
        if (Singleton<TimeManager>.IsValid())
        {
            // Stops the town time measurement once setup has returned, if a TimeManager exists.
            Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.Town);
        }
    }

    //TownMasterをロードしてAppにぶち込む
    IEnumerator LoadTownMaster()
    {
        // Instance wrapper so the static loader can run with this manager as the asset owner.
        yield return StartCoroutine( LoadTownMasterImpl(this) );
    }

    /// <summary>
    /// Returns the ResourceManager enumerator directly, so the caller must start or yield it; the
    /// callback stores the unpacked master in GlobalDataManager.townMaster or switches to the Fatal
    /// scene.
    /// </summary>
    public static IEnumerator LoadTownMasterImpl(UnityEngine.Object owner)
    {
        string path = "Data/TownMaster_v2.bytes";
        return Singleton<ResourceManager>.I.LoadAsync(path, owner, (asset) =>
        {
            // A null result and a result without an asset are handled the same way: scene change,
            // then leave the callback.
            if (asset == null)
            {
                //初期化失敗
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            if (null == asset.asset)
            {
                //初期化失敗
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            // The asset must be a TextAsset; its raw bytes are MsgPack data, not text.
            TextAsset bin = (TextAsset)asset.asset;
            try
            {
                ObjectPacker objectPacker = new ObjectPacker();
                // Unpack errors are caught below and also lead to the Fatal scene, so no exception
                // escapes the callback.
                Singleton<GlobalDataManager>.I.townMaster = objectPacker.Unpack<TownMasterModel.Param>(bin.bytes);
            }
            catch(Exception)
            {
                //初期化失敗
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }
            return;

        },true, false, true, false );
    }

    // BuildingMasterをロードしてAppにぶち込む
    public static IEnumerator LoadBuildingMaster(int bid, UnityEngine.Object owner)
    {
        // Wraps one id in a one-item list and defers to the list overload with no completion
        // callback.
        List<int> bIds = new List<int>(1);
        bIds.Add(bid);
        return LoadBuildingMaster(bIds, owner);
    }
    /// <summary>
    /// Maps each id to its asset path, loads every path in one call and then unpacks each result
    /// into the shared building master dictionary.
    /// </summary>
    public static IEnumerator LoadBuildingMaster(List<int> bIds, UnityEngine.Object owner, Action onComplete = null)
    {
        List<string> paths = new List<string>(bIds.Select(bid => BuildingModel.Param.GetPath(bid)));

        // load
        return Singleton<ResourceManager>.I.LoadAsync(paths, owner, (assets) =>
        {
            // A null result set switches to Fatal before any master is stored, and onComplete is
            // not called.
            if(assets == null)
            {
                //初期化失敗
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            // One packer is reused for every asset in the result set.
            ObjectPacker objectPacker = new ObjectPacker();
            foreach(AssetModel asset in assets.results.Values)
            {
                TextAsset bin = (TextAsset)asset.asset;
                try
                {
                    BuildingModel.Param buildingMaster = null;
                    buildingMaster = objectPacker.Unpack<BuildingModel.Param>(bin.bytes);

                    // The key is the bId read from the unpacked data, not the requested id; an
                    // existing entry is overwritten and a new one is added.
                    int bid = buildingMaster.bId;
                    if (Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(bid))
                    {
                        Singleton<GlobalDataManager>.I.buildingMaster[bid] = buildingMaster;
                    }
                    else
                    {
                        Singleton<GlobalDataManager>.I.buildingMaster.Add(bid, buildingMaster);
                    }
                }
                catch (System.Exception)
                {
                    //初期化失敗
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    // An unpack failure stops the loop, so later assets are not stored and
                    // onComplete is skipped.
                    return;
                }
            }

            // Called only after every asset has unpacked and been stored.
            if (onComplete != null)
                onComplete();
        },true, false, true, false);
    }

    // BuildingMasterを非同期で読み込む
    public void LoadBuildingMasterAsync(List<int> bIds,  Action onComplete)
    {
        // Runs the list loader with this manager as owner, so the coroutine's life is tied to this
        // component.
        this.StartCoroutine(LoadBuildingMaster(bIds, this, onComplete));
    }

    /// <summary>
    /// Collects the prefab paths for both model-name arrays, skips empty names and duplicate paths,
    /// and loads them in one batch.
    /// </summary>
    IEnumerator LoadCommonBuildingModels()
    {
        List<string> paths = new List<string>();
        foreach (string file in constructModelNames)
        {
            if (string.IsNullOrEmpty(file))
                continue;

			// used file name ... edition depended. So use GetPrefabPath().
			string path = GetPrefabPath(file);
            // Checked because two names can resolve to the same path through GetPrefabPath.
            if (!paths.Contains(path))
                paths.Add(path);
        }

        foreach (string file in completeModelNames)
        {
            if (string.IsNullOrEmpty(file))
                continue;

			// used file name ... edition depended. So use GetPrefabPath().
			string path = GetPrefabPath(file);
            if (!paths.Contains(path))
                paths.Add(path);
        }
        // Assets are owned by this manager.
        yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(paths, this) );
    }

    /// <summary>
    /// Waits for the town info callback, then loads the extend data for the town the response has
    /// just stored.
    /// </summary>
    IEnumerator LoadTownInfo()
    {
        bool isLoad = true;
        RequestTownInfo(() =>
        {
            isLoad = false;
        });
        // Checks the flag at every frame end; if the callback never fires, for example after
        // choosing No on the error dialog, this loop does not end.
        while (isLoad)
            yield return new WaitForEndOfFrame();

        //街装飾情報を読み込み
        yield return StartCoroutine( LoadTownExtendData(Singleton<GlobalDataManager>.I.m_Player.town) );
    }

    /// <summary>
    /// Reads the extend data path from the given town model, parses the JSON into m_extendData and
    /// releases the asset right away, since only the parsed data is kept.
    /// </summary>
    private IEnumerator LoadTownExtendData(TownModel.Param townModel)
    {
        string path = townModel.GetExtendDataPath();
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (res) =>
        {
            // The as-cast gives null for a non-text asset, and the next line then dereferences it.
            TextAsset t = res.asset as TextAsset;
            this.m_extendData = JSONSerializer.Deserialize<TownExtendData>(t.text);
            Singleton<ResourceManager>.I.Unload(path, this);
        }));
    }
    /// <summary>
    /// Builds a theme request from current player data, sends it and on success copies the response
    /// into GlobalDataManager and into this manager's fields.
    /// </summary>
    private void RequestTownInfo(System.Action onComplete)
    {
        // If GlobalDataManager is invalid or has no town yet, the request goes out with its
        // default values.
        TownModel.ChangeTheme request = new TownModel.ChangeTheme();
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player.town != null)
        {
            if (Singleton<GlobalDataManager>.I.IsChangeTheme)
            {
                // Flips between 0 and 1: a current order of 0 sends 1 and 1 sends 0; this happens
                // only when a theme change is pending.
                request.shipThemeOrder = ( Singleton<GlobalDataManager>.I.m_Player.town.shipThemeOrderForButton + 1) % 2;
            }
            // The basement enum value is sent modulo 4, so a value of 5 would be sent as 1.
            request.basement = ((int)Singleton<GlobalDataManager>.I.m_CurrentBasementType) % 4;
            request.roomNo = Singleton<GlobalDataManager>.I.m_Player.town.roomNo;
        }

        Singleton<NetworkManager>.I.Request<TownModel.ChangeTheme, TownModel>(
            TownModel.path,
            request,
            (TownModel ret) =>
            {
                //リクエスト成功
                if (ret.Error == App.Network.Error.Success)
                {
                    //かもねぎGETを入れてあげる
                    Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
                    // The footer and shop banner data come from the same response.
                    Singleton<GlobalDataManager>.I.SetItemShopBannerData(ret.result.itemShopBannerData);

                    //街情報をセットアップ
                    Singleton<GlobalDataManager>.I.m_Player.town = ret.result;
                    // The whole town object is replaced first, then the mission flags, access
                    // token and expiry dates are copied into the player status.
                    Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission = ret.result.hasTownMission;
                    Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew = ret.result.hasTownMissionNew;
                    Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear = ret.result.hasTownMissionClear;
                    Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
                    Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
                    Singleton<GlobalDataManager>.I.museumOpen = ret.result.museumOpen;
                    Singleton<GlobalDataManager>.I.SetMuseumTutorialStart(ret.result.museumTutorial);


                    Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken = ret.result.townMissionAccessToken;
                    Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date = ret.result.townMissionClearExpire.date;
                    Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date = ret.result.townMissionNewExpire.date;
                    // Saved after the token has been copied above, so the new token is persisted.
                    Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
                    // Cleared on success so the next request does not toggle the ship theme again.
                    Singleton<GlobalDataManager>.I.IsChangeTheme = false;
                    // Stored on this manager and used by later checks in the scene.
                    m_multipleKeepLimit = ret.result.multipleKeepLimit;

                    m_allBuildingReflect = ret.result.allBuildingReflect;

                    // Bingo and advanced job item data are applied last, before the completion
                    // callback.
                    Singleton<GlobalDataManager>.I.SetNewBingoInfo(ret.result.bingoInfo);
                    Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
                //リクエスト失敗
                else
                {
                    // Yes repeats the whole request with the same callback; No clears the
                    // theme-change flag and goes to Fatal without calling onComplete.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestTownInfo(onComplete);
                        }
                        else
                        {
                            Singleton<GlobalDataManager>.I.IsChangeTheme = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            },
            "");
    }

    #region 建物の向き更新

    /// <summary>
    /// 建物の向き更新を行う
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateBuildingRotate()
    {
        // Waits until the rotation sync has finished or has been skipped.
        bool isLoad = true;
        RequestUpdateBuildingRotate(() =>
        {
            isLoad = false;
        });
        while (isLoad)
            yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Sends saved building rotations to the server and clears the saved list only after success.
    /// </summary>
    private void RequestUpdateBuildingRotate(System.Action onComplete)
    {
        // 更新する向きがない
        if(Singleton<GlobalDataManager>.I.m_CommonSaveData.townDecorationDirection.Count == 0)
        {
            // Nothing is saved, so the callback runs at once and no request is sent.
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        TownRotateModel.Request request = new TownRotateModel.Request();
        foreach(GlobalDataManager.CommonSaveData.BuildingDirection bd in Singleton<GlobalDataManager>.I.m_CommonSaveData.townDecorationDirection)
        {
            // Ids and rotations go into two lists kept in the same order, so index i in one
            // matches index i in the other.
            request.ubId.Add(bd.ubid.n);
            request.rotation.Add(bd.direction.n);

            // NOTE : サーバー側でグローバルの街情報を更新して返してくれば、本処理は不要だが、
            //        自身で更新を単純化するためにここで更新してしまう
            var userBuildingInfo = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => (o.ubId == bd.ubid.n));
            if (userBuildingInfo != null)
            {
                userBuildingInfo.rotation = bd.direction.n;
            }
        }

        Singleton<NetworkManager>.I.Request<TownRotateModel.Request, TownRotateModel>(
            TownRotateModel.Request.path,
            request,
            (TownRotateModel ret) =>
            {
                //リクエスト成功
                if (ret.Error == App.Network.Error.Success)
                {
                    // ローカルで保持していた情報を削除
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.townDecorationDirection.Clear();

                    // 完了通知
                    if (onComplete != null) onComplete();
                }
                //リクエスト失敗
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // A retry rebuilds the request from the saved list, which is still
                            // full because it is cleared only on success.
                            this.RequestUpdateBuildingRotate(onComplete);
                        }
                        else
                        {
                            // Choosing No leaves the saved rotations in place and never calls
                            // onComplete.
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            },
            "");
    }

    #endregion

    /// <summary>
    /// Waits for the friend town request to finish, then loads the extend data for the friend's
    /// city.
    /// </summary>
    private IEnumerator LoadFriendTownInfo(int id)
    {
        bool isLoad = true;
        RequestFriendTownInfo(id, () =>
        {
            isLoad = false;
        });
        while (isLoad)
            yield return new WaitForEndOfFrame();

        //街装飾情報を読み込み
        yield return StartCoroutine( LoadTownExtendData(Singleton<GlobalDataManager>.I.m_FriendCity) );
    }
}
