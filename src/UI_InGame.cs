/*
 * Runs the in-game heads-up display for the locally controlled character. It builds the party face
 * icons, draws the HP and SP gauges with digit sprites, queues event-log banners, and shows
 * countdown widgets for the timed modes. It also opens the pause and revive dialogs and slides the
 * HUD out and back in around skill cut-ins. Awake creates the virtual stick and damage-font
 * factory, and SetupPlayerInfos must run once deck or co-op slot data exists. Each Update polls
 * the current Player, notices character switches through lastPlayer, redraws gauges and icons, and
 * advances the log queue. Layout follows the IsFriendIconLeft and IsMiniMapLeft config flags,
 * which ResetPosition applies by reparenting elements between anchors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;
using System;
using System.Linq;
using Object = UnityEngine.Object;

/// <summary>
/// Most methods read the singletons InGameManager, CoopManager and GlobalDataManager directly, so
/// their state at call time picks the branch that runs. Open and Close only switch this GameObject
/// on and off.
/// </summary>
public class UI_InGame : UIController 
{
	public GameObject pauseButton;
	public GameObject monsterAdviceButton;
	public UIFont font;
	/// <summary>
	/// Kept private so other code reaches the minimap only through the read-only MiniMap property
	/// below.
	/// </summary>
	[SerializeField] private MiniMap miniMap;
	public MiniMap MiniMap { get { return miniMap; } }
	public UI_InGamePlayer uiInGamePlayer;
	public UI_InGameHelper uiInGameHelper;
	public GameObject headerCharaRoot;
	public GameObject footerCharaRoot;

	public ChainLogo chainLogo;
	public Transform damageFontRoot;
	/// <summary>
	/// Filled in Awake when the inspector left it empty. Every damage-text forwarding method
	/// returns quietly while it is still null.
	/// </summary>
	protected UI_IngameDamageFont damageFontFactory;

	public UI_ItemIcon goldIcon;
	public UI_ItemIcon soulIcon;
	public UI_ItemIcon itemIcon;

	/// <summary>
	/// Allocated by SetupPlayerInfos with maxPlayerNum entries, indexed by UI slot. It stays null
	/// until then, and Update, ResetPosition and the shake helpers index it, so that setup must run
	/// first.
	/// </summary>
	public UI_InGamePlayer[] playerInfos { get; set; }

    public UIPanel panel;
    /// <summary>
    /// The defaults of 600 are overwritten in Start when a panel is assigned. UiSizeAdjust and the
    /// crossfade sizing in Update read them.
    /// </summary>
    public float panelWidth = 600f;
    public float panelHeight = 600f;
    /// <summary>
    /// Starts at -1 so the first UiSizeAdjust call sees a difference from panelWidth and lays out
    /// the gauges once before caching the width.
    /// </summary>
    protected float oldPanelWidth = -1f;

	public GameObject stampParent;

	public VirtualStick VirtualStick { get; set; }

    private InGameManager gameManager;
	private EffectController charaChangeEffect;

	public UIAnchor bodyRoot;
	public UIAnchor bottomLeftRoot;
	public UIAnchor bottomRightRoot;
 
	public UIAnchor topLeftRoot;
	public UIAnchor topRightRoot;
	/// <summary>表示を画面外に逃すのに使う</summary>
	public UIAnchor bottomRoot;
	/// <summary>表示を画面外に逃すのに使う</summary>
	public UIAnchor topRoot;
    public GameObject radarRoot;
    public UI_FaceIcon myCharaIcon;
    public GameObject singleWeaponRoot;
    public GameObject attributeWeaponRoot;
    public exSprite weaponSprite;
    public exSprite attributeWeaponSprite;
    public exSprite attributeSprite;
    public exSprite myCharaHpGauge1;
    public exSprite myCharaHpGauge2;
    public GameObject myCharaHp;
    public List<exSprite> myCharaHpLabel;
    public List<exSprite> myCharaMaxHpLabel;
    public exSprite myCharaHpBG;
    private exSprite HpOverFlowGauge;
    /// <summary>
    /// Each channel is divided by 255 to turn an 8-bit value into Unity's 0–1 range. This is the
    /// resting HP background tint that the pinch tween in UpdateGage blends toward hpBGPinchColor.
    /// </summary>
    public static Color hpBGColor = new Color(137.0f / 255.0f, 103.0f / 255.0f, 46.0f / 255.0f, 255.0f / 255.0f);
    public static Color hpBGPinchColor = Color.red;
    /// <summary>
    /// Applied to the HP digit sprites while the HP overflow gauge is shown, and reset to white
    /// when it is hidden; see SetHpOverflowGauge.
    /// </summary>
    public static Color hpOverFlowNumColor = new Color(80f / 255f, 255f / 255f, 0f / 255f, 255f / 255f);
    public static Color hpOverFlowGaugeColor = new Color(0f / 255f, 200f / 255f, 40f / 255f, 255f / 255f);
    public exSprite myCharaSpGauge1;
    public exSprite myCharaSpGauge2;
    public GameObject myCharaSp;
    public List<exSprite> myCharaSpLabel;
    public List<exSprite> myCharaMaxSpLabel;
    public exSprite myCharaSpBG;
    private exSprite SpOverFlowGage;
    /// <summary>
    /// Indexed by SP overflow tier in UpdateGage. The overflow bar uses the tier itself (0–2), and
    /// the main bar uses one tier lower, so the main bar shows the colour the overflow bar had
    /// before the last wrap.
    /// </summary>
    public static Color[] SP_GAGE_COLOR = new Color[]
    {
           new Color(1f, 1f, 1f, 1f) , //差し色無しの白
           new Color(0.98f, 0.23f, 0.95f, 1f) ,  //差し色のパープル
           new Color(1f, 0.97f, 0.02f, 1f) ,   //差し色のイエロー
   };
    /// <summary>
    /// Local offsets for the non-current party icons, stacked down in 128-unit steps. A cursor
    /// counting placed icons indexes them, and x is negated when IsFriendIconLeft is set, so the
    /// column mirrors to the other side.
    /// </summary>
    private static Vector2[] playerIconsPos = new Vector2[]
	{
    	new Vector2(-91f, -80f),
    	new Vector2(-91f, -208f),
        new Vector2(-91f, -336f),
        new Vector2(-91f, -464f),
    };
    public exSprite myCharaWeaponIcon;
    public UIAnchor leftTopAnchor;
    public UIAnchor rightTopAnchor;
    public UIAnchor rightBottomAnchor;
    public UIAnchor topAnchor;
    public exSpriteBorder topBG;
    public exSprite miniMapFrame;
	/// <summary>
	/// Cached next to oldPanelWidth so UiSizeAdjust reruns when the player moves the minimap to the
	/// other side, even if the width did not change.
	/// </summary>
	protected bool oldIsMiniMapLeft = false;

    public GameObject bgRoot;
    public GameObject hpspRoot;
    public GameObject miniMapRoot;
	public GameObject propertyRoot;
    public GameObject myCharaIconRoot;

	public GameObject AdventureButtonoRoot;
	public GameObject RensenButtonRoot;
	public GameObject RuneDriveButtonRoot;
	public GameObject CameraButtonRoot;
	public GameObject weaponEnhanceRoot;

	/// <summary>
	/// Filled in creation order by SetupAdventureSkillBtn with both skill buttons and attack
	/// buttons. Update enables or disables them all at once, and ResetAdventureButton searches it
	/// by skill type.
	/// </summary>
	public List<UI_AdventureSkillStatus> ui_adventureButtons = new List<UI_AdventureSkillStatus>();
	public UI_StageTalkEvent ui_stageTalkEvent;
	public StageTalkEventListener stageTalkEventListener;
	public UI_InGameCameraButton exCameraButton;

	public CutIn cutIn;
	public CutInUpper cutInUpper;
	public UI_EmotionMenu emotionMenu;
	public UITexture crossfade;
	public RenderTexture crossfadeTexture;

	///////////////////////////////////////////////////////
	/// 狙撃
	///////////////////////////////////////////////////////
	public UI_InGameSnipe snipe;
	/// <summary>
	/// Created lazily and only once by AcquireCannonSnipe, starting inactive under this transform.
	/// </summary>
	public UI_InGameSnipe cannonSnipe { get; private set; }

	///////////////////////////////////////////////////////
	/// イベントログ
	///////////////////////////////////////////////////////
	private List<UI_EventLog> eventLogs = new List<UI_EventLog>(); //<- バナー中は表示されていないと表示がおかしくなるため、表示しておき移動量で隠す
	private List<UI_EventLog> eventLogsWait = new List<UI_EventLog>(); //<- 最大表示数を超えたらここにストックしておく
	/// <summary>
	/// Counts logs accepted into the visible list during the current frame. AddEventLog multiplies
	/// it by 0.3 s as an appearance delay, so three logs added in one frame start at 0, 0.3 and 0.6
	/// s. LateUpdate and CleanupEventLogs reset it to zero.
	/// </summary>
	private int eventLogAddCurrentFrameNum = 0;
	/// <summary>
	/// Default cap used by the one-argument AddEventLog. It is also the threshold at which
	/// UpdateEnemyAppearLog promotes queued logs, whatever maxCount a caller passed.
	/// </summary>
	private const int EVENT_LOG_DISPLAY_MAX = 8;

	//一時停止
	private UI_InGamePauseMenu pauseMenu = null;
	public UI_InGamePauseMenu PauseMenu { get { return pauseMenu; } }

	//ターゲットカウンタ
	private TargetCounterBase bossCounter = null;


	//スキル演出中フラグ
	private bool isSkillPlaying = false;
	/// <summary>
	/// Raised by RemoveForSkillCutIn. It is cleared either by OnCompleteAppearCutInEnd when the
	/// header slide-back tween finishes, or at once by ResetSkillCutIn.
	/// </summary>
	public bool IsSkillPlaying { get { return isSkillPlaying; }}

	///////////////////////////////////////////////////////
	/// 戦技ゲージ
	///////////////////////////////////////////////////////
	public UI_InGameSpecialActionGauge specialActionGauge;

	///////////////////////////////////////////////////////
	/// ルーンドライブ
	///////////////////////////////////////////////////////
	private UI_InGameRuneDrive runeDriveMenu;
	/// <summary>ルーンドライブメニュー。ゲームロジック側で参照するため、ゲーム開始時に作成されている必要がある</summary>
	public UI_InGameRuneDrive RuneDriveMenu { get { return runeDriveMenu; } }

	///////////////////////////////////////////////////////
	/// 残り時間表示
	///////////////////////////////////////////////////////
	private UI_InGameRemainingTime remainingTime;
	/// <summary>
	/// Holds the whole seconds last drawn. Starting at -1 makes the first DrawRemainingTime call
	/// differ and play the pop tween.
	/// </summary>
	private int prevRemainingTime = -1;
	/// <summary>
	/// Shared by the time-attack, tower-attack and racing widgets, which receive it as the previous
	/// value in SetTime.
	/// </summary>
	private float prevRemainingTimeF = -1;	// タイムアタック用（float型時間表示用）

	/// <summary>
	/// iTween names for the four steps of the adventure-button appear animation chained in
	/// PlayAdbBtnApperaAnim.
	/// </summary>
	private const string ADV_BTN_ANIM_3 = "appearAdbBtn3";
	private const string ADV_BTN_ANIM_2 = "appearAdbBtn2";
	private const string ADV_BTN_ANIM_1 = "appearAdbBtn1";
	private const string ADV_BTN_ANIM_0 = "appearAdbBtn0";
	///////////////////////////////////////////////////////
	/// ステージ開始キャプション
	///////////////////////////////////////////////////////
	private UI_InGameStageCaption StageCaptionObj;

	///////////////////////////////////////////////////////
	/// タイムアタック
	///////////////////////////////////////////////////////
	private UI_InGameTimeAttackRemainTime timeAttackRemainingTimeObj;
	/// <summary>
	/// At most one time-extension effect is kept. PlayAddTimeAttackScoreTime destroys the previous
	/// one before creating another.
	/// </summary>
	private EffectController remainingTimeAddEffect;
	/// <summary>
	/// Prefabs loaded from Resources on first use and then reused, so repeated score popups skip
	/// the load.
	/// </summary>
	private UnityEngine.Object addTimeScore;
	private UnityEngine.Object timeScoreSub;
	/// <summary>
	/// Live popups shared by the time-attack, tower-attack and racing paths. The Update*UI methods
	/// destroy and drop entries whose IsEnd is set.
	/// </summary>
	private List<AddTimeScore> addTimeScores = new List<AddTimeScore>();
	private List<TimeScoreSub> timeScoreSubs = new List<TimeScoreSub>();

	///////////////////////////////////////////////////////
	/// タワアタ
	///////////////////////////////////////////////////////
	private UI_InGameTowerAttackRemain TowerAttackRemainObj;


	///////////////////////////////////////////////////////
	/// レーシング
	///////////////////////////////////////////////////////
	private UI_InGameRacingRemain RacingRemainObj;


	///////////////////////////////////////////////////////
	/// 無限迷宮
	///////////////////////////////////////////////////////
	private UI_InGameInfiniteDungeon InfiniteDungeonObj;


	//Uppderボタンの初期位置
	private Vector3 defaultAdventureButtonoRootRightPosition  		= new Vector3(-92, -530.0f, 0);
	/// <summary>
	/// Mirrored left and right home positions for the top-side buttons. RemoveHeaders offsets from
	/// them, while AppearHeaders, ResetSkillCutIn and ResetPosition snap or tween back to them, so
	/// moving a button means editing the matching pair.
	/// </summary>
	private Vector3 defaultAdventureButtonoRootLeftPosition  		= new Vector3(92, -530.0f, 0);
	private Vector3 defaultRuneDriveButtonRootRightPosition  		= new Vector3(-100, -867.0f, 0.0f);
	private Vector3 defaultRuneDriveButtonRootLeftPosition  		= new Vector3(100, -867.0f, 0.0f);
	private Vector3 defaultWeaponEnhanceRootRightPosition           = new Vector3(-180, -100.0f, 0.0f);
	private Vector3 defaultWeaponEnhanceRootLeftPosition            = new Vector3(0, -100.0f, 0.0f);
	private Vector3 m_defaultCameraButtonRootRightPos  				= new Vector3(-92, -530.0f, 0);
	private Vector3 m_defaultCameraButtonRootLeftPos  				= new Vector3(92, -530.0f, 0);


	/// <summary>
	/// The retry wait below counts down only after this flag has seen the stage reach the Playing
	/// state, so time spent before play starts does not shorten it.
	/// </summary>
	private bool isStartPlayingQuest = false;	// クエスト開始フラグ
	private float waitRetryTime = 0f;			// リトライボタン使用までにウェイトする時間

	// 前回表示したプレイヤー
	private Player lastPlayer;

	// 前回表示した数値
	protected int oldHp = -1;
	/// <summary>
	/// The four cached values start at -1 so the first UpdateGage call redraws every label. They
	/// hold the clamped display values, so digit sprites are rebuilt only when a shown number
	/// changes.
	/// </summary>
	protected int oldMaxHp = -1;
	protected int oldSp = -1;
	protected int oldMaxSp = -1;

	/// <summary>
	/// リトライボタン使用までの待ち時間中かどうか
	/// </summary>
	public bool IsWaitRetryTime()
	{
		// Strictly greater than zero; UpdateRetryTime clamps the countdown at exactly 0, which
		// ends the wait.
		return 0f < waitRetryTime;
	}

	/// <summary>
	/// Creates objects that other systems look up before Start runs: the virtual stick, the
	/// damage-font factory and the emotion-menu callbacks.
	/// </summary>
	void Awake()
	{
		gameManager = InGameManager.I;
        
		// Setting transform.parent keeps the world position, so local position and scale are reset
		// afterwards to sit the stick at the origin of object layer 9 at unit scale.
		VirtualStick = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"))).GetComponent<VirtualStick>();
		VirtualStick.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[9].transform;
		VirtualStick.transform.localPosition = Vector3.zero;
		VirtualStick.transform.localScale = Vector3.one;

		// Only creates the factory when the inspector left it empty, so a serialized one is kept.
		if(damageFontFactory == null) {
			damageFontFactory = UI_IngameDamageFont.Create(transform);
		}

		if(chainLogo != null) {
			chainLogo.gameObject.SetActive(false);
		}

		emotionMenu.inGameUI = this;

		// Emotes and stamps exist only in co-op. Outside co-op the emotion menu is disabled and no
		// callbacks are set.
		if (CoopManager.IsValid() && CoopManager.I.IsCoop)
		{
			emotionMenu.gameObject.SetActive(true);

			emotionMenu.EmotionCallBack = ( emotionType ) =>
			{
				// The emote is dropped unless the local character is a Player in the idle state,
				// so it cannot interrupt other actions.
				Player myChara = Singleton<CharacterManager>.I.myChara as Player;
				if( myChara == null ) return;
				if ( !(myChara.StateContext.CurrentState is CharacterStateIdle)) return;

				myChara.PlayEmotion(emotionType, true);
			};
			emotionMenu.StampCallBack = ( stampId ) =>
			{
				if (StampManager.IsValid())
				{
					StampManager.I.ShowStampPlayer( stampId, Singleton<CharacterManager>.I.myChara as Player , true );	
				}
			};
			// The helper panel is shown only in two-player co-op when the session is not
			// single-player. SetupIcons sets it again later with the same condition.
			uiInGameHelper.gameObject.SetActive(Singleton<CoopManager>.I.IsCoop2p && !Singleton<CoopManager>.I.IsSinglePlayer());
		}
		else
		{
			emotionMenu.gameObject.SetActive(false);
		}

	}

	void Start()
	{
		if (panel != null)
		{
			// The width is capped by the height times min(0.75, h/w). With 1920x1080 the aspect is
			// 0.5625 and panelWidth becomes 1080 × 0.5625 = 607.5. With 750x1334 the aspect is
			// 0.75 and the width stays 750, since 1000.5 is larger.
			float w = panel.width;
			float h = panel.height;
			float aspect = Mathf.Min(0.75f, h / w);
			panelWidth = Mathf.Min(w, h * aspect);
			panelHeight = h;
		}
		isStartPlayingQuest = false;
		// When the quest allows retry, the wait comes from the generated quest's
		// retryInfo.blankTime. Otherwise it is zero and retry is never blocked.
		if( InGameManager.I.IsValidQuestRetry() ){
			waitRetryTime = GlobalDataManager.I.m_CurrentGeneratedQuest.retryInfo.blankTime;
		}
		else{
			waitRetryTime = 0f;
		}
	}
	
	/// <summary>
	/// Shake coroutines stop with the object, so entries they would have removed are cleared here.
	/// </summary>
	void OnDestroy()
	{
		m_ShakeIconList.Clear();
	}

	/// <summary>
	/// Clones the uiInGamePlayer template once per slot under headerCharaRoot, decides which clones
	/// are visible for the current mode, then runs the setup steps in order.
	/// </summary>
	public void SetupPlayerInfos()
	{
		// Slots are named " Player1" to " Player4" by appending to the clone name. Local position
		// and scale are reset because reparenting keeps world values.
		playerInfos = new UI_InGamePlayer[maxPlayerNum];
		for( int i=0; i<maxPlayerNum; i++ )
		{
			playerInfos[i] = ((GameObject)UnityEngine.Object.Instantiate( uiInGamePlayer.gameObject )).GetComponent<UI_InGamePlayer>();
			playerInfos[i].name += " Player" + (i + 1);
			playerInfos[i].transform.parent = headerCharaRoot.transform;
			playerInfos[i].transform.localScale = Vector3.one;
			playerInfos[i].transform.localPosition = Vector3.zero;
		}
        // In four-player co-op each slot is shown only when its room slot is APPLIED, and player
        // switching is turned off on every icon.
        if (CoopManager.I.IsCoop4)
        {
            for (int i = 0; i < maxPlayerNum; i++)
            {
                playerInfos[i].IsPlayerChangeable = false;
                playerInfos[i].gameObject.SetActive(CoopManager.I.SlotList[i].status == RoomModel.SlotInfo.Status.APPLIED);
            }

            // The current character slot becomes this client's own room slot, so SetupTransforms
            // below hides this client's icon from the column.
            gameManager.CurrentCharacterSlotNo = CoopManager.I.GetLocalClientInfo().slotIndex;

        }
		else if( CoopManager.I.IsCoop2p ){
			// In two-player co-op the first HandUnits.Count slots are shown. In solo play the same
			// rule applies, except that every slot is hidden in a tournament.
			int max = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			for( int i=0; i<maxPlayerNum; i++ ) {
				if (i < max) {
					playerInfos[i].gameObject.SetActive(true);
				}
				else {
					playerInfos[i].gameObject.SetActive(false);
				}
			}
        }
		else {
			int max = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			bool tournament = InGameManager.I.IsTournament;
			for( int i=0; i<maxPlayerNum; i++ ) {
				// トーナメントチャレンジ時は、非表示
				if (i < max && !tournament) {
					playerInfos[i].gameObject.SetActive(true);
				}
				else {
					playerInfos[i].gameObject.SetActive(false);
				}
			}
		}

		// The order matters: icons and bases fill the slots, SetupTransforms then positions them
		// using the current slot mapped by GetUISlotNo, and the button setups run afterwards.
		// RensenButtonRoot stays hidden until ShowRensenButton.
		SetupIcons();
		SetupIconBases();
		SetupTransforms(GetUISlotNo( gameManager.CurrentCharacterSlotNo ));
		SetupAdventureSkillBtn();
		SetupRuneDriveBtn();
		SetupStageTalkEvent();
		SetupCameraButton();

		RensenButtonRoot.SetActive(false);
	}

	/// <summary>
	/// Loads each party member's icon texture, mask, rarity, evolution, weapon background and
	/// element frame into the slot icons, using co-op client cards in four-player co-op or the
	/// local deck otherwise.
	/// </summary>
	private void SetupIcons()
	{
        if (CoopManager.I.IsCoop4)
        {
            for(int i = 0;i < maxPlayerNum;++i)
            {
                // Empty client entries are skipped, which leaves that slot's icon as the template
                // had it.
                if (CoopManager.I.ClientList[i] == null) {continue;}
                CardModel.Param param = CoopManager.I.ClientList[i].card;

                var charaTex = Singleton<ResourceManager>.I.Load(param.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
                var maskTex = Singleton<ResourceManager>.I.Load(param.GetIconMaskPath()) as Texture2D;

                // The co-op path passes -1 as the icon's element argument, although the frame
                // colour and attribute still use the card's elementType.
                playerInfos[i].icon.Setup(charaTex, maskTex, param.cId, -1);
                playerInfos[i].icon.SetBG(param.WeaponType);
                playerInfos[i].icon.SetEvol((int)param.evolveStep);
                playerInfos[i].icon.SetRare(param.rarity);
                playerInfos[i].icon.SetFrameAttributeColor(param.elementType);

                playerInfos[i].SetupAttribute(param.elementType);
            }
        }
		else {
			// The deck path gathers parallel lists in HandUnits order first, so index i in each
			// list and in playerInfos refers to the same deck unit.
			int count = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;

			List<Texture2D> icons = new List<Texture2D>();
			List<Texture2D> mask = new List<Texture2D>();
			List<int> evols = new List<int>();
			List<int> rare = new List<int>();
			List<Refer.WeaponType> weapons = new List<Refer.WeaponType>();
			List<int> cIds = new List<int>();
			List<int> elementTypes = new List<int>();
			foreach( UnitModel.Param unit in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits ) {
				icons.Add(Singleton<ResourceManager>.I.Load(unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D);
				mask.Add(Singleton<ResourceManager>.I.Load(unit.Card.GetIconMaskPath()) as Texture2D);
				evols.Add((int)unit.Card.evolveStep);
				rare.Add(unit.Card.rarity);
				weapons.Add(unit.Card.WeaponType);
				cIds.Add(unit.Card.cId);
				elementTypes.Add(unit.Card.elementType);
			}
			for( int i=0; i<count; i++ ) {
				Refer.WeaponType weaponType = weapons[i];
				int rarity = rare[i];
				// In special-deck battles the weapon background is set to None and rarity to 0, so
				// neither shows on the icon.
				if(GlobalDataManager.I.IsSpecialDeckBattle()) {
					// スペシャルデッキ戦では武器アイコンもレアリティを非表示
					weaponType = Refer.WeaponType.None;
					rarity = 0;
				}
				playerInfos[i].icon.Setup(icons[i], mask[i], cIds[i], elementTypes[i]);
				playerInfos[i].icon.SetBG(weaponType);
				playerInfos[i].icon.SetEvol(evols[i]);
				playerInfos[i].icon.SetRare(rarity);
				playerInfos[i].icon.SetFrameAttributeColor(elementTypes[i]);

                playerInfos[i].SetupAttribute(elementTypes[i]);
			}
			// The helper panel appears only when a helper unit exists. In two-player co-op its
			// visibility and card are then overridden by the buddy.
			if(GlobalDataManager.I.m_Helper != null) {
				uiInGameHelper.gameObject.SetActive(true);
				SetupHelperIcon(GlobalDataManager.I.m_Helper.Card);
			}
			else {
				uiInGameHelper.gameObject.SetActive(false);
			}

			if( CoopManager.I.IsCoop2p ){
				uiInGameHelper.gameObject.SetActive(!CoopManager.I.IsSinglePlayer());
				if(CoopManager.I.buddyPlayer != null) {
					SetupHelperIcon(CoopManager.I.buddyPlayer.Card);
				}
			}
		}
	}
	
	/// <summary>
	/// Turns on relay display for every deck slot. Slots whose icon is a UI_FaceIconEx2D also get
	/// IsAlwaysChangeDisable, so switching to them is blocked.
	/// </summary>
	public void SetupTowerRelay() {
		int max = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
		for( int i=0; i<max; i++ ) {
			playerInfos[i].SetupRelay(i);

			//UI_FaceIconEx2Dを持っている場合は、キャラクターチェンジを無効にする
			UI_FaceIconEx2D faceIcon = playerInfos[i].icon as UI_FaceIconEx2D;
			if(faceIcon != null) {
				playerInfos[i].IsAlwaysChangeDisable = true;
			}
		}
	}

	/// <summary>
	/// Fills the helper panel from a card. Advanced-job cards get the job-level icon base, and
	/// other cards get the plain weapon base.
	/// </summary>
	private void SetupHelperIcon(CardModel.Param card)
	{
		var tex = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
		var maskTex = Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
		uiInGameHelper.icon.Setup(tex, maskTex, card.cId, card.elementType);
		uiInGameHelper.icon.SetBG(card.WeaponType);
		uiInGameHelper.icon.SetEvol((int)card.evolveStep);
		uiInGameHelper.icon.SetRare(card.rarity);
		uiInGameHelper.icon.SetFrameAttributeColor(card.elementType);
		if(card.IsAdvancedJob) {
			uiInGameHelper.SetAdvancedJobIconBases(card.WeaponType, card.advancedJobInfo.level);
		}
		else {
			uiInGameHelper.SetIconBases(card.WeaponType);
		}
		uiInGameHelper.SetupAttribute(card.elementType);
	}
	
	/// <summary>
	/// Sets the weapon-type frame and element for each slot and for the helper. Weapon type comes
	/// from the unit's equipped Weapon rather than the card, so changed equipment shows correctly.
	/// </summary>
	private void SetupIconBases()
	{
		if (CoopManager.I.IsCoop4)
		{
			for (int i = 0; i < maxPlayerNum; i++)
			{
                // Four-player co-op reads each room slot's clientInfo and skips empty slots.
                if (CoopManager.I.SlotList[i].clientInfo == null) { continue; }
                UnitModel.Param param = CoopManager.I.SlotList[i].clientInfo.UnitParam;
				Refer.WeaponType weaponType = param.Weapon.WeaponType;
				if( param.Card.IsAdvancedJob ) {
					playerInfos[i].SetAdvancedJobIconBases(weaponType, param.Card.advancedJobInfo.level);
				}
				else {
					playerInfos[i].SetIconBases(weaponType);
				}
                playerInfos[i].SetupAttribute(CoopManager.I.SlotList[i].clientInfo.UnitParam.Card.elementType);
            }
        }
		else if(CoopManager.I.IsCoop2p ){
			int max = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			for( int i=0; i<max; i++ ) {
				UnitModel.Param param = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[i];
				Refer.WeaponType weaponType = param.Weapon.WeaponType;
				if( param.Card.IsAdvancedJob ) {
					playerInfos[i].SetAdvancedJobIconBases(weaponType, param.Card.advancedJobInfo.level);
				}
				else {
					playerInfos[i].SetIconBases(weaponType);
				}
				playerInfos[i].SetupAttribute(GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[i].Card.elementType);
			}
            // In two-player co-op the helper panel shows the buddy client's weapon base and card
            // element instead of a helper unit.
            CoopManager.ClientInfo client = CoopManager.I.buddyInfo;
            if (client != null)
            {
                Refer.WeaponType weaponType = client.weapon.WeaponType;
                if (client.UnitParam.Card.IsAdvancedJob)
                {
                    uiInGameHelper.SetAdvancedJobIconBases(weaponType, client.UnitParam.Card.advancedJobInfo.level);
                }
                else
                {
                    uiInGameHelper.SetIconBases(weaponType);
                }
                uiInGameHelper.SetupAttribute(client.card.elementType);
            }
        }
		else {
			int max = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			for( int i=0; i<max; i++ ) {
				UnitModel.Param param = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[i];
				Refer.WeaponType weaponType = param.Weapon.WeaponType;
				if( param.Card.IsAdvancedJob ) {
					playerInfos[i].SetAdvancedJobIconBases(weaponType, param.Card.advancedJobInfo.level);
				}
				else {
					playerInfos[i].SetIconBases(weaponType);
				}
				playerInfos[i].SetupAttribute(GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[i].Card.elementType);
			}
			// Solo play decorates the helper panel only when a helper unit is set.
			if(GlobalDataManager.I.m_Helper != null) {
				UnitModel.Param param = GlobalDataManager.I.m_Helper;
				Refer.WeaponType weaponType = param.Weapon.WeaponType;
				if( param.Card.IsAdvancedJob ) {
					uiInGameHelper.SetAdvancedJobIconBases(weaponType, param.Card.advancedJobInfo.level);
				}
				else {
					uiInGameHelper.SetIconBases(weaponType);
				}
				uiInGameHelper.SetupAttribute(GlobalDataManager.I.m_Helper.Card.elementType);
			}
		}
	}

	/// <summary>
	/// Hides the icon of the slot being played and of slots with no Player, then stacks the rest
	/// into playerIconsPos from the highest slot index down.
	/// </summary>
	public void SetupTransforms(int currentCharacterSlotNo)
	{
		int cursor = 0;

		bool tournament = InGameManager.I.IsTournament;
		// Iterating from the last slot means the highest index takes the top position. With
		// current slot 1 and players in 0, 2 and 3, slot 3 goes to y -80, slot 2 to -208 and slot
		// 0 to -336.
		for( int i=playerInfos.Length-1; i>=0; --i ) {
			UI_InGamePlayer p = playerInfos[i];
			if( i == currentCharacterSlotNo )
			{
				p.gameObject.SetActive(false);
			}
			else if( playerInfos[i].Player == null )
			{
				p.gameObject.SetActive(false);
			}
			else
			{
				//コロシアムでは表示しない
				p.gameObject.SetActive(!tournament);

				p.transform.parent = headerCharaRoot.transform;
				float addPosX = playerIconsPos[cursor].x;
				float addPosY = playerIconsPos[cursor].y;

				// Mirrors x so the column sits against the left edge when friend icons are
				// configured to the left.
				if (GlobalDataManager.I.m_Config.IsFriendIconLeft)
				{
					addPosX *= -1;
				}
				p.transform.localPosition = new Vector3(addPosX, addPosY, 0);
				cursor++;
			}
		}
	}

	/// <summary>
	/// Uses the display cap as the visible limit.
	/// </summary>
	public void AddEventLog( string text )
	{
		AddEventLog( text, EVENT_LOG_DISPLAY_MAX );
	}

	/// <summary>
	/// Local y of the first log row; each later row sits 32 units lower.
	/// </summary>
	private static float eventLogOffsetY = -134;
	/// <summary>
	/// Places a pooled log under the top anchor opposite the friend icons and starts its appear
	/// animation. It joins the visible list, or is hidden and queued once maxCount logs are already
	/// shown.
	/// </summary>
	public void AddEventLog( string text, int maxCount )
	{
		// Weapon-enhance quests show no event logs at all.
		if (InGameManager.I.JudgeQuestGameType(Refer.QuestGameType.WeaponEnhance)) {
			return;
		}
		GameObject obj = Resources.Load("UI/Prefabs/UI_EventLog") as GameObject;
		// The log is borrowed from CachedObjectManager's pool. Release hands it back in
		// CleanupEventLogs and UpdateEnemyAppearLog.
		var eventLog = Singleton<CachedObjectManager>.I.BorrowObject( obj ) as UI_EventLog;
		// Logs go to the right anchor when friend icons are on the left or in a tournament, and
		// the label pivot follows that side.
		bool isLeft = GlobalDataManager.I.m_Config.IsFriendIconLeft || Singleton<InGameManager>.I.IsTournament;
		if (isLeft) {
			eventLog.transform.parent = rightTopAnchor.transform;
			eventLog.label.pivot = UIWidget.Pivot.TopRight;
		}
		else {
			eventLog.transform.parent = leftTopAnchor.transform;
			eventLog.label.pivot = UIWidget.Pivot.TopLeft;
		}
		eventLog.label.transform.localPosition = Vector3.zero;
		// The row follows the current visible count: with 3 logs shown the new one sits at 3 × -32
		// - 134 = -230.
		eventLog.transform.localPosition = new Vector3( 0, eventLogs.Count *-32 + eventLogOffsetY, 0 );
		eventLog.transform.localScale = Vector3.one;
		// Appear is called even when the log is about to be queued. The queued log keeps that
		// start and is re-shown later by UpdateEnemyAppearLog.
		eventLog.Appear( text, eventLogAddCurrentFrameNum * 0.3f, isLeft);

		// Only logs that join the visible list raise the per-frame delay counter, so queued logs
		// add no stagger.
		if( eventLogs.Count < maxCount ) {
			eventLogs.Add( eventLog );
			eventLogAddCurrentFrameNum ++;
		}
		else {
			eventLog.gameObject.SetActive(false);
			eventLogsWait.Add( eventLog );
		}
	}

	/// <summary>
	/// Returns every visible and queued log to the pool and resets the stagger counter.
	/// </summary>
	public void CleanupEventLogs()
	{
		if(eventLogs == null) { return; }
		foreach(var eventLog in eventLogs) {
			eventLog.Release();
		}
		eventLogs.Clear();

		// Queued logs were deactivated in AddEventLog and are switched back on before being
		// released.
		foreach(var eventLog in eventLogsWait) {
			eventLog.gameObject.SetActive(true);
			eventLog.Release();
		}
		eventLogsWait.Clear();

		eventLogAddCurrentFrameNum = 0;
	}

	/// <summary>
	/// A negative leastTime removes the countdown widget. Otherwise the widget is created on first
	/// use under the top anchor opposite the friend icons and updated each call.
	/// </summary>
	public void DrawRemainingTime( float leastTime, bool isWaitResult ) 
	{
		if( leastTime >= 0 ) { 
			//生成
			if( remainingTime == null ) { 
				GameObject obj;
				obj = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_InGameRemainingTime" ) );
				remainingTime = obj.GetComponent<UI_InGameRemainingTime>();
			}
		
			//更新
			Transform parent = null;
			string label = string.Empty;
			if (GlobalDataManager.I.m_Config.IsFriendIconLeft) { 
				parent = rightTopAnchor.transform;
			}
			else {
				parent = leftTopAnchor.transform;
			}
			if( isWaitResult == false ) { 
				label = RemainingTimeText;
			}
			else { 
				label = AttackResultWaitTime;
			}

			// The widget sits at y -105 below the player header, or at -135 in hit-score and
			// damage-attack modes.
			float playerHeaderHeight = -105f;

			if (Singleton<InGameManager>.I.IsHitScoreAttack || Singleton<InGameManager>.I.IsDamageAttack)
			{
				playerHeaderHeight = -135f;
			}
			remainingTime.UpdateRemainingTime(parent, leastTime, label, playerHeaderHeight);
			// The pop tween plays only when the whole-second value changes: 12.7 then 12.3 both
			// truncate to 12 with no pop, and 11.9 triggers it.
			if ( prevRemainingTime != (int)leastTime ) { 
			    remainingTime.SetPopTween();
			}
			prevRemainingTime = (int)leastTime;
		}
		else { 
			//まだあったら削除
			if( remainingTime != null ) { 
				GameObject.Destroy( remainingTime.gameObject );
				remainingTime = null;
			}
		}
	}

	// 残り時間・ステージクリア時間用文言
	private string _RemainingTimeText;
	/// <summary>
	/// Fetched from MessageManager on first use and cached. An empty result is not cached, so it is
	/// asked for again on each access.
	/// </summary>
	private string RemainingTimeText
	{
		get
		{
			if (string.IsNullOrEmpty(_RemainingTimeText))
			{
				_RemainingTimeText = MessageManager.I.GetMessage( Common_msg.INGAME_REMAINING_TIME );
			}
			return _RemainingTimeText;
		}
	}

	private string _AttackResultWaitTime;
	private string AttackResultWaitTime 
	{
		get {
			if(string.IsNullOrEmpty(_AttackResultWaitTime)) {
				_AttackResultWaitTime = MessageManager.I.GetMessage( Common_msg.INGAME_TIME_ATTACK_RESULT_WAIT_TIME );
			}
			return _AttackResultWaitTime;
		}
	}


	// タイムアタック用時限式UI処理
	public void DrawRemainingTime_TimeAttack( float leastTime, string assetName )
	{
		// Creates the mode-specific widget from a prefab path built from assetName, then forwards
		// each time value with the previous float value. A negative time removes it.
		if( leastTime >= 0 ) { 
			//生成
			if( timeAttackRemainingTimeObj == null ) { 
				// The prefab path follows the pattern "UI/Prefabs/UI_InGame{assetName}RemainTime".
				string uiPath = string.Format("UI/Prefabs/UI_InGame{0}RemainTime", assetName);
				GameObject obj;
				obj = GameObject.Instantiate(Resources.Load(uiPath)) as GameObject;
				obj.transform.parent = topAnchor.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				timeAttackRemainingTimeObj = obj.GetComponent<UI_InGameTimeAttackRemainTime>();
				// When the widget closes itself through this callback, the reference is cleared so
				// the next call builds a fresh one.
				timeAttackRemainingTimeObj.Open(new Action(() => { 
					GameObject.Destroy(timeAttackRemainingTimeObj.gameObject);
					timeAttackRemainingTimeObj = null;
				}));

				// Dangerous time attack sets the widget's warning time to 0.
				if (InGameManager.IsValid() && InGameManager.I.JudgeQuestGameType(Refer.QuestGameType.DangerousTimeAttack))
				{
					timeAttackRemainingTimeObj.SetWarningTime(0.0f);
				}
			}
		
			//更新
			if( timeAttackRemainingTimeObj != null ) { 
				timeAttackRemainingTimeObj.SetTime(leastTime, prevRemainingTimeF);
			}
			prevRemainingTime = (int)leastTime;
			prevRemainingTimeF = leastTime;
		}
		else { 
			//まだあったら削除
			if( timeAttackRemainingTimeObj != null ) { 
				GameObject.Destroy( timeAttackRemainingTimeObj.gameObject );
				timeAttackRemainingTimeObj = null;
			}
		}
	}
	/// <summary>
	/// Lets callers remove the time-attack widget without passing a negative time.
	/// </summary>
	public void DestroyTimeAttackRemainingTimeObj()
	{
		if( timeAttackRemainingTimeObj != null ) { 
			GameObject.Destroy( timeAttackRemainingTimeObj.gameObject );
			timeAttackRemainingTimeObj = null;
		}
	}

	// 加点時・減点時のUI処理
	public void PlayTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Zero counts as an add, so it plays the gain popup and sound.
		if(score >= 0)
		{
			PlayAddTimeAttackScoreTime(score, startPos3D);
		}
		else
		{
			PlaySubTimeAttackScoreTime(score, startPos3D);
		}
	}
	/// <summary>
	/// Spawns a pooled "+time" popup that flies from the hit point to the timer digits, plays the
	/// gain sound and time-extension effect, then adds the time to the widget. Nothing happens
	/// without a widget or once the mission is finished.
	/// </summary>
	public void PlayAddTimeAttackScoreTime( float score, Vector3 startPos3D )
	{
		if( timeAttackRemainingTimeObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if (addTimeScore == null)
			{
				addTimeScore = Resources.Load("Common/Prefabs/AddTimeScore");
			}
			// The popup is borrowed from the pool and parented to damageFontRoot. It is tracked in
			// addTimeScores so UpdateTimeAttackUI can destroy it once IsEnd is set.
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore ats = obj.GetComponent<AddTimeScore>();
			ats.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			ats.transform.position = ats.Get2DStartPosition();
			ats.transform.localScale = Vector3.one;
			ats.parentLabel = timeAttackRemainingTimeObj.objNumsRoot;
			ats.scoreValue = score;
			ats.startPosition = startPos3D;
			addTimeScores.Add(ats);
			Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack", false, 0f, false, false);
			// Any running extension effect is destroyed first, so repeated gains never stack
			// effects.
			if (remainingTimeAddEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(remainingTimeAddEffect, true);
				remainingTimeAddEffect = null;
			}
			remainingTimeAddEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeExtension);
			if(remainingTimeAddEffect != null)
			{
				remainingTimeAddEffect.Parent = timeAttackRemainingTimeObj.transform;
				remainingTimeAddEffect.LocalPosition = new Vector3(0.0f, -100.0f, 0.0f);
				remainingTimeAddEffect.LocalScale = Vector3.one;
			}
			//残り時間の計算
			timeAttackRemainingTimeObj.AddTime(score);
		}
	}

	/// <summary>
	/// Same flow as the add path for a time penalty, without sound or effect. SubTime receives the
	/// negative score as given.
	/// </summary>
	public void PlaySubTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		if (timeAttackRemainingTimeObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if (timeScoreSub == null)
			{
				timeScoreSub = Resources.Load("Common/Prefabs/TimeScoreSub");
			}
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(timeScoreSub as GameObject);
			TimeScoreSub tss = obj.GetComponent<TimeScoreSub>();
			tss.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			tss.transform.position = tss.Get2DStartPosition();
			tss.transform.localScale = Vector3.one;
			tss.parentLabel = timeAttackRemainingTimeObj.objNumsRoot;
			tss.scoreValue = score;
			tss.startPosition = startPos3D;
			timeScoreSubs.Add(tss);

			//残り時間の計算
			timeAttackRemainingTimeObj.SubTime(score);
		}
	}

	//自動削除
	void UpdateTimeAttackUI()
	{
		// Pruning runs only in time-attack mode; the tower and racing variants prune the same
		// lists under their own mode flags.
		if(!Singleton<InGameManager>.I.IsTimeAttack) { return; }
		// Finished popups are collected first and removed afterwards, because changing a List
		// while enumerating it with foreach throws.
		List<AddTimeScore> endedAddTimeScores = new List<AddTimeScore>();
		foreach (var ats in addTimeScores)
		{
			if (ats.IsEnd)
			{
				endedAddTimeScores.Add(ats);
			}
		}

		foreach (var ats in endedAddTimeScores)
		{
			GameObject.Destroy(ats.gameObject);
			addTimeScores.Remove(ats);
		}

		//終了したScoreAddを消す
		List<TimeScoreSub> endedTimeScoreSubs = new List<TimeScoreSub>();
		foreach (var tss in timeScoreSubs)
		{
			if (tss.IsEnd)
			{
				endedTimeScoreSubs.Add(tss);
			}
		}
		foreach (var tss in endedTimeScoreSubs)
		{
			GameObject.Destroy(tss.gameObject);
			timeScoreSubs.Remove(tss);
		}
	}

	// タワアタ用時限式UI処理
	public void DrawRemaining_TowerAttack( float leastTime, int leastFloor ) {
		// Same create, update and destroy flow as the time-attack widget, plus the floor count.
		// Its close callback clears the reference as well.
		if( leastTime >= 0 ) { 
			//生成
			if( TowerAttackRemainObj == null ) { 
				GameObject obj = Resources.Load( "UI/Prefabs/UI_InGameTowerAttackRemain" ) as GameObject;
				obj = GameObject.Instantiate( obj ) as GameObject;
				obj.transform.parent = topAnchor.transform;
				obj.transform.localPosition = Vector3.zero;
				
				obj.transform.localScale = Vector3.one;
				
				TowerAttackRemainObj = obj.GetComponent<UI_InGameTowerAttackRemain>();
				TowerAttackRemainObj.Open( delegate { 
					GameObject.Destroy( TowerAttackRemainObj.gameObject );
					TowerAttackRemainObj = null;
				} );
			}
		
			//更新
			if( TowerAttackRemainObj != null ) {
				TowerAttackRemainObj.SetTime( leastTime ,prevRemainingTimeF );
				DrawRemaining_TowerAttackFloor( leastFloor );
			}
			prevRemainingTime = (int)leastTime;
			prevRemainingTimeF = leastTime;
		}
		else { 
			//まだあったら削除
			if( TowerAttackRemainObj != null ) { 
				GameObject.Destroy( TowerAttackRemainObj.gameObject );
				TowerAttackRemainObj = null;
			}
		}
	}
	// 踏破階更新
	public void DrawRemaining_TowerAttackFloor( int leastFloor ) 
	{
		// Safe to call before the widget exists; the floor update is then skipped.
		if( TowerAttackRemainObj != null ) { 
			TowerAttackRemainObj.SetFloor(leastFloor);
		}
	}

	// 加点時・減点時のUI処理
	public void PlayTowerAttackScoreTime( float score, Vector3 startPos3D )
	{
		// Zero and positive scores go to the add path.
		if(score >= 0)
		{
			PlayAddTowerAttackScoreTime( score, startPos3D );
		}
		else
		{
			PlaySubTowerAttackScoreTime( score, startPos3D );
		}
	}
	/// <summary>
	/// Tower variant of the gain popup. It targets the tower widget's timer digits and plays the
	/// gain sound, but creates no extension effect.
	/// </summary>
	public void PlayAddTowerAttackScoreTime( float score, Vector3 startPos3D )
	{
		if( TowerAttackRemainObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if (addTimeScore == null)
			{
				addTimeScore = Resources.Load("Common/Prefabs/AddTimeScore");
			}
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore ats = obj.GetComponent<AddTimeScore>();
			ats.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			ats.transform.position = ats.Get2DStartPosition();
			ats.transform.localScale = Vector3.one;
			ats.parentLabel = TowerAttackRemainObj.objTimerNumsRoot;
			ats.scoreValue = score;
			ats.startPosition = startPos3D;
			addTimeScores.Add(ats);

			Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack", false, 0f, false, false);
			
			//残り時間の計算
			TowerAttackRemainObj.AddTime(score);
			
		}
	}
	/// <summary>
	/// Tower variant of the penalty popup, guarded the same way by the widget and the mission
	/// state.
	/// </summary>
	public void PlaySubTowerAttackScoreTime( float score, Vector3 startPos3D )
	{
		if( TowerAttackRemainObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			// 減点ラベル再生のための処理
			if (timeScoreSub == null)
			{
				timeScoreSub = Resources.Load("Common/Prefabs/TimeScoreSub");
			}
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(timeScoreSub as GameObject);
			TimeScoreSub tss = obj.GetComponent<TimeScoreSub>();
			tss.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			tss.transform.position = tss.Get2DStartPosition();
			tss.transform.localScale = Vector3.one;
			tss.parentLabel = TowerAttackRemainObj.objTimerNumsRoot;
			tss.scoreValue = score;
			tss.startPosition = startPos3D;
			timeScoreSubs.Add(tss);
			
			//残り時間の計算
			TowerAttackRemainObj.SubTime(score);
		}
	}
	
	//自動削除
	void UpdateTowerAttackUI()
	{
		// タワアタorタワアタチャレンジでない
		if(!Singleton<InGameManager>.I.IsTowerAttack && !Singleton<InGameManager>.I.IsTowerTimeAttack)
		{
			return;
		}

		// Runs when either the tower-attack or the tower time-attack flag is set, with the same
		// collect-then-remove pruning as the time-attack path.
		List<AddTimeScore> endedAddTimeScores = new List<AddTimeScore>();
		foreach( var ats in addTimeScores ) {
			if( ats.IsEnd ) {
				endedAddTimeScores.Add( ats );
			}
		}
		foreach( var ats in endedAddTimeScores ) {
			GameObject.Destroy( ats.gameObject );
			addTimeScores.Remove( ats );
		}
		

		//終了したScoreAddを消す
		List<TimeScoreSub> endedTimeScoreSubs = new List<TimeScoreSub>();
		
		foreach( var tss in timeScoreSubs ) {
			if( tss.IsEnd ) {
				endedTimeScoreSubs.Add( tss );
			}
		}
		foreach( var tss in endedTimeScoreSubs ) {
			GameObject.Destroy( tss.gameObject );
			timeScoreSubs.Remove( tss );
		}
	}

	// レーシング時限式UI処理
	public void DrawRemaining_Racing( float leastTime, int leastLap ) {
		// Racing countdown widget, built from its own prefab. Each call also shows the remaining
		// laps, and a negative time removes it.
		if( leastTime >= 0 ) { 
			//生成
			if( RacingRemainObj == null ) { 
				GameObject obj = Resources.Load( "UI/Prefabs/UI_InGameRacingRemain" ) as GameObject;
				obj = GameObject.Instantiate( obj ) as GameObject;
				obj.transform.parent = topAnchor.transform;
				obj.transform.localPosition = Vector3.zero;
				
				obj.transform.localScale = Vector3.one;
				
				RacingRemainObj = obj.GetComponent<UI_InGameRacingRemain>();
				RacingRemainObj.Open( delegate { 
					GameObject.Destroy( RacingRemainObj.gameObject );
					RacingRemainObj = null;
				} );
			}
		
			//更新
			if( RacingRemainObj != null ) {
				RacingRemainObj.SetTime( leastTime ,prevRemainingTimeF );
				RacingRemainObj.SetLap( leastLap );
			}
			prevRemainingTime = (int)leastTime;
			prevRemainingTimeF = leastTime;
		}
		else { 
			//まだあったら削除
			if( RacingRemainObj != null ) { 
				GameObject.Destroy( RacingRemainObj.gameObject );
				RacingRemainObj = null;
			}
		}
	}
	
	//自動削除
	void UpdateRacingUI()
	{
		// レーシングでない
		if(!Singleton<InGameManager>.I.IsRacing)
		{
			// Outside racing the popups are left for the other modes' pruning.
			return;
		}
		
		List<AddTimeScore> endedAddTimeScores = new List<AddTimeScore>();
		foreach( var ats in addTimeScores ) {
			if( ats.IsEnd ) {
				endedAddTimeScores.Add( ats );
			}
		}
		foreach( var ats in endedAddTimeScores ) {
			GameObject.Destroy( ats.gameObject );
			addTimeScores.Remove( ats );
		}
		
		
		//終了したScoreAddを消す
		List<TimeScoreSub> endedTimeScoreSubs = new List<TimeScoreSub>();
		foreach( var tss in timeScoreSubs ) {
			if( tss.IsEnd ) {
				endedTimeScoreSubs.Add( tss );
			}
		}
		foreach( var tss in endedTimeScoreSubs ) {
			GameObject.Destroy( tss.gameObject );
			timeScoreSubs.Remove( tss );
		}
	}

	// 加点時のUI処理
	public void PlayRacingScoreTime(float score, Vector3 startPos3D, float scaleMin = -1, float scaleMax = -1)
	{
		// Projects a world-space hit position into the 2D UI camera space and then plays the
		// racing popup there. Nothing happens without both cameras, a racing widget, or while the
		// mission is finished.
		if(RacingRemainObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(Singleton<CameraManager>.I.root3D != null && Singleton<CameraManager>.I.root2D != null)
			{
				var screenPos = Singleton<CameraManager>.I.root3D.WorldToScreenPoint( startPos3D );

				// A negative z means the point is behind the 3D camera, so the whole vector is
				// negated before depth is zeroed for the 2D conversion.
				if(screenPos.z < 0.0f)
				{
					screenPos = screenPos * (-1.0f);
				}
				screenPos.z = 0.0f;
				
				var worldPos2D = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint( screenPos );

				PlayRacingScoreTime2D(score, worldPos2D, scaleMin, scaleMax);
			}
		}
	}

	// 加点時・減点時のUI処理
	public void PlayRacingScoreTime2D( float score, Vector3 startPos2D, float scaleMin = -1, float scaleMax = -1)
	{
		// The popup is spawned before the widget's time changes, with its sign choosing AddTime or
		// SubTime.
		if(RacingRemainObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(score >= 0)
			{
				PlayAddRacingScoreTime( score, startPos2D, RacingRemainObj.objTimerNumsRoot, scaleMin, scaleMax );
				RacingRemainObj.AddTime(score);
			}
			else
			{
				PlaySubRacingScoreTime( score, startPos2D, RacingRemainObj.objTimerNumsRoot );
				RacingRemainObj.SubTime(score);
			}
		}
	}
	/// <summary>
	/// This method does not check the widget or the mission itself; PlayRacingScoreTime2D does. The
	/// popup starts exactly at the given 2D position through StartLocalPosition.
	/// </summary>
	public void PlayAddRacingScoreTime( float score, Vector3 startPos2D, GameObject goParent, float scaleMin = -1, float scaleMax = -1 )
	{
		if (addTimeScore == null)
		{
			addTimeScore = Resources.Load("Common/Prefabs/AddTimeScore");
		}
		CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
		AddTimeScore ats = obj.GetComponent<AddTimeScore>();
		ats.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
		ats.transform.position = startPos2D;
		ats.transform.localScale = Vector3.one;
		ats.parentLabel = goParent;
		ats.scoreValue = score;
		ats.startPosition = startPos2D;
		ats.StartLocalPosition = startPos2D;
		ats.IsUseStartLocalPosition = true;

		// The default of -1 leaves the prefab's scale range alone; only positive values override
		// it.
		if(0.0f < scaleMin) { ats.paramScaleMin = scaleMin; }
		if(0.0f < scaleMax) { ats.paramScaleMax = scaleMax; }

		addTimeScores.Add(ats);

		Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack", false, 0f, false, false);
	}
	/// <summary>
	/// Penalty popup at a given 2D point, flying to goParent, with no sound.
	/// </summary>
	public void PlaySubRacingScoreTime( float score, Vector3 startPos2D, GameObject goParent )
	{
		// 減点ラベル再生のための処理
		if (timeScoreSub == null)
		{
			timeScoreSub = Resources.Load("Common/Prefabs/TimeScoreSub");
		}
		CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(timeScoreSub as GameObject);
		TimeScoreSub tss = obj.GetComponent<TimeScoreSub>();
		tss.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
		tss.transform.position = startPos2D;
		tss.transform.localScale = Vector3.one;
		tss.parentLabel = goParent;
		tss.scoreValue = score;
		tss.startPosition = startPos2D;
		tss.StartLocalPosition = startPos2D;
		tss.IsUseStartLocalPosition = true;
		timeScoreSubs.Add(tss);
	}

	/// <summary>
	/// 無限迷宮UI処理
	/// </summary>
	public void Draw_InfiniteDungeon(string floorText)
	{
		// 生成
		if(InfiniteDungeonObj == null)
		{
			// The floor widget is created once and then only updated with new text. Its close
			// callback clears the reference.
			GameObject obj = Resources.Load( "UI/Prefabs/InfiniteDungeon/UI_InGameInfiniteDungeon" ) as GameObject;
			obj = GameObject.Instantiate( obj ) as GameObject;
			obj.transform.parent = topAnchor.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			InfiniteDungeonObj = obj.GetComponent<UI_InGameInfiniteDungeon>();
			InfiniteDungeonObj.Open( delegate{
				GameObject.Destroy( InfiniteDungeonObj.gameObject );
				InfiniteDungeonObj = null;
			} );
		}
		
		// 更新
		if(InfiniteDungeonObj != null)
		{
			// When a boss counter exists, the floor text moves down by 118 so the two do not
			// overlap.
			float offsetY = 0.0f;
			if(bossCounter != null)
			{
				offsetY = 118.0f;
			}
			InfiniteDungeonObj.SetFloor(floorText, offsetY);
		}
	}

	private void UpdateInfiniteDungeoen()
	{
		
	}


	/// <summary>
	/// リトライボタンが使えるまでの時間を更新する
	/// </summary>
	void UpdateRetryTime()
	{
		// In the first phase the method only waits for StageManager to reach Playing. After that,
		// real time (not scaled time) is subtracted from the retry wait, and the result is clamped
		// at zero.
		if( !isStartPlayingQuest ){
			if( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying ){
				isStartPlayingQuest = true;
			}
		}
		else{
			if( 0f < waitRetryTime ){
				waitRetryTime -= TimeManager.I.RealTimeSpan;
				if( 0f > waitRetryTime ){
					waitRetryTime = 0f;
				}
			}
		}
	}

	/// <summary>
	/// The per-mode popup pruning and the retry timer run before the early returns, so they advance
	/// even when no Player is controlled.
	/// </summary>
	void Update()
	{
		//ダリアタ時限式UI処理
		UpdateTimeAttackUI();

		//タワアタ時限式UI処理
		UpdateTowerAttackUI();

		//レーシング時限式UI処理
		UpdateRacingUI();

		// 無限迷宮UI処理
		UpdateInfiniteDungeoen();

		// リトライボタン使用時間更新
		UpdateRetryTime();
		
		// Everything below needs a live local Player; other character types stop here.
		if (!CharacterManager.IsValid())
			return;
		
		if(null == CharacterManager.I.myChara)
			return;

		Character myChara = CharacterManager.I.myChara;

		Player myPlayer = CharacterManager.I.myChara as Player;
		if (myPlayer == null)
			return;

		// Only a real change of player calls OnChangePlayer. The first assignment just records the
		// player without resyncing the overflow gauge.
		if (lastPlayer == null) {
			lastPlayer = myPlayer;
		}
		else if(lastPlayer != myPlayer) {
			lastPlayer = myPlayer;
			OnChangePlayer(myPlayer);
		}

		// Gauges update before the slot lookup, so they still draw when GetUISlotNo cannot map the
		// player.
		UpdateGage(myPlayer);
		
		// A result of -1 happens in two-player co-op when the player is not in partyMembers. The
		// icon, weapon, minimap and adventure-button updates are then skipped for this frame.
		int slotNo = GetUISlotNo( myPlayer.PlayerSlotNo );
		if(slotNo == -1)
		{
			return;
		}

		// キャラアイコン更新
		if(null != myChara && playerInfos.Length > slotNo)
		{
			// The large own-character icon copies its textures from the matching party slot each
			// frame, with the same special-deck hiding used in SetupIcons.
			var player = playerInfos[slotNo];
			Refer.WeaponType weaponType = myPlayer.EquipWeapon.type;
			int rarity = myPlayer.unit.Card.rarity;
			if(GlobalDataManager.I.IsSpecialDeckBattle()) {
				// スペシャルデッキ戦では武器アイコンもレアリティを非表示
				weaponType = Refer.WeaponType.None;
				rarity = 0;
			}
			myCharaIcon.Setup(player.icon.charaTex, player.icon.maskTex, myPlayer.unit.Card.cId, myPlayer.unit.Card.elementType);
			myCharaIcon.SetBG(weaponType);
			myCharaIcon.SetEvol((int)myPlayer.unit.Card.evolveStep);
			myCharaIcon.SetRare(rarity);
			myCharaIcon.SetFrameAttributeColor(myPlayer.unit.Card.elementType);

			SetupAttributeIcon( myPlayer.unit.Card.elementType );
		}
		// The status tint goes on the icon every frame, so it follows status changes.
		myCharaIcon.SetCharaColor(myPlayer.StatusColor);

        Refer.WeaponType type = myPlayer.EquipWeapon.type;
        if (type != Refer.WeaponType.None)
        {
            // The sprite is replaced only when the atlas index differs, avoiding a sprite reset
            // every frame.
            int iconIndex = myCharaWeaponIcon.atlas.GetIndexByName(myPlayer.unit.Card.GetWeaponIconSpriteName());
            if (myCharaWeaponIcon.index != iconIndex )
            {
                myCharaWeaponIcon.SetSprite(myCharaWeaponIcon.atlas, iconIndex);
            }
        }

        // UiSizeAdjust does nothing unless width or minimap side changed. The crossfade texture is
        // resized only when its integer size differs from the panel.
        UiSizeAdjust();
        if ((int)crossfade.width != (int)panelWidth)
        {
            crossfade.width = (int)panelWidth;
        }
        if ((int)crossfade.height != (int)panelHeight)
        {
            crossfade.height = (int)panelHeight;
        }

		// The Darkness status turns on the minimap blind effect for as long as it lasts.
		if(myPlayer.GetStatus(Refer.Status.Darkness) != null) {
			miniMap.SetBlindEffect(true);
		}
		else {
			miniMap.SetBlindEffect(false);
		}

		// In adventure quests the skill buttons hide while the player is dead, in snipe mode, or
		// when the Rensen buttons are showing. Otherwise they are disabled while IsChangingChanger
		// is true.
		if(GlobalDataManager.I.m_CurrentGeneratedQuest.IsAdventureQuest)
		{
			if(myPlayer.IsDead() || myPlayer.IsSnipeMode() || RensenButtonRoot.activeSelf) {
				AdventureButtonoRoot.gameObject.SetActive(false);
			} else {
				AdventureButtonoRoot.gameObject.SetActive(true);
				bool isAttacable = !myPlayer.IsChangingChanger();
				foreach(var adSkillBtn in ui_adventureButtons)
				{
					adSkillBtn.SetEnable(isAttacable);	
				}
			}
		}
		
		// イベントログ更新
		UpdateEnemyAppearLog();
		
	}

	/// <summary>
	/// Turns the player's HP and SP into bar scales and digit sprites. It also handles overflow
	/// bars, the low-HP warning tint, the greyed SP bar and the burst gauge.
	/// </summary>
	private void UpdateGage( Player player )
	{
		// ゲージUI
		int hp    = player.Hp;
		int maxHp = player.MaxHp;
		int sp    = player.DisplaySp;
		int maxSp = (int)player.MaxSp;
		// Dead players and enemy puppets show empty HP and SP whatever their stored values.
		if(player.IsDead() || player.IsEnemyPuppet)
		{
			hp = 0;
			sp = 0;
		}
		// The ratios are plain fractions of the maximum, so SP above its maximum gives a value
		// over 1, which the overflow bar below reads.
		float hpPar = hp * 1.0f / maxHp;
		float spPar = sp * 1.0f / maxSp;

		//HP増加分ゲージ設定
		if (HpOverFlowGauge != null)
		{
			if (player.OverFlowHp.IsHpOverflow())
			{
				// The overflow bar length is the overflow amount over max HP: 250 overflow on 1000
				// max gives a quarter-length bar.
				float overflowRate = (int)player.OverFlowHp.val * 1.0f / maxHp;
				UpdateHpOverflowGauge(overflowRate);
			}
			else
			{
				// SetHpOverflowGauge is called only when the bar is still active, so the HP digits
				// are recoloured once rather than every frame.
				if (HpOverFlowGauge.gameObject.activeSelf)
					SetHpOverflowGauge(false);
			}
		}
		
		//HPゲージ設定
		myCharaHpGauge1.scale = new Vector2(hpPar, 1);
		// The second bar eases toward the real ratio with DeltaTime3D as the lerp factor, leaving
		// a trailing bar. It stops moving while that delta is zero.
		myCharaHpGauge2.scale = new Vector2(Mathf.Lerp(myCharaHpGauge2.scale.x, hpPar, TimeManager.I.DeltaTime3D), 1);

		//SPゲージ設定 SPオーバーフロー表示
		if (SpOverFlowGage != null)
		{
			int gageColor = 0;
			if (player.IsSpOverflow)
			{
				float rate;
				if (spPar <= 1)
				{
					rate = 0.0f;
				}
				else
				{
					// Keeps the fraction above each full bar, shifted by 0.001 so whole multiples
					// read as full. spPar 1.5 gives (1.499×1000 % 1000)×0.001 = 0.499, and spPar
					// 2.0 gives 0.999 instead of 0.
					rate = ((spPar - 0.001f)* 1000 % 1000)*0.001f;
				}
				// The tier is the whole part of spPar minus 0.01, clamped to 0–2: 1.5 gives 1
				// (purple), 2.0 gives 1 because 1.99 truncates, and 2.5 or more gives 2 (yellow).
				gageColor = Mathf.Clamp((int)(spPar - 0.01f), 0, 2);
				SpOverFlowGage.color = SP_GAGE_COLOR[gageColor];

				SpOverFlowGage.scale = new Vector2(rate, 1);
				//SP増加分ゲージを実行中はメインゲージ上限を100%にする
				spPar = Mathf.Clamp(spPar, 0.0f, 1.0f);
			}
			else
			{
				SpOverFlowGage.scale = new Vector2(0, 1);
			}

			// The main bar takes the tier below the overflow bar: at spPar 2.5 the overflow bar is
			// yellow and the main bar purple. Without overflow both end at white.
			gageColor = Mathf.Max(gageColor - 1, 0);
			myCharaSpGauge1.color = SP_GAGE_COLOR[gageColor];
		}
		myCharaSpGauge1.scale = new Vector2(spPar, 1);
		myCharaSpGauge2.scale = new Vector2(Mathf.Lerp(myCharaSpGauge2.scale.x, spPar, TimeManager.I.DeltaTime3D), 1);
        
		//HP数値
		int hpVal = Mathf.Min((int)Mathf.Pow(10f, myCharaHpLabel.Count) - 1, hp);
		// The shown HP is first capped at the largest number the digit sprites can hold (4 labels
		// allow 9999). Overflow HP is then added, so during overflow the shown value is HP plus
		// overflow.
		if (player.OverFlowHp.IsHpOverflow())
		{
			hpVal += (int)player.OverFlowHp.val;
		}

		if (oldHp != hpVal)
		{
			oldHp = hpVal;
			// Label 0 is the ones digit and later labels hold higher digits. A label is shown only
			// while value remains or it is label 0, so 305 on four labels shows 5, 0, 3 and hides
			// the fourth, and 0 still shows "0".
			for (int i = 0; i < myCharaHpLabel.Count; i++)
			{
				exSprite sprite = myCharaHpLabel[i];
				int cell = hpVal % 10;
				if (i == 0 || 0 < hpVal)
				{
					sprite.gameObject.SetActive(true);
					sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("battle_font_" + cell));
					sprite.Commit();
				}
				else
				{
					sprite.gameObject.SetActive(false);
				}
				hpVal /= 10;
			}
		}

		//HP最大値
		int maxHpVal = Mathf.Min((int)Mathf.Pow(10f, myCharaMaxHpLabel.Count) - 1, maxHp);
		// Same digit drawing for max HP. Each visible digit also adds 11 to an x offset applied to
		// label 0, so three digits move it to x 33.
		if (oldMaxHp != maxHpVal)
		{
			oldMaxHp = maxHpVal;
			var movePos = myCharaMaxHpLabel[0].transform.localPosition;
			movePos.x = 0;
			for (int i = 0; i < myCharaMaxHpLabel.Count; i++)
			{
				exSprite sprite = myCharaMaxHpLabel[i];
				int cell = maxHpVal % 10;
				if (i == 0 || 0 < maxHpVal)
				{
					sprite.gameObject.SetActive(true);
					sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("battle_font_" + cell));
					sprite.Commit();
					movePos.x += 11;
				}
				else
				{
					sprite.gameObject.SetActive(false);
				}
				maxHpVal /= 10;
			}
            myCharaMaxHpLabel[0].transform.localPosition = movePos;
		}

		//SP数値
		int spVal = Mathf.Min((int)Mathf.Pow(10f, myCharaSpLabel.Count) - 1, sp);
		// SP digits follow the HP digit rules, using DisplaySp capped by the label count.
		if (oldSp != spVal)
		{
			oldSp = spVal;
			for (int i = 0; i < myCharaSpLabel.Count; i++)
			{
				exSprite sprite = myCharaSpLabel[i];
				int cell = spVal % 10;
				if (i == 0 || 0 < spVal)
				{
					sprite.gameObject.SetActive(true);
					sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("battle_font_" + cell));
					sprite.Commit();
				}
				else
				{
					sprite.gameObject.SetActive(false);
				}
				spVal /= 10;
			}
		}
		
		//SP最大値
		int maxSpVal = Mathf.Min((int)Mathf.Pow(10f, myCharaMaxSpLabel.Count) - 1, maxSp);
		// Max SP digits move label 0 by 11 per visible digit, as max HP does.
		if (oldMaxSp != maxSpVal) { 
			oldMaxSp = maxSpVal;
			var movePos = myCharaMaxSpLabel[0].transform.localPosition;
			movePos.x = 0;
			for (int i = 0; i < myCharaMaxSpLabel.Count; i++)
			{
				exSprite sprite = myCharaMaxSpLabel[i];
				int cell = maxSpVal % 10;
				if (i == 0 || 0 < maxSpVal)
				{
					sprite.gameObject.SetActive(true);
					sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("battle_font_" + cell));
					sprite.Commit();
					movePos.x += 11;
				}
				else
				{
					sprite.gameObject.SetActive(false);
				}
				maxSpVal /= 10;
			}
            myCharaMaxSpLabel[0].transform.localPosition = movePos;
		}
		
		// At 20% HP or less a looping 0.5 s ping-pong tween named hazard_color_anim blends the
		// background between hpBGColor and red. Above that, the tween is stopped and the base
		// colour restored.
		if(hpPar <= 0.2f) {
			if(!iTween.IsRunningByName(gameObject, "hazard_color_anim")) {
				Action<float> backColorTween = (v) =>
				{
					myCharaHpBG.color = hpBGColor * (1 - v) + hpBGPinchColor * v;	
				};
				iTween.ValueTo(gameObject, iTween.Hash("name", "hazard_color_anim", "from", 0, "to", 1, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "onupdate",  backColorTween));
			}
		}
		else {
			if(iTween.IsRunningByName(gameObject, "hazard_color_anim")) {
				myCharaHpBG.color = hpBGColor;
				iTween.StopByName(gameObject, "hazard_color_anim");
			}
		}
		
		// When the player's cheapest action skill costs SP and current Sp (not DisplaySp) is below
		// that cost, the bar switches to the base sprite and the digits turn grey. Otherwise the
		// SP bar sprite and white digits return.
		int minNeedSP = player.GetMinNeedSPForActionSkill();
		if(minNeedSP > 0 ) { 
			if( player.Sp < minNeedSP ) { 
				//必要SP未満
				int tmpIndex = myCharaSpGauge1.atlas.GetIndexByName("pl_base_bar");
				if( myCharaSpGauge1.index != tmpIndex ) { 
					myCharaSpGauge1.SetSprite( myCharaSpGauge1.atlas, tmpIndex );
					myCharaSpGauge1.Commit();
				}
				foreach( var label in myCharaSpLabel ) { 
					label.color = new Color( 0.75f, 0.75f, 0.75f, 1 );
				}
				foreach( var label in myCharaMaxSpLabel ) { 
					label.color = new Color( 0.75f, 0.75f, 0.75f, 1 );
				}
			}
			else { 
				//必要SP以上
				int tmpIndex = myCharaSpGauge1.atlas.GetIndexByName("pl_sp_bar");
				if( myCharaSpGauge1.index != tmpIndex ) { 
					myCharaSpGauge1.SetSprite( myCharaSpGauge1.atlas, tmpIndex );
					myCharaSpGauge1.Commit();
				}
				foreach( var label in myCharaSpLabel ) { 
					label.color = Color.white;
				}
				foreach( var label in myCharaMaxSpLabel ) { 
					label.color = Color.white;
				}
			}
		}
		else { 
			//そもそも戦技を持っていない
			int tmpIndex = myCharaSpGauge1.atlas.GetIndexByName("pl_sp_bar");
			if( myCharaSpGauge1.index != tmpIndex ) { 
				myCharaSpGauge1.SetSprite( myCharaSpGauge1.atlas, tmpIndex );
				myCharaSpGauge1.Commit();
			}
			foreach( var label in myCharaSpLabel ) { 
				label.color = Color.white;
			}
			foreach( var label in myCharaMaxSpLabel ) { 
				label.color = Color.white;
			}
		}

		// The burst gauge shows only for players with a burst controller. The max-charge sound is
		// suppressed while the reject-burst UI reports it plays that sound, and the gauge is told
		// whether the crossfade is inactive.
		if (player.burstSkillGaugeController != null) {
			var isEnablePlayAccumulationMaxSE = m_rejectBurstPhaseUI == null || !m_rejectBurstPhaseUI.IsPlayAccumulationMaxSE(player);
			var isInactiveCrossFade = crossfade == null || !crossfade.gameObject.activeSelf;
			specialActionGauge.gameObject.SetActive(true);
			specialActionGauge.SetActiveGauge(!player.burstSkillGaugeController.IsEnableUpdateGaugeVal, isEnablePlayAccumulationMaxSE);
			specialActionGauge.SetGaugeRate(player.burstSkillGaugeController.CurrentPercent, isEnablePlayAccumulationMaxSE, isInactiveCrossFade);
		}
		else {
			specialActionGauge.DestroyEffect();
			specialActionGauge.gameObject.SetActive(false);
		}

		// Runs every frame, and on frames where no reject-burst UI exists yet it tries to create
		// one.
		UpdateRejectBurstLevelUI(player);
	}

	// UI調整
	void UiSizeAdjust()
	{
        // Runs only when the panel width or the minimap side changed since the last run, then
        // caches both values.
        if (oldPanelWidth != panelWidth || oldIsMiniMapLeft != GlobalDataManager.I.m_Config.IsMiniMapLeft)
		{
			oldPanelWidth = panelWidth;
			oldIsMiniMapLeft = GlobalDataManager.I.m_Config.IsMiniMapLeft;
			if(topBG != null && miniMapRoot != null)
			{
				// The top background spans the panel minus its own x offset and the minimap frame
				// width, plus fixed margins: with panelWidth 607.5, x 0 and a 200-wide frame,
				// (int)623.5 - 200 + 64 = 487.
				topBG.width = (int)(panelWidth - topBG.transform.localPosition.x + 16) - (int)miniMapFrame.width + 64;
				if (!GlobalDataManager.I.m_Config.IsMiniMapLeft)
				{
					// The HP/SP block and the property icons sit at fixed x when the minimap is on
					// the right. With the minimap on the left they are placed relative to the top
					// background's width.
					hpspRoot.transform.localPosition = new Vector3(154, hpspRoot.transform.localPosition.y, 0);
					propertyRoot .transform.localPosition = new Vector3(134, propertyRoot .transform.localPosition.y, 0);
				}
				else
				{
					hpspRoot.transform.localPosition = new Vector3(-topBG.width + 84, hpspRoot.transform.localPosition.y, 0);
					propertyRoot .transform.localPosition = new Vector3(-topBG.width + 50, propertyRoot .transform.localPosition.y, 0);
				}
            }
			float panelMargineWidth = 400;
			// HP and SP bars, their trailing bars and backgrounds all share one width, 400
			// narrower than the top background, and the overflow bars copy it.
			myCharaHpGauge1.width = myCharaHpGauge2.width = myCharaHpBG.width = topBG.width - panelMargineWidth;
			myCharaSpGauge1.width = myCharaSpGauge2.width = myCharaSpBG.width = topBG.width - panelMargineWidth;
			if (HpOverFlowGauge != null)
                HpOverFlowGauge.width = myCharaHpGauge1.width;
			if (SpOverFlowGage != null)
				SpOverFlowGage.width = myCharaHpGauge1.width;
			// The number labels sit 58 units past the right end of their bar backgrounds.
			myCharaHp.transform.localPosition = new Vector3(myCharaHpBG.width + 58, myCharaHp.transform.localPosition.y, myCharaHp.transform.localPosition.z);
			myCharaSp.transform.localPosition = new Vector3(myCharaSpBG.width + 58, myCharaSp.transform.localPosition.y, myCharaSp.transform.localPosition.z);
        }
    }

	//===============================================
	// ログ
	//===============================================
	void UpdateEnemyAppearLog()
	{
		// With no visible logs nothing advances, so queued logs are promoted only while at least
		// one log is still shown.
		if(eventLogs.Count == 0) { return; }
		
		/// 消す用
		if( eventLogs.Count < EVENT_LOG_DISPLAY_MAX
		&&  eventLogsWait.Count > 0 ) { 
			// ストック分を表示状態に戻す
			GameObject obj = eventLogsWait[0].gameObject;
			// At most one queued log moves to the visible list per frame, when the list is below
			// the display cap.
			obj.SetActive( true );
			eventLogs.Add( eventLogsWait[0] );
			eventLogsWait.Remove( eventLogsWait[0] );
		}
		
		// Only the top log is checked for removal, so logs leave in order and one per frame.
		if( eventLogs[0].state == UI_EventLog.State.DestroyWait ) { 
			var removeTarget = eventLogs[0];
			eventLogs.Remove( removeTarget );
			removeTarget.Release();
		}

		// 移動中であれば何もしない
		{
			// While any visible log is moving or appearing, the layout pass below waits, so moves
			// never overlap.
			foreach( var eventLog in eventLogs ) { 
				if( eventLog.state == UI_EventLog.State.Move ||
					eventLog.state == UI_EventLog.State.Appear ) 
				{
					return;
				}
			}
		}

		{
			int cursor = 0;

			foreach( var eventLog in eventLogs ) { 

				// Idle logs below their row target (-cursor × 32 - 134) move up. After the top log
				// is removed, the next one at -166 moves to -134, taking 0.1 s when logs are
				// queued and 0.3 s otherwise.
				switch( eventLog.state ) { 
				case UI_EventLog.State.Idle:
					// 移動させる
					if( eventLog.transform.localPosition.y < -cursor * 32 + eventLogOffsetY ) { 
						// A log already at its row starts removal only when it is the top row,
						// faster when logs are queued, so the stack drains from the top.
						if( eventLogsWait.Count > 0 ) { 
							// まだたくさん待ちがいるならスパン短くして処理をためないようにする
							eventLog.MoveToY(-cursor * 32 + eventLogOffsetY, 0.1f );
						}
						else { 
							// マジ移動
							eventLog.MoveToY(-cursor * 32 + eventLogOffsetY , 0.3f );
						}
					}
					else { 
						// 消す準備
						if( cursor == 0 ) { 
							// かつ、一番上の表示であれば加速付けて判定を上に突き抜けさせてみる
							if( eventLogsWait.Count > 0 ) { 
								// まだたくさん待ちがいるならスパン短くして処理をためないようにする
								eventLog.RemoveStart(true);
							}
							else { 
								// マジ移動
								eventLog.RemoveStart();
							}
						}
					}
					break;
				}
				cursor ++;
			}
		}
	}


	/// <summary>
	/// Runs after every Update, so logs added in one frame share one stagger sequence and the next
	/// frame starts again from zero delay.
	/// </summary>
	void LateUpdate() { 
		//毎フレームのエネミー出現カウントのクリア
		eventLogAddCurrentFrameNum = 0;
	}


	/// <summary>
	/// Activates the HUD and reports success through the callback at once, with no open animation.
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		gameObject.SetActive(true);
			
		if(onComplete != null) { 
			onComplete( true );
		}
	}
	
	public override void Close()
	{
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Transforms currently shaking. A second shake request for the same transform ends at once
    /// instead of fighting over its position.
    /// </summary>
    List<Transform> m_ShakeIconList = new List<Transform>() ;
	/// <summary>
	/// The three shake helpers only act when the IsRenderingAll config flag is set.
	/// </summary>
	public void ShakeHelperIcon()
	{
        if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
        {
			ShakeIcon(uiInGameHelper.icon.gameObject);
        }
    }

	public void ShakeCharaIcon( int id )
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			ShakeIcon(playerInfos[id].icon.gameObject);
		}
    }

    public void ShakeMyCharaIcon()
    {
        if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
        {
            ShakeIcon(myCharaIcon.gameObject);
        }
    }

	void ShakeIcon( GameObject obj )
	{
		// Coroutines cannot start on an inactive GameObject, so shakes are skipped while the HUD
		// is hidden.
		if(gameObject.activeInHierarchy) {
			StartCoroutine( ShakeIcon( obj.transform ) );
		}
	}

	/// <summary>
	/// Shakes along x for 0.5 s of scaled time. The amplitude is 10 - 20 × elapsed, so it starts at
	/// 10, is 5 at 0.25 s and reaches 0 at the end. The original local position is then restored.
	/// </summary>
	IEnumerator ShakeIcon( Transform trans )
	{
		if( m_ShakeIconList.Contains( trans ) ) { yield break; }
		m_ShakeIconList.Add( trans );

        float timeStart = Time.time;
        float timeNow = timeStart;
        float timeEnd = timeStart + 0.5f;
        float diff = 0;
        var originPos = trans.localPosition;
        while (timeNow < timeEnd)
        {
            timeNow = Time.time;
            diff = timeNow - timeStart;
            trans.localPosition = new Vector3(originPos.x + Mathf.Sin(diff * 50) * (10f - (diff * 20)), originPos.y, originPos.z);
            yield return null;
        }
        trans.localPosition = originPos;

		m_ShakeIconList.Remove( trans );
	}


	public void SetColorCharaIcon( int id , Color col)
	{
		playerInfos[id].icon.SetCharaColor(col);
	}


	/// <summary>
	/// Hides the helper panel and the bottom background group. Only the IsHideWithoutMap flag
	/// records this, and nothing in this class shows them again.
	/// </summary>
	public void HideWithoutMap()
	{
		uiInGameHelper.gameObject.SetActive(false);

		bgRoot.SetActive(false);

		IsHideWithoutMap = true;
	}
	public bool IsHideWithoutMap { get; private set; }

	/// <summary>
	/// 指定プレイヤーを蘇生するかどうかを確認するダイアログを呼ぶ
	/// </summary>
	public void CallOneCharaContinueDialog( int id )
	{
		// Nothing happens while 3D time is already stopped.
		if(TimeManager.I.DeltaTime3D <= 0f) {
			return;
		}
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		// Outside co-op the game time is stopped for the dialog. In co-op play keeps running.
		if(!isCoop) { 
			Singleton<TimeManager>.I.StopTimeScale();
		}
		// When continues are off or the quest is infinite, an OK dialog explains this and time
		// resumes on close, outside co-op.
		if( !Singleton<InGameManager>.I.IsEnableContinue || Singleton<InGameManager>.I.IsInfinite ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, MessageManager.I.GetMessage( Common_msg.INGAME_DISABLE_CONTINUE ), 
			delegate( Dialog.Result r2 ) {
				if(!isCoop) { 
					Singleton<TimeManager>.I.ResetTimeScaleFromStop();
				}
			} , false);
			return;
		}

		// 復活前にアイテムの再処理
		PurchaseUtil.ReprocessingPurchase( delegate(bool isPurchased) {
			// The revive dialog opens after pending purchases are reprocessed, whether or not a
			// purchase went through.
			ShowRevivePlayerDialog(id);
		} );
	}

	/// <summary>
	/// 蘇生ダイアログを表示する
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void ShowRevivePlayerDialog(int id)
	{
		// Four-player co-op names the slot's user, and other modes name the unit in the given
		// player index.
		string name = 
			CoopManager.I.IsCoop4 ? CoopManager.I.SlotList[id].clientInfo.userName
			: InGameManager.I.players[id].unit.Name;

		// The message receives the single-revive crystal cost, the name and the player's current
		// crystal balance, in that order.
		int crystal = GlobalDataManager.I.m_CurrentGeneratedQuest.continueCostList.one;
		var message = string.Format(MessageManager.I.GetMessage( Common_msg.REVIVAL_QUESTION ), 
		                            crystal, 
		                            name,
		                            GlobalDataManager.I.m_Player.status.crystal );
		// The callback resumes time first, then acts only when the player accepted.
		InGameManager.I.ShowRevivePlayerDialog( id, message, delegate(bool ret) {
			Singleton<TimeManager>.I.ResetTimeScaleFromStop();
			if( ret ) {
				if(CoopManager.I.IsCoop4) {
					CoopManager.I.IncrementMyCountinueCount();
				}
				else {
					//現在の味方プレイヤーが硬直状態じゃないなら退却
					Player player = (Player)CharacterManager.I.myChara;
					// Outside four-player co-op, the current character is withdrawn only if
					// IsPredactionUnableAct is false, and the revived player appears in its place.
					if(player != null && !player.IsPredactionUnableAct()) {
						InGameManager.I.ReturnPlayer(player, InGameManager.I.GetNextAppearPlayer(id));
					}

					//技タイマーに登録されているプレイヤーの場合は、そのままキャラチェンジ
					InGameManager.I.AppearPlayer(id, null);

					//2プレイでは通信を行う
					if( CoopManager.I.IsCoop2p ) {
						if(CoopManager.IsSynchronize) {
							CoopManager.I.OnCoopCharacterChange(id, false);
						}
						CoopManager.I.IncrementMyCountinueCount();
					}
				}
			}
		});
	}

	void OnClickAutoRun( GameObject buttonObj )
	{
	}

	/// <summary>
	/// Shared pause step for the pause menu and monster advice: hides the virtual stick and sets
	/// IsDuringPause. Time stops only outside co-op; in co-op an open talk-line window is closed
	/// instead.
	/// </summary>
	public void OnPauseImpl() {
		if( InGameManager.IsValid() && InGameManager.I.virtualStick != null) { 
            InGameManager.I.virtualStick.gameObject.SetActive(false);
			InGameManager.I.virtualStick.SetVirtualStickDisp( false );
		}

		InGameManager.I.IsDuringPause = true;
		
		bool isCoop = false;
		if(CoopManager.IsValid() && CoopManager.I.IsCoop ) {
			isCoop = true;
		}
		if( !isCoop ) { 
			Singleton<TimeManager>.I.StopTimeScale();
		}
		else { 
			//掛け合い会話中だったら、会話ウィンドウを閉じる
			if(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting) {
				Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);
			}
		}
	}

	/// <summary>
	/// True from the moment the pause menu is created until one of its close callbacks destroys it.
	/// </summary>
	public bool IsOpenPauseDialog {
		get { return pauseMenu != null; }
	}

	/// <summary>
	/// Opens the pause menu when time is running and the stage is Playing, or Talking in the
	/// GTSingle2p co-op mode. It then wires the menu's close, option, retire and retry buttons.
	/// </summary>
	public void OpenPauseDialog() {
		if (TimeManager.I.TimeScale <= 0) {
			return;
		}

		if(CoopManager.I.IsGTSingle2p) {
			if(StageManager.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing &&
			   StageManager.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Talking) {
				return;
			}
		}
		else if(StageManager.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing) {
			return;
		}
		OnPauseImpl();

		// ローカル2人プレイではリタイア出来ない
		bool isDisableRetire = false;
		// Retire is blocked in co-op, except in GTSingle2p where only the lobby host may retire.
		if( CoopManager.I.IsCoop) { 
			if(CoopManager.I.IsGTSingle2p) { 
				isDisableRetire = (CoopManager.I.RoomInfo.userLobby.hostUserId != GlobalDataManager.I.m_Player.info.id);
			}
			else { 
				isDisableRetire = true;
			}
		}

		// Quests that allow retry use the menu prefab that has a retry button.
		if( InGameManager.I.IsValidQuestRetry() ){
			pauseMenu = ((GameObject)(Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGamePauseRetryMenu")))).GetComponent<UI_InGamePauseMenu>();
		}
		else{
			pauseMenu = ((GameObject)(Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGamePauseMenu")))).GetComponent<UI_InGamePauseMenu>();
		}
		// The menu goes under the system GUI parent rather than this HUD, and receives this HUD's
		// panel.
		pauseMenu.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		pauseMenu.transform.localPosition = Vector3.zero;
		pauseMenu.transform.localScale    = Vector3.one;
		pauseMenu.Setup(isDisableRetire);

		pauseMenu.panel = panel;

		pauseMenu.onComplete = delegate(UI_InGamePauseMenu.PushedButton push) {
			switch (push) {
			// Close destroys the menu, resumes time, clears IsDuringPause and reopens the
			// talk-line window if the stage is waiting on talk.
			case UI_InGamePauseMenu.PushedButton.Close: 
				pauseMenu.Close (
					delegate {                                                                               
						UnityEngine.Object.Destroy(pauseMenu.gameObject);
						pauseMenu = null;       
						Singleton<TimeManager>.I.ResetTimeScaleFromStop();
						InGameManager.I.IsDuringPause = false;
						//掛け合い会話してたら、会話ウィンドウ再度開く
						if(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting) {
							Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(true);
						}
					}
				);
				break;

			case UI_InGamePauseMenu.PushedButton.Option: 
				//閉じた後のオプションに遷移するために、前情報を渡しておく
				pauseMenu.OpenOption();
				break;

			case UI_InGamePauseMenu.PushedButton.Retire:
				// 普通のクエスト終了
				bool isSpecial = false;
				// Bid games ask a different confirmation question and pass true as the dialog's
				// last argument.
				Common_msg retMessage = Message.Common_msg.RETURN_TITLE;
				if( GlobalDataManager.I.m_CurrentLocation != null ) {
					if(GlobalDataManager.I.m_CurrentLocation.IsBidGame) {
						isSpecial = true;
						retMessage = Message.Common_msg.BIDGAME_RETIRE_CONFIRM;
					}
				}
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, 
				                                       MessageManager.I.GetMessage(retMessage),
				                                       delegate(Dialog.Result result) {
					if( result == Dialog.Result.Yes ) {
						pauseMenu.Close (
							delegate {
								UnityEngine.Object.Destroy(pauseMenu.gameObject);
								pauseMenu = null;	
								Singleton<TimeManager>.I.ResetTimeScaleFromStop();
								InGameManager.I.IsDuringPause = false;		
								Singleton<StageManager>.I.RetireMission();
							}
						);
					}
				}, isSpecial);
				break;
				
			case UI_InGamePauseMenu.PushedButton.Retry:

				// リトライ可能時間の計算(ゲートを潜ってからquestStateChangeMsgを受けるまでの時間)
				if( IsWaitRetryTime() ){
					// During the retry wait an OK dialog states the full blankTime instead of the
					// remaining time, and the menu stays open.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK,
					                                       string.Format(MessageManager.I.GetMessage(Common_msg.ERROR_QUEST_RETRY_DISABLE_TIME), GlobalDataManager.I.m_CurrentGeneratedQuest.retryInfo.blankTime),
					                                       delegate(Dialog.Result result) {
					});
				}
				else{
					var message = MessageManager.I.GetMessage(Common_msg.QUEST_RETRY_MSG);
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, 
					                                       message,
					                                       delegate(Dialog.Result result) {
						if( result == Dialog.Result.Yes ) {
							pauseMenu.Close (
								delegate {
									UnityEngine.Object.Destroy(pauseMenu.gameObject);
									pauseMenu = null;	
									Singleton<TimeManager>.I.ResetTimeScaleFromStop();
									InGameManager.I.IsDuringPause = false;	
									Singleton<StageManager>.I.RetryMission(false);
								}
							);
						}
					});
				}
				break;
			}
		};
	}

	void OnClickPause( GameObject buttonObj )
	{
		OpenPauseDialog();
	}

	/// <summary>
	/// Ignored unless the stage is Playing and not paused. If no advice is ready, the button is
	/// hidden instead.
	/// </summary>
	public void OpenMonsterAdviceDialog() {
		if (StageManager.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing || InGameManager.I.IsDuringPause)
		{
			return;
		}

		var monsterAdvice = InGameManager.I.monsterAdvice;
		if (monsterAdvice == null || !monsterAdvice.IsShowReady())
		{
			ShowMonsterAdviceButton(false);
			return;
		}

		OnPauseImpl();

		Singleton<UIManager>.I.CommonUI.OpenDialogWithTitle( Dialog.Type.OK,
		                                          monsterAdvice.monsterAdviceInfo.body,
		                                          monsterAdvice.monsterAdviceInfo.title,
												  delegate(Dialog.Result r) {
			// Resuming on close depends on the virtual stick being present. The close time is
			// recorded in iconShowLastTime.
			if(InGameManager.IsValid() && InGameManager.I.virtualStick != null ) { 
				Singleton<TimeManager>.I.ResetTimeScaleFromStop();
				InGameManager.I.IsDuringPause = false;
				InGameManager.I.virtualStick.gameObject.SetActive(true);
				if(StageManager.I.StateContext.CurrentState.GetID() == (int)StageManager.StateID.Talking) {
					Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(true);
				}
				InGameManager.I.monsterAdvice.iconShowLastTime = Time.time;
			}
		}, false);
	}
	
	public void ShowMonsterAdviceButton(bool isShow) {
		// Showing plays the pop sound and a one-second punch to 1.3 scale, then a looping
		// ping-pong toward 0.9.
		if (isShow) {
			monsterAdviceButton.SetActive(isShow);
			Singleton<SoundManager>.I.PlaySplitSE("dl_monster_advice_pop", false, 0f, false, false, -1f);
			Action loopAnimCompleteCallback = delegate {
				iTween.ScaleTo(monsterAdviceButton.gameObject, iTween.Hash("x", 0.9, "y", 0.9, "time", 0.6f, "easeType", iTween.EaseType.easeInQuint, "looptype", iTween.LoopType.pingPong));
			};
			iTween.PunchScale(monsterAdviceButton.gameObject, iTween.Hash("x", 1.3, "y", 1.3, "time", 1f, "onComplete", loopAnimCompleteCallback));
		} else {
			Action completeCallback = delegate {
				monsterAdviceButton.SetActive(isShow);
				iTween.Stop(monsterAdviceButton.gameObject);
				monsterAdviceButton.gameObject.transform.localScale = Vector3.one;
			};
			// Hiding stops any running tween, shrinks the button to zero in 0.4 s, then
			// deactivates it and restores unit scale for the next show.
			iTween.Stop(monsterAdviceButton.gameObject);
			iTween.ScaleTo(monsterAdviceButton.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.4f, "easeType", iTween.EaseType.easeInQuad, "onComplete", completeCallback));
		}
	}

	/// <summary>
	/// Each marker is a new instance under damageFontRoot that follows the given transform through
	/// its parent field.
	/// </summary>
	public void RequestExplamationMark( Transform enemy )
	{
		GameObject eiObj = (GameObject)Object.Instantiate(Resources.Load("MiniMap/ExclamationIcon"));
		eiObj.GetComponent<ExclamationIcon>().parent = enemy;
		eiObj.transform.parent = damageFontRoot;
	}

	public void RequestJustTouchMark(Transform t)
	{
		GameObject obj = (GameObject)Object.Instantiate(Resources.Load("MiniMap/JustTouchIcon"));
		obj.GetComponent<JustTouchIcon>().parent = t;
		obj.transform.parent = damageFontRoot;
	}

	public void RequestJustTouchAttackMark(Transform t)
	{
		GameObject obj = (GameObject)Object.Instantiate(Resources.Load("MiniMap/JustTouchAttackIcon"));
		obj.GetComponent<JustTouchIcon>().parent = t;
		obj.transform.parent = damageFontRoot;
	}

	// キャラ変更演出中かどうか
	public bool IsAppearing { get; private set; }

	/// <summary>
	/// キャラ変更エフェクト
	/// </summary>
	/// <param name="nextPlayer"></param>
	/// <param name="time"></param>
	public void PlayAppearMyChara(Player nextPlayer , float time = 0.5f)
	{
		// パネル非表示処理
		int tweenCount = 0;
		// The loop below starts move tweens, tweenCount counts them, and each completion
		// decrements it. The lambdas capture the same local, so IsAppearing clears when the last
		// one finishes.
		IsAppearing = true;

		int cursor = 0;

		bool tournament = InGameManager.I.IsTournament;
        // Runs from the last slot down and stops at the first null entry. Slots without a Player
        // are skipped and take no position.
        for (int i = playerInfos.Length - 1; i >= 0; --i)
		{
			if( playerInfos[i] == null ) {
                break;
			}
			UI_InGamePlayer p = playerInfos[i];

			if ( playerInfos[i].Player == null ) {
				continue;
			}
			// The tween name includes the slot index so ResetPosition can finish it with
			// StopAndCompleteByName.
			string pathName = "PlayerChangeMove" + i;
			if( playerInfos[i].Player == nextPlayer )
			{
				// ここにくるときはもうフェイスアイコンは表示されてる前提
				if (p.gameObject.activeSelf) {

					Vector3 startPosition = p.transform.position;

					Vector3 endPosition = new Vector3(startPosition.x, myCharaIcon.transform.position.y, 0f);
					// The incoming icon flies along a five-point world-space curve to the
					// own-character icon. From (0,0) to (10,-10) the path is (0,0), (0,-4),
					// (2,-8), (6,-10), (10,-10): down first, then across.
					Vector3 centerPosition = Vector3.Lerp((p.transform.position + myCharaIcon.transform.position) * 0.5f, endPosition, 0.6f);
					Vector3[] path = new Vector3[] {
						p.transform.position,
						new Vector3(p.transform.position.x, (p.transform.position.y + centerPosition.y) * 0.5f, 0f),
						centerPosition,
						new Vector3((myCharaIcon.transform.position.x + centerPosition.x) * 0.5f, myCharaIcon.transform.position.y, 0f),
						myCharaIcon.transform.position
					};
					tweenCount++;

					// When it arrives, the slot icon hides and the large own-character icon is
					// shown in its place.
					iTween.MoveTo(p.gameObject, iTween.Hash("name", pathName, "path", path, "time", time, "easetype", iTween.EaseType.easeInQuad
						, "oncomplete", (Action)(() => {
							tweenCount--;
							if (tweenCount <= 0) {
								IsAppearing = false;
							}
							p.gameObject.SetActive(false);
							myCharaIcon.gameObject.SetActive(true);
						})
						));
				}
			}
			else
			{
				// In a tournament other slots are hidden and skipped, so no position is used.
				p.gameObject.SetActive( !tournament );

				if(tournament) {
					continue;
				}
				bool isMyChara = false;
				// The outgoing character's icon starts at the large icon's position, which is
				// hidden, and curves in local space to its new column slot.
				if( playerInfos[i].Player == Singleton<CharacterManager>.I.myChara )
				{
					p.transform.position = myCharaIcon.transform.position; 
					myCharaIcon.gameObject.SetActive(false);
					isMyChara = true;
				}
				float addPosX = playerIconsPos[cursor].x;
				float addPosY = playerIconsPos[cursor].y;
				
				if (GlobalDataManager.I.m_Config.IsFriendIconLeft)
				{
					addPosX *= -1;
				}
				if(isMyChara)
				{
					Vector3 startPosition = p.gameObject.transform.localPosition;
					Vector3 endPosition = new Vector3(startPosition.x, addPosY, 0f);
					Vector3 centerPosition = Vector3.Lerp((startPosition + new Vector3(addPosX, addPosY, 0f)) * 0.5f, endPosition, 0.6f);
					Vector3[] path = new Vector3[] {
						startPosition,
						new Vector3(startPosition.x, (startPosition.y + centerPosition.y) * 0.5f, 0f),
						centerPosition,
						new Vector3((centerPosition.x + addPosX) * 0.5f, addPosY, 0f),
						new Vector3(addPosX, addPosY, 0f)
					};
					tweenCount++;

					iTween.MoveTo(p.gameObject, iTween.Hash("name", pathName, "path", path, "islocal", true, "time", time, "movetopath", false, "easetype", iTween.EaseType.easeInQuad
						, "oncomplete", (Action)(() => {
							tweenCount--;
							if (tweenCount <= 0) {
								IsAppearing = false;
							}
						})
						));
				}
				else
				{
					tweenCount++;
					// Other slots simply slide in a straight line to their new column position.
					iTween.MoveTo( p.gameObject, iTween.Hash("name", pathName, "position", new Vector3(addPosX,addPosY,0), "islocal", true, "time", time, "easetype", iTween.EaseType.easeInQuad
						,"oncomplete", (Action)(() => {
							tweenCount--;
							if (tweenCount <= 0) {
								IsAppearing = false;
							}
						})
						));
				}
				cursor++;
			}
		}
		// Covers the case where no tween started, so IsAppearing does not stay true.
		if (tweenCount <= 0) {
			IsAppearing = false;
		}
	}

	/// <summary>
	/// キャラ変更エフェクト
	/// </summary>
	/// <param name="nextPlayer"></param>
	public void PlayAppearBuddyChara(Player nextPlayer)
	{
		// ヘルパーアイコン
		if( CoopManager.I.buddyPlayer != null ) { 
			// Refreshes the helper panel from the buddy's card when one exists, then attaches the
			// given player.
			SetupHelperIcon( CoopManager.I.buddyPlayer.Card );
		}
		uiInGameHelper.AttachPlayer(nextPlayer);
	}
	// ヘッダとボタンを画面外へ退避
	public void RemoveHeaders() {
		if( GlobalDataManager.I.m_Config.IsFriendIconLeft ) { 
			iTween.MoveTo( headerCharaRoot.gameObject, iTween.Hash("x", -180, "islocal", true, "time", 0.5f ) );
			iTween.MoveTo( AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootLeftPosition.x - 180, "islocal", true, "time", 0.5f ) );		
			iTween.MoveTo( CameraButtonRoot, iTween.Hash("x", m_defaultCameraButtonRootLeftPos.x - 180, "islocal", true, "time", 0.5f ) );		
		}
		else { 
			iTween.MoveTo( headerCharaRoot.gameObject, iTween.Hash("x", 180, "islocal", true, "time", 0.5f ) );
			iTween.MoveTo( AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootRightPosition.x + 180, "islocal", true, "time", 0.5f ) );		
			iTween.MoveTo( CameraButtonRoot, iTween.Hash("x", m_defaultCameraButtonRootRightPos.x + 180, "islocal", true, "time", 0.5f ) );		
		}
		if( GlobalDataManager.I.m_Config.IsMiniMapLeft ) { 
			iTween.MoveTo( RuneDriveButtonRoot.gameObject, iTween.Hash("x", defaultRuneDriveButtonRootLeftPosition.x - 250, "islocal", true, "time", 0.5f ) );
		}
		else { 
			iTween.MoveTo( RuneDriveButtonRoot.gameObject, iTween.Hash("x", defaultRuneDriveButtonRootRightPosition.x + 250, "islocal", true, "time", 0.5f ) );
		}
		if( RuneDriveMenu != null ){
			RuneDriveMenu.Close(false);	// メニューを閉じる
		}
	}


	/// <summary>
	/// Sets the skill flag, clears the top side via RemoveHeaders, moves the emotion menu 150 units
	/// outward and drops the bottom background and minimap 300 units.
	/// </summary>
	public void RemoveForSkillCutIn()
	{
		isSkillPlaying = true;
		RemoveHeaders();
		if( GlobalDataManager.I.m_Config.IsMiniMapLeft ) { 
			iTween.MoveTo( emotionMenu.gameObject, iTween.Hash(
				"x", 150,
				"islocal", true,
				"time", 0.5f
			) );
		}
		else { 
			iTween.MoveTo( emotionMenu.gameObject, iTween.Hash(
				"x", -150,
				"islocal", true,
				"time", 0.5f
			) );
		}
		//下部メニューを消す
		iTween.MoveTo( bgRoot.gameObject, iTween.Hash(
			"y", -300,
			"islocal", true,
			"time", 0.5f
		) );
		iTween.MoveTo( miniMapRoot.gameObject, iTween.Hash( 
			"y", -300,
			"islocal", true,
			"time", 0.5f
		) );
	}

	/// <summary>
	/// The header slide-back names OnCompleteAppearCutInEnd by string on this GameObject, so that
	/// public method clears isSkillPlaying when the slide ends.
	/// </summary>
	public void AppearHeaders()
	{
		//表示
		iTween.MoveTo( headerCharaRoot.gameObject, iTween.Hash(
			"x", 0,
			"islocal", true,
			"time", 0.5f,
			"oncomplete", "OnCompleteAppearCutInEnd",
			"oncompletetarget", gameObject
		) );
	
		if( GlobalDataManager.I.m_Config.IsFriendIconLeft )
		{
			iTween.MoveTo( AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootLeftPosition.x , "islocal", true, "time", 0.5f ) );		
			iTween.MoveTo( CameraButtonRoot, iTween.Hash("x", m_defaultCameraButtonRootLeftPos.x , "islocal", true, "time", 0.5f ) );		
		}
		else
		{
			iTween.MoveTo( AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootRightPosition.x , "islocal", true, "time", 0.5f ) );		
			iTween.MoveTo( CameraButtonRoot, iTween.Hash("x", m_defaultCameraButtonRootRightPos.x  , "islocal", true, "time", 0.5f ) );		
		}
		if( GlobalDataManager.I.m_Config.IsMiniMapLeft ) { 
			iTween.MoveTo( RuneDriveButtonRoot.gameObject, iTween.Hash("x", defaultRuneDriveButtonRootLeftPosition.x , "islocal", true, "time", 0.5f ) );
		}
		else {
			iTween.MoveTo( RuneDriveButtonRoot.gameObject, iTween.Hash("x", defaultRuneDriveButtonRootRightPosition.x , "islocal", true, "time", 0.5f ) );
		}
	}
	
	/// <summary>
	/// Reverses RemoveForSkillCutIn over the same 0.5 s, also closing the emotion menu.
	/// </summary>
	public void AppearForSkillCutInEnd()
	{
		AppearHeaders();

		emotionMenu.Close();

		//下部メニューを出す
		iTween.MoveTo( bgRoot.gameObject, iTween.Hash(
			"y", 0,
			"islocal", true,
			"time", 0.5f
		) );
		iTween.MoveTo( miniMapRoot.gameObject, iTween.Hash(
			"y", 0,
			"islocal", true,
			"time", 0.5f
		) );
	}
	
	/// <summary>
	/// Target of the string callback from AppearHeaders; renaming it breaks the flag reset.
	/// </summary>
	public void OnCompleteAppearCutInEnd()
	{
		isSkillPlaying = false;
	}

	/// <summary>
	/// Does nothing without an upper cut-in. Otherwise it pauses the stage-talk timer, clears the
	/// HUD and plays the cut-in.
	/// </summary>
	public void PlayCutInUpper(int spriteId, int bgId, string msg, float viewTime, Vector2 charaImgOffset, Vector2 charaImgScale, 
			float slashDeg, float sizeDeg, float posY )
	{
		if (cutInUpper == null)
		{
			return;
		}

		if (ui_stageTalkEvent != null)
		{
			ui_stageTalkEvent.SetEnebleTimer(false);
		}

		RemoveForSkillCutIn();

		// The first callback restores the HUD through InGameManager's InGameUI reference. The
		// second restarts the stage-talk timer.
		cutInUpper.Play(spriteId, bgId, msg, viewTime, charaImgOffset, charaImgScale, slashDeg, sizeDeg, posY, () =>
		{ 
			Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
	    }, () => 
		{
			if (ui_stageTalkEvent != null) { 
				ui_stageTalkEvent.SetEnebleTimer(true);
			}
		} );
	}
	
	/// <summary>
	/// カットイン演出の完全撤去
	/// </summary>
	public void ResetSkillCutIn()
	{
		// Stops every slide tween and snaps each element straight to its home position without
		// animation, then removes both cut-ins and clears the skill flag at once.
		iTween.Stop(cutIn.gameObject);
		if (cutInUpper != null)
		{
			iTween.Stop(cutInUpper.gameObject);
		}
		iTween.Stop(headerCharaRoot.gameObject);
		iTween.Stop(AdventureButtonoRoot.gameObject);
		iTween.Stop(RuneDriveButtonRoot.gameObject);
		iTween.Stop(CameraButtonRoot);
		iTween.Stop(bgRoot.gameObject);
		iTween.Stop(miniMapRoot.gameObject);
 
		//位置を元に戻す
		Vector3 pos = headerCharaRoot.gameObject.transform.localPosition;
		// Only x of the header and y of the bottom groups are reset, matching the axes the slide
		// tweens change.
		pos.x = 0;
		headerCharaRoot.gameObject.transform.localPosition = pos;
		
		if ( GlobalDataManager.I.m_Config.IsFriendIconLeft ) { 
			AdventureButtonoRoot.gameObject.transform.localPosition = defaultAdventureButtonoRootLeftPosition;
			CameraButtonRoot.transform.localPosition = m_defaultCameraButtonRootLeftPos;
		}
		else { 
			AdventureButtonoRoot.gameObject.transform.localPosition = defaultAdventureButtonoRootRightPosition;
			CameraButtonRoot.transform.localPosition = m_defaultCameraButtonRootRightPos;
		}
		if( GlobalDataManager.I.m_Config.IsMiniMapLeft ){ 
			RuneDriveButtonRoot.gameObject.transform.localPosition = defaultRuneDriveButtonRootLeftPosition;
		}
		else { 
			RuneDriveButtonRoot.gameObject.transform.localPosition = defaultRuneDriveButtonRootRightPosition;
		}
		// Here the rune-drive menu is closed with true, unlike the false used by RemoveHeaders.
		if( RuneDriveMenu != null ){
			RuneDriveMenu.Close(true);	// 閉じてからメニューを開く
		}
		
		emotionMenu.Close();
		
		pos = bgRoot.gameObject.transform.localPosition;
		pos.y = 0;
		bgRoot.gameObject.transform.localPosition = pos;
		
		pos = miniMapRoot.gameObject.transform.localPosition;
		pos.y = 0;
		miniMapRoot.gameObject.transform.localPosition = pos;

		// カットインは消す
		cutIn.OnCompleteRemove();
		if (cutInUpper != null)
		{
			cutInUpper.OnCompleteRemove();
		}
		// サイズと位置が正常に戻ったので、フラグ戻す
		isSkillPlaying = false;
	}
	/// <summary>
	/// Added lazily as a component on this GameObject; see SetupRejectBurstLevelUI.
	/// </summary>
	private UI_InGameRejectBurstPhase m_rejectBurstPhaseUI;


	/// <summary>
	/// 設定に合わせて各要素の位置を再設定
	/// </summary>
	public void ResetPosition() {
		// Reparents and repositions every side-dependent element for the current minimap and
		// friend-icon settings, finishes pending icon swap tweens, and re-lays the icon column and
		// boss counter.
		if(GlobalDataManager.I.m_Config.IsMiniMapLeft) { 
			miniMapFrame.anchor = exPlane.Anchor.BotLeft;
			miniMapFrame.transform.localPosition = new Vector3( 0,0,0 );
			
			miniMapRoot.transform.parent = bottomLeftRoot.transform;
			miniMapRoot.transform.localPosition = new Vector3( -15,0,0 );
				
			topBG.anchor = exPlane.Anchor.BotRight;
			topBG.transform.localScale = Vector3.one;
			topBG.scale = new Vector2(1,1);
			topBG.transform.localPosition = new Vector3( 0, 0, 1 );
			bgRoot.transform.parent 		= bottomRightRoot.transform;
			bgRoot.transform.localPosition = Vector3.zero;
			myCharaIconRoot.transform.localPosition = new Vector3( -81.25589f, 77.28357f, 0 );
			specialActionGauge.gameObject.transform.localPosition = new Vector3(5, 42, -10);
			// With the minimap on the left, the special-action gauge is rotated 180 degrees about
			// Y to mirror it, with its x offset negated.
			specialActionGauge.gameObject.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
			specialActionGauge.ResetPosition();
			emotionMenu.transform.parent = bottomRightRoot.transform;
			RuneDriveButtonRoot.transform.parent = leftTopAnchor.transform;
			RuneDriveButtonRoot.transform.localPosition = defaultRuneDriveButtonRootLeftPosition;
		}
		else { 
			miniMapFrame.anchor = exPlane.Anchor.BotRight;
			miniMapFrame.transform.localPosition = new Vector3( 0,0,0 );
			
			miniMapRoot.transform.parent = bottomRightRoot.transform;
			miniMapRoot.transform.localPosition = new Vector3( 15,0,0 );
				
			topBG.anchor = exPlane.Anchor.BotRight;
			topBG.transform.localScale = Vector3.one;
			// With the minimap on the right, the top background keeps the BotRight anchor but is
			// flipped horizontally through scale x -1.
			topBG.scale = new Vector2(-1,1);
			topBG.transform.localPosition = new Vector3( 0, 0, 1 );
			bgRoot.transform.parent 		= bottomLeftRoot.transform;
			bgRoot.transform.localPosition = Vector3.zero;
			myCharaIconRoot.transform.localPosition = new Vector3( 81.25589f, 77.28357f, 0 );
			specialActionGauge.gameObject.transform.localPosition = new Vector3(-5, 42, -10);
			specialActionGauge.gameObject.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
			specialActionGauge.ResetPosition();
			emotionMenu.transform.parent = bottomLeftRoot.transform;
			RuneDriveButtonRoot.transform.parent = rightTopAnchor.transform;
			RuneDriveButtonRoot.transform.localPosition = defaultRuneDriveButtonRootRightPosition;
		}
		// The emotion menu receives the inverse of IsMiniMapLeft, while the minimap and helper
		// panel receive the flag itself.
		emotionMenu.SetupPosition( GlobalDataManager.I.m_Config.IsMiniMapLeft == false );
		MiniMap.SetupPosition(GlobalDataManager.I.m_Config.IsMiniMapLeft);
		uiInGameHelper.SetupPosition(GlobalDataManager.I.m_Config.IsMiniMapLeft);
		if( RuneDriveMenu != null ) {
			RuneDriveMenu.OnChangeMiniMapIconSide( GlobalDataManager.I.m_Config.IsMiniMapLeft );
		}


		// Friend icons on the left send the header column, adventure, Rensen and camera buttons to
		// the left anchor, and the pause and advice buttons and weapon-enhance root to the right.
		// The other setting swaps each.
		if( GlobalDataManager.I.m_Config.IsFriendIconLeft ) {
			//共闘キャラアイコン位置調整
			headerCharaRoot.transform.parent = leftTopAnchor.transform;

			//ポーズボタン
			pauseButton.transform.parent = rightTopAnchor.transform;
			pauseButton.transform.localPosition = new Vector3(-50, -50, 0);

			// 困った時は電話アイコン
			monsterAdviceButton.transform.parent = rightTopAnchor.transform;
			monsterAdviceButton.transform.localPosition = new Vector3(-65, -165, 0);
			
			//自立スキルボタン
			AdventureButtonoRoot.transform.parent = leftTopAnchor.transform;
			AdventureButtonoRoot.transform.localPosition = defaultAdventureButtonoRootLeftPosition;
			
			//縁戦ボタン
			RensenButtonRoot.transform.parent = leftTopAnchor.transform;
			RensenButtonRoot.transform.localPosition = defaultAdventureButtonoRootLeftPosition;
			
			//カメラボタン
			CameraButtonRoot.transform.parent = leftTopAnchor.transform;
			CameraButtonRoot.transform.localPosition = m_defaultCameraButtonRootLeftPos;

			//武器強化ボタン
			weaponEnhanceRoot.transform.parent = rightTopAnchor.transform;
			weaponEnhanceRoot.transform.localPosition = defaultWeaponEnhanceRootRightPosition;
		}
		else {
			//共闘キャラアイコン位置調整
			headerCharaRoot.transform.parent = rightTopAnchor.transform;

			//ポーズボタン
			pauseButton.transform.parent = leftTopAnchor.transform;
			pauseButton.transform.localPosition = new Vector3(50, -50, 0);

			// 困った時は電話アイコン
			monsterAdviceButton.transform.parent = leftTopAnchor.transform;
			monsterAdviceButton.transform.localPosition = new Vector3(65, -165, 0);

			//自立スキルボタン
			AdventureButtonoRoot.transform.parent = rightTopAnchor.transform;
			AdventureButtonoRoot.transform.localPosition = defaultAdventureButtonoRootRightPosition;
			
			//縁戦ボタン
			RensenButtonRoot.transform.parent = rightTopAnchor.transform;
			RensenButtonRoot.transform.localPosition = defaultAdventureButtonoRootRightPosition;
			
			//カメラボタン
			CameraButtonRoot.transform.parent = rightTopAnchor.transform;
			CameraButtonRoot.transform.localPosition = m_defaultCameraButtonRootRightPos;

			//武器強化ボタン
			weaponEnhanceRoot.transform.parent = leftTopAnchor.transform;
			weaponEnhanceRoot.transform.localPosition = defaultWeaponEnhanceRootLeftPosition;
		}

		//スキルの復帰待ち等のtween情報がそのまま(つまり初期位置に戻っていない)なので
		//全滅している場所に対しては情報更新はさせない
		for(int i = 0; i < 4; i ++) {
			// Pending PlayerChangeMove tweens are completed first so icons reach a final position
			// before SetupTransforms places them.
			if(playerInfos[i] == null) {
				continue;
			}
			if(playerInfos[i].Player == null) {
				continue;
			}
			iTween.StopAndCompleteByName(playerInfos[i].gameObject, "PlayerChangeMove" + i);
		}

		// The header root returns to its anchor origin in case a cut-in slide left it offset.
		headerCharaRoot.transform.localPosition = Vector3.zero;

		SetupTransforms(GetUISlotNo( gameManager.CurrentCharacterSlotNo ));


		//カウンタの位置再設定
		SetupBossCounterPosition();
	}

	/// <summary>
	/// スペシャルモード時のカウンタ生成
	/// </summary>
	public void SetupBossCounter(CounterType counterType) {
		//既に同じタイプならば生成不要.
		if(bossCounter != null && bossCounter.GetTargetType() == counterType)
			return;

		//違うタイプならばとりあえず削除して作成処理.
		if(bossCounter != null) {
			// A counter of the requested type is kept. A different type is destroyed and replaced.
			GameObject.Destroy(bossCounter.gameObject);
			bossCounter = null;
		}

		GameObject obj = null;
		switch(counterType) {
		case CounterType.Boss:
			obj = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/BossCounter"));
			break;
		case CounterType.Flag:
			obj = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/FlagCounter"));
			break;
		}
		// A prefab without a TargetCounterBase leaves no counter and skips positioning.
		bossCounter = obj.GetComponent<TargetCounterBase>();
		if(bossCounter == null) {
			//このパターンはリソースの作成ミスなので起きてはならない
			return;
		}
		SetupBossCounterPosition();
	}


	private void SetupBossCounterPosition() {
		if(bossCounter == null) {
			return;
		}

		// The counter sits at y -45, or 50 in hit-score attack. It goes on the anchor opposite the
		// friend icons, at x -170 on the right or 140 on the left.
		float yPos = -45f;
		if (Singleton<InGameManager>.I.IsHitScoreAttack)
		{
			yPos = 50f;
		}

		if(GlobalDataManager.I.m_Config.IsFriendIconLeft) {
			bossCounter.transform.parent = Singleton<InGameManager>.I.InGameUI.rightTopAnchor.transform;
			bossCounter.transform.localPosition = new Vector3(-170, yPos, 0);
		}
		else {
			bossCounter.transform.parent = Singleton<InGameManager>.I.InGameUI.leftTopAnchor.transform;
			bossCounter.transform.localPosition = new Vector3(140, yPos, 0);
		}
		bossCounter.transform.localRotation = Quaternion.identity;
		bossCounter.transform.localScale    = Vector3.one;
	}

	/// <summary>
	/// スロット番号をUIに登録された番号に修正
	/// </summary>
	/// <returns>The UI slot no.</returns>
	/// <param name="slotNo">Slot no.</param>
	public int GetUISlotNo(int slotNo)
	{
		// In two-player co-op a slot number maps to its index in partyMembers: with members in
		// slots [2, 0], slot 0 gives 1. A slot not found gives -1, and other modes return the slot
		// unchanged.
		if(CoopManager.I.IsCoop2p)
		{
			var parties = Singleton<InGameManager>.I.partyMembers;
			for(int i = 0; i < parties.Count; i++)
			{
				if(parties[i].PlayerSlotNo == slotNo) {
					return i;
				}
			}
		}
		else
		{
			return slotNo;
		}
		return -1;
	}
	
	/// <summary>
	/// Builds one button per adventure skill, then one per adventure attack, stacking them 150
	/// units apart. The snipe UI is created once if any skill is Sniping.
	/// </summary>
	private void SetupAdventureSkillBtn()
	{
		if (!GlobalDataManager.I.m_CurrentGeneratedQuest.IsAdventureQuest) {
			AdventureButtonoRoot.gameObject.SetActive(false);
			return;
		}
		
		AdventureButtonoRoot.gameObject.SetActive(true);
		// bID keeps counting through both loops, so attack buttons continue below the skill
		// buttons. All of them go into ui_adventureButtons, whose element type
		// UI_AdventureAttackButton must be assignable to.
		int bID 	= 0;
		foreach (var adventureSkill in GlobalDataManager.I.m_CurrentGeneratedQuest.adventureSkills)
		{
			string path;
			// Summon-monster skills use the status prefab, and every other skill type uses the
			// plain button prefab.
			switch (adventureSkill.adType)
			{
				case (int)Refer.AdventureSkill.SummonMonster:
					path = "UI/Prefabs/UI_AdventureSkillStatus";
					break;
				default:
					path = "UI/Prefabs/UI_AdventureButton";
					break;
			}

			GameObject obj				= ((GameObject)Object.Instantiate(Resources.Load(path)));
			obj.transform.parent 		= AdventureButtonoRoot.gameObject.transform;
			obj.transform.localPosition 	= Vector3.zero;
			obj.transform.localPosition 	-= new Vector3(0,bID  * 150,0);
			obj.transform.localScale   	= Vector3.one;
			
			UI_AdventureSkillStatus ui	= obj.GetComponent<UI_AdventureSkillStatus>();
			ui_adventureButtons.Add( ui );
			ui.Setup(adventureSkill);
			bID++;
			if (adventureSkill.adType == (int)Refer.AdventureSkill.Sniping)
			{
				if (snipe == null)
				{
					ActionSkillTable.Data skillData;
					// Snipe setup is skipped when the skill or its first attack is missing from
					// the tables. The button has already been added and counted, so the layout
					// still holds.
					if (!ActionSkillTable.Datas.TryGetValue(adventureSkill.adSkillId, out skillData))
						continue;
					AttackTable.Data attackData;
					if (!AttackTable.Datas.TryGetValue(skillData.attackIds[0], out attackData))
						continue;
					// The snipe SP cost is num0 of the first hit of the skill's first attack.
					int requireSP = attackData.hitDatas[0].num0;
					GameObject snipeObj = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGameSnipe")));
					snipe = snipeObj.GetComponent<UI_InGameSnipe>();
					snipe.Setup(adventureSkill.adSkillId, adventureSkill.adSkillIdRider, requireSP);
					snipeObj.SetActive(false);
					// Passing false keeps local values, so the inactive snipe UI sits under this
					// HUD as authored.
					snipeObj.transform.SetParent(transform, false);
				}
			}
		}

		// アドベンチャー攻撃ボタン関連
		foreach(var adventureAttack in GlobalDataManager.I.m_CurrentGeneratedQuest.adventureAttacks) {
			GameObject adAttackButton	= ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_AdventureAttackButton")));
			adAttackButton.transform.parent 		= AdventureButtonoRoot.gameObject.transform;
			adAttackButton.transform.localPosition 	= Vector3.zero;
			adAttackButton.transform.localPosition 	-= new Vector3(0,bID  * 150,0);
			adAttackButton.transform.localScale   	= Vector3.one;
			UI_AdventureAttackButton attackButtonCtrl= adAttackButton.GetComponent<UI_AdventureAttackButton>();
			ui_adventureButtons.Add( attackButtonCtrl );
			attackButtonCtrl.SetupAdventureAttackBtn(adventureAttack);

			bID++;
		}
	}


	/// <summary>
	/// Only the first button of the given skill type is switched ON. When isNeedRecast is set, its
	/// recast start time is recorded in InGameManager.
	/// </summary>
	public void ResetAdventureButton(Refer.AdventureSkill skillType,bool isNeedRecast)
	{
		foreach (var adventureButton in ui_adventureButtons)
		{
			if (adventureButton.AdventureSkill.adType == (int)skillType)
			{
				adventureButton.ChangeMode( UI_AdventureSkillStatus.Mode.ON );
				if( isNeedRecast ) { 
					Singleton<InGameManager>.I.SetAdventureSkillStartTime(adventureButton.AdventureSkill.adSkillId);
				}
				break;
			}
		}
	}

	private void SetupRuneDriveBtn()
	{
		// The rune-drive button is built only when the quest allows rune drive and the prefab
		// loads, and each failure returns without a menu.
		if( !InGameManager.I.IsValidRuneDrive() ){
			return;
		}
		UnityEngine.Object objUiRuneDrive = Singleton<ResourceManager>.I.Load( "InGame/RuneDrive/UI_InGameRuneDrive.prefab" );
		if( objUiRuneDrive == null ) {
			return;
		}
		GameObject objRuneDriveButton = ((GameObject)Object.Instantiate(objUiRuneDrive));
		if( objRuneDriveButton == null ){
			return;
		}
		objRuneDriveButton.transform.parent = RuneDriveButtonRoot.gameObject.transform;
		objRuneDriveButton.transform.localPosition = Vector3.zero;
		objRuneDriveButton.transform.localScale = Vector3.one;

		runeDriveMenu = objRuneDriveButton.GetComponent<UI_InGameRuneDrive>();
	}
	
	private void SetupCameraButton()
	{
		if( !InGameManager.IsValid() ){
			return;
		}
		QuestGenerateModel.ExtraCameraInfo info = InGameManager.I.GetExtraCameraInfo();
		if(info == null) { return; }

		// A camera button is built only when InGameManager exists and the extra-camera info asks
		// for UI, using its on and off texture paths.
		if( !info.HasUI ) { 
			return;
		}

		GameObject go = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameCameraButton")));
		go.transform.SetParent(CameraButtonRoot.transform, false);

		exCameraButton = go.GetComponent<UI_InGameCameraButton>();

		exCameraButton.Setup( info.uiInfo.btnOnTexPath, info.uiInfo.btnOffTexPath );
	}
	
	private void SetupStageTalkEvent()
	{
		// Stage-talk quests show and set up the talk panel and create a new listener. Other quests
		// hide it.
		if( GlobalDataManager.I.m_CurrentGeneratedQuest.IsStageTalkEventQuest )
		{
			ui_stageTalkEvent.gameObject.SetActive(true);
			ui_stageTalkEvent.SetupStageTalkEvent();
			stageTalkEventListener = new StageTalkEventListener();
		}
		else
		{
			ui_stageTalkEvent.gameObject.SetActive(false);
		}
	}
    
	public void AppearAdventureBtn()
	{
		PlayAdbBtnApperaAnim();
	}
	/// <summary>
	/// The callbacks are declared in reverse order because each refers to the next. The group
	/// starts at 0.1 scale, grows to 1.6 after 0.4 s, then goes to 1, 1.3 and back to 1 in 0.2 s
	/// steps.
	/// </summary>
	private void PlayAdbBtnApperaAnim()
	{
		Action OnComplete3 = delegate
		{
			iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_3, "y", 1f, "x", 1f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad));
		};
		Action OnComplete2 = delegate
		{
			iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_2, "y", 1.3f, "x", 1.3f, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", OnComplete3));
		};
		Action OnComplete = delegate
		{
			iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_1, "y", 1f, "x", 1f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", OnComplete2));
		};

		AdventureButtonoRoot.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_0, "y", 1.6f, "x", 1.6f, "time", 0.25f, "delay", 0.4f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", OnComplete));

	}

	/// <summary>
	/// Repeated calls keep the first instance.
	/// </summary>
	public void AcquireCannonSnipe()
	{
		if (cannonSnipe != null)
		{
			return;
		}
		GameObject snipeObj = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGameCannonSnipe")));
		snipeObj.SetActive(false);
		snipeObj.transform.SetParent(transform, false);
		cannonSnipe = snipeObj.GetComponent<UI_InGameSnipe>();
	}
    
	/// <summary>
	/// While a caption is showing, later captions are dropped. The close callback clears the
	/// reference so the next call can show one.
	/// </summary>
	public void SetupStageCaption(string capt)
	{
		if (StageCaptionObj == null)
		{
			GameObject obj		 = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameStageCaption")));
			obj.transform.parent = topAnchor.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale    = Vector3.one;

			StageCaptionObj = obj.GetComponent<UI_InGameStageCaption>();
			StageCaptionObj.Open(capt, new Action ( () => {
			
				GameObject.Destroy(StageCaptionObj.gameObject);
				StageCaptionObj = null;
			}));
		}
	}

	/// <summary>
	/// Both treasure methods do nothing, or report false, before the infinite-dungeon widget
	/// exists.
	/// </summary>
	public void PlayTreasureGetEffect()
	{
		if(InfiniteDungeonObj == null)
		{
			return;
		}
		InfiniteDungeonObj.PlayTreasureGetEffect();
	}

	public bool IsPlayingTreasureGetEffect()
	{
		if(InfiniteDungeonObj == null)
		{
			return false;
		}

		return InfiniteDungeonObj.IsPlayingTreasureEffect();
	}

	/// <summary>
	/// Attribute 0 or below shows the plain weapon icon. Otherwise the attributed version copies
	/// the weapon sprite index and picks the attribute sprite named "att_" plus two digits, so 3
	/// selects "att_03".
	/// </summary>
	public void SetupAttributeIcon( int attribute )
	{
        if (attribute <= 0)
        {
            singleWeaponRoot.SetActive(true);
            attributeWeaponRoot.SetActive(false);
        }
        else
        {
            singleWeaponRoot.SetActive(false);
            attributeWeaponRoot.SetActive(true);
            attributeWeaponSprite.SetSprite(attributeWeaponSprite.atlas, weaponSprite.index);
            attributeWeaponSprite.Commit();
            attributeSprite.SetSprite(attributeSprite.atlas, attributeSprite.atlas.GetIndexByName("att_" + attribute.ToString("D2")));
            attributeSprite.Commit();
        }
	}

	/// <summary>
	/// The component is added only when some party member needs it, so it is checked again each
	/// frame until created.
	/// </summary>
	private void SetupRejectBurstLevelUI() {
		if ( IsUnnecessaryRejectBurstLevelUI()) {
			return;
		}

		m_rejectBurstPhaseUI = gameObject.AddComponent<UI_InGameRejectBurstPhase>();
		m_rejectBurstPhaseUI.Setup();
	}

	/// <summary>
	/// 拒絶レベルのUI生成が不必要か否か
	/// </summary>
	private bool IsUnnecessaryRejectBurstLevelUI() {
		// Returns false as soon as any slot's Player is both an advanced lancer and a style job.
		// Empty slots are skipped, and with none matching it returns true.
		for( int i = 0; i < maxPlayerNum; i++ ) {
			var player = playerInfos[i];
			if ( player == null || player.Player == null ) {
				continue;
			}

			// 進化ジョブ(高レベル突撃ジョブ、戦技ジョブ)が存在したら拒絶レベルを描画
			if (player.Player.IsAdvancedLancer() && player.Player.IsStyleJob()) {
				return false;
			}
		}
		return true;
	}

	// 拒絶レベルの更新
	private void UpdateRejectBurstLevelUI( Player player ) {
		// 拒絶レベルUIが生成されてなければ生成する
		if (m_rejectBurstPhaseUI == null) {
			// The creation frame returns without showing or updating the new UI; that starts on
			// the next frame.
			SetupRejectBurstLevelUI();
			return;
		}

		// The UI is toggled only when the wanted visibility differs from its current state, and
		// the phase is updated only while shown.
		bool isShow =  player.GetRejectBurstParam() != null && player.burstSkillGaugeController != null;
		if (m_rejectBurstPhaseUI.IsShow != isShow) {
			m_rejectBurstPhaseUI.ToggleShow(isShow, player);
		}
		if (isShow) {
			// 拒絶レベル状態更新
			m_rejectBurstPhaseUI.UpdatePhase(player);
		}
	}


	/// <summary>
	/// Makes the SP overflow bar once by cloning the main SP bar under the SP background, offset -4
	/// on z, purple, with zero length and the SP bar sprite.
	/// </summary>
	public void CreateSpOverflowGage()
	{
		if ( SpOverFlowGage == null)
		{
			SpOverFlowGage = Object.Instantiate(myCharaSpGauge1) as exSprite;
			SpOverFlowGage.transform.parent = myCharaSpBG.transform;
			SpOverFlowGage.color = SP_GAGE_COLOR[1];
			SpOverFlowGage.transform.localPosition = new Vector3(0, 0, -4);
			SpOverFlowGage.transform.localScale = Vector3.one;

			SpOverFlowGage.scale = new Vector2(0, 1);
			int tmpIndex = SpOverFlowGage.atlas.GetIndexByName("pl_sp_bar");
			if (SpOverFlowGage.index != tmpIndex)
			{
				SpOverFlowGage.SetSprite(SpOverFlowGage.atlas, tmpIndex);
				SpOverFlowGage.Commit();
			}
		}
	}

	/// <summary>
	/// Clones the HP bar as the overflow bar, green, with zero length. It has no guard of its own;
	/// SetHpOverflowGauge calls it only while the bar is null.
	/// </summary>
	public void CreateHpOverflowGauge()
	{
		HpOverFlowGauge = Object.Instantiate(myCharaHpGauge1) as exSprite;
		HpOverFlowGauge.transform.parent = myCharaHpBG.transform;
		HpOverFlowGauge.color = hpOverFlowGaugeColor;

		HpOverFlowGauge.transform.localPosition = new Vector3(0, 0, -4);
		HpOverFlowGauge.transform.localScale = Vector3.one;

		HpOverFlowGauge.scale = new Vector2(0, 1);
	}

	/// <summary>
	/// The damage-text methods forward to the factory and do nothing, or return null, when it is
	/// missing.
	/// </summary>
	public AggregateDamageFont FindDamageFont(int victimId, int attackerTeamId) {
		if (damageFontFactory == null) {
			return null;
		}
		return damageFontFactory.FindDamageFont(victimId, attackerTeamId);
	}
	public void DrawDamageText(int damage_value, DamageFontBase.ColorType fontColorType,  int element_value, Refer.ElementType element_type, Vector3 base_position, Vector3 attacker_position, DamageData.Efficacy damageEfficacy, DamageData.VictimInfo victim_info, int attackerTeamId) {
		if (damageFontFactory == null) {
			return;
		}
		damageFontFactory.DrawDamageText(damage_value, fontColorType, element_value, element_type, base_position, attacker_position, damageEfficacy, victim_info, attackerTeamId);
	}
	public void DrawCriticalText(Vector3 base_position, float height) {
		if (damageFontFactory == null) {
			return;
		}
		damageFontFactory.DrawCriticalText(base_position, height);
	}
	public void DrawWeakResistText(Vector3 base_position, float height, DamageData.WeakResistType weak_resist, Refer.WeaponAttribute weapon_attribute) {
		if (damageFontFactory == null) {
			return;
		}
		damageFontFactory.DrawWeakResistText(base_position, height, weak_resist, weapon_attribute);
	}

	/// <summary>
	/// The static setters reach the live HUD through InGameManager and return quietly if the
	/// manager, its HUD or the factory is missing.
	/// </summary>
	public static void SetEnableDamageFontAggretation(bool enable) {
		if (!InGameManager.IsValid() || InGameManager.I.InGameUI == null || InGameManager.I.InGameUI.damageFontFactory == null)
			return;
		InGameManager.I.InGameUI.damageFontFactory.SetEnableAggretation(enable);
	}
	public static void SetEnableDamageDigitAggregation(bool enable) {
		if (!InGameManager.IsValid() || InGameManager.I.InGameUI == null || InGameManager.I.InGameUI.damageFontFactory == null)
			return;
		InGameManager.I.InGameUI.damageFontFactory.SetEnableDigitAggregation(enable);
	}
	public static void SetEnableCriticalAggregation(bool enable) {
		if (!InGameManager.IsValid() || InGameManager.I.InGameUI == null || InGameManager.I.InGameUI.damageFontFactory == null)
			return;
		InGameManager.I.InGameUI.damageFontFactory.SetEnableCriticalAggregation(enable);
	}

	/// <summary>
	/// Stops tweens on damageFontRoot and its children, clears all LWTweenManager tweens, then
	/// returns pooled fonts. Back-attack fonts are destroyed instead; inactive children are
	/// included.
	/// </summary>
	public void ClearDamageFont() {
		iTween.Stop(damageFontRoot.gameObject, true);
		LWTweenManager.I.ClearTweens();

		DamageFontBase[] fonts = damageFontRoot.GetComponentsInChildren<DamageFontBase>(true);
		for (int i = 0, index = fonts.Count(); i < index; ++i) {
			fonts[i].Release();
		}
		CriticalFont[] criticals = damageFontRoot.GetComponentsInChildren<CriticalFont>(true);
		for (int i = 0, index = criticals.Count(); i < index; ++i) {
			criticals[i].Release();
		}
		BackAttackFont[] backAttacks = damageFontRoot.GetComponentsInChildren<BackAttackFont>(true);
		for (int i = 0, index = backAttacks.Count(); i < index; ++i) {
			GameObject.Destroy(backAttacks[i].gameObject);
		}
		WeakResistFont[] resists = damageFontRoot.GetComponentsInChildren<WeakResistFont>(true);
		for (int i = 0, index = resists.Count(); i < index; ++i) {
			resists[i].Release();
		}
	}

	/// <summary>
	/// Number of party slots. SetupPlayerInfos sizes playerInfos from it, and ResetPosition loops
	/// over four slots.
	/// </summary>
	public const int maxPlayerNum = 4;

	/// <summary>
	/// Prefab choice for SetupBossCounter: BossCounter or FlagCounter.
	/// </summary>
	public enum CounterType
	{
		Boss,
		Flag,
	}

	/// <summary>
	/// 現在表示中のHPオーバーフロー量 比率から表示
	/// </summary>
	/// <param name="overflowRate"></param>
	public void UpdateHpOverflowGauge( float overflowRate ) {
		// Only rescales an existing bar; UpdateGage passes overflow over max HP.
		if (this.HpOverFlowGauge != null)
		{
			HpOverFlowGauge.scale = new Vector2(overflowRate, 1);
		}
	}
	/// <summary>
	/// Creates the bar on first use, shows or hides it, and turns the HP digits green while it
	/// shows.
	/// </summary>
	public void SetHpOverflowGauge(bool isActive)
	{
		if (HpOverFlowGauge == null)
			CreateHpOverflowGauge();
		HpOverFlowGauge.gameObject.SetActive(isActive);

		// オーバーフロー表示中はHPの文字を黄緑色にする
		Color numColor = isActive ? hpOverFlowNumColor : Color.white;
		for (int i = 0; i < myCharaHpLabel.Count; i++)
		{
			myCharaHpLabel[i].color = numColor;
		}
	}

	/// <summary>
	/// オーバーフロー表示関連処理
	/// </summary>
	private void OnChangePlayer( Player player )
	{
		// On a character switch, the overflow bar and HP digit colour follow the new player's
		// overflow state.
		SetHpOverflowGauge(player.OverFlowHp.IsHpOverflow());
	}


	/// <summary>
	/// 味方関連のヘッダとボタン以外隠す
	/// </summary>
	public void HideSideButtons()
	{
		// Hides the whole top anchor on the friend-icon side. After ResetPosition that anchor
		// holds the header column and the adventure, Rensen and camera buttons.
		if( GlobalDataManager.I.m_Config.IsFriendIconLeft ) {
			leftTopAnchor.gameObject.SetActive( false );
		}
		else {
			rightTopAnchor.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// 縁戦用にボタンの位置調整
	/// </summary>
	public void ShowRensenButton() {
		// Swaps the adventure and rune-drive groups for the Rensen buttons. Update also keeps
		// adventure buttons hidden while Rensen shows.
		AdventureButtonoRoot.SetActive( false );
		RuneDriveButtonRoot.SetActive( false );
		RensenButtonRoot.SetActive( true );
	}
	
	/// <summary>
	/// Each call builds a new gas-damage screen effect under the UI screen-effect layer at z 9,
	/// linked to this HUD's panel, and hands it to the caller.
	/// </summary>
	public ScreenEffect_PlaceEffectGasDamage CreateScreenEffect_GasDamage() {
		ScreenEffect_PlaceEffectGasDamage screen = ((GameObject)(Object.Instantiate(Resources.Load("UI/Prefabs/ScreenEffectPlaceEffectGasDamage")))).GetComponent<ScreenEffect_PlaceEffectGasDamage>();
		screen.transform.SetParent( Singleton<UIManager>.I.UIScreenEffect.transform, false );
		screen.transform.localPosition = new Vector3(0, 0, 9);
		screen.parentPanel = panel;
		return screen;
	}
}
