/*
 * Runs the lifecycle of the area (map) screen: Awake builds the per-view state objects (map, event
 * select, location, friend, deck, coop), links them together and creates the area menu and balloon
 * manager at runtime. Awake also hooks scene changes and helper-list updates from OutGameManager
 * into this screen. Open saves application data, sets global lighting and camera values, then
 * hands the rest of the opening to a coroutine. OnDestroy undoes this in a fixed order: it stops
 * coroutines, frees render textures, destroys spawned objects and clears static and global hooks
 * so nothing keeps pointing at the destroyed screen. ForceRefresh redraws only the panels that are
 * currently active.
 */
using System.Collections.Generic;

/// <summary>
/// エリア（地図画面）
/// </summary>
public partial class UI_Area : UIController
{
    #region constant variables
    /// <summary>
    /// 部屋番号の桁数
    /// </summary>
    const int roomDigitNum = 5;

    /// <summary>
    /// システムGUIレイヤー名
    /// </summary>
    const string SYSTEM_GUI_LAYER_NAME = "SystemGUI";
	private const string STORE_GUIDANCE_PREFAB_PATH = "UI/Prefabs/UI_StoreGuidanceDialog";	// Prefab パス_ショップ導線案内モーダル
    public const int ListItemTalkHeight = 137;

    const int ListItemSpace = 23;

    /// <summary>
    /// Fixed local positions are static readonly rather than const because Vector3 is a struct, and
    /// C# allows const only for built-in primitive types and strings.
    /// </summary>
    private static readonly UnityEngine.Vector3 LINK_BUTTON_DEFAULT_POSITION = new UnityEngine.Vector3(-280.0f, 240.0f, 0.0f);

    private static readonly UnityEngine.Vector3 SCORE_ATTACK_PROGRESS_POSITION = new UnityEngine.Vector3(0.0f, 66.0f, 0.0f);

    private static readonly UnityEngine.Vector3 SCORE_ATTACK_PROGRESS_NEWS_LINK_POSITION = new UnityEngine.Vector3(-245.0f, 239.0f, 0.0f);

    private static readonly float PANEL_QUEST_LIST_DEFAULT_POS_Y = 560.0f;

    private static readonly float PANEL_QUEST_LIST_SCORE_ATTACK_POS_Y = 480.0f;

    const int m_ChapterTitleAreaMin = 2;
    private static readonly float HandicapMapButtonMoveUpOffset = 135.0f;
    #endregion

    private const string weaponSelectPrefabName = "UI/Prefabs/UI_WeaponEditList_v4";
    #region member variables
    /// <summary>
    /// 選択しているロケーション番号
    /// </summary>
    int m_CurrentLocationNo;

    /// <summary>
    /// 選択しているクエストのコード
    /// </summary>
    string m_CurrentQuestCode;

    /// <summary>
    /// エリアロケーションリスト
    /// </summary>
    List<UI_AreaLocation> m_AreaLocations = new List<UI_AreaLocation>();

    /// <summary>
    /// リソース
    /// </summary>
    AssetsModel m_Resources = new AssetsModel();

    /// <summary>
    /// イベントモードかどうか
    /// </summary>
    bool m_IsEventMode;

    /// <summary>
    /// ロケーションイベント会話番号リスト
    /// </summary>
    List<string> m_AreaTalkEvents = new List<string>();

    /// <summary>
    /// シンプルな会話
    /// </summary>
    UI_SimpleTalk m_SimpleTalk;

    /// <summary>
    /// 指アイコン：マップ
    /// </summary>
    UnityEngine.GameObject m_FingerObjMap;

    /// <summary>
    /// 指アイコン：ロケーション
    /// </summary>
    UnityEngine.GameObject m_FingerObjLocation;

    /// <summary>
    /// 指アイコン：フレンド選択
    /// </summary>
    UnityEngine.GameObject m_FingerObjFriend;

    /// <summary>
    /// 指アイコン：デッキ選択
    /// </summary>
    UnityEngine.GameObject m_FingerObjDeck;

