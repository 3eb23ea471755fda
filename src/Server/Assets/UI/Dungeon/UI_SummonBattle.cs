/*
 * Runs the summon battle top screen, a portal screen built on UI_DungeonPortalBase. Open stores
 * the completion callback and starts OpenImp, which in order fetches the dungeon top data (unless
 * reload is false), builds the summoner card, loads assets, and then sets up the menus, quest
 * info, background, location, warning effect, summoner model, title and deck item. The first talk
 * of the dungeon is played once per PlayerPrefs key. Almost every method reads the shared
 * m_CurrentDungeonData, and m_BossModel ties together SetupEnemyModel, the idle animation, the
 * next-floor effect and the story list. Close destroys the objects this screen created, and
 * OnCloseResult reopens the screen through Close and then Open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App;
using Message;

/// <summary>
/// 召喚バトル
/// 
/// 召喚バトルのトップ画面
/// </summary>
public class UI_SummonBattle : UI_DungeonPortalBase
{

    #region パス・キー定義
    /// <summary>
    /// Prefix of the PlayerPrefs key that marks a dungeon's first talk as played. OpenImp appends
    /// the string form of the current location, "_" and the first talk's scriptCd.
    /// </summary>
    private const string LOCAL_STORY_SAVEDATA_KEY = "DUNGEON_STORY_";
    /// <summary>
    /// These three bundle paths are added to the list that GetAssetPaths returns. They are loaded
    /// later through ResourceManager by StartStepNextFloor, SetupWarning and SetupLoading.
    /// </summary>
    private const string PATH_MONSTER_APPEAR_EFFECT = "OutGame/Dungeon/dungeon_monster_appear_effect.prefab";
    private const string PATH_MONSTER_WARNING_EFFECT = "OutGame/Dungeon/dungeon_worning.prefab";
    private const string PATH_LOADING_DUNGEON = "OutGame/Loading/loading02.prefab";
    #endregion

    #region 監視敵モデル演出用定数定義
    /// <summary>
    /// Timeline used by StartStepNextFloor. The effect spawns 2 s after the start, the model
    /// reappears 2 s after that, and the effect is destroyed 3 s later, so about 7 s in total.
    /// </summary>
    private static readonly float EFFECT_START_TIME = 2.0f;
    private static readonly float EFFECT_TIME_EFFECT_KEEP_TIME = 3.0f;
    /// <summary>
    /// The appear effect is instantiated without a parent, so its local position and scale act in
    /// world space.
    /// </summary>
    private static readonly Vector3 EFFECT_POSITION = new Vector3(0, 0, 70.0f);
    private static readonly Vector3 EFFECT_SCALE = new Vector3(100, 100, 100);
    private static readonly float EFFECT_ENEMY_MODEL_APPEAR_TIME = 2.0f;
    /// <summary>
    /// These values are applied to m_RootEnemy, not to the model instance. The model keeps a local
    /// scale of one, so its effective scale is 154.
    /// </summary>
    private static readonly Vector3 MODEL_SCALE = new Vector3(154, 154, 154);
    private static readonly Vector3 MODEL_POSITION = new Vector3(0, -30.0f, 0);
    /// <summary>
    /// SetupQuestInfo copies this value into m_BgPortalPosY in both of its branches.
    /// ChangeSpriteBGMode uses it as the background y for Mode.SelectStory.
    /// </summary>
    private static readonly float BG_PORTAL_POS_Y = -282.0f;
    #endregion


    #region Root

    /// <summary>
    /// Hidden with m_RootPortal while the first talk plays, and shown again in that talk's
    /// callback.
    /// </summary>
    [SerializeField]
    private GameObject m_RootCommon;

    /// <summary>
    /// Root of the story (talk) list. The back button checks its activeSelf to decide whether to
    /// close the list.
    /// </summary>
    [SerializeField]
    private GameObject m_RootTalkList;

    /// <summary>
    /// Parent of the summoner model. SetupEnemyModel resets its rotation and sets its scale and
    /// position.
    /// </summary>
    [SerializeField]
    private GameObject m_RootEnemy;

    /// <summary>
    /// Deck area. When it is active, the back button leaves to the area scene.
    /// </summary>
    [SerializeField]
    private GameObject m_RootDeck;

    #endregion

    #region UIパーツ

    /// <summary>
    /// Turned on while OpenStoryList rebuilds the talk items, and turned off again at the end of
    /// the same call.
    /// </summary>
    [SerializeField]
    private GameObject m_CoverAll;

    [SerializeField]
    private UISprite m_SpriteFade;
    
    /// <summary>
    /// Background whose UITexture SetupBG replaces and whose local y ChangeSpriteBGMode moves.
    /// </summary>
    [SerializeField]
    private GameObject m_DefaultBgObject;

    #endregion

    #region ポータルのクエストUI

    /// <summary>
    /// Hidden while the story list is shown, and shown again by CloseStoryList.
    /// </summary>
    [SerializeField]
    private GameObject m_QuestInfoRoot;

    /// <summary>
    /// Reset to its start position after the talk items are rebuilt.
    /// </summary>
    [SerializeField]
    private UIScrollView m_StoryScrollView;

    /// <summary>
    /// Parent of the UI_QuestListTalkItem instances. OpenStoryList destroys its existing items,
    /// inactive ones included, before it adds new ones.
    /// </summary>
    [SerializeField]
    private Transform m_StoryItemRoot;

    /// <summary>
    /// OpenImp hands this view to m_DeckInfoUI before calling UpdateInfiniteDeckItems, which moves
    /// and disables it.
    /// </summary>
    [SerializeField]
    private UIScrollView m_DeckSelectScrollView;

    [SerializeField]
    private GameObject m_EventInfoObject;

    /// <summary>
    /// UpdateDiaryButtonState shows, positions and retextures this button from
    /// passedTalkScriptInfo.
    /// </summary>
    [SerializeField]
    private GameObject m_DiaryButton;

    [SerializeField]
    private GameObject m_CardEditButton;
    
    #endregion

    #region 監視敵

    /// <summary>
    /// Camera that SetupEnemyModel repositions from the bounds of the model's "body" mesh.
    /// </summary>
    [SerializeField]
    private Camera m_EnemyCamera;

    #endregion

    #region クエスト情報UI

    [SerializeField]
    private UISprite m_QuestSpriteBg;
    [SerializeField]
    private UILabel m_QuestFloorLabel;
    /// <summary>
    /// Animated restriction toggle that UpdateRestrictLabelState enables only when summoning is
    /// disabled and the deck holds a charisma-skill unit.
    /// </summary>
    [SerializeField]
    private Animation m_RestrictToggle;
    [SerializeField]
    private UILabel m_QuestRestrictLabel;
    [SerializeField]
    private UIWidget m_RestrictLabel;
    [SerializeField]
    private UIWidget m_DisableSummon;
    [SerializeField]
    private UILabel m_QuestChallengeLabel;
    /// <summary>
    /// Parent of the warning effect. It is hidden while a story-list location replaces the dungeon
    /// location.
    /// </summary>
    [SerializeField]
    private Transform m_WarningLocator;
    /// <summary>
    /// m_QuestDetailRoot and m_AllClearRoot are swapped by SetupQuestInfo when every floor is
    /// cleared.
    /// </summary>
    [SerializeField]
    private GameObject m_QuestDetailRoot;
    [SerializeField]
    private GameObject m_AllClearRoot;

    #endregion

    #region ボタン系UI

    [SerializeField]
    private UIButton m_FloorInfoButton;
    [SerializeField]
    private UIButton m_BackButton;
    [SerializeField]
    private UIButton m_UnitEditButton;

    #endregion

    #region タイトル

    [SerializeField]
    private GameObject m_ObjTitleRoot;
    /// <summary>
    /// Active only when enableGiveUp is greater than zero (see UpdateFinishEnable).
    /// </summary>
    [SerializeField]
    private GameObject m_FinishButton;

    #endregion
    
    #region 敵のモデルデータ

    /// <summary>本体のみで構成を完結させる敵の場合、この情報を使用する</summary>
    private GameObject m_BossModel;

    /// <summary>モーションの情報</summary>
    private Animator m_BossAnimator;
    
    #endregion

    #region OnComplete後に呼ばれるコールバック

    /// <summary>
    /// Script code of the first talk. It is set in the talk's completion callback before
    /// SendTalkLog and RequestTalkRoutine read it.
    /// </summary>
    private string m_ScriptCd;

    /// <summary>リタイアダイアログ</summary>
    private UI_InfiniteRetire m_Retire;

    /// <summary>自動振り分けダイアログ</summary>
    private UI_DialogInfiniteAuto m_AutoSelectDialog;

    /// <summary>敵の登場エフェクト</summary>
    private GameObject m_MonsterAppearEffect;

    /// <summary>置き換えタイトル</summary>
    private GameObject m_ReplaceTitle;

    /// <summary>召喚者カード</summary>
    private CardModel.Param m_SummonerCard;

    /// <summary>Open完了時のコールバック</summary>
    private System.Action<bool> OnComplete;
    #endregion

    /// <summary>
    /// Undoes the light direction that SetupEnemyModel set, then runs Close so that the instances
    /// and resources owned by this screen are released.
    /// </summary>
    public void OnDestroy()
    {
        // The IsValid check keeps the call off a GraphicsManager that is not available at destroy
        // time.
        if ( Singleton<GraphicsManager>.IsValid() )
        {
            Singleton<GraphicsManager>.I.ResetLightDirection();
        }
        Close();
    }

    /// <summary>
    /// The base-class entry point. It reloads the server data every time and skips the news check
    /// done by the two-argument overload.
    /// </summary>
    public override void Open(System.Action<bool> onComplete)
    {
        OnComplete = onComplete;

        StartCoroutine(OpenImp(true));
    }

    /// <summary>
    /// Stores the callback, then opens the screen either directly or after the event quest list
    /// request. OnCloseResult passes reload false to reuse the data it already has.
    /// </summary>
    public void Open(System.Action<bool> onComplete, bool reload = true)
    {
        OnComplete = onComplete;

        System.Action ChangeOpenImp = () =>
        {
            StartCoroutine(OpenImp(reload));
        };

        // A positive news transition location id means the screen was reached from news. In that
        // case the event quest list is requested first, with OpenImp as its continuation.
        if ( Singleton<GlobalDataManager>.I.m_NewsTransitionLocationId > 0 )
        {
            RequestEventQuestList(ChangeOpenImp);
        }
        else
        {
            ChangeOpenImp.SafeInvoke();
        }
    }

    /// <summary>
    /// 画面開く周りの諸々を含んだ開く処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator OpenImp(bool reload)
    {
        // Resets the transform so the screen sits at the parent origin at unit scale, wherever it
        // was instantiated.
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;

        if (reload)
        {
            // When reload is false, the m_CurrentDungeonData already held is used as it is.
            yield return StartCoroutine(RequestInfiniteDungeonTopRoutine());
        }

        if (m_CurrentDungeonData.helpLinkPosition != null && m_HelpButton != null)
        {
            //マニュアル用ボタンの位置を割り当てる
            m_HelpButton.transform.localPosition = m_CurrentDungeonData.helpLinkPosition.GetPos;
        }

        //召喚者カード情報をセットアップ
        InfiniteTopModel.TradingCardSummonCardData summonerData = m_CurrentDungeonData.GetSummonerCardData();

        // Builds m_SummonerCard before the assets are requested. GetSummonerIdleMotionPath, and
        // through it GetAssetPaths and PlayEnemyIdleAnimation, return an empty path until this
        // card exists.
        if (summonerData != null)
        {
            m_SummonerCard = new CardModel.Param();
            m_SummonerCard.cId = summonerData.cId;
            m_SummonerCard.styleId = summonerData.styleId;
            m_SummonerCard.weaponClass = summonerData.weaponClass;
            m_SummonerCard.weaponSubId = summonerData.weaponSubId;
            // motionSubType comes from the server data, while motionType is derived from the card
            // id by CharacterUtility.
            m_SummonerCard.motionSubType = (XorInt)summonerData.motionSubType;
            m_SummonerCard.motionType = (XorInt)CharacterUtility.GetMotionType(m_SummonerCard.cId);
            yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardDefaultData(m_SummonerCard, 0, null));
        }
        //必要なアセットをロード
        yield return StartCoroutine(RequestAssetBundleRoputine());

        // Runs after the asset request because it loads PATH_LOADING_DUNGEON through
        // ResourceManager.
        SetupLoading();

        //メニュー類表示
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();

        // Shows the portal and hides the talk list. If the first talk plays, it hides the portal
        // again further down.
        m_RootPortal.SetActive(true);

        m_RootTalkList.SetActive(false);

        m_SpriteFade.gameObject.SetActive(false);

        //bgm再生
        SetupBGM();

        //クエスト情報のセットアップ
        SetupQuestInfo();

        // Mode.Portal puts the background at y -200.
        ChangeSpriteBGMode(Mode.Portal);;

        //ロケーション画像
        SetupLocation(m_CurrentDungeonData.GetLocationPath());

        // 警戒中の表示
        SetupWarning();

        //敵のモデルをセットアップ
        SetupEnemyModel();

        //各種イベントボタンのセットアップ
        SetupTradeShopButton();

        // SetupTitle and SetupBG run after the asset load because both read bundles through
        // ResourceManager.Load.
        SetupTitle();

        SetupBG();

        // Must be set before UpdateInfiniteDeckItems, which reads m_DeckInfoUI.m_UIScrollView to
        // pin and disable the scroll.
        m_DeckInfoUI.m_UIScrollView = m_DeckSelectScrollView;
        //デッキ情報の更新
        UpdateInfiniteDeckItems();

        //コールバック設定
        System.Action onCompleteTalk = () =>
        {
            //ダンジョンから戻ってきたかどうか
            if (Singleton<GlobalDataManager>.I.m_IsBackFromDungeon == true)
            {
                //フロアクリアしていて、ボスが存在しているかどうかで演出を判定
                if (m_CurrentDungeonData.allFloorClear == 0 && m_BossModel != null)
                {
                    // The return from a dungeon with floors left and a model present plays the
                    // appear sequence. StartStepNextFloor updates the buttons, opens the tutorial
                    // help and clears m_IsBackFromDungeon itself.
                    StartCoroutine(StartStepNextFloor());
                }
                else
                {
                    // With no sequence to play, the flag is cleared here at once, and the help and
                    // buttons are handled in the same way as on a normal open.
                    Singleton<GlobalDataManager>.I.m_IsBackFromDungeon = false;
                    //チュートリアルヘルプを開く
                    PopupTutorialHelp();

                    //ダンジョン開始ボタンを更新
                    UpdateDungeonStartEnable();
                    UpdateDungeonButtonState();
                }
            }
            else
            {
                //チュートリアルヘルプを開く
                PopupTutorialHelp();

                //ダンジョン開始ボタンを更新
                UpdateDungeonStartEnable();
                UpdateDungeonButtonState();
            }
        };

        //トーク情報がある場合はトークを再生する
        if (m_CurrentDungeonData.talkScriptInfo != null && m_CurrentDungeonData.talkScriptInfo.talkScripts.Count > 0)
        {   
            // For example, with a location whose string form is L and a first script code S, the
            // key is "DUNGEON_STORY_" + L + "_S".
            string saveDataKey = LOCAL_STORY_SAVEDATA_KEY + Singleton<GlobalDataManager>.I.m_CurrentLocation + "_" + m_CurrentDungeonData.talkScriptInfo.talkScripts[0].scriptCd;

            // A missing key means this talk has not been played on this device, so the UI is
            // hidden and the talk is opened.
            if (PlayerPrefs.HasKey(saveDataKey) == false)
            {
                
                //一旦UIを全て閉じてからトークを再生する
                m_RootCommon.SetActive(false);
                m_RootPortal.SetActive(false);
                if (m_Location != null)
                {
                    m_Location.SetActive(false);
                }

                // OnComplete(true) at the end of OpenImp runs right after this call and does not
                // wait for the talk to finish. The callback restores the UI and then runs
                // onCompleteTalk.
                Singleton<UIManager>.I.CommonUI.OpenTalk(m_CurrentDungeonData.talkScriptInfo.talkScripts[0].scriptName, gameObject, (hasSkiped) =>
                {
                    //第一話と見なす
                    m_ScriptCd = m_CurrentDungeonData.talkScriptInfo.talkScripts[0].scriptCd;
                    // Sends the read log, with the skip flag, for the script code assigned just
                    // above.
                    SendTalkLog(hasSkiped);

                    //報酬存在確認用リクエストを投げる
                    StartCoroutine(RequestTalkRoutine());

                    //トークが終わったら、UIを元に戻す
                    m_RootCommon.SetActive(true);
                    m_RootPortal.SetActive(true);
                    if (m_Location != null)
                    {
                        m_Location.SetActive(true);
                    }

                    // The back-from-dungeon handling and the tutorial help are deferred until the
                    // talk ends, so they do not play over it.
                    onCompleteTalk();

                    //敵キャラのアイドルを再生
                    PlayEnemyIdleAnimation();
                });

                // The key is written right after OpenTalk is called, not in its completion
                // callback.
                PlayerPrefs.SetInt(saveDataKey, 1);
                PlayerPrefs.Save();
            }
            else
            {
                // The talk was already played, so the help and button updates run at once.
                onCompleteTalk();
            }
        }
        else
        {
            onCompleteTalk();
        }

        //Open完了したことをOutGameManagerに通知
        OnComplete(true);
    }

    /// <summary>
    /// Runs base.Close and then destroys each instance this screen created, nulling each field.
    /// Calling it twice, as OnCloseResult followed by OnDestroy can do, finds nulls and skips them.
    /// </summary>
    public override void Close()
    {
        base.Close();

        //敵のモデルデータを破棄
        if (m_BossModel != null)
        {
            Destroy(m_BossModel);
            m_BossModel = null;
        }

        // The retire and auto-select dialogs are only destroyed here if some other code has
        // assigned them.
        if (m_Retire != null)
        {
            Destroy(m_Retire.gameObject);
            m_Retire = null;
        }

        if (m_AutoSelectDialog != null)
        {
            Destroy(m_AutoSelectDialog.gameObject);
            m_AutoSelectDialog = null;
        }

        if (m_MonsterAppearEffect != null)
        {
            Destroy(m_MonsterAppearEffect);
            m_MonsterAppearEffect = null;
        }

        if (m_ReplaceTitle != null)
        {
            Destroy(m_ReplaceTitle);
            m_ReplaceTitle = null;
        }

        // Asks ResourceManager to unload what was loaded for this screen and to check for
        // removable assets, but only while the manager is valid.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
            Singleton<ResourceManager>.I.CheckRemoveAllAsset();
        }

        
    }

    /// <summary>
    /// Fills the quest panel. When allFloorClear is non-zero, only the all-clear root is shown and
    /// the labels are left untouched.
    /// </summary>
    private void SetupQuestInfo()
    {
        if( m_CurrentDungeonData.allFloorClear != 0 )
        {
            m_QuestDetailRoot.SetActive( false );
            m_AllClearRoot.SetActive( true );

            m_BgPortalPosY = BG_PORTAL_POS_Y;
        }
        else
        {
            InfiniteTopModel.InfiniteDungeonInfo info = m_CurrentDungeonData.info;

            m_QuestFloorLabel.text = info.GetSectionTitle();

            // A restriction counts only when the restrict object exists and its text is non-empty.
            // Otherwise the "no restriction" message is shown.
            bool isRestrict = info.restrict != null && string.IsNullOrEmpty(info.restrict.text) == false;
            string restrictText =  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_NO_RESTRICT);
            string questEffectText = info.GetQuestEffectText();

            //制限があった場合
            if (isRestrict)
            {
                restrictText = info.restrict.text;
            }

            //挑戦効果文がない場合
            if (string.IsNullOrEmpty(questEffectText))
            {
                questEffectText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_NO_HANDYCAP);
            }

            m_QuestRestrictLabel.text = restrictText;
            m_QuestChallengeLabel.text = questEffectText;

            // Both branches set the same background y for story-select mode.
            m_BgPortalPosY = BG_PORTAL_POS_Y;
        }
    }

    /// <summary>
    /// Adds the warning effect under m_WarningLocator and plays its sound when warning is greater
    /// than zero. Nothing happens when the effect asset fails to load.
    /// </summary>
    private void SetupWarning()
    {
        bool warn = (m_CurrentDungeonData.warning > 0);

        if (warn == true)
        {
            Object obj = Singleton<ResourceManager>.I.Load(PATH_MONSTER_WARNING_EFFECT);

            if (obj != null)
            {
                GameObject effect = (GameObject)Instantiate(obj);
                // Moves the effect onto the WCAT_UI layer so that it draws with the UI.
                Util.SetLayerInChildren(effect.transform, "WCAT_UI");

                effect.transform.parent = m_WarningLocator;
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
                Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_top_warning);
            }
        }
    }

    /// <summary>
    /// Places the summoner's Inn-scene model under m_RootEnemy. The boss parent info only decides
    /// whether a model is shown at all, and the loaded model comes from the summoner card id.
    /// </summary>
    private void SetupEnemyModel()
    {
        if (m_BossModel != null)
        {
            Destroy(m_BossModel);
        }

        // Sets the lighting for the model. OnDestroy resets this direction.
        if ( Singleton<GraphicsManager>.IsValid() )
        {
            Singleton<GraphicsManager>.I.SetLightDirection(new Vector4(-0.4f, 0, 1, 0));
        }

        InfiniteTopModel.InfiniteBossInfo parent = m_CurrentDungeonData.info.GetBossParent();
        List<InfiniteTopModel.InfiniteBossInfo> subs = m_CurrentDungeonData.info.GetBossParts();

        // With no boss parent, no model is built and the light change stays in place.
        if (parent == null)
        {
            return;
        }

        //素材を取得
        string modelPath = GetSummonerModelPath();
        Object modelObj = Singleton<ResourceManager>.I.Load(modelPath);

        //親のモデルデータ
        if (modelObj != null)
        {
            GameObject modelInstance = (GameObject)Instantiate(modelObj);
            // The whole hierarchy goes onto the "Monster" layer.
            Util.SetLayerInChildren(modelInstance.transform, LayerMask.NameToLayer("Monster"));
            modelInstance.transform.parent = m_RootEnemy.transform;
            modelInstance.transform.localPosition = Vector3.zero;
            modelInstance.transform.localScale = Vector3.one;

            //スケールを調整
            m_RootEnemy.transform.localScale = MODEL_SCALE;

            //回転を停止
            m_RootEnemy.transform.localRotation = Quaternion.identity;

            //ポジションを調整
            m_RootEnemy.transform.localPosition = MODEL_POSITION;       
            
            //モデルのポインタを保存しておく
            m_BossModel = modelInstance;
            
            //リソースロード負荷低減のため、モーションの生成と再生はここで行う
            Transform bodyTransform = m_BossModel.transform.FindChild("body");

            // Renderer.bounds is a world-space box, so it already includes the 154 scale of
            // m_RootEnemy. The camera y is half the top of that box: for example, center.y 100 and
            // extents.y 60 give (100 + 60) × 0.5 = 80. The camera z is 0.5 plus extents.z.
            if (bodyTransform != null)
            {
                SkinnedMeshRenderer smr = bodyTransform.GetComponent<SkinnedMeshRenderer>();

                Bounds bounds = smr.bounds;

                //カメラ位置を調整
                m_EnemyCamera.transform.position = new Vector3(0, ((bounds.center.y + bounds.extents.y) * 0.5f), 0.5f + bounds.extents.z);
            }
        
            // Starts the idle motion now that m_BossModel is set, because PlayEnemyIdleAnimation
            // does nothing while the model is null.
            PlayEnemyIdleAnimation();
        }
    }

    /// <summary>
    /// Sets the dungeon loading animation with an upward offset of 15. If a custom loading
    /// animation is already registered, it is left as it is.
    /// </summary>
    private void SetupLoading()
    {
        if (Singleton<GraphicsManager>.I.IsCustomLoadingAnimationSet)
        {
            return;
        }

        Object obj = Singleton<ResourceManager>.I.Load(PATH_LOADING_DUNGEON);

        if (obj !=null)
        {
            Singleton<GraphicsManager>.I.LoadingSpriteAnimation = obj;
            Singleton<GraphicsManager>.I.loadingOffset = new Vector3(0, 15.0f, 0);
            Singleton<UIManager>.I.CommonUI.SetCustomLoadingAnimation(Singleton<GraphicsManager>.I.LoadingSpriteAnimation);
        }
    }

    /// <summary>
    /// Replaces the title under m_ObjTitleRoot with the dungeon's title prefab. With an empty path,
    /// the previous replacement is still destroyed and no new title is added.
    /// </summary>
    private void SetupTitle()
    {
        //既に存在している場合は破棄
        if (m_ReplaceTitle != null)
        {
            Destroy(m_ReplaceTitle);
            m_ReplaceTitle = null;
        }

        string titlePath = m_CurrentDungeonData.GetTitleAssetPath();

        //タイトルの指定がなければ処理を飛ばす
        if (string.IsNullOrEmpty(titlePath))
        {
            return;
        }

        //タイトルをロードする
        Object titleObj = Singleton<ResourceManager>.I.Load(titlePath);

        if (titleObj != null)
        {
            GameObject obj = (GameObject)Instantiate(titleObj);

            obj.transform.parent = m_ObjTitleRoot.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            m_ReplaceTitle = obj;
        }
    }

    /// <summary>
    /// Swaps the texture on m_DefaultBgObject's UITexture. With an empty path, the current texture
    /// stays.
    /// </summary>
    private void SetupBG()
    {
         string bgPath = m_CurrentDungeonData.GetBGAssetPath();

        //背景の指定がなければ処理を飛ばす
        if (string.IsNullOrEmpty(bgPath))
        {
            return;
        }

        Object bgObj = Singleton<ResourceManager>.I.Load(bgPath);
        UITexture bgTex = m_DefaultBgObject.GetComponent<UITexture>();

        // The "as Texture2D" cast yields null when the asset is not a Texture2D, and that null is
        // then assigned as the texture.
        if (bgObj != null && bgTex)
        {
            bgTex.mainTexture = bgObj as Texture2D;
        }
    }

    #region 演出系
    /// <summary>
    /// Plays the boss appear sequence after a return from a dungeon. The buttons are updated first
    /// so they are correct during the effect, and the help popup and flag reset come last.
    /// </summary>
    private IEnumerator StartStepNextFloor()
    {

        //ボタン情報の更新(演出の前に更新を行う)
        UpdateDungeonStartEnable();
        UpdateDungeonButtonState();

        Object effectObj = Singleton<ResourceManager>.I.Load(PATH_MONSTER_APPEAR_EFFECT);

        // When the effect fails to load, the whole timed sequence is skipped and only the help and
        // flag reset run. Otherwise the model is hidden by setting its scale to zero, which leaves
        // it active.
        if ( effectObj != null )
        {
            //モデルは非表示にする
            m_BossModel.transform.localScale = Vector3.zero;

            //演出が始動されるのを待つ
            yield return new WaitForSeconds(EFFECT_START_TIME);

            //エフェクトを作成し、配置する
            m_MonsterAppearEffect = (GameObject)Instantiate(effectObj);
            //スケールと位置調整
            m_MonsterAppearEffect.transform.localScale = EFFECT_SCALE;
            // Close destroys this effect if the screen closes while the sequence is still running.
            m_MonsterAppearEffect.transform.localPosition = EFFECT_POSITION;

            //エフェクト再生中は非表示にする
            yield return new WaitForSeconds(EFFECT_ENEMY_MODEL_APPEAR_TIME);

            //モデルを表示
            m_BossModel.transform.localScale = Vector3.one;

            //少し時間を取る(エフェクが見えなくなった後も僅かに持続して描画するため)
            yield return new WaitForSeconds(EFFECT_TIME_EFFECT_KEEP_TIME);

            Destroy(m_MonsterAppearEffect);
            m_MonsterAppearEffect = null;
        }

        //チュートリアルヘルプを開く
        PopupTutorialHelp();

        // Cleared only after the sequence, so the back-from-dungeon state holds for its whole
        // length.
        Singleton<GlobalDataManager>.I.m_IsBackFromDungeon = false;
    }

    /// <summary>
    /// Loads the summoner's Inn idle clip, registers it on the model's Animation component under
    /// the name "idle" and plays it. An Animation component is added if the model has none.
    /// </summary>
    private void PlayEnemyIdleAnimation()
    {
        //リソースロード負荷低減のため、モーションの生成と再生はここで行う
        //アニメーションのパスを取得
        string motionPath = GetSummonerIdleMotionPath();

        //アニメーションをロード
        Object motionObj = Singleton<ResourceManager>.I.Load(motionPath);

        if (motionObj != null)
        {
            AnimationClip motionClip = (AnimationClip)motionObj;
            
            // Both the clip and m_BossModel must exist. Before SetupEnemyModel has run, nothing is
            // played.
            if (motionClip != null && m_BossModel != null)
            {
                Animation anim = m_BossModel.GetComponent<Animation>();
                
                if ( anim == null )
                {
                    anim = m_BossModel.AddComponent<Animation>();
                }

                anim.AddClip(motionClip, "idle");
                anim.Play("idle"); 
            }
        }
    }
    #endregion

    /// <summary>
    /// Portal or お使い一覧のモードの変更
    /// </summary>
    /// <param name="mode"></param>
    private void ChangeSpriteBGMode(UI_DungeonPortalBase.Mode mode)
    {
        //アニメーションを中断する
        iTween tween = m_DefaultBgObject.GetComponent<iTween>();
        // Removes any running iTween on the background so that it cannot override the y set below.
        if (tween != null)
        {
            Destroy(tween);
        }

        //animation停止
        float y = 0.0f;
        
        // Only y changes: Portal -200, SelectStory m_BgPortalPosY (-282 once SetupQuestInfo has
        // run), UnitEdit -277. Any other mode moves the background to 0.
        switch (mode)
        {
            case Mode.Portal:
                
                y = -200.0f;

                break;
            
            case Mode.SelectStory:
                
                y = m_BgPortalPosY;
                
                break;
            
            case Mode.UnitEdit:
                
                y = -277.0f;

                break;

            default:
                break;
        }

        Vector3 pos = m_DefaultBgObject.transform.localPosition;

        pos.y = y;

        m_DefaultBgObject.transform.localPosition = pos;
      
    }

    /// <summary>
    /// After the base preparation, the background moves to the edit position.
    /// </summary>
    protected override void ReadyForOpenEquipmentEdit(UI_UnitMenu menu)
    {
        base.ReadyForOpenEquipmentEdit(menu);

        //背景を動かす
        ChangeSpriteBGMode(Mode.UnitEdit);
    }

    /// <summary>
    /// Dispatches on the clicked GameObject's name, so renaming a button in the prefab disconnects
    /// it from its case here.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case ("Button (btn_back)"):

                // When the deck is visible, back leaves the screen; when the story list is
                // visible, back returns to the portal. If neither is active, nothing happens.
                if (m_RootDeck.activeSelf == true)
                {
                    ReturnAreaScene();
                }
                else if (m_RootTalkList.activeSelf == true)
                {
                    //モードの変更
                    ChangeSpriteBGMode(Mode.Portal);

                    //ポータルのUIに戻る
                    CloseStoryList();
                }
                break;
            case ("Button (btn_edit)"):

                //エディットに移動
                OpenDeckEdit();
                break;
            case ("Button (btn_challenge)"):

                // A challenge is refused with a dialog when every floor is cleared or when the
                // deck holds a restricted member. Only otherwise is a dungeon generated.
                if (m_CurrentDungeonData.allFloorClear > 0)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.ONE, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SUMMONBATTLE_TOP_ALL_CLEAR), ( r ) => {}, false);
                }
                else if (IsContainsRestrictMember())
                {
                    string restrict = Singleton<MessageManager>.I.GetMessage(Common_msg.DUNGEON_TOP_RESTRICT_MEMBER);

                    // A non-empty lockDialog from the dungeon's restriction replaces the generic
                    // restricted-member message.
                    if (!string.IsNullOrEmpty(m_CurrentDungeonData.info.restrict.lockDialog))
                    {
                        restrict = m_CurrentDungeonData.info.restrict.lockDialog;
                    }

                    //Common UIから表示する場合は、ダイアログのルートがデフォルトでCommon UIになる
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.ONE, restrict, r => { }, false);
                }
                else
                {
                    //オフラインモードにする
                    Singleton<NetworkManager>.I.m_IsOnlineMode = false;

                    // Builds the generate request. The same quest token is kept in
                    // GlobalDataManager for the dungeon that follows.
                    QuestGenerateModel.RequestSendForm form = new QuestGenerateModel.RequestSendForm();
                    form.qt = QuestGenerateModel.CreateQuestToken(); 

                    //無限の迷宮用トークンをここで設定しておく
                    Singleton<GlobalDataManager>.I.m_DungeonTalken = form.qt;

                    // The quest id comes from the global current quest and the deck number from
                    // the dungeon data. The friend ids are zero.
                    form.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
                    form.did = m_CurrentDungeonData.currentDeckNo;

                    //リクエスト用フォームに追加
                    form.fid = 0;
                    form.fcid = 0;
                    form.fwid = 0;
                    // The difficulty is the last one saved in the common save data.
                    form.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;

                    //無限の迷宮用の選択中デッキデータを保存しておく
                    Singleton<GlobalDataManager>.I.m_InfiniteDeckForQuest = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];
                    // Stores the selected deck globally and takes the leader skill from the first
                    // hand unit before the order changes.
                    List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_InfiniteDeckForQuest.HandUnits;
                    //リーダースキルの保存
                    Singleton<GlobalDataManager>.I.TemporaryLeaderSkill = LeaderSkill.Create(units[0].Card);
                    // Moves the leader to the last order and shifts the others down by one. For
                    // four units ordered 0, 1, 2, 3, the result is 3, 0, 1, 2.
                    units[0].odrNo = units.Count - 1;
                    for (int i = 1, imax = units.Count; i < imax; i++)
                    {
                        units[i].odrNo = units[i].odrNo - 1;
                    }

                    // Records whether this dungeon is stamina-free for the quest about to start.
                    Singleton<GlobalDataManager>.I.m_IsInfiniteStaminaFree = m_CurrentDungeonData.IsStaminaFree();

                    //ダンジョン生成をリクエストする
                    RequestDungeonGenerate(form);
                }

                break;
            case ("Button (btn_info)"):

                //報酬一覧
                OpenRewardList();

                break;
            case ("Button (btn_story)"):
                //お話し一覧を開く
                OpenStoryList();
                //モードの変更
                ChangeSpriteBGMode(Mode.SelectStory);
                break;
            case ("Button (btn_help)"):

                //ヘルプに移動
                OpenDescription();

                break;
            case ("Button (btn_progress)"):

                OpenProgress();
                break;

            case ("Button (btn_cardedit)"):

                //エディットに移動
                OpenTradingCardEdit();
                break;
            
            // Confirms and then ends the challenge through OpenFinishConfirm.
            case("Button (btn_finish)"):
                OpenFinishConfirm();
                break;
            
        }
    }

    /// <summary>
    /// Blurs the screen and opens the leader edit list. Deck 0 is used as the current deck, and
    /// closing the list leads to FinishDeckEdit.
    /// </summary>
    protected override void OpenDeckEdit()
    {
        //ぼかす
        StartBlur();

        DeckModel.Param param = m_CurrentDungeonData.decks[0];
        //編成を行う画面を作成する
        CreateLeaderEditScene(m_CurrentDungeonData.decks, param, false, () =>
        {
            FinishDeckEdit();
        });

        //背景を動かす
        ChangeSpriteBGMode(Mode.UnitEdit);
    }

    /// <summary>
    /// Shared setup for the leader edit list. Weapon and accessory updates are routed to a server
    /// deck refresh, the top view and menu are hidden, and the list is opened.
    /// </summary>
    private void CreateLeaderEditScene(List<DeckModel.Param> decks, DeckModel.Param currentDeck, bool disableSoulAndWeapon, System.Action onCloseUnitEditList)
    {
        //デッキアップデートリクエストのコールバック設定
        System.Action<System.Action> updateRequest = (oncomplete) => { RequestRefreshDeck(oncomplete); };
        m_UnitStatusEditController.OnCompleteWeaponUpdateRequest = updateRequest;
        m_UnitStatusEditController.OnCompleteAccessoryUpdateRequest = updateRequest;

        // The top view is hidden here and FinishDeckEdit shows the portal again.
        SetDungeonTopView(false);
        
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();

        m_UnitStatusEditController.SetDeckData(decks, currentDeck);
        // The prefab must hold a UI_LeaderUnitSelectList, because the cast below relies on it.
        m_UnitStatusEditController.SetupUnitEditList("UI/Prefabs/SummonBattle/UI_LeaderUnitSelectList", disableSoulAndWeapon, onCloseUnitEditList);

        //編成リストにダンジョン情報とコールバックを設定する
        UI_LeaderUnitSelectList editList = (UI_LeaderUnitSelectList)m_UnitStatusEditController.UnitEditList;
        editList.SetCurrentDungeonData(m_CurrentDungeonData);

        // A unit status change is only rebuilt locally and reported as successful, while loading
        // an equipment set refreshes from the server.
        editList.OnUpdateUpdateUnitStatus = (onupdate) => { RefreshDeck(); onupdate.SafeInvoke(true); };
        editList.OnLoadEquipmentSet = (onupdate) => { RequestRefreshDeck(onupdate); };
        m_UnitStatusEditController.OpenUnitEditList();
    }
    
    private void OpenTradingCardEdit()
    {
        //ぼかす
        StartBlur();

        DeckModel.Param param = m_CurrentDungeonData.decks[0];
        //編成を行う画面を作成する
        CreateTradingCardEditScene(m_CurrentDungeonData.decks, param, false, () =>
        {
            FinishDeckEdit();
        });

        //背景を動かす
        ChangeSpriteBGMode(Mode.UnitEdit);
    }
    
    /// <summary>
    /// Same flow as CreateLeaderEditScene, but with the rental list prefab and no equipment-set
    /// callback.
    /// </summary>
    private void CreateTradingCardEditScene(List<DeckModel.Param> decks, DeckModel.Param currentDeck, bool disableSoulAndWeapon, System.Action onCloseUnitEditList)
    {
        //デッキアップデートリクエストのコールバック設定
        System.Action<System.Action> updateRequest = (oncomplete) => { RequestRefreshDeck(oncomplete); };
        m_UnitStatusEditController.OnCompleteWeaponUpdateRequest = updateRequest;
        m_UnitStatusEditController.OnCompleteAccessoryUpdateRequest = updateRequest;

        SetDungeonTopView(false);
        
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();

        m_UnitStatusEditController.SetDeckData(decks, currentDeck);
        m_UnitStatusEditController.SetupUnitEditList("UI/Prefabs/SummonBattle/UI_RentalUnitSelectList", disableSoulAndWeapon, onCloseUnitEditList);

        //編成リストにダンジョン情報とコールバックを設定する
        UI_RentalUnitSelectList editList = (UI_RentalUnitSelectList)m_UnitStatusEditController.UnitEditList;
        editList.SetCurrentDungeonData(m_CurrentDungeonData);

        // A status change rebuilds the decks locally and reports true at once.
        editList.OnUpdateUpdateUnitStatus = (onupdate) => { RefreshDeck(); onupdate.SafeInvoke(true); };
        m_UnitStatusEditController.OpenUnitEditList();
    }

    /// <summary>
    /// 編成画面を閉じる
    /// </summary>
    protected override void FinishDeckEdit()
    {
        //ぼかしを解除
        FinishBlur();

        // Reverses what the edit screens did: the portal is shown, the background returns to
        // Portal, and every Animation under the model replays "idle".
        m_RootPortal.SetActive(true);

        //モードの変更
        ChangeSpriteBGMode(Mode.Portal);

        // ボスのモーション復帰
        if (m_BossModel != null)
        {
            Animation[] anims = m_BossModel.GetComponentsInChildren<Animation>();
            if (anims != null)
            {
                foreach (Animation anim in anims)
                {
                    anim.Play("idle");
                }
            }
        }
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();

        //デッキ情報の更新
        UpdateInfiniteDeckItems();

        //ダンジョン開始ボタンを更新
        UpdateDungeonStartEnable();

        // Cleans the edit controller last, after the deck items and start button have been rebuilt
        // from the edited decks.
        m_UnitStatusEditController.Clean();
    }


    /// <summary>
    /// Rebuilds the list of played talks and switches the screen into story-list mode. When the
    /// played-talk data has its own location, that location replaces the dungeon's.
    /// </summary>
    private void OpenStoryList()
    {
        m_CoverAll.SetActive(true);

        //再生済みトークの一覧を取得する
        List<InfiniteTopModel.InfinitePassedTalkScriptInfo> scripts = m_CurrentDungeonData.passedTalkScriptInfo.talkScripts;
        
        // Passing true includes inactive items, so hidden leftovers from an earlier open are
        // destroyed too.
        UI_QuestListTalkItem[] items = m_StoryItemRoot.gameObject.GetComponentsInChildren<UI_QuestListTalkItem>(true);
            
        //一旦消す
        if (items != null)
        {
            for (int j = 0; j < items.Length; ++j)
            {
                GameObject obj = items[j].gameObject;
                Destroy(obj);
            }
        }

        UIAtlas itemAtlas = null;

        // An empty atlas path leaves itemAtlas null, and null is what the items receive.
        string itemAtlasPath = m_CurrentDungeonData.passedTalkScriptInfo.GetItemAtlasPath();

        if (string.IsNullOrEmpty(itemAtlasPath) == false)
        {
            itemAtlas = Singleton<ResourceManager>.I.LoadComponent<UIAtlas>(itemAtlasPath);
        }

        string itemSprite = m_CurrentDungeonData.passedTalkScriptInfo.itemSprite;
        string itemLineSprite  = m_CurrentDungeonData.passedTalkScriptInfo.itemLineSprite;
        string color = m_CurrentDungeonData.passedTalkScriptInfo.itemStoryColor;
        string color2 = m_CurrentDungeonData.passedTalkScriptInfo.itemLabelColor;
        
        int index = 0;  //アニメーション用
        int displayIdx = 0; //表示用
        // Each item sits 160 units below the one before it.
        int marge = 160;

        Vector3 pos = Vector3.zero;

        //トーク一覧から項目を生成する
        foreach (InfiniteTopModel.InfinitePassedTalkScriptInfo script in scripts)
        {
            //トーク名がからの場合は無視
            if (string.IsNullOrEmpty(script.scriptName))
            {
                continue;
            }

            // index counts only the talks with a name, so a skipped empty name leaves no gap in
            // position or delay.
            index++;

            //UI生成
            GameObject instance = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_QuestListTalkItem"));
            instance.transform.parent = m_StoryItemRoot;
            // Each item starts 800 units to the right of its slot and tweens in with a delay of
            // 0.1 × index. For example, the second named talk ends at y -160 and starts moving
            // after 0.2 s.
            instance.transform.localPosition = pos + new Vector3(800, 0, 0);
            instance.transform.localScale = Vector3.one;
            UI_QuestListTalkItem talkItem = instance.GetComponent<UI_QuestListTalkItem>();

            //トーク情報を渡す
            talkItem.Open(script, itemAtlas, itemSprite, color, color2, OnClickTalkItem);

            //連結画像のspriteを指定する
            talkItem.SetupLineSprite(itemAtlas, itemLineSprite);

            displayIdx++;

            marge = 160;

            //アニメーションをかけながら移動
            SimpleteTweenMove(instance, pos, 0.15f, iTween.EaseType.easeOutCirc, 0.1f * index);

            pos += Vector3.down * marge;
        }

        // Switches the visible roots over to the talk list: quest info, deck, title and the
        // top-right buttons are hidden.
        m_CoverAll.SetActive(false);

        //クエスト情報がを非表示
        m_QuestInfoRoot.SetActive(false);

        //デッキを非表示に
        m_RootDeck.SetActive(false);

        //お話し一覧を表示
        m_RootTalkList.SetActive(true);

        m_ObjTitleRoot.SetActive(false);

        //右上のボタン
        m_ObjButtonRoot.SetActive(false);

        m_StoryScrollView.ResetPosition();

        // Only when the played talks have their own location is it shown, with the warning effect
        // and model hidden for that view.
        string locationPath = m_CurrentDungeonData.passedTalkScriptInfo.GetLocationPath();
        if (string.IsNullOrEmpty(locationPath) == false)
        {
            SetupLocation(locationPath);

            //エネミー、ボス表示OFF
            m_WarningLocator.gameObject.SetActive(false);
            if (m_BossModel != null)
            {
                m_BossModel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reverses OpenStoryList. The dungeon's own location, warning and model are restored only when
    /// the story list had replaced them.
    /// </summary>
    private void CloseStoryList()
    {
        //クエスト情報がを表示
        m_QuestInfoRoot.SetActive(true);

        //デッキを表示に
        m_RootDeck.SetActive(true);

        //お話し一覧を非表示
        m_RootTalkList.SetActive(false);

        m_ObjTitleRoot.SetActive(true);

        //右上のボタン
        m_ObjButtonRoot.SetActive(true);

        //ボタンの情報を更新
        UpdateDungeonButtonState();

        // The same condition as in OpenStoryList decides whether the dungeon location has to be
        // put back.
        string locationPath = m_CurrentDungeonData.passedTalkScriptInfo.GetLocationPath();

        if (string.IsNullOrEmpty(locationPath) == false)
        {
            SetupLocation(m_CurrentDungeonData.GetLocationPath());
            
            //エネミー、ボス表示ON
            m_WarningLocator.gameObject.SetActive(true);

            if (m_BossModel != null)
            {
                m_BossModel.SetActive(true);
                // The model was inactive, so its idle motion is started again.
                PlayEnemyIdleAnimation();
            }
        }
    }

    /// <summary>
    /// Stops any tween already on obj and starts a local-space MoveTo, so a repeated call restarts
    /// the movement instead of stacking tweens.
    /// </summary>
    private void SimpleteTweenMove(GameObject obj, Vector3 pos, float time, iTween.EaseType type = iTween.EaseType.linear, float delay = 0.0f)
    {
        iTween tween = obj.GetComponent<iTween>();

        //アニメーションを中断する
        if (tween != null)
        {
            Destroy(tween);
        }

        //tweenで移動
        iTween.MoveTo(obj, iTween.Hash("position", pos, "easetype", type, "delay", delay, "islocal", true, "time", time));
    }

    /// <summary>
    /// Replays the chosen talk and restarts the screen BGM when it ends.
    /// </summary>
    private void  OnClickTalkItem(UI_QuestListTalkItem item, string talkName)
    {
        Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, gameObject, (hasSkiped) =>
            {
                //トークが終わったらBGMを再生する
                SetupBGM();
            });
    }

    /// <summary>
    /// Hides the location during a cut scene, and afterwards restores it, restarts the idle motion
    /// only if the model is visible, and reopens both menus.
    /// </summary>
    private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
    {
        //演出の前系のコールバック生成
        System.Action onBeforeCutScene = () =>
        {
            //演出の前にロケーションを非表示にする
            if (m_Location != null)
            {
                m_Location.SetActive(false);
            }
        };

        //演出が終わったら、UIを元に戻す
        System.Action onFinishCutScene = () =>
        {
            //トーク等が終わったら、UIを元に戻す
            if (m_Location != null)
            {
                m_Location.SetActive(true);
            }

            //敵キャラが表示中だった場合はもとに戻す
            if (m_BossModel != null && m_BossModel.activeSelf == true)
            {
                PlayEnemyIdleAnimation();
            }

            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        };

        Util.SimplePlayCutScene(request, this, onBeforeCutScene, onFinishCutScene);

    }

    /// <summary>
    /// 進捗を開く
    /// </summary>
    private void OpenProgress()
    {
        // Nothing opens when the dungeon has no progress data.
        InfiniteTopModel.InfiniteProgress progress = m_CurrentDungeonData.progress;

        if (progress == null)
        {
            return;
        }

        ShowDungeonProgressInPortal(m_CurrentDungeonData);
    }
    
    /// <summary>
    /// Blocks touches with the frontal collider until the progress view reports that it has opened.
    /// </summary>
    private void ShowDungeonProgressInPortal(InfiniteTopModel.Param param)
    {
        //進捗ボタンを押したタイミングでタッチを防ぐ
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        //進捗ウインドウを開く
        UI_DungeonProgress progressView = Singleton<OutGameManager>.I.Menu.OpenUI<UI_DungeonProgress>("UI/Prefabs/UI_DungeonProgress");

        if(progressView != null)
        {
            // The first callback lifts the touch block, and the second destroys the view.
            StartCoroutine(progressView.OpenOutGame(param.progress, () =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            },
            () =>
            {
                if(progressView != null)
                {
                    Destroy(progressView.gameObject);
                    progressView = null;
                }
            }));
        }
    }

    #region 報酬画面用

    /// <summary>
    /// リザルト表示開始時の呼び出しコールバック
    /// </summary>
    public void OnOpenResult()
    {

        //ポータルのUIを消す
        m_RootPortal.SetActive(false);

        // Clears the portal and talk list and moves both menus out with zero duration, so they
        // vanish at once.
        m_RootTalkList.SetActive(false);

        Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.0f);
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0.0f);
    }

    /// <summary>
    /// リザルト画面閉じる用
    /// </summary>
    public void OnCloseResult()
    {
        //ポータルのUIを戻す
        m_RootPortal.SetActive(true);


        // Rebuilds the screen after the result by closing it and opening it again with the stored
        // callback and reload false. Open still runs the news check, and OnComplete is called
        // again.
        m_RootTalkList.SetActive(false);

        //一度閉じてから再度Openする
        Close();

        //再度Openする
        Open(OnComplete, false);
    }

    #endregion


    #region リファクタリング前
    protected override void UpdateRestrictLabelState()
    {
        //とりあえず無効にしておく
        m_RestrictToggle.gameObject.SetActive(false);

        // Checks the deck currently selected in the deck UI.
        DeckModel.Param param = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];

        //召喚不可でカリスマスキル持ちがいる場合は制限
        bool red_restrict = (!m_CurrentDungeonData.EnableSummon && param.ExistsHandUnit((UnitModel.Param u) => { return u.Card.HasCharismaSkill; }));

        // The toggle is enabled only in the red restriction case: summoning is disabled and a hand
        // unit has a charisma skill.
        bool is_toggle_enable = red_restrict;

        m_RestrictLabel.enabled = true;
        m_RestrictLabel.alpha = 1.0f;
        m_RestrictLabel.GetComponent<UIWidgetAnimationHelper>().ResetValue();

        //赤表示が無効であればOFF
        m_RestrictLabel.GetComponent<Animation>().enabled = (red_restrict);

        // The "disable summon" widget is shown only in that case. Otherwise its alpha is set to 0
        // and its animation helper is reset.
        m_DisableSummon.gameObject.SetActive(red_restrict);

        //場合によって、透明にします
        if (!red_restrict)
        {
            m_DisableSummon.alpha = 0.0f;
            m_DisableSummon.GetComponent<UIWidgetAnimationHelper>().ResetValue();
            m_DisableSummon.GetComponent<UIWidgetAnimationHelper>().ResetValue();    
        }

        // The toggle object is turned off at the start and back on here, with its Animation
        // enabled only in the red case.
        m_RestrictToggle.enabled = is_toggle_enable;
        m_RestrictToggle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns from the unit menu to the portal: the background mode, the portal root and the idle
    /// motion are restored before the base update runs.
    /// </summary>
    protected override void OnUpdateUnitDataFromUnitMenu()
    {
        //モードの変更
        ChangeSpriteBGMode(Mode.Portal);

        //エディット画面からポータルへの変更

        //【エディット画面で消してしまったのでここで復帰させる】
        m_RootPortal.SetActive(true);

        // ボスのモーション復帰
        if (m_BossModel != null)
        {
            Animation[] anims = m_BossModel.GetComponentsInChildren<Animation>();
            if (anims != null)
            {
                foreach (Animation anim in anims)
                {
                    anim.Play("idle");
                }
            }
        }

        //親クラスのUpdateDataを実行
        base.OnUpdateUnitDataFromUnitMenu();
    }

    /// <summary>
    /// ダンジョントップの強制帰還ボタンの更新
    /// </summary>
    private void UpdateDungeonButtonState()
    {
        // Refreshes the diary button and the give-up button from the current dungeon data.
        UpdateDiaryButtonState();
        UpdateFinishEnable();
    }

    /// <summary>
    /// 強制帰宅ボタンの更新
    /// </summary>
    private void UpdateFinishEnable()
    {
        bool enable = (m_CurrentDungeonData.enableGiveUp > 0);

        // TrySetActive sets the finish button's active state to match enableGiveUp.
        GameObjectExtension.TrySetActive(m_FinishButton, enable);
    }

    /// <summary>
    /// 迷宮通信録ボタンの更新
    /// </summary>
    private void UpdateDiaryButtonState()
    {
        // The diary button is shown only when played-talk data exists, and is hidden otherwise.
        InfiniteTopModel.InfinitePassedTalkInfo info = m_CurrentDungeonData.passedTalkScriptInfo;

        //再生可能なトーク情報がある場合はボタンを表示
        if (info != null)
        {

            m_DiaryButton.SetActive(true);

            m_DiaryButton.transform.localPosition = info.buttonPos.GetPos;

            //assetbundleのパスを取得
            string assetBundlePath = info.GetButtonImagePath();
            if (!string.IsNullOrEmpty(assetBundlePath))
            {
                // The button texture is replaced only when an image path is given.
                m_DiaryButton.GetComponent<UITexture>().mainTexture = Singleton<ResourceManager>.I.Load(assetBundlePath) as Texture;
            }
        }
        else
        {
            m_DiaryButton.SetActive(false);
        }

    }

    public override void OnOpenTree(UI_UnitMenu menu)
    {
        base.OnOpenTree(menu);
        //背景を動かす
        ChangeSpriteBGMode(Mode.UnitEdit);
    }

    /// <summary>
    /// Collects every bundle path the screen later loads through ResourceManager. Optional paths
    /// are added only when non-empty, and the effect and loading paths are always added.
    /// </summary>
    protected override List<string> GetAssetPaths()
    {
        List<string> paths = new List<string>();

        //使用するAssetBundleのパス
        string locationPath = m_CurrentDungeonData.GetLocationPath();

        if (string.IsNullOrEmpty(locationPath) == false)
        {
            paths.Add(locationPath);
        }

        if (m_CurrentDungeonData.passedTalkScriptInfo != null)
        {
            string tt_path = m_CurrentDungeonData.passedTalkScriptInfo.GetLocationPath();
            if (string.IsNullOrEmpty(tt_path) == false)
            {
                paths.Add(tt_path);
            }

            string buttonImagePath = m_CurrentDungeonData.passedTalkScriptInfo.GetButtonImagePath();

            if (string.IsNullOrEmpty(buttonImagePath) == false)
            {
                paths.Add(buttonImagePath);
            }

            string itemAtlasPath = m_CurrentDungeonData.passedTalkScriptInfo.GetItemAtlasPath();

            if (string.IsNullOrEmpty(itemAtlasPath) == false)
            {
                paths.Add(itemAtlasPath);
            }
        }

        // The progress button image is listed whenever progress data exists.
        if(m_CurrentDungeonData.progress != null)
        {
            string buttonPath = m_CurrentDungeonData.progress.GetButtonImagePath();

            if(string.IsNullOrEmpty(buttonPath) == false)
            {
                paths.Add(buttonPath);
            }
        }


        //タイトル用AssetBundle確認
        string titlePath = m_CurrentDungeonData.GetTitleAssetPath();

        if (string.IsNullOrEmpty(titlePath) == false)
        {
            paths.Add(titlePath);
        }

        //　召喚者のモデルとモーション
        string summonModel = GetSummonerModelPath();
        if (string.IsNullOrEmpty(summonModel) == false)
        {
            paths.Add(summonModel);
        }

        // Empty until OpenImp has built m_SummonerCard, which happens before the asset request.
        string idleAnimeationPath = GetSummonerIdleMotionPath();
        if (string.IsNullOrEmpty(idleAnimeationPath) == false)
        {
            paths.Add(idleAnimeationPath);
        }

        //背景画像
        string bgPath = m_CurrentDungeonData.GetBGAssetPath();
        if (string.IsNullOrEmpty(bgPath) == false)
        {
            paths.Add(bgPath);
        }

        //ステージ開始演出のエフェクト
        paths.Add(PATH_EFFECT_BEST_CONDITION);

        //属性攻撃演出エフェクト
        paths.Add(PATH_EFFECT_BEST_CONDITION_ATTR);

        //新規で追加したエフェクトなど
        paths.Add(PATH_MONSTER_APPEAR_EFFECT);
        // Each of these is loaded later by SetupWarning, SetupLoading and StartStepNextFloor.
        paths.Add(PATH_MONSTER_WARNING_EFFECT);
        paths.Add(PATH_LOADING_DUNGEON);

        return paths;
    }

    /// <summary>
    /// 開いた際に会話情報のチェック等を行うリクエスト
    /// ボスで表示されていて会話未再生状態から会話再生を行い、報酬がある場合はもらって会話再生済みにする処理
    /// のリクエストを送る
    /// </summary>
    /// <returns></returns>
    private IEnumerator RequestTalkRoutine()
    {
        // リクエストを送る
        var post = new InfiniteTalkReadModel.InfiniteTalkReadPostParameter();

        // Tells the server that the talk in m_ScriptCd has been read. On success, any valid reward
        // is shown and the dungeon's talk info is replaced with the returned one.
        post.scriptCd = m_ScriptCd;
    
        bool finish = false;

        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<InfiniteTalkReadModel.InfiniteTalkReadPostParameter, InfiniteTalkReadModel>(InfiniteTalkReadModel.URL, post,
            (r) =>
            {
                if (r.error == 0)
                {
                    // The talk info is replaced only while OutGameManager is valid and the reward
                    // view exists, but finish is set on every success.
                    if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null)
                    {
                        //報酬情報に値が渡されているか確認
                        if (r.result.reward != null && r.result.reward.IsValid)
                        {
                            //報酬を獲得したのでデータを更新
                            //確認用UIを開いて、正常に動作できたら強制的に戻す
                            Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward(r.result.reward, () =>
                            {
                                // After the reward view completes, its delegates are reset and it
                                // closes itself.
                                Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc();

                                Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close(false);
                            });
                        }

                        //指定データに戻す
                        m_CurrentDungeonData.talkScriptInfo = r.result.talkScriptInfo;
                    }

                    finish = true;
                }
                else
                {
                    //アラートをだして、もう一度リクエストしなおすか、BLACKLISTに切り変える
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, r.Error, (sel) =>
                    {
                        // Yes starts a new RequestTalkRoutine, and No lifts the touch block and
                        // switches to the Fatal scene. In both cases this routine's finish stays
                        // false.
                        if (sel == Dialog.Result.Yes)
                        {
                            //リクエストを再送
                            StartCoroutine(RequestTalkRoutine());
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            //NOボタン押したら、BlackList入り
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }));

        // Waits frame by frame until the response callback sets finish.
        while(!finish)
        {
            yield return null;
        }
    }


    /// <summary>
    /// 無限のストーリーを既読にしたことをスキップと合わせて通知する
    /// </summary>
    private void SendTalkLog(bool hasSkipped)
    {
        // Sends the read log with skipFlg set to 1 for a skipped talk and 0 otherwise. The
        // response is ignored.
        InfiniteTalkReadLogModel.InfiniteTalkReadLogPostParameter param = new InfiniteTalkReadLogModel.InfiniteTalkReadLogPostParameter();

        param.scriptCd = m_ScriptCd;
       
        param.skipFlg = hasSkipped ? 1 : 0;

        Singleton<NetworkManager>.I.Request<InfiniteTalkReadLogModel.InfiniteTalkReadLogPostParameter, InfiniteTalkReadLogModel>(InfiniteTalkReadLogModel.URL, param, (r) =>
        {

        });
    }

    /// <summary>
    /// デッキリスト
    /// </summary>
    protected override void UpdateInfiniteDeckItems()
    {
        //デッキの更新
        RefreshDeck();

        // RefreshDeck runs first, so the player decks are rebuilt even when there is no deck to
        // show.
        if (m_CurrentDungeonData.decks.Count == 0)
        {
            return;
        }

        // The handler is cleared before it is added again with += below, so repeated calls do not
        // stack OnCenterOfChild.
        m_DeckInfoUI.m_UICenterOfChild.onStart = null;

        UI_SummonBattleDeckListItem item = null;

        //リストの中身が少ない場合は新しく追加する
        if (0 >= m_DeckInfoUI.m_DeckListItems.Count)
        {
            // Only one list item is ever created. Later calls reuse item 0.
            GameObject obj = (GameObject)Instantiate(Resources.Load(GetUIDeckListItemPath()));

            obj.transform.parent = m_DeckInfoUI.m_DeckList.transform;
            obj.transform.localScale = Vector3.one;

            item = obj.GetComponent<UI_SummonBattleDeckListItem>();

            m_DeckInfoUI.m_DeckListItems.Add(item);
        }
        else
        {
            item = (UI_SummonBattleDeckListItem)m_DeckInfoUI.m_DeckListItems[0];
        }

        // x is -900 × the current deck number. For example, deck 2 places the item at x -1800.
        item.transform.localPosition = Vector3.right * 900.0f * -m_DeckInfoUI.m_CurrentDeckNo;

        //フォーム用コールバック設定
        SetDeckListItemCallBack(item);

        //アイテムを開く
        DeckModel.Param deck = m_CurrentDungeonData.decks[0];
        // The item always shows deck 0, whatever the current deck number is.
        item.Open(deck, m_CurrentDungeonData, null);
        
        //スクロール位置を固定
        float offset = m_DeckInfoUI.m_UIScrollView.transform.localPosition.x;
        // Moving by the negative of the current x returns the scroll view to x 0. The spring and
        // the view are then disabled so the item cannot be dragged.
        m_DeckInfoUI.m_UIScrollView.MoveRelative(new Vector3(-offset, 0, 0));
        m_DeckInfoUI.m_UIScrollView.DisableSpring();
        m_DeckInfoUI.m_UIScrollView.enabled = false;
      
        //アイテム選択中のデッキNoを変更するコールバック
        m_DeckInfoUI.m_UICenterOfChild.onStart += OnCenterOfChild;
    }

    protected override string GetUIDeckListItemPath()
    {            
        return "UI/Prefabs/SummonBattle/UI_SummonBattleDeckListItem";
    }
    
    /// <summary>
    /// デッキリストの各ボタンのコールバック設定
    /// </summary>
    /// <param name="_item"></param>
    protected void SetDeckListItemCallBack(UI_SummonBattleDeckListItem _item)
    {
        // A null item is ignored. Otherwise each item event is pointed at this screen's handlers.
        if (_item == null)
        {
            return;
        }

        // OnOpenTree here also moves the background to the edit position.
        _item.OnOpenTree = this.OnOpenTree;
        _item.OnOpenWeaponEdit = OnOpenWeaponEdit;
        _item.OnOpenAccessoryEdit = OnOpenAccessoryEdit;
        _item.OnClickExBoardChange = this.OnClickExBoardChange;
        _item.OnClickCostumeChange = this.OnClickCostumeChange;
        _item.OnComplteClassChange = this.OnCompleteClassChange;
        _item.OnLoadEquipmentSet = this.OnLoadEquipmentSet;
        _item.OnCloseUnitMenu = OnCloseUnitMenu;
    }
    #endregion

    #region データ取得系
    /// <summary>
    /// 召喚者モデルのパスを取得
    /// </summary>
    /// <returns>The model path.</returns>
    private string GetSummonerModelPath()
    {
        // Empty when the dungeon has no summoner data. Otherwise this is the Inn-scene model path
        // for the card id.
        string ret = string.Empty;

        var data = m_CurrentDungeonData.GetSummonerCardData();
        if (data != null)
        {
            ret = CardModel.Param.GetModelPath(data.cId, CardModel.Param.JobStyleScene.Inn);
        }

        return ret;
    }

    /// <summary>
    /// 召喚者idle動作のパスを取得
    /// </summary>
    /// <returns>The summoner idle motion path.</returns>
    private string GetSummonerIdleMotionPath()
    {
        string ret = string.Empty;

        if (m_SummonerCard != null)
        {
            // The motion id comes from the card's Inn idle motion for its weapon sub id.
            string motionId = m_SummonerCard.GetInnIdle3Motion(null, m_SummonerCard.weaponSubId, CardModel.Param.JobStyleScene.Inn);
            ret = CardModel.Param.GetMotionPath(motionId);
        }

        return ret;
    }
    #endregion

    #region リクエスト系

    /// <summary>
    /// リフレッシュデッキ
    /// </summary>
    protected override void RequestRefreshDeck(System.Action onComplete)
    {
        // Blocks touches until the deck refresh response arrives. The request uses the dungeon's
        // own quest id and mode.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        InfiniteRefreshDeck.PostParameter param = new InfiniteRefreshDeck.PostParameter();

        param.qid = m_CurrentDungeonData.qid;
        param.hard = m_CurrentDungeonData.mode;

        Singleton<NetworkManager>.I.Request<InfiniteRefreshDeck.PostParameter, InfiniteRefreshDeck>(InfiniteRefreshDeck.URL, param, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            // On success the decks are replaced, rebuilt locally, and then onComplete runs.
            if (ret.Error == App.Network.Error.None)
            {
                m_CurrentDungeonData.decks = ret.result.decks;
                RefreshDeck();

                //更新できたらリロード
                onComplete.SafeInvoke();
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                {
                    // Yes retries with the same onComplete, and No switches to the Fatal scene.
                    if (s == Dialog.Result.Yes)
                    {
                        // リトライ
                        RequestRefreshDeck(onComplete);
                    }
                    else
                    {
                        //閉じたら不具合なので、BlackListページに
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }

        });
    }

    protected override void RefreshDeck()
    {
        GlobalDataManager gdm = Singleton<GlobalDataManager>.I;
        // Rebuilds the player's decks from the dungeon decks and then applies the rental cards and
        // weapons to them.
        PlayerModel.RefreshDecks(gdm.m_Player, m_CurrentDungeonData.decks);

        UI_PartyFixDungeon.SetupRentalCard(m_CurrentDungeonData.rentalCardList, m_CurrentDungeonData.rentalWeaponList, m_CurrentDungeonData.decks);
    }

    /// <summary>
    /// 報酬一覧開く
    /// </summary>
    protected void OpenRewardList()
    {
        // The reward view is a child of this screen and destroys itself through the onClose
        // callback it is given.
        GameObject rewardObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_SummonBattleReward"));
        rewardObj.transform.parent = this.transform;
        rewardObj.transform.localPosition = Vector3.zero;
        rewardObj.transform.localScale = Vector3.one;

        System.Action onClose = () =>
        {
            if (rewardObj != null)
            {
                Destroy(rewardObj);
            }
        };

        //ダンジョン画面で管理しているInfiniteTopModel内の報酬一覧情報を送る
        UI_SummonBattleReward rewardUI = rewardObj.GetComponent<UI_SummonBattleReward>();
        rewardUI.Open(m_CurrentDungeonData, onClose);
    }

    protected override void SetupTradeShopButton()
    {
        // Removes the previous trade shop button. No new button is made when the dungeon has no
        // event trade shop.
        if (m_TradeShopUIButton != null)
        {
            Destroy(m_TradeShopUIButton);
        }

        LocationModel.EventTradeShop param = m_CurrentDungeonData.eventTradeShop;

        if (param == null)
        {      
            return;
        }
        
        UI_EventActionButton EventButton = UI_TradeShop.CreateTradeShopButton(param, m_ObjButtonRoot.transform, () =>
           {
               UI_TradeShop.ShowTradeShop(param, (LocationModel.EventStatusParam updatedEventStatus) =>
                   {
                       // A returned event status replaces the status on the current location.
                       Singleton<GlobalDataManager>.I.m_CurrentLocation.eventStatus = updatedEventStatus;
                   },
                   (HelperInfo unlockNpcUser) =>
                   {
                       //無限の迷宮画面の場合は何もしない
                   },
                   (List<CardModel.Param> rentalCardList, List<WeaponModel.Param> rentalWeaponList) =>
                   {
                       //無限の迷宮トップ画面内のデータを更新する
                       if (m_CurrentDungeonData.rentalCardList == null)
                       {
                           // Missing rental lists are created, and then the new rentals are
                           // appended, not replacing what is already there.
                           m_CurrentDungeonData.rentalCardList = new List<CardModel.Param>();
                       }
                       
                       if (m_CurrentDungeonData.rentalWeaponList == null)
                       {
                           m_CurrentDungeonData.rentalWeaponList = new List<WeaponModel.Param>();
                       }
                       
                       if (rentalCardList != null)
                       {
                           m_CurrentDungeonData.rentalCardList.AddRange(rentalCardList);
                       }

                       if (rentalWeaponList != null)
                       {
                           m_CurrentDungeonData.rentalWeaponList.AddRange(rentalWeaponList);
                       }

                       //臨時パーティに反映するためサーバーからも更新する
                       RequestRefreshDeck(()=>{});
                   });
               
        });

        m_TradeShopUIButton = EventButton.gameObject;
    }
    #endregion

    /// <summary>
    /// True only when the selected deck has at least one placed unit (order other than -1), none of
    /// its placed units is limited by the dungeon or the quest restriction, and not every floor is
    /// cleared.
    /// </summary>
    protected override bool IsChallengeEnabled()
    {
        bool containsRestrict = false;
        bool hasUnit = false;

        // クエスト挑戦禁止対象確認
        DeckModel.Param deck = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];
        QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;

        foreach (UnitModel.Param unit in deck.units)
        {
            if (unit.order != -1)
            {
                hasUnit = true;
                // The first restricted unit found ends the loop. For example, with two placed
                // units where the second is in the limit list, the method returns false.
                if (m_CurrentDungeonData.IsContinasLimitUnit(unit.ucId))
                {
                    containsRestrict = true;
                    break;
                }

                // 制限カテゴリに入っている場合はfalse
                if (quest.restrict != null)
                {
                    if (quest.restrict.IsUnitRestricted(unit, deck))
                    {
                        containsRestrict = true;
                        break;
                    }
                }
            }
        }

        //制限してるキャラクターがいなくて、ユニットがいる場合は挑戦できるようにする
        //全フロアクリア済みであれば挑戦は無効
        return !containsRestrict && hasUnit && m_CurrentDungeonData.allFloorClear == 0;
    }

    /// <summary>
    /// Opens the dungeon's tutorial help once per URL. An empty URL does nothing, and a URL already
    /// marked as read is skipped.
    /// </summary>
    protected void PopupTutorialHelp()
    {
        string helpUrl = m_CurrentDungeonData.popUpHelpUrl;
        if (string.IsNullOrEmpty(helpUrl))
        {
            return;
        }
        helpUrl = GlobalDataManager.GetNotificationUrl(helpUrl);
        if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(helpUrl))
        {
            Singleton<NotificationManager>.I.Open(helpUrl, (msg) =>
                {
                    // The URL is marked as read when the notification reports back.
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(helpUrl);
                });
            
        }
    }

    //end of challenge
    void OpenFinishConfirm()
    {
        // Yes sets the top option to 1 and reloads the SummonBattle scene. No leaves everything as
        // it is.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.SUMMONBATTLE_FINISH_CONFIRM), (r) =>
        {
            if ( r == Dialog.Result.Yes )
            {
                //トップ画面のオプションを設定してシーンを切り替える
                Singleton<GlobalDataManager>.I.m_InfniteTopOption = 1;

                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.SummonBattle, true);
            }
        },
        true);
    }

    /// <summary>
    /// The four handlers below do the same work: they take the unit menu from the single deck item
    /// and refresh the decks, then return to the portal through OnUpdateUnitDataFromUnitMenu.
    /// </summary>
    protected override void OnClickExBoardChange()
    {
        // The cast relies on item 0 being the UI_SummonBattleDeckListItem created by
        // UpdateInfiniteDeckItems.
        UI_SummonBattleDeckListItem item = (UI_SummonBattleDeckListItem)m_DeckInfoUI.m_DeckListItems[0];

        m_CurrentUnitMenu = item.UnitMenu;

        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }

    protected override void OnClickCostumeChange()
    {
        UI_SummonBattleDeckListItem item = (UI_SummonBattleDeckListItem)m_DeckInfoUI.m_DeckListItems[0];

        m_CurrentUnitMenu = item.UnitMenu;

        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }

    protected override void OnCompleteClassChange()
    {
        UI_SummonBattleDeckListItem item = (UI_SummonBattleDeckListItem)m_DeckInfoUI.m_DeckListItems[0];

        m_CurrentUnitMenu = item.UnitMenu;

        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }

    protected override void OnLoadEquipmentSet(UnitModel.Param _unit)
    {
        UI_SummonBattleDeckListItem item = (UI_SummonBattleDeckListItem)m_DeckInfoUI.m_DeckListItems[0];

        m_CurrentUnitMenu = item.UnitMenu;

        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }
}
