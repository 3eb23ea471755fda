/*
 * Drives the out-of-game flow. A small state machine goes from init to exec, builds the persistent
 * menu and inn UI, and then calls ChangeScene. ChangeScene ignores requests while a change is
 * pending. It can let an m_OnChangeScene hook defer the work, then fades out and starts
 * ChangeScene_Impl. That coroutine closes the previous screen through the m_CloseGroup delegate
 * left by the last transition, frees caches, reprocesses purchases, loads master data and asset
 * bundle versions, then opens or creates the next screen and fades it in. Other helpers cover
 * helper lists, favorites, action logs, roulettes and cut scenes that end in a scene change.
 */
using App;
using App.Network;
using Galtavex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutGameManager : Singleton<OutGameManager> {

	/// <summary>
	/// Inclusive upper area ids of the two world map pages, used by getWorldMapPageFromAreaID.
	/// </summary>
	public const int WORLD_MAP_AREA_MAX_PAGE_1 = 8;
	public const int WORLD_MAP_AREA_MAX_PAGE_2 = 999999;

	/// <summary>
	/// Scenes that reach CreateUIController load "UI/Prefabs/UI_" plus the enum name, so renaming
	/// such a value changes which prefab is loaded. None in m_NextScene means no change is pending.
	/// </summary>
	public enum Scene {
		None,
		Dream,              // UI_Dream
		Intro,              // UI_Intro
		Title,              // UI_Title
		Area,               // UI_Area
		Inn,                // UI_Inn
		Portal,             // UI_Portal
		Gacha,              // UI_Gacha
		Friend,             // UI_Friend
		GoToInGame,         // xxxx -> InGame
		Town,
		CharaEvolu,
		CharaSecondEvolu,	// 2次転職
		Explore,			// UI_Explore
		Museum,				// UI_Museum
		InfinitePortal,		// UI_InfinitePortal
		Vote,				// UI_Vote
		Paddock,			// UI_Paddock
		Fatal,              // UI_Fatal
		StartupDownload,
		Result,
		JetTravel,			// UI_JetTravel
		GuildSkillTree,     // UI_GuildSkillTree
		CharaMemoryEvent,
		VoteMatchUp,        // UI_VoteMatchUp
		RuneDriver,
		MonsterBook,
		PartyFixDungeon,	// UI_PartyFixDungeon
		BidGame,
		TradingCardAlbum,
		SummonBattle,		// UI_SummonBattle
	}
	/// <summary>
	/// PageMax is also the answer for area ids outside both page ranges, and callers treat it as
	/// "no page".
	/// </summary>
	public enum WorldMapPage {
		Page1,
		Page2,
		PageMax,
	}
	/// <summary>
	/// Scene that State_Exec opens first. Being static, it can be set before State_Exec reads it.
	/// </summary>
	public static Scene m_DefaultScene = Scene.Title;
	/// <summary>
	/// Invoked in ChangeScene_Impl just before the new screen's Open call, and only when a screen
	/// group was set for the target.
	/// </summary>
	public static System.Action m_OnNewSceneUIOpening;

    public abstract class State_Base : StateBase< OutGameManager > {
        public State_Base( OutGameManager owner ) : base( owner ) {}
    }
    /// <summary>
    /// OnEnter does one-time setup: touch effect, leaving any network session, disabling fog, and
    /// clearing the old cache. IsOldCacheRemoved is set before ClearOldCache, so later entries skip
    /// the clear. Update then returns State_Exec.
    /// </summary>
    public class State_Init : State_Base {
        public State_Init( OutGameManager owner ) : base( owner ) {}
        public override void OnEnter( IState prevState ) {
			Native.CheckReferrerSendToAppBrowser();

			Singleton<UIManager>.I.CommonUI.OpenTouchEffect();

			NetworkManager.I.LeaveSession();
			
			RenderSettings.fog = false;
			
			if ( NetworkManager.HasOldCacheDirectory && ! GlobalDataManager.IsOldCacheRemoved ) {
				GlobalDataManager.IsOldCacheRemoved = true;
				GlobalDataManager.I.ClearOldCache();
			}
        }

        public override IState Update() {
            return new State_Exec( owner );
        }
    }
    /// <summary>
    /// Moves straight on to State_Exec from its OnEnter.
    /// </summary>
    public class State_ServerSelect : State_Base {
        public State_ServerSelect ( OutGameManager owner ) : base( owner ) {}
        public override void OnEnter( IState prevState ) {
            owner.m_StateContext.SetState( new State_Exec( owner ) );
        }
    }
    /// <summary>
    /// Creates the menu under the system GUI parent and the inn under the UI parent only when they
    /// are missing, so re-entering reuses them. The inn starts inactive. It then opens
    /// m_DefaultScene with forceChange left true, so this happens even if that scene is already
    /// current.
    /// </summary>
    public class State_Exec : State_Base {
        public State_Exec( OutGameManager owner ) : base( owner ) {}
        public override void OnEnter( IState prevState ) {
			if ( owner.Menu == null ) {
				UnityEngine.Object obj = Instantiate( Resources.Load("UI/Prefabs/UI_Menu") );
				GameObject data = obj as GameObject;
				data.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				data.transform.localScale = Vector3.one;
				owner.Menu = data.GetComponent<UI_Menu>();
			}
			
			if ( owner.m_GroupInn == null ) {
				UnityEngine.Object obj = Instantiate( Resources.Load("UI/Prefabs/UI_Inn") );
				GameObject data = obj as GameObject;
				data.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				data.transform.localScale = Vector3.one;
				owner.m_GroupInn = data.GetComponent<UIController>();
				owner.m_GroupInn.gameObject.SetActive(false);
			}
			owner.ChangeScene( m_DefaultScene );
        }
    }

    /// <summary>
    /// Ticked from Update; Start puts it into State_Init.
    /// </summary>
    private UIStateContext<State_Base>    m_StateContext = new UIStateContext<State_Base>();
	
	private Scene	m_CurrentScene;
	/// <summary>
	/// Set inside ChangeScene's transition action and reset to None once ChangeScene_Impl copies it
	/// into m_CurrentScene. While it is set, ChangeScene returns without doing anything.
	/// </summary>
	private Scene	m_NextScene;
    /// <summary>
    /// Hook that receives the transition action and decides when to run it. The action clears this
    /// field, so each hook covers one change only.
    /// </summary>
    public System.Action<System.Action> m_OnChangeScene;
    
    private UIController   m_GroupInn;
    /// <summary>
    /// The open screen. For Inn it is the same object as m_GroupInn, which OnDestroy checks so the
    /// inn is not destroyed twice.
    /// </summary>
    private UIController   m_CurrentGroup;
	public UI_GuildSkillTree   m_GuildSkillTree;
	public UserActionLog		  userActionLog = new UserActionLog();

	/// <summary>
	/// Each transition sets this to the teardown for the screen it opened, and the next
	/// ChangeScene_Impl runs it first. Inn and GuildSkillTree deactivate their screen, Town
	/// suspends, and generic screens are destroyed.
	/// </summary>
	private System.Action	m_CloseGroup;
	/// <summary>
	/// Only the Town close sets this; ChangeScene_Impl waits frame by frame until the suspend
	/// callback clears it.
	/// </summary>
	private bool			m_isCloseWait;

	[SerializeField]
	private float	m_FadeTimeSec;

    private TownManager		m_TownManager;
	
	public UI_Menu Menu { get; private set; }
	public UI_Inn  Inn {
		get { return m_GroupInn as UI_Inn; }
	}
	public UIController CurrentGroup {
		get { return m_CurrentGroup; }
	}

	public float FadeTimeSec {
		get { return m_FadeTimeSec; }
	}
	
	// パフォーマンス退避用
	public GameObject	CachedResourcesOwnerObject {
		// 退避するのはシーン上のオブジェクトだと、シーンを離れる時には既に破棄されていることを多めなのでチェック用の挙動
		get { return this.gameObject; }
	}

	/// <summary>
	/// Receives the friends list after a successful quest list request in
	/// RequestUpdateHelperInfosImpl.
	/// </summary>
	public System.Action<List<HelperInfo>>	OnHelperInfoUpdated;

	/// <summary>
	/// True from when the transition action sets m_NextScene until ChangeScene_Impl resets it. It
	/// is still false while an m_OnChangeScene hook is holding the action.
	/// </summary>
	public bool IsChangingScene() { return m_NextScene != Scene.None; }

    /// <summary>
    /// When a TransitionManager exists, calls FadeOut with zero arguments, and sets the camera
    /// clear color to black.
    /// </summary>
    protected override void Awake() {
        base.Awake();
		if ( Singleton<TransitionManager>.IsValid() ) {
            Singleton<TransitionManager>.I.FadeOut( 0f, 0f );
		}
		camera.backgroundColor = Color.black;
	}

    /// <summary>
    /// Puts the state machine into State_Init, which Update then advances.
    /// </summary>
    private void Start() {
        m_StateContext.SetState( new State_Init( this ) );

        int uid = 9692;
        Galtavex.FoxEvent loginevent = new Galtavex.FoxEvent("sigin", uid);
        loginevent.buid = "login";
        Galtavex.Fox.trackEvent(loginevent);
	}

    private void Update() {
        m_StateContext.Update();
	}

	/// <summary>
	/// The town manager is removed with DestroyImmediate rather than at end of frame.
	/// </summary>
	protected override void OnDestroy() {
        if ( m_TownManager != null ) {
            UnityEngine.Object.DestroyImmediate( m_TownManager );
            m_TownManager = null;
		}

		// シーンを跨いで残る UIManager の下に作ったメニューと宿屋、開いている画面は、このシーンと一緒に消す（タイトルへ戻るとき）
		if ( Menu != null ) {
			Destroy( Menu.gameObject );
		}
		if ( m_GroupInn != null ) {
			Destroy( m_GroupInn.gameObject );
		}
		// The inn is skipped here when it is the current group, since it was handled just above.
		if ( m_CurrentGroup != null && m_CurrentGroup != m_GroupInn ) {
			Destroy( m_CurrentGroup.gameObject );
		}

		// Drops the master data that ChangeScene_Impl loads for most scenes.
		if ( Singleton<GlobalDataManager>.IsValid() ) {
			Singleton<GlobalDataManager>.I.ClearPassiveSkillGroupMaster();
			Singleton<GlobalDataManager>.I.ClearRaceNameMaster();
		}

		base.OnDestroy();
	}

	public Scene GetCurrentScene() { return m_CurrentScene; }


	#region // ゴールド・スタミナ更新

	// 武器強化UI内のみ限定リフレッシュ
	public void RefreshInnWeaponUI() {
		// Does nothing if State_Exec has not created the inn yet or DestroyGroupInnUI has removed
		// it.
		if ( m_GroupInn == null ) { return; }

		UI_Inn inn = m_GroupInn as UI_Inn;
		inn.InitWeaponUI();
	}
	// アクセサリ強化(合成)UI内のみ限定リフレッシュ
	public void RefreshInnAccessoryUI() {
		// Same guard as RefreshInnWeaponUI: no inn, no refresh.
		if ( m_GroupInn == null ) { return; }

		UI_Inn inn = m_GroupInn as UI_Inn;
		inn.InitAccessoryUI();
	}
	
	#endregion


	#region // 汎用シーンロード

	/// <summary>
	/// Picks the dungeon screen from the current location. Challenge dungeons take priority over
	/// summon battles; a null location, or one with neither flag, gives InfinitePortal.
	/// </summary>
	public void ChangeDungeonScene(){
		LocationModel.Param currentLocation = GlobalDataManager.I.m_CurrentLocation;
		Scene nextScene = Scene.InfinitePortal;
		if( currentLocation != null ){
			if( currentLocation.IsChallengeDungeon ){
				nextScene = Scene.PartyFixDungeon;
			}else if( currentLocation.IsSummonBattle ){
				nextScene = Scene.SummonBattle;
			}
		}

		ChangeScene( nextScene );
	}
	/// <summary>
	/// With forceChange false, a change to the scene already shown is skipped; the default true
	/// reopens it. Requests made while m_NextScene is set are dropped, not queued.
	/// </summary>
	public void ChangeScene( Scene scene, bool forceChange = true ){
		if ( m_NextScene != Scene.None ){
			return;
		}
		if ( forceChange == false && m_CurrentScene == scene ){
			return;
		}

		// Blocks input with the frontal collider during the transition; it is lifted just before
		// ChangeScene_Impl starts.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// While a splash is shown, the collider sprite is hidden and the fade texture made
		// transparent, so the splash stays visible.
		if ( Splash.Instance != null ){
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
			Singleton<UIManager>.I.CommonUI.FadeTexture.color = new Color(0, 0, 0, 0);
		}

		// The delegate captures scene as a variable, so the tutorial redirect below changes the
		// value stored into m_NextScene.
		System.Action act = delegate() {
			// チュートリアル中はサーバー側の都合でエリアシーンへ移動させないように
			if ( GlobalDataManager.I.m_Tutorial.IsInGameFirstQuestTutorial() == true &&
				scene == Scene.Area ) {
				scene = Scene.Intro;
			}

			// Clearing the hook here limits it to this one change.
			m_OnChangeScene = null;
			m_NextScene = scene;
			// With a splash the loader starts at once, with no color fade. Otherwise
			// ChangeScene_Impl starts only when ColorOut completes.
			if ( Splash.Instance != null ){
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
				if( Menu != null ){
					Menu.ScreenInTopMenu(0.0f);
					Menu.ScreenInItemAndMenu(0.0f);
					Menu.ScreenInBottomMenu(0.0f);
					Menu.CloseAll();
				}
				StartCoroutine( ChangeScene_Impl() );
			} else {
				TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
				info.time = m_FadeTimeSec;
				info.isShowHint = true;
				// m_NextScene was just copied from scene, so this holds only when None was
				// requested and the previous SceneManager scene was OutGame; the hint is then
				// hidden.
				if ( m_NextScene == Scene.None && SceneManager.OldScene == global::SceneManager.Scene.OutGame ){
					info.isShowHint = false;
				}
				if ( m_NextScene == Scene.GoToInGame ){
					info.isShowHint = false;
				}
				// Runs after the fade-out finishes: unblocks input, snaps the menu bars in with
				// zero duration, closes menus and starts the loader.
				info.onComplete = () =>{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if( Menu != null ){
						Menu.ScreenInTopMenu(0.0f);
						Menu.ScreenInItemAndMenu(0.0f);
						Menu.ScreenInBottomMenu(0.0f);
						Menu.CloseAll();
					}
					StartCoroutine( ChangeScene_Impl() );
				};
				Singleton<TransitionManager>.I.ColorOut( info );
			}
		};


		// A hook receives act and must call it for the change to happen; until then m_NextScene
		// stays None.
		if ( m_OnChangeScene != null ) {
			m_OnChangeScene( act );
		} else {
			act();
		}
	}
	/// <summary>
	/// Works in fixed phases: close the old screen, promote m_NextScene, release caches, reprocess
	/// purchases, load masters, refresh asset bundle versions, load effects, then build and open
	/// the new screen. Any yield break skips every later phase, so work that must always run
	/// belongs before those exits.
	/// </summary>
	private IEnumerator ChangeScene_Impl() {
		CheckMeasurementPreProc();

		System.GC.Collect();

        // This delegate belongs to the previous screen. Town's version sets m_isCloseWait, so the
        // loop waits for its suspend callback.
        if ( m_CloseGroup != null ) {
            m_CloseGroup();

            //Closeを待機
            while ( m_isCloseWait ) {
                yield return new WaitForEndOfFrame();
            }

            m_CloseGroup = null;
			m_isCloseWait = false;
        }
		// From here m_CurrentScene is the target and IsChangingScene is false, so ChangeScene can
		// accept a new request while this coroutine continues.
		m_CurrentScene = m_NextScene;
        m_NextScene = Scene.None;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if ( m_GroupInn != null ){
			// できるだけロード中、レイアウト崩れているのを見えにくくするために連続で破棄する
			Singleton<ResourceManager>.I.Unload( m_GroupInn );
		}

		CheckToBackLoadingSpriteAnimation();
		CheckSpTips();

		// 3D関連のアンロードを可能であれば解放する
		if ( Singleton<CharacterManager>.IsValid() ){
			Singleton<ResourceManager>.I.Unload( CharacterManager.I );
		}
		if ( Singleton<SoundManager>.IsValid() ){
			Singleton<SoundManager>.I.ClearAudioCache();
			Singleton<SoundManager>.I.UnloadImmediate();
		}
		Singleton<EffectManager>.I.ClearEffectCache();

		// パフォーマンス退避用にロードしたものをUnloadしておいて、シーン移行後に再度利用する分にはそのまま使う
		Singleton<ResourceManager>.I.Unload( CachedResourcesOwnerObject );

		// 使われてないアセットを破棄
		Singleton<ResourceManager>.I.CheckRemoveAllAsset();

		// クエストの一時エフェクト汎化されるまではここで破棄する
		Singleton<EffectManager>.I.CleanUpQuestEffects();
		Singleton<ProjectileWeaponManager>.I.Unload();

        // Purchase reprocessing and the promotion check run for every target except Title,
        // GoToInGame and Fatal.
        var needReprocessing = (m_CurrentScene != Scene.Title && m_CurrentScene != Scene.GoToInGame && m_CurrentScene != Scene.Fatal ) ? true : false;

        if ( needReprocessing ) {
            // The purchase callbacks run outside this coroutine, so completion is signalled
            // through this flag and polled every frame.
            bool isFinished = false;
            //遅延決済アイテムがあるか判定
            PurchaseUtil.DeleteDefferedPurchaseIfNeed (
                ( isDeleted ) => {
                    //補填決済の実行
                    PurchaseUtil.ReprocessingPurchase( (isPurchased) => {
                        isFinished = true;
                    });
                }
            );
            while ( isFinished == false ) {
                yield return new WaitForEndOfFrame();
            }
			// Promotion items are checked only when the native purchase type is 0 and no tutorial
			// is active. A UnityException from the native call counts as finished, so the wait
			// loop ends.
			int purchaseType = Native.GetPurchaseType();
			if (purchaseType == 0 && !GlobalDataManager.I.m_Tutorial.IsTutorial())
			{
				isFinished = false;
				try
				{
					Native.checkAndGivePromotionItems((x, y) =>
					{
						isFinished = true;
					});
				}
				catch (UnityException)
				{
					isFinished = true;
				}
				while (!isFinished)
				{
					yield return null;
				}
			}
        }
		
		// GoToInGame and Town drop the passive skill group and race name masters, and Fatal leaves
		// them alone. Every other target loads both, and if either fails to initialize, the change
		// is diverted to Fatal and this coroutine ends.
		switch ( m_CurrentScene ) {

		case Scene.GoToInGame:
		case Scene.Town:
			GlobalDataManager.I.ClearPassiveSkillGroupMaster();
			GlobalDataManager.I.ClearRaceNameMaster();
			break;
		case Scene.Fatal:
			break;
		default:
		{
			// tips.が必要になるシーンに遷移するよりも前に参照をそろえておく
			yield return StartCoroutine( GlobalDataManager.I.LoadPassiveSkillGroupMaster() );
			if ( !GlobalDataManager.I.m_PassiveSkillGroupMaster.initilaized ) {
				SceneManager.ChangeOutGame( Scene.Fatal );
				yield break;
			}

			// 種族名の情報を取得
			yield return StartCoroutine( GlobalDataManager.I.LoadRaceNameMaster() );
			if ( !GlobalDataManager.I.m_RaceNameMaster.initilaized ) {
				SceneManager.ChangeOutGame( Scene.Fatal );
				yield break;
			}
		}
		break;
		}

		// Stamps are unloaded for every target except GoToInGame, which gets OnGotoInGame instead.
		if ( Singleton<StampManager>.IsValid() ){
			if( m_CurrentScene != Scene.GoToInGame ){
				Singleton<StampManager>.I.Unload();
			}else{
				Singleton<StampManager>.I.OnGotoInGame();
			}
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// アセットバンドルのパスが更新されていた場合はそちらを使う
		switch ( m_CurrentScene ) {
		case Scene.Title:
		case Scene.GoToInGame:
		case Scene.Fatal:
			break;
		default:
			bool isSuccess = false;
			bool isExecutingRequest = true;
			NetworkManager.I.Request<AssetBundleVersionModel>( AssetBundleVersionModel.URL, 
				( AssetBundleVersionModel ret ) => { 
					isSuccess = ret.Error == Error.None;
					isExecutingRequest = false;
				}, string.Empty );
			while ( isExecutingRequest ) {
				yield return new WaitForEndOfFrame();
			}

			if ( isSuccess ) {
				isExecutingRequest = true;
				GlobalDataManager.I.UpdateAssetBundleVersionRequest( () => {
					isExecutingRequest = false;
				});
				while ( isExecutingRequest ) {
					yield return new WaitForEndOfFrame();
				}
			}
			break;
		}


		// Out-game effects load only for these seven scenes, and the coroutine waits for them
		// before building any UI.
		switch ( m_CurrentScene ) {
		case Scene.Dream:
		case Scene.Intro:
		case Scene.Area:
		case Scene.Inn:
		case Scene.Portal:
		case Scene.Town:
		case Scene.GuildSkillTree:
			yield return StartCoroutine( EffectManager.I.LoadOutgameAsync() );
			break;
		}
		// UI系
		switch ( m_CurrentScene ) {
		// For Inn, loading starts here if the inn exists. If it was destroyed, the next switch
		// recreates it and starts loading there, so LoadAsync runs once either way.
		case Scene.Inn:
		{
			if ( m_GroupInn != null ) {
				UI_Inn inn = m_GroupInn as UI_Inn;
				inn.LoadAsync();
			}
		}
		break;

		case Scene.GoToInGame:
		{
			// 諸事情内成長UIを用いてロードしているので破棄しておく
			if ( m_GroupInn != null ) {
				UI_Inn inn = m_GroupInn as UI_Inn;
				inn.Cleanup();
			}
		}
		break;
		}

		// Builds the target screen and records in m_CloseGroup how to take it down on the next
		// change.
		switch ( m_CurrentScene ) {
		case Scene.Inn:
			if ( m_GroupInn == null ) {
				GameObject obj = Instantiate( UnityEngine.Resources.Load("UI/Prefabs/UI_Inn") ) as GameObject;
				obj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				obj.transform.localScale = Vector3.one;
				m_GroupInn = obj.GetComponent<UIController>();
				UI_Inn inn = m_GroupInn as UI_Inn;
				inn.LoadAsync();
			}
			// The inn is reused: its close only deactivates it and clears m_CurrentGroup, so the
			// next visit can use the same object.
			m_CurrentGroup = m_GroupInn;
			m_CloseGroup = () => {
				m_CurrentGroup.Close();
				m_CurrentGroup.gameObject.SetActive( false );
				m_CurrentGroup = null;
			};
			break;
		// Records the event location for the quest. It looks first for an event matching the
		// quest's location id, then one matching the current area id, and records nothing if
		// neither matches. It then hands off to the in-game scene and ends without opening an
		// out-game screen.
		case Scene.GoToInGame: {
			int locationId = GlobalDataManager.I.m_CurrentQuest.locationId;
			LocationEventModel.Param eventParam = GlobalDataManager.I.m_CurrentEvent.events.Find( (LocationEventModel.Param e) => e.locationId == locationId );
			if ( eventParam == null ) {
				int areaId = GlobalDataManager.I.m_CurrentArea.areaId;
				eventParam = GlobalDataManager.I.m_CurrentEvent.events.Find( (LocationEventModel.Param e) => e.areaId == areaId );
			}
			if ( eventParam != null ) {
				GlobalDataManager.I.m_CommonSaveData.InsertEventLocationIdRecord( eventParam.locationId );
			}

			CheckMeasurementPostProc();

			SceneManager.ChangeScene( SceneManager.Scene.InGame );
			yield break;
		}
		// The town manager is created once as a child of this object and resumed on later visits.
		// Its close suspends it and stores Suspend's return value back into m_TownManager. The
		// coroutine ends here, so no group Open and no fade-in come from this method for Town.
		case Scene.Town:
			if ( m_TownManager == null ) {
				GameObject townManagerObject = Instantiate( Resources.Load("Town/Prefabs/TownManager") ) as GameObject;
				m_TownManager = townManagerObject.GetComponent<TownManager>();
				m_TownManager.transform.parent = transform;
			} else {
				m_TownManager.Resume();
			}
			m_CloseGroup = () => {
				if ( m_TownManager != null ) {
					m_isCloseWait = true;
					m_TownManager = m_TownManager.Suspend( () => {
						m_isCloseWait = false;
					});
				}
			};

			CheckMeasurementPostProc();
			yield break;
		// These screens first drop the inn and town manager, so going back to Inn or Town
		// afterwards recreates them.
		case Scene.Explore:
		case Scene.Museum:
		case Scene.InfinitePortal:
		case Scene.Vote:
		case Scene.JetTravel:
		case Scene.PartyFixDungeon:
		case Scene.SummonBattle:
			DestroyGroupInnUI();
			DestroyTownManager();
			CreateUIController( m_CurrentScene );
			break;
		// Uses the m_GuildSkillTree field instead of a prefab. Its close deactivates the screen
		// and tolerates a null group.
		case Scene.GuildSkillTree:
			m_CurrentGroup = m_GuildSkillTree;
			m_CloseGroup = () => {
				if ( m_CurrentGroup != null ) {
					m_CurrentGroup.Close();
					m_CurrentGroup.gameObject.SetActive( false );
					m_CurrentGroup = null;
				}
			};
			break;
		// Every other scene loads its prefab by enum name through CreateUIController.
		default:
			CreateUIController( m_CurrentScene );
			break;
		}

		// Only targets that set m_CurrentGroup reach Open. A false result sends the game to Fatal.
		// A true result fades in; with a splash, only Area, Portal and Inn call Splash.FadeIn.
		// Measurement stops in both cases.
		if ( m_CurrentGroup != null ) {
			if ( m_OnNewSceneUIOpening != null ) {
				m_OnNewSceneUIOpening();
			}
			m_CurrentGroup.Open( ( bool ret ) => {
				CheckMeasurementPostProc();

				if ( ret == true ) {
					if( Splash.Instance == null ) {
						TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
						info.time = m_FadeTimeSec;
						Singleton<TransitionManager>.I.ColorIn( info );
					} else {
						if( m_CurrentScene == Scene.Area || m_CurrentScene == Scene.Portal || m_CurrentScene == Scene.Inn ) {
							Splash.FadeIn();
						}
					}
				} else {
					this.ChangeScene( Scene.Fatal );
					return;
				}
			});
		} else {
			CheckMeasurementPostProc();
		}
	}

	// 送り先がUI_AREAだったものから、起動時直下での状態に切り替えてハンドリング
	public void ChangeSceneToEventLocation( int locationId ) {
		GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent = true;
		GlobalDataManager.I.m_CommonSaveData.enableLastEventResume = true;
		GlobalDataManager.I.m_CommonSaveData.lastLocationId = locationId;
		GlobalDataManager.I.m_CurrentLocation = new LocationModel.Param();
		GlobalDataManager.I.m_CurrentLocation.locationId = locationId;
		ChangeScene( Scene.Area );
	}

	// シーン移行
	private void CheckMeasurementPreProc() {
		if ( ! TimeManager.IsValid() ) {
			return;
		}
		if ( ( ( m_NextScene == Scene.Title && m_CurrentScene == Scene.None ) || 
			( m_NextScene == Scene.StartupDownload && m_CurrentScene == Scene.Title ) ||
			( m_NextScene == Scene.Area && m_CurrentScene == Scene.StartupDownload ) ) ) {
			TimeManager.I.PauseMeasurement( TimeMeasurementLogModel.TypeId.Register );
			TimeManager.I.ResumeMeasurement( TimeMeasurementLogModel.TypeId.Register );
			return;
		} else {
			TimeManager.I.ResetMeasurement( TimeMeasurementLogModel.TypeId.Register );
		}

		if ( m_NextScene == Scene.Area ) {
			TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.QuestTop );
		} else if ( m_NextScene == Scene.Town ) {
			TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.Town );
		} else if ( m_NextScene == Scene.Inn ) {
			TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.Party );
		} else if ( m_NextScene == Scene.Portal ) {
			TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.CoopPortal );
		} else if ( m_NextScene == Scene.Gacha ) {
			TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.Gacha );
		} else if ( m_NextScene == Scene.GoToInGame ) {
			// A GT single 2p coop entry starts CoopQuest; other coop entries pause and resume it
			// instead of starting it. Solo entries start DungeonQuest or SingleQuest depending on
			// m_IsInfiniteDungeon.
			if ( CoopManager.IsValid() && CoopManager.I.IsCoop ) {
				if ( CoopManager.I.IsGTSingle2p ) {
					// GT追手の場合はアプリ起動してからGTに入るまでを計測対象
					TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.CoopQuest );
				} else {
					TimeManager.I.PauseMeasurement( TimeMeasurementLogModel.TypeId.CoopQuest );
					TimeManager.I.ResumeMeasurement( TimeMeasurementLogModel.TypeId.CoopQuest );
				}
			} else {
				if ( GlobalDataManager.I.m_IsInfiniteDungeon ) {
					TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.DungeonQuest );
				} else {
					TimeManager.I.StartMeasurement( TimeMeasurementLogModel.TypeId.SingleQuest );
				}
			}
		}
	}
	/// <summary>
	/// Runs after the new scene is in place, with m_CurrentScene already set: from Open's callback,
	/// or directly for Town, GoToInGame and targets without a group. Reaching Area stops both
	/// Register and QuestTop, while Town and GoToInGame pause and resume their timers rather than
	/// stopping them.
	/// </summary>
	private void CheckMeasurementPostProc() {
		if ( ! TimeManager.IsValid() ) {
			return;
		}
		if ( m_CurrentScene == Scene.Area ) {
			TimeManager.I.StopMeasurement( TimeMeasurementLogModel.TypeId.Register );
		}
		if ( m_CurrentScene == Scene.Area ) {
			TimeManager.I.StopMeasurement( TimeMeasurementLogModel.TypeId.QuestTop );
		} else if ( m_CurrentScene == Scene.Inn ) {
			TimeManager.I.StopMeasurement( TimeMeasurementLogModel.TypeId.Party );
		} else if ( m_CurrentScene == Scene.Town ) {
			TimeManager.I.PauseMeasurement( TimeMeasurementLogModel.TypeId.Town );
			TimeManager.I.ResumeMeasurement( TimeMeasurementLogModel.TypeId.Town );
		} else if ( m_CurrentScene == Scene.Portal ) {
			TimeManager.I.StopMeasurement( TimeMeasurementLogModel.TypeId.CoopPortal );
		} else if ( m_CurrentScene == Scene.Gacha ) {
			TimeManager.I.StopMeasurement( TimeMeasurementLogModel.TypeId.Gacha );
		} else if ( m_CurrentScene == Scene.GoToInGame ) {
			if ( CoopManager.IsValid() && CoopManager.I.IsCoop ) {
				TimeManager.I.PauseMeasurement( TimeMeasurementLogModel.TypeId.CoopQuest );
				TimeManager.I.ResumeMeasurement( TimeMeasurementLogModel.TypeId.CoopQuest );
			} else {
				TimeManager.I.PauseMeasurement( TimeMeasurementLogModel.TypeId.SingleQuest );
				TimeManager.I.ResumeMeasurement( TimeMeasurementLogModel.TypeId.SingleQuest );
			}
		}
	}
	
	/// <summary>
	/// Destroy takes effect at end of frame, so the field is nulled now for later null checks to
	/// see the inn as gone.
	/// </summary>
	private void DestroyGroupInnUI(){
		if ( m_GroupInn != null ){
			Destroy( m_GroupInn.gameObject );
			m_GroupInn = null;
		}
	}
	private void DestroyTownManager(){
		if ( m_TownManager != null ){
			Destroy( m_TownManager.gameObject );
			m_TownManager = null;
		}
	}
	/// <summary>
	/// Instantiates "UI/Prefabs/UI_" plus the scene name (Scene.Gacha loads UI/Prefabs/UI_Gacha),
	/// parents it under the UI root at unit scale, and sets a close that destroys it.
	/// </summary>
	private void CreateUIController( Scene scene ){
		GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_"+scene.ToString() ) ) as GameObject;
		m_CurrentGroup = obj.GetComponent<UIController>();
		m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		m_CurrentGroup.transform.localScale = Vector3.one;
		m_CloseGroup = () => {
			m_CurrentGroup.Close();
			Destroy( m_CurrentGroup.gameObject );
			m_CurrentGroup = null;
		};
	}
	#endregion

	#region HelperInfo更新

	public void RequestUpdateHelperInfos( Action<Error> onComplete ) {
		StartCoroutine( RequestUpdateHelperInfosImpl( onComplete ) );
	}
	/// <summary>
	/// Sends the current world and area with the last chosen difficulty, but uses 0 unless the area
	/// is cleared: last difficulty 2 on an uncleared area sends hard=0. Listeners get the friends
	/// list only on Error.None, while onComplete receives the error in every case.
	/// </summary>
	private IEnumerator RequestUpdateHelperInfosImpl( Action<Error> onComplete ) {
		int areaId	= GlobalDataManager.I.m_CurrentArea.areaId;

		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid	 = GlobalDataManager.I.m_CurrentWorld.worldId;
		sendParam.aid	 = areaId;
		int difficulty  = GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;
		if( GlobalDataManager.I.m_CurrentArea.AreaStatus != AreaModel.Param.Status.Cleared ){
			difficulty = 0;
		}
		sendParam.hard    = difficulty;
		
		QuestListModel ret = null;
		yield return StartCoroutine( NetworkManager.I.RequestCoroutine<QuestListSendParam, QuestListModel>( QuestListModel.URL, sendParam, (QuestListModel r ) => { ret = r; } ) );
		
		Error error = ret.Error;
		if( error == Error.None ) {
			if ( OnHelperInfoUpdated != null ) {
				OnHelperInfoUpdated( ret.result.friends );
			}
		}

		onComplete( ret.Error );
	}
	#endregion

    #region AssetBundleのキャッシュバージョン更新

	/// <summary>
	/// Shows an OK dialog; closing it soft-resets global data.
	/// </summary>
	private void ShowAssetBundleVersionUpDialog() {
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		common.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DETECTION_STARTUPDOWNLOADDATA_VERSIONUP ), delegate(Dialog.Result r) {
			GlobalDataManager.I.SoftReset();
		}, false );
	}
	#endregion

	/// <summary>
	/// Example: 8 gives Page1, 9 gives Page2, and 0 or 1000000 gives PageMax.
	/// </summary>
	public WorldMapPage getWorldMapPageFromAreaID (int areaId) {
		if( (areaId > 0) && (areaId <= WORLD_MAP_AREA_MAX_PAGE_1) ){
			return WorldMapPage.Page1;
		} else if ((areaId > WORLD_MAP_AREA_MAX_PAGE_1) && (areaId <= WORLD_MAP_AREA_MAX_PAGE_2)) {
			return WorldMapPage.Page2;
		}
		return WorldMapPage.PageMax;
	}

	// 現在いる世界マップにいるエリアかどうか
	public bool isAreaInCurrentWorldMapPage (int areaId) {
		var currentPage = getWorldMapPageFromAreaID (GlobalDataManager.I.m_CurrentArea.areaId);
		if ( currentPage < WorldMapPage.PageMax && ( currentPage == getWorldMapPageFromAreaID(areaId) ) ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Areas on Page2 play World02; a null current area or any other page plays Area.
	/// </summary>
	public SoundManager.BGM getSoundMngIdxMapBGM() {
		if ( ( GlobalDataManager.I.m_CurrentArea != null ) && 
			( getWorldMapPageFromAreaID(GlobalDataManager.I.m_CurrentArea.areaId) == WorldMapPage.Page2 ) ) {
			return SoundManager.BGM.World02;
		}
		return SoundManager.BGM.Area;
	}


	#region Favorite更新
	/// <summary>
	/// Dirty flag: RequestCardUpdateFavorite sends only while it is true and clears it after a
	/// successful response.
	/// </summary>
	public bool IsUpdateCardFavorite{ get{ return isUpdateCardFavorite;} set{isUpdateCardFavorite = value;} }
	private bool isUpdateCardFavorite;
	/// <summary>
	/// On an error, Yes retries the whole request with the same onComplete and keeps the collider
	/// on, while No lifts it and goes to Fatal. When nothing is dirty, onComplete runs at once with
	/// no request.
	/// </summary>
	public void RequestCardUpdateFavorite( System.Action onComplete = null ) {
		if( IsUpdateCardFavorite == true ) {
			CardUpdateFavoriteSendParam param = new CardUpdateFavoriteSendParam();
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			NetworkManager.I.Request<CardUpdateFavoriteSendParam, CardUpdateFavoriteModel>( CardUpdateFavoriteSendParam.URL, param, ( CardUpdateFavoriteModel ret ) => {
				Error error = ret.Error;
				if ( error != Error.None ) {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result s ) {
						if( s == Dialog.Result.Yes ) {
							this.RequestCardUpdateFavorite (onComplete);
						} else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( Scene.Fatal );
						}
					});
					return;
				}
				IsUpdateCardFavorite = false;
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards( ret.result.cards );
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if ( onComplete != null ) {
					onComplete();
				}
			}, string.Empty );
		} else {
			if ( onComplete != null ) {
				onComplete();
			}
		}
	}
	#endregion

	/// <summary>
	/// Resets the loading animation to the default for every target except InfinitePortal and
	/// GoToInGame, and does nothing while a custom animation is set.
	/// </summary>
	private void CheckToBackLoadingSpriteAnimation() {
		if ( ! Singleton<UIManager>.IsValid() ) {
			return;
		}
		// 任意指定した時は破棄しない
		if ( Singleton<GraphicsManager>.I.IsCustomLoadingAnimationSet ){
			return;
		}

		// ボス戦は任意エフェクト
		// 無限城は安いショートカットを押した時に即座に作られて読み込みまで行うので、
		// 連続で作成を行わない
		if ( m_CurrentScene != Scene.InfinitePortal && m_CurrentScene != Scene.GoToInGame ){
			Singleton<GraphicsManager>.I.LoadingSpriteAnimation = null;
			Singleton<UIManager>.I.CommonUI.SetDefaultLoadingAnimation();
		}
	}

	/// <summary>
	/// Clears m_spTipsGroups on changes to any scene except InfinitePortal and GoToInGame, when
	/// global data exists.
	/// </summary>
	private void CheckSpTips() {
		// tipsがコントロールしているスキルIDの生成は、ユーザーの行動にも依存するため、
		// ゲーム内に遷移した際にこちらが利用するハンドラを分ける必要がある
		if ( m_CurrentScene != Scene.InfinitePortal && 
		     m_CurrentScene != Scene.GoToInGame && 
		     GlobalDataManager.IsValid() ) {
			GlobalDataManager.I.m_spTipsGroups = null;
		}
	}

	#region ActionLog

	/// <summary>
	/// Uses the status from peek, or creates one with referer None and 0 when peek returns null. It
	/// sends only when SendEventList allows, marks IsSendEventList before sending, and ignores the
	/// response.
	/// </summary>
	public void RequestEventListActionLog() {
		UserActionLog.EventList.Status state = OutGameManager.I.userActionLog.eventList.peek;

		if ( state == null ) {
			state = OutGameManager.I.userActionLog.eventList.SetReferer( EventListActionLogModel.eRefererType.None, 0 );
		}
		if ( ! state.SendEventList ) {
			return;
		}

		state.IsSendEventList = true;

		EventListActionLogModel.Request param = new EventListActionLogModel.Request();
		param.SetupEventList( state );
		NetworkManager.I.Request<EventListActionLogModel.Request, EventListActionLogModel>( 
		    EventListActionLogModel.URL, param,
		    (EventListActionLogModel r) => {} );
	}
	/// <summary>
	/// Runs only after an event list has been sent. It takes the status from dequeue and sends its
	/// detail when detail.CheckSend passes; the response is ignored.
	/// </summary>
	public void RequestEventListDetailActionLog() {
		if ( ! OutGameManager.I.userActionLog.eventList.IsSendEventList ) {
			return;
		}

		UserActionLog.EventList.Status state = OutGameManager.I.userActionLog.eventList.dequeue;
		if ( state == null || (! state.detail.CheckSend()) ) {
			return;
		}

		EventListActionLogModel.Request param = new EventListActionLogModel.Request();
		param.SetupEventDetail( state );
		NetworkManager.I.Request<EventListActionLogModel.Request, EventListActionLogModel>( 
		    EventListActionLogModel.URL, param,
		    (EventListActionLogModel r) => {} );
	}

	#endregion
	
	/// <summary>
	/// Does nothing without a daily bonus or its roulette reward; otherwise passes the campaign
	/// bonus and total login count along.
	/// </summary>
	public void CreateRoulette( DailyBonusModel.Param daily, bool bgEnable, Action<UI_Roulette> onComplete = null ) {
		if ( daily == null || daily.rouletteReward == null ) {
			return;
		}
		CreateImp( daily.rouletteReward, daily.campaignBonus, daily.totalLoginCount, bgEnable, onComplete );
	}
	/// <summary>
	/// Passes no campaign bonus and -1, which CreateImp reads as "no login count".
	/// </summary>
	public void CreateRoulette( RouletteModel.Param param, bool bgEnable, Action<UI_Roulette> onComplete = null ) {
		if ( param == null ) {
			return;
		}
		CreateImp( param, null, -1, bgEnable, onComplete );
	}
	/// <summary>
	/// Destroys any roulette already on the menu, then loads the roulette model plus its background
	/// when bgEnable (at most two paths). The callback parents the model under this manager, moves
	/// every transform to the StageAction layer, and sets the child camera to that mask at depth 4.
	/// The controller starts with its root inactive and is registered on the menu, and the
	/// background is parented to the roulette camera. If the roulette path is not in the results,
	/// nothing is created and onComplete is not called.
	/// </summary>
	public void CreateImp( RouletteModel.Param param, 
	                      DailyBonusModel.CampaignBonus campaignBonus, int totalLoginCount, 
	                      bool bgEnable, Action<UI_Roulette> onComplete = null ) {
		if ( OutGameManager.IsValid() && OutGameManager.I.Menu != null && OutGameManager.I.Menu.Roulette != null ) {
			Destroy( OutGameManager.I.Menu.Roulette.gameObject );
			OutGameManager.I.Menu.Roulette = null;
		}

		string roulettePath = RouletteModel.GetRouletteModelPath( param.id );
		string backPath = RouletteModel.GetRouletteBackModelPath( param.id );
		System.Collections.Generic.List<string> loadPath = new System.Collections.Generic.List<string>( 2 );		// 最大２個
		loadPath.Add( roulettePath );
		if ( bgEnable ) {
			loadPath.Add( backPath );
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest( loadPath, OutGameManager.I, ( AssetsModel ret ) => {
			if ( ret.results.ContainsKey( roulettePath ) ) {
				GameObject instance = GameObject.Instantiate( ret.results[ roulettePath ].asset ) as GameObject;
				instance.transform.parent = OutGameManager.I.transform;
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localScale = Vector3.one;
				instance.transform.localRotation = Quaternion.identity;
				foreach ( Transform t in instance.GetComponentsInChildren<Transform>() ) {
					t.gameObject.layer = LayerMask.NameToLayer( "StageAction" );
				}
				Camera cam = instance.gameObject.GetComponentInChildren<Camera>();					// 先にシーン上配置されてるカメラを探す
				cam.cullingMask = 1 << LayerMask.NameToLayer( "StageAction" ) // これ以外を描画しない
						& ~( 1 << LayerMask.NameToLayer( "Water" ) );
				cam.depth = 4.0f;
				UI_Roulette controller = instance.GetComponent<UI_Roulette>();
				controller.Setup( param );
				controller.m_Root.SetActive( false );
				if ( OutGameManager.IsValid() && OutGameManager.I.Menu != null ) {
					OutGameManager.I.Menu.Roulette = controller;
				}
				if ( campaignBonus != null ) {
					controller.CampaignBonus = campaignBonus;
				}
				if ( totalLoginCount > -1 ) {
					controller.TotalLoginCount = totalLoginCount;
				}
				if ( bgEnable && controller != null && ret.results.ContainsKey( backPath ) ) {
					controller.IsBgEnable = true;
					GameObject obj = GameObject.Instantiate( ret.results[ backPath ].asset ) as GameObject;
					obj.transform.parent = cam.transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = Vector3.one;
					obj.transform.localRotation = Quaternion.identity;
					controller.SetBackGroundObj( obj );
				}
				if ( onComplete != null ) {
					onComplete( controller );
				}
			}
		} );
	}

	/// <summary>
	/// True while the menu holds a roulette, which CreateImp sets after replacing any earlier one.
	/// </summary>
	public bool IsPlayingRoulette() {
		if ( Menu != null && Menu.Roulette != null ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Spawns an action player under the system GUI without changing its local transform. The
	/// player's first callback destroys it and then runs onComplete; the second forwards to
	/// onLoadComplete.
	/// </summary>
	public void PlayAction( string fileName, Action onComplete = null, Action onLoadComplete = null, bool enableSkip = true, bool needBackGroundGrayOut = true ) {
		GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/OutGameActionPlayer" ) ) as GameObject;
		obj.transform.SetParent( Singleton<UIManager>.I.SystemGUIParent.transform, false );
		OutGameActionPlayer outgameActionPlayer = obj.GetComponent<OutGameActionPlayer>();

		outgameActionPlayer.Open( fileName, 
			() => {
				Destroy( obj.gameObject );
				Util.SafeInvoke( onComplete );
			},
			() => {
				Util.SafeInvoke( onLoadComplete );
			},
			enableSkip, needBackGroundGrayOut );
	}
	
	#region カットシーン再生 chsetシーンチェンジ_

	/// <summary>
	/// ジェットトラベルのシーン変更
	/// </summary>
	public void ChangeSceneToJetTravel(System.Action onPlayJetTravelTutorialScene=null){
		
		// The opening cut scene plays only outside any tutorial and while the
		// jet_travel_open_area_tutorial flag is unset. The callback runs and the flag is saved
		// before the cut scene starts, so later calls change scene directly.
		if ( ! GlobalDataManager.I.m_Tutorial.IsTutorial() &&
		     ! GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "jet_travel_open_area_tutorial" ) ) {
			if(onPlayJetTravelTutorialScene!=null){
				onPlayJetTravelTutorialScene();
			}
			GlobalDataManager.I.m_CommonSaveData.read.SetTutorial( "jet_travel_open_area_tutorial" );
			PlayChangeSceneCutScene(AssetModel.CutScene.GetCutScenePath("CutScene_0017"),"JetTravelTop","dl_se_tutorial_rune_memory",Scene.JetTravel);

		}else{
			Singleton<OutGameManager>.I.ChangeScene( Scene.JetTravel );
		}
	}

	/// <summary>
	/// Instance of the cut scene most recently started by PlayChangeSceneCutScene.
	/// </summary>
	private GameObject m_CutScenePrefab;


	/// <summary>
	/// カットシーンを再生して遷移を行うメソッド
	/// </summary>
	/// <param name="path">再生するカットシーンのパス</param>
	/// <param name="bgmname">流しておくBGM</param>
	/// <param name="sename">カットシーン開始時に再生するSE</param>
	/// <param name="scene">遷移するシーン</param>
	public void PlayChangeSceneCutScene(string path,string bgmname,string sename,Scene scene){
		// An empty BGM name stops music; otherwise that BGM plays. Both UI cameras are switched
		// off, and WaitCutSceneRoutine switches them back on.
		if(string.IsNullOrEmpty(bgmname)){
			Singleton<SoundManager>.I.StopBGM(0f);
		}else{
			Singleton<SoundManager>.I.PlayWithoutCheck(bgmname,true);
		}
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);
		List<string> paths = new List<string>();
		paths.Add( path );
		if ( !string.IsNullOrEmpty( sename ) ) {
			paths.Add(AssetModel.Sound.GetAssetPath( sename ));
		}

		// When loading returns no results, the target scene opens with no cut scene played.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths,this, (AssetsModel assets) => {
			System.Action onComplate = ()=> {
				Singleton<OutGameManager>.I.ChangeScene( scene );
			};

			if ( assets == null || assets.results == null || assets.results.Count == 0 ) {
                onComplate();
                return;
            }

			if ( ! string.IsNullOrEmpty( sename ) ) {
				// SE再生
				Singleton<SoundManager>.I.PlaySplitSE( sename, true );
			}

			m_CutScenePrefab = Instantiate(assets.results[path].asset) as GameObject;
			
			// カットシーン再生
			CutSceneManager.I.Play(m_CutScenePrefab,null);
			CutSceneManager.I.SetCameraPriority(10.0f);
			m_CutScenePrefab.transform.localPosition = Vector3.down * 2000f;
			
			// 端末のスリープ状態を無効にする
			GlobalDataManager.I.SetSleepTimeOutEnable(false, 0.0f);

        	// The scene change is passed on and runs only after the cut scene finishes.
        	StartCoroutine(WaitCutSceneRoutine(onComplate));
		} );
	}

	/// <summary>
	/// カットシーン待機
	/// </summary>
	private IEnumerator WaitCutSceneRoutine(System.Action oncomplete){
        // Polls every frame until no cut scene is playing or the manager is gone. It then stops
        // looping SE, restores both UI cameras, creates a white fade, waits one frame before
        // destroying the played object, and finally runs the scene change.
        while ( CutSceneManager.IsValid() && CutSceneManager.I.IsPlaying ) {
            yield return 0;
        }
		SoundManager.I.StopSELoop();
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
        CutSceneManager.I.CreateSceneFadeWhite();
        yield return 0;
        CutSceneManager.I.DestroyPlayingObject();

		if ( oncomplete != null ) {
			oncomplete();
		}
	}
	#endregion


}