    /// <summary>
    /// ディレクションライト
    /// </summary>
    UnityEngine.GameObject m_Sunlight;

    /// <summary>
    /// ユーザー名入力
    /// </summary>
    UI_InputUserName m_InputUserName;

    /// <summary>
    /// 編成ユニット選択リスト
    /// </summary>
    UI_UnitEditList m_UnitEditList;

    /// <summary>
    /// ユニットメニューUI
    /// </summary>
    UI_UnitMenu m_UnitMenu;

    /// <summary>
    /// 強制離脱が指示された場合のアクション
    /// </summary>
    System.Action m_ForceAction;

    /// <summary>
    /// Public subscribers attach here; OnDestroy sets the event to null so that no handler list
    /// outlives the screen.
    /// </summary>
    public event System.Action OnPostTalkEndComplete;

    /// <summary>
    /// エリア表示用のBGカメラ
    /// </summary>
    UnityEngine.GameObject m_AreaBGCamera;

	/// <summary>
	/// めもってね強調表示バッジ
	/// </summary>
	UnityEngine.GameObject m_RuneMemoryBadge;

    /// <summary>
    /// ログインダイヤログで選択したデイリーボーナスデータ
    /// </summary>
    DailyBonusModel.Param m_DailyBonus;

    /// <summary>
    /// カウントダウン表示
    /// </summary>
    UI_CountdownController m_CountdownController;

    /// <summary>
    /// Backing field for IsRouletteReserve, which reads and writes it with no extra logic.
    /// </summary>
    bool isRouletteReserve;


    /// <summary>
    /// ログインイベントUI
    /// </summary>
    UI_LoginEvent m_LoginEventUI;

    /// <summary>
    /// イベント難易度切り替えボタン
    /// </summary>
    [UnityEngine.SerializeField]
    UI_AreaDifficultButton difficultButton;

    /// <summary>
    /// イベント難易度バンドル時切り替えボタン
    /// </summary>
    UI_AreaDifficultBundleButton difficultBundleButton;

    /// <summary>
    /// イベント期間切り替え（限定イベント）ボタン
    /// </summary>
    UI_AreaChangeBundleButton areaChangeButton;

    /// <summary>
    /// 章切り替え
    /// </summary>
    UI_WarpChangeBundleButton warpChangeButton;

    /// <summary>
    /// イベントWebViewボタン
    /// </summary>
    UI_AreaWebViewButton m_AreaWVBtn;

    /// <summary>
    /// イベントボタンリスト
    /// </summary>
    UI_AreaEventUIList m_AreaEventUIList;

    UI_EventBoardQuestTicketWindow m_eventStatus = null;

	/// <summary>
	/// UI パネルリスト
	/// </summary>
	[UnityEngine.SerializeField]
	List<UIPanel> m_UIPanels;

    /// <summary>
    /// クエスト一覧パネル
    /// </summary>
    [UnityEngine.SerializeField]
    private UIPanel m_QuestListPanel;

	/// <summary>
	/// エリアメニューRoot
	/// </summary>
	[UnityEngine.SerializeField]
	UnityEngine.Transform m_AreaMenuRoot;

	/// <summary>
	/// エリアメニュープレハブ
	/// </summary>
	[UnityEngine.SerializeField]
	UnityEngine.Object m_AreaMenuPreab;

    /// <summary>
    /// 戦闘を行いクリアした場合のリザルト演出中かどうかのフラグ
    /// </summary>
    bool m_isClearActing = false;

    int m_NewsId;

    /// <summary>
    /// 更新お知らせ関連
    /// </summary>
    UI_AdvancedRecommend m_AdcancedRecommend;

    string m_RecommendUpdateVersionName = string.Empty;

    /// <summary>
    /// 探索バッジ数
    /// </summary>
    int m_ExploreBadgeNum = 0;

    /// <summary>
    /// 訪問関係が変化したフレンドのインスタンス
    /// </summary>
    UI_FriendListItem m_currentFriendListItem;

    /// <summary>
    /// 編成ユニット選択リストを開いていたか
    /// </summary>
    bool unitEditListOpened;

    bool townAreaPlayerUpdate;

    /// <summary>
    /// 四つ星専用ロケーションイベントで選択可能なキャラを表示するリスト
    /// </summary>
    UI_FourStarSelectList m_FourStarSelectList;

    public UI_AreaEventDifficult m_BundleEventDifficult;

    UI_AreaEventGroup m_UIAreaEventGroup;

    UnityEngine.GameObject eventBoardQuestBoardObject;

    /// <summary>
    /// 「投票チケット」所持Window
    /// </summary>
    UnityEngine.GameObject eventBoardQuestTicketWindowObject;
    UnityEngine.GameObject eventMessageObject;

    /// <summary>
    /// 「トレード」ショップボタン
    /// </summary>
    UnityEngine.GameObject tradeShopButtonObject;

    /// <summary>
    /// 『パッシブスキル選択』ボタン
    /// </summary>
    UnityEngine.GameObject passiveSkillSelectButtonObject;

    /// <summary>
    /// ロケーションウィンドウ背景の初期位置
    /// </summary>
    UnityEngine.Vector3 locationWindowImageBGPosition;

    /// <summary>
    /// ロケーション詳細ボタンのデフォルトスプライト名
    /// </summary>
    string locationBtnDetailSpriteName;

    /// <summary>
    /// The coroutine handle is kept so OnDestroy can stop this particular coroutine and null the
    /// handle before it destroys the location character.
    /// </summary>
    UnityEngine.Coroutine m_createLocationPlayer;

    bool isOpenComicGuidanceDialog;

    UI_SeriesEventMenu m_seriesEventMenu;

    bool m_IsLocationEventList;

    WarpPostEffect warpPostEffect;

    UnityEngine.GameObject m_webviewButton;

    string m_areaFolderSuffix = string.Empty;

    UnityEngine.GameObject m_scoreAttackProgress;

    int m_CurrentLocationCategory = 1;

    UnityEngine.GameObject handicapLocationUIInst;

    UnityEngine.GameObject handicapMapButtonUIInst;

    UnityEngine.Vector3 handicapMapButtonUIBasePos;

    List<UI_AreaEventUIButton> m_additionalEventButtons = new List<UI_AreaEventUIButton>();

    UI_EventTower m_eventTower;

    bool m_IsPlayingLocationTalk;

    /// <summary>
    /// Optional scene-change hook. When it is set, OnChangeScene passes it the completion callback
    /// and leaves the timing of completion to it. When it is null, completion runs at once.
    /// </summary>
    System.Action<System.Action> onChangeScene;

    /// <summary>
    /// OnDestroy reads this value; if the screen is destroyed while it is Place.Coop, the coop view
    /// is closed explicitly.
    /// </summary>
    Place m_CurrentPlace;

    string m_LocationPrefabPath;

    /// <summary>
    /// ロケーションBG
    /// </summary>
    UnityEngine.GameObject m_locationBG;

    /// <summary>
    /// ロケーションライン
    /// </summary>
    UnityEngine.GameObject m_locationLine;

    /// <summary>
    /// クエストId
    /// </summary>
    List<int> openQuestIds = new List<int>();

    bool m_isFirstSetTownCamera;

    EventBoardListModel.Param eventBoardListModel;

    bool m_IsShowedCompensationInfo;

    bool m_IsCheckRecommendRegistOnetime = true;

    bool nowShiratamaDialogVisible;

    /// <summary>
    /// Public fields of this kind are serialized by Unity, so these tuning values can be changed in
    /// the inspector without code edits.
    /// </summary>
    public float m_CameraDelay = 0.5f;

    public float m_CameraTime = 1.5f;

    public float m_IconDelay = 1.5f;

    public float m_IconTime = 0.5f;

    public UnityEngine.Vector3 m_Ofs = UnityEngine.Vector3.down * 30.0f;

    bool m_doesNeedMapInAnimation = true;

    bool m_hasCompletedZoom = true;

    public float m_TestCharaWalkSpeed = 225.0f;

    string m_lastDeckListItemPrefabPath;

    [UnityEngine.SerializeField]
    UnityEngine.Camera m_WeaponEditPlayerCamera;

    /// <summary>
    /// 編集武器リスト
    /// </summary>
    UI_WeaponEditList m_WeaponEditList;

    /// <summary>
    /// 編集装飾品リスト
    /// </summary>
    UI_AccessoryEquipList m_AccessoryEquipList;

    /// <summary>
    /// ユニット装着ツリー
    /// </summary>
    UI_UnitEnhanceTree m_UnitEnhanceTree;

    /// <summary>
    /// フロアイベントのUIボタン
    /// </summary>
    UI_AreaEventUIButton m_uiViewButton;

    /// <summary>
    /// 自プレイヤー
    /// </summary>
    Player m_TownAreaPlayer;

    bool m_isCreateDeckCoopButton;

    public ChapterTitleInfo m_ChapterTitleInfo = new ChapterTitleInfo();

    /// <summary>
    /// 画面当たり判定
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_OverAll;

    /// <summary>
    /// マップ
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceMap;

    /// <summary>
    /// イベント選択
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceEventSelect;

    /// <summary>
    /// ロケーション
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceLocation;

    /// <summary>
    /// フレンド選択
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceFriend;

    /// <summary>
    /// デッキ
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceDeck;

    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceCoop;

    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceSearchNum;

    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceCrusade;

    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PlaceFourStar;

    /// <summary>
    /// 共通背景
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_CommonBG;

    /// <summary>
    /// エリア表示モードの管理インスタンス
    /// </summary>
    public UI_AreaViewMode m_AreaViewMode;

    public Dictionary<int, UI_AreaObject> m_modelObjects = new Dictionary<int, UI_AreaObject>();

    public Dictionary<int, UI_AreaObject> m_locationNpcs = new Dictionary<int, UI_AreaObject>();

    public Dictionary<int, UI_AreaObject> m_spLocationModels = new Dictionary<int, UI_AreaObject>();

    public Dictionary<int, UI_AreaObject> m_hideLocationBgModels = new Dictionary<int, UI_AreaObject>();

    /// <summary>
    /// マップ画面の状態
    /// </summary>
    public MapInfo m_MapInfo = new MapInfo();

    /// <summary>
    /// イベント選択画面の状態
    /// </summary>
    public EventSelectInfo m_EventSelectInfo = new EventSelectInfo();

    /// <summary>
    /// ロケーション画面の状態
    /// </summary>
    public LocationInfo m_LocationInfo = new LocationInfo();

    /// <summary>
    /// 詳細表示情報
    /// </summary>
    public DetailInfo m_DetailInfo = new DetailInfo();

    /// <summary>
    /// フレンド選択画面の状態
    /// </summary>
    public HelperViewInfo m_FriendInfo = new HelperViewInfo();

    /// <summary>
    /// デッキ画面の状態
    /// </summary>
    public DeckInfo m_DeckInfo = new DeckInfo();

    public CoopInfo m_CoopInfo = new CoopInfo();

    public SearchNumInfo m_SearchNumInfo = new SearchNumInfo();

    public CrusadeInfo m_CrusadeInfo = new CrusadeInfo();

    /// <summary>
    /// 武器強化ロケーション背景
    /// </summary>
    UI_WeaponEnhanceLocationBg weaponDoor;

    /// <summary>
    /// 武器強化タイトル
    /// </summary>
    UI_WeaponEnhanceTitle weaponEnhanceTitle;

    /// <summary>
    /// 武器強化エリア
    /// </summary>
    UI_WeaponEnhanceGroup weaponEnhanceGroup;

    /// <summary>
    /// 武器選択
    /// </summary>
    UI_SelectWeapon weaponSelect;

    /// <summary>
    /// 名称表示判定フラグ
    /// </summary>
    bool m_showLocationName = true;

    /// <summary>
    /// 強化対象武器のデータ
    /// </summary>
    WeaponModel.Param SelectedWeaponEnhanceTarget;

    /// <summary>
    /// 武器強化グループ情報
    /// </summary>
    LocationModel.WeaponEnhanceGroupParam m_selectWeaponEnhanceGroup;

	#endregion

    #region properties
    public bool IsRouletteReserve
    {
        get { return isRouletteReserve; }
        set { isRouletteReserve = value; }
    }

    public UI_AreaWebViewButton AreaWVBtn
    {
        get { return m_AreaWVBtn; }
    }

    /// <summary>
    /// True only once a bundle difficulty component has been assigned to m_BundleEventDifficult;
    /// null means there is no bundle.
    /// </summary>
    public bool HasEventDifficultBundle
    {
        get { return m_BundleEventDifficult != null; }
    }

    public bool TownAreaWalkMode { get; set; }

    public bool IsEventMode
    {
        get { return m_IsEventMode; }
    }

    public string AreaFolderSuffix
    {
        get { return m_areaFolderSuffix; }
    }

    /// <summary>
    /// Reads the global current area on every access and keeps no copy, so it always reflects the
    /// manager's latest value.
    /// </summary>
    private AreaModel.Param currentArea
    {
        get { return Singleton<GlobalDataManager>.I.m_CurrentArea; }
    }
    #endregion

	#region function
	/// <summary>
	/// バブル更新
	/// </summary>
	void ShowExploreBadge()
    {
        // Pushes the stored badge count to the menu's offer button. It relies on Awake having
        // already created m_AreaMenu, otherwise m_AreaMenu is null.
        m_MapInfo.m_AreaMenu.offerButton.UpdateBadge(m_ExploreBadgeNum);
    }

	/// <summary>
	/// Awake
	/// </summary>
	protected void Awake()
    {
        //ブラー用Render Texture作成
        m_MapInfo.CreateBlurRtTexture();

        //MapInfoにUI_Areaのインスタンス登録
        m_MapInfo.m_Owner = this;

        //イベント選択エリアの初期配置記録
        m_EventSelectInfo.SetupDefaultPos();

        //ロケーションエリアの初期化
        m_LocationInfo.CreateRenderTexture();
        // Captures the location view's default layout before any later code moves it.
        m_LocationInfo.SetupDefaultPos();
        // Chains the views forward (location to friend, then friend to deck below), so each step
        // holds a reference to the view that follows it.
        m_LocationInfo.nextHelperViewInfo = m_FriendInfo;
        // The ticket header text is filled once from the message table, and the ticket window
        // starts hidden.
        m_LocationInfo.m_TicketPossessionHeadLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VOTE_TICKET_NUM_HEADER );
        m_LocationInfo.m_TicketPossessionWindow.SetActive( false );

        //フレンド選択エリアの初期化
        m_FriendInfo.SetupDefaultPos();
        m_FriendInfo.nextDeckInfo = m_DeckInfo;

        //デッキエリアの初期化
        m_DeckInfo.m_Owner = this;
        // Pairs with UnregisterCenteringCallback in OnDestroy; if the unregister is removed, the
        // callback stays registered after the screen is gone.
        m_DeckInfo.RegisterCenteringCallback();
        m_DeckInfo.SetupDefaultPos();
        m_CoopInfo.SetupDefaultPos();

		//エリアメニューの生成と設定
		var menu = (UnityEngine.GameObject.Instantiate(m_AreaMenuPreab)) as UnityEngine.GameObject;
        // The menu prefab is instantiated without a parent, then its UI_AreaMenu component is
        // stored on the map state.
        m_MapInfo.m_AreaMenu = menu.GetComponent< UI_AreaMenu >();
		// Passing false to SetParent keeps the prefab's local position, rotation and scale
		// relative to the menu root instead of preserving its world pose.
		m_MapInfo.m_AreaMenu.transform.SetParent(m_AreaMenuRoot, false);
        // Menu actions are routed back into this screen through OnCallbackMenu.
        m_MapInfo.m_AreaMenu.Setup(OnCallbackMenu);
        // The balloon manager has no prefab; an empty GameObject is made and the component is
        // added in code.
        UnityEngine.GameObject newGameObject = new UnityEngine.GameObject("UI_AreaBalloonManager");
        UI_AreaBalloonManager BL = newGameObject.AddComponent<UI_AreaBalloonManager>();
        // This SetParent call preserves world position, so the next two lines reset scale to one
        // and world position to zero explicitly after parenting.
        BL.transform.SetParent(m_MapInfo.m_Buttons.transform);
        BL.transform.localScale = UnityEngine.Vector3.one;
        BL.transform.position = UnityEngine.Vector3.zero;
        // The manager is given both the map's 3D camera and the UI camera.
        BL.Setup(m_MapInfo.m_3DCamera, Singleton<UIManager>.I.UICamera.camera);
        // Stored on the map state so that other map code can reach the balloons.
        m_MapInfo.m_AreaBalloon = BL;

        iTween.ClearInvalidTweeens();

        Util.GCCollect();

        //シーン変更時のコールバックを登録
        Singleton<OutGameManager>.I.m_OnChangeScene = OnChangeScene;
        //ヘルパー一覧の更新を受け取る
        Singleton<OutGameManager>.I.OnHelperInfoUpdated = helpers => m_FriendInfo.m_HelperInfos = helpers;

        // Records the window background's local position as it stands at Awake time.
        locationWindowImageBGPosition = m_LocationInfo.m_WindowImageBG.transform.localPosition;

        //UI_AreaEventDetail とかで同じボタンを色違いで使うのでデフォルトのspriteNameを記録しておく
        if (m_LocationInfo.m_BtnDetail != null)
        {
            // Both the button and its UISprite are null-checked. If either is missing,
            // locationBtnDetailSpriteName stays null.
            UISprite btnSprite = m_LocationInfo.m_BtnDetail.GetComponent<UISprite>();
            if (btnSprite != null)
            {
                locationBtnDetailSpriteName = btnSprite.spriteName;
            }
        }

        // Both flags start false on every Awake, whatever the serialized state.
        TownAreaWalkMode = false;

        m_IsPlayingLocationTalk = false;
	}

    /// <summary>
    /// シーン変更時の処理
    /// </summary>
    /// <param name="oncomplete"></param>
    private void OnChangeScene(System.Action oncomplete)
    {
        // The action log request is sent on every scene change, before any custom hook runs.
        Singleton<OutGameManager>.I.RequestEventListDetailActionLog();

        if (onChangeScene != null)
        {
            onChangeScene(oncomplete);
        }
        else
        {
            oncomplete();
        }
    }

    /// <summary>
    /// OnDestory
    /// </summary>
    protected void OnDestroy()
    {
        // Runs first, while the views and textures it may read still exist.
        SetupDispNewStatusOnDestroy();

        //Render Texture解放
        m_MapInfo.ResetTexture();
        m_MapInfo.DestroyBlurRtTexture();
        m_MapInfo.DestroyAreaFrontLogo();
        m_MapInfo.DestroyScreenEffect();

        // iTween.Stop with no arguments stops all running tweens, so no tween keeps driving
        // objects that are about to be destroyed.
        iTween.Stop();

        //ダウンロード情報表示を停止
        if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I != null)
        {
            // Runs only when UIManager still exists, because during shutdown it may already be
            // gone.
            Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue();
        }

        //会話既読報酬の後始末
        if (Singleton<OutGameManager>.IsValid())
        {
            // The delegates are reset first, then the dialog is closed without the default
            // behaviour (false). With this order, Close runs after the delegates are already
            // cleared.
            if (Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null)
            {
                Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc();
                Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close(false);
            }

            // アクションログ送信
            Singleton<OutGameManager>.I.RequestEventListDetailActionLog();
        }

        // 実行しているコルーチンをすべて停止
		StopAllCoroutines();

        //LocationInfo.m_QuestListItems 消去
        foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
        {
            // Each quest item's GameObject is destroyed. Clearing the list afterwards keeps it
            // from holding references to destroyed objects.
            UnityEngine.GameObject.Destroy(item.gameObject);
        }
        m_LocationInfo.m_QuestListItems.Clear();

        //RenderTexture解放
        m_LocationInfo.DestroyRenderTexture();


        // StopAllCoroutines above has already halted this coroutine; this block nulls the handle
        // so later checks see no running creation.
        if (m_createLocationPlayer != null)
        {
            StopCoroutine(m_createLocationPlayer);
            m_createLocationPlayer = null;
        }
        // The character is destroyed only after its creation coroutine is stopped, so creation
        // cannot finish after the character is gone.
        m_LocationInfo.DestoryCharacter();

        // Both difficulty buttons are optional; each gets CleanUp only when it is present.
        if (difficultButton != null)
        {
            difficultButton.CleanUp();
        }

        if(difficultBundleButton != null)
        {
            difficultBundleButton.CleanUp();
        }

        //UIPaneリストを消去
        if (m_UIPanels != null)
        {
            // Only the list is emptied, not the panels. After this, ForceRefresh iterates nothing.
            m_UIPanels.Clear();
        }

        if (m_Sunlight != null)
        {
            // The directional light is a separate object, so it has to be destroyed here with the
            // screen.
            UnityEngine.GameObject.Destroy(m_Sunlight);
            m_Sunlight = null;
        }

        //カメラの割り当て情報を破棄する
        if (Singleton<CameraManager>.IsValid())
        {
            // Clears the 3D root assigned to the shared camera manager so it does not keep a
            // reference to this screen's objects.
            Singleton<CameraManager>.I.root3D = null;
        }

        //Gesture除去
        Gesture.onPinchE -= OnPinch;

        //デッキ表示設定除去
        m_DeckInfo.UnregisterCenteringCallback();

        //ロケーション制作済みPrefabの開放
        CleanUpLocationPrefab();

        // Each finger guide icon below is destroyed and its field set to null, so a repeated
        // teardown skips it.
        DestroySimpleTalk();

        if (m_FingerObjMap != null)
        {
            Destroy(m_FingerObjMap);
            m_FingerObjMap = null;
        }
        if (m_FingerObjLocation != null)
        {
            Destroy(m_FingerObjLocation);
            m_FingerObjLocation = null;
        }
        if (m_FingerObjFriend != null)
        {
            Destroy(m_FingerObjFriend);
            m_FingerObjFriend = null;
        }
        if (m_FingerObjDeck != null)
        {
            Destroy(m_FingerObjDeck);
            m_FingerObjDeck = null;
        }

        if (m_CountdownController != null)
        {
            // The countdown is a component, so its whole GameObject is destroyed, not just the
            // component.
            UnityEngine.GameObject.Destroy(m_CountdownController.gameObject);
            m_CountdownController = null;
        }

        DestroyLoginEventUI();

        // ユーザー名入力の破棄
        if (m_InputUserName != null)
        {
            UnityEngine.GameObject.Destroy(m_InputUserName.gameObject);
            m_InputUserName = null;
        }

        // リソース解放
        if (Singleton<ResourceManager>.IsValid())
        {
            // Resources are released with this screen as the argument, then a removal check runs
            // across all assets.
            Singleton<ResourceManager>.I.Unload(this);
            Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
        }

        // 更新おしらせ
        if (m_AdcancedRecommend != null)
        {
            UnityEngine.GameObject.Destroy(m_AdcancedRecommend.gameObject);
            m_AdcancedRecommend = null;
        }

        // 編成ユニット選択リスト
        if (m_UnitEditList != null)
        {
            UnityEngine.GameObject.Destroy(m_UnitEditList.gameObject);
        }

        // ユニットメニュー
        if (m_UnitMenu != null)
        {
            Destroy(m_UnitMenu.gameObject);
        }

		// 武器育成画面
		if (m_WeaponEditList != null)
		{
			Destroy(m_WeaponEditList.gameObject);
		}

		// 装飾品装備画面
		if (m_AccessoryEquipList != null)
		{
			Destroy(m_AccessoryEquipList.gameObject);
		}

        // 装着ツリー
        if (m_UnitEnhanceTree != null)
        {
            Destroy(m_UnitEnhanceTree.gameObject);
        }

        if (m_AreaBGCamera != null)
        {
            Destroy(m_AreaBGCamera);
        }

        // The coop view is closed only when the screen is destroyed while showing it.
        if (this.m_CurrentPlace == Place.Coop)
        {
            this.m_CoopInfo.Close();
        }

        // Static callbacks outlive this instance, so they are nulled here and stop pointing at a
        // destroyed screen.
        UI_GuildSkillTree.OnGuildSkillTreeShowing = null;
        UI_GuildSkillTree.OnGuildSkillTreeClosing = null;

        // 四つ星キャラ使用選択用リスト
        if (m_FourStarSelectList != null)
        {
            Destroy(m_FourStarSelectList.gameObject);
            m_FourStarSelectList = null;
        }

		if (m_RuneMemoryBadge != null)
		{
			Destroy(m_RuneMemoryBadge.gameObject);
			m_RuneMemoryBadge = null;
		}

		if ( m_webviewButton != null ){
			Destroy(m_webviewButton);
			m_webviewButton = null;
		}

		if (m_AreaEventUIList != null)
        {
            Destroy(m_AreaEventUIList.gameObject);
            m_AreaEventUIList = null;
        }

        if (m_uiViewButton != null)
        {
            Destroy(m_uiViewButton.gameObject);
            m_uiViewButton = null;
        }

        if (m_seriesEventMenu != null)
        {
            Destroy(m_seriesEventMenu.gameObject);
            m_seriesEventMenu = null;
        }
          if(m_eventTower!=null){
            Destroy(m_eventTower.gameObject);
            m_eventTower = null;
        }

        //進行中のステータス告知用モーダルがあれば閉じる
        if (Singleton<UIManager>.IsValid())
        {
            // Any status dialog that is still open is closed, but only while UIManager exists.
            UI_WaitStatusDialog.CloseWaitStatusDialog();
        }

        // ロケーション合流ウォーク中のプレイヤー解放
        CleanupAreaWalkPlayer(true);

        //モンスターモデル非表示
        m_DeckInfo.HideMonsterModel();

        // デッキBG廃棄
        m_DeckInfo.DestroyDeckBG();

        // ランダム装飾品選択廃棄
        UI_SelectRandomAccessory.Destroy();

        // The area camera is re-enabled only on this path, that is, when a warp effect object
        // still exists at teardown.
        if(warpPostEffect != null )
        {
            Destroy(warpPostEffect.gameObject);
            warpPostEffect = null;
            ChangeAreaCameraEnable(true);
        }

        // Cleared last, after every other teardown step.
        OnPostTalkEndComplete = null;
    }

    /// <summary>
    /// Open
    /// </summary>
    /// <param name="onComplete"></param>
    public override void Open(System.Action<bool> onComplete)
    {
        // Application data is saved before anything on the screen changes.
        Singleton<GlobalDataManager>.I.SaveApplicationData();

        // Shared graphics and camera managers are set every time this screen opens, which replaces
        // values left by the previous screen.
        Singleton<GraphicsManager>.I.lightDirection = new UnityEngine.Vector4(-0.15f, -1.0f, -0.25f, 0.0f);
        Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;

		// Open returns at once. The remaining opening work runs as a coroutine on this component,
		// and onComplete is passed to it.
		StartCoroutine(this.Open_Impl(onComplete));
    }

	/// <summary>
	/// 強制的に更新処理
	/// </summary>
	public void ForceRefresh()
    {
		// The list can be null if it was not serialized, so the method does nothing in that case.
		if (m_UIPanels == null)
        {
			return;
		}

		m_UIPanels.ForEach(p =>
		{
			// Inactive panels are skipped. Each active panel is updated, marked dirty, then
			// refreshed, in that order.
			if (p.gameObject.activeInHierarchy)
			{
				p.Update();
				p.SetDirty();
				p.Refresh();
			}
		});
	}
    #endregion
}
