/*
 * Serves as the shared base for the dungeon portal screens. It fetches the dungeon top data from
 * the server into m_CurrentDungeonData and gathers the asset paths that data names for bundle
 * loading. It also builds the location background with a blur effect on its camera, and runs the
 * scrolling deck list, the unit edit screens, the tutorial overlay and the request that generates
 * a dungeon quest. RequestInfiniteDungeonTopRoutine has to finish before most other members run,
 * because nearly all of them read m_CurrentDungeonData without a null check. Deck edits go through
 * RequestRefreshDeck, which replaces the decks from the server and re-applies them before calling
 * the caller back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>ダンジョンポータル画面ベース</summary>
public class UI_DungeonPortalBase : UIController
{
    #region 定数
    /// <summary>
    /// Screen states for derived screens. Max follows the last real state, so its value of 3 equals
    /// the number of real states.
    /// </summary>
    protected enum Mode
    {
        /// <summary>ポータル</summary>
        Portal = 0,
        
        /// <summary>ストーリー選択</summary>
        SelectStory,
        
        /// <summary>パーティ編成</summary>
        UnitEdit,
        
        /// <summary>Max</summary>
        Max,
    }
    
    /// <summary>
    /// Prefab paths for the best-condition effects. GetAssetPaths appends both unconditionally, so
    /// they are requested even when the dungeon data names no other assets.
    /// </summary>
    public const string PATH_EFFECT_BEST_CONDITION = "OutGame/Dungeon/best_condition_effect.prefab";
    public const string PATH_EFFECT_BEST_CONDITION_ATTR = "OutGame/Dungeon/best_condition_attr_effect.prefab";

    /// <summary>フィールドブラークセット時間</summary>
    private static readonly float BLUR_TIME = 0.3f;
    #endregion

    #region プロパティ変数
    
    /// <summary>ポータル</summary>
    [SerializeField]
    protected GameObject m_RootPortal;
    
    /// <summary>ユニットステータス編集</summary>
    [SerializeField]
    protected UnitStatusEditController m_UnitStatusEditController;
   
    /// <summary>デッキ情報</summary>
    [SerializeField]
    protected UI_DeckInfo m_DeckInfoUI;
   
    /// <summary>ボタンルート</summary>
    [SerializeField]
    protected GameObject m_ObjButtonRoot;
    
    /// <summary>ヘルプボタン</summary>
    [SerializeField]
    protected UIButton m_HelpButton;
    
    /// <summary>ダンジョン情報</summary>
    protected InfiniteTopModel.Param m_CurrentDungeonData;
   
    /// <summary>ロケーション</summary>
    protected GameObject m_Location;

    /// <summary>ブラー管理</summary>
    protected VariableDivisionSizeBlur m_BlurEffect;
    
    /// <summary>背景のポータルY位置</summary>
    protected float m_BgPortalPosY;
    
    /// <summary>ユニットメニュー</summary>
    protected UI_UnitMenu m_CurrentUnitMenu;
   
    /// <summary>チュートリアル</summary>
    protected UI_InfiniteDungeonTutorial m_Tutorial;
    
    /// <summary>物品交渉物表示割き時に表示するボタン</summary>
    protected GameObject m_TradeShopUIButton;

    /// <summary>元画面でトップメニュー表示だったか？</summary>
    protected bool m_isInScreenTopMenu = false;
    
    /// <summary>ブラー最大値</summary>
    protected float m_blurMax = 10.0f;
    #endregion
    
    #region 基本処理
    /// <summary>閉じる時をフックし、必要な操作を実装する</summary>
    public override void Close()
    {
        // SEStop
        if( Singleton<SoundManager>.IsValid() )
        {
            // The looping sound effect is stopped only when the sound manager singleton reports
            // itself valid. Otherwise the call is skipped.
            Singleton<SoundManager>.I.StopSELoop();
        }
        
        // Destroys the instantiated background and clears the field, so the reference does not
        // outlive the object.
        if( m_Location != null )
        {
            Destroy(m_Location);
            m_Location = null;
        }
        
        // The trade shop button is torn down the same way. SetupTradeShopButton creates it again
        // on its next call.
        if( m_TradeShopUIButton != null )
        {
            Destroy( m_TradeShopUIButton );
            m_TradeShopUIButton = null;
        }
    }
    #endregion
    
    #region 汎用処理
    
    /// <summary>エリアシーンへ戻る</summary>
    protected void ReturnAreaScene()
    {
        // エリアへ戻る
        Singleton<GlobalDataManager>.I.m_IsReopenLocation = true;
        // Together with the reopen flag set just above, this records the return as an event visit
        // before the out-game scene switches to the area.
        Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
        SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
    }
    #endregion
    #region アセットバンドル操作

    /// <summary>リクエストアセットパスを取得する</summary>
    protected virtual List<string> GetAssetPaths()
    {
        // Builds the bundle path list in a fixed order: tutorial, location, passed talk-script
        // assets, progress button image, title banner, boss model and animation, background, then
        // the two effect prefabs. Null or empty paths are skipped. Only the boss part paths are
        // checked against the list for duplicates, so a path that two other sources both name is
        // added twice.
        List<string> paths =new List<string>();
        
        // チュートルアル
        if( IsTutorial() == true )
        {
            // Added only when IsTutorial is true, and IsTutorial itself requires tutorialRes to be
            // non-empty.
            paths.Add(m_CurrentDungeonData.tutorialRes);
        }
        
        // ロケーション
        string pathLocation = m_CurrentDungeonData.GetLocationPath();
        if(string.IsNullOrEmpty(pathLocation) == false)
        {
            paths.Add(pathLocation);
        }
        
        string path;
        
        // 進行度
        if( m_CurrentDungeonData.passedTalkScriptInfo != null )
        {
            // passedTalkScriptInfo may be null. When it is present it can contribute up to three
            // paths (location, button image, item atlas), each added only if non-empty.
            path = m_CurrentDungeonData.passedTalkScriptInfo.GetLocationPath();
            if( string.IsNullOrEmpty(path) == false )
            {
                paths.Add(path);
            }

            path = m_CurrentDungeonData.passedTalkScriptInfo.GetButtonImagePath();
            if( string.IsNullOrEmpty(path) == false )
            {
                paths.Add(path);
            }

            path = m_CurrentDungeonData.passedTalkScriptInfo.GetItemAtlasPath();
            if( string.IsNullOrEmpty(path) == false )
            {
                paths.Add(path);
            }
        }

        // 進行度
        if( m_CurrentDungeonData.progress != null )
        {
            // progress may also be null. When set, only its button image path is requested.
            path = m_CurrentDungeonData.progress.GetButtonImagePath();
            if( string.IsNullOrEmpty(path) == false )
            {
                paths.Add(path);
            }
        }

        // 称号バナー
        string titlePath = m_CurrentDungeonData.GetTitleAssetPath();
        if( string.IsNullOrEmpty( titlePath ) == false )
        {
            paths.Add( titlePath );
        }

        // GetBossParent is called on info without a null check, so info must be set by the server
        // response. When it returns null, no boss paths are added at all, parts included.
        InfiniteTopModel.InfiniteBossInfo parent = m_CurrentDungeonData.info.GetBossParent();

        // ボスのパスを取得する
        string modelPath;
        string animPath;
        
        if( parent != null )
        {
            modelPath = parent.GetModelPath();
            if( string.IsNullOrEmpty( modelPath ) == false )
            {
                paths.Add(modelPath);
            }
            
            animPath = parent.GetAnimationPath();
            if( string.IsNullOrEmpty( animPath ) == false )
            {
                paths.Add(animPath);
            }
            
            // Parts are read only when a parent exists.
            List<InfiniteTopModel.InfiniteBossInfo> parts = m_CurrentDungeonData.info.GetBossParts();
            
            // まずはボスのデータを取得していく
            foreach( InfiniteTopModel.InfiniteBossInfo boss in parts )
            {
                // Parts can share a model or animation with the parent or with each other, so each
                // part path is added only if not already listed. Example: parent model A and parts
                // using A and B add A once and B once.
                modelPath = boss.GetModelPath();
                // 重複しないかチェックして追加していく
                if( string.IsNullOrEmpty( modelPath ) == false && paths.Contains( modelPath ) == false )
                {
                    paths.Add(modelPath);
                }
                
                animPath = boss.GetAnimationPath();
                // 重複しないかチェックして追加していく
                if( string.IsNullOrEmpty( animPath ) == false && paths.Contains( animPath ) == false )
                {
                    paths.Add(animPath);
                }
            }
        }
        
        // 背景のパスを取得する
        string bgPath = m_CurrentDungeonData.GetBGAssetPath();
        
        if( string.IsNullOrEmpty( bgPath ) == false )
        {
            paths.Add(bgPath);
        }
        
        // Both effect prefabs are always requested last, after the background.
        paths.Add(PATH_EFFECT_BEST_CONDITION);
        paths.Add(PATH_EFFECT_BEST_CONDITION_ATTR);

        // The list is never empty, because the two effect paths are always present.
        return paths;
    }

    /// <summary>アセットバンドルリクエスト</summary>
    protected System.Collections.IEnumerator RequestAssetBundleRoputine()
    {
        // 必要なアセットパスを取得する
        List<string> pathList = GetAssetPaths();
        
        // アセットバンドルリクエスト
        RequestAssetBundle(pathList);

        // リクエストが終わるまで待機
        while( IsCompleteAssetBundleRequest() == false )
        {
            // 待機
            yield return 0;
        }
    }
    #endregion
    #region 共通処理群
    /// <summary>地域ポータル表示情報を取得する</summary>
    protected System.Collections.IEnumerator RequestInfiniteDungeonTopRoutine()
    {
        // Clearing the data first lets the wait loop below detect the response. On error it stays
        // null until a retry succeeds, so this coroutine keeps waiting through the dialog.
        m_CurrentDungeonData = null;
        // リクエストパラメータ作成

        InfiniteTopModel.PostParameter post = new InfiniteTopModel.PostParameter();
        // op and lid come from global state. op goes back to 0 only on success or when the user
        // declines the retry.
        post.op = Singleton<GlobalDataManager>.I.m_InfniteTopOption;
        post.lid = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;

        // Only when op is 1 is the current quest id sent; otherwise qid is 0. The difficulty comes
        // from the last saved value in both branches.
        if( post.op == 1 )
        {
            post.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
            post.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
        }
        else
        {
            post.qid = 0;
            post.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
        }

        // リクエスト
        yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<InfiniteTopModel.PostParameter,InfiniteTopModel>(
                InfiniteTopModel.URL,
                post,
                (ret) =>
                  {
                    // On success the response replaces the dungeon data, which ends the wait loop
                    // below.
                    if(ret.error == (int)App.Network.Error.NONE)
                    {
                        // Operationをデフォルトに戻す
                        Singleton<GlobalDataManager>.I.m_InfniteTopOption = 0;

                        // 情報更新
                        m_CurrentDungeonData = ret.result;
                        // Copies the dungeon's restriction onto the current quest.
                        // IsContainsRestrictMember, IsChallengeEnabled and the restriction error
                        // dialog all read it from m_CurrentQuest.
                        Singleton<GlobalDataManager>.I.m_CurrentQuest.restrict = m_CurrentDungeonData.info.restrict;

                        // カード情報更新
                        Singleton<GlobalDataManager>.I.m_Player.RefreshStockCards(ret.result.cards);

                        // Stock cards are refreshed from the response before the decks are applied
                        // to the player model.
                        PlayerModel.RefreshDecks(Singleton<GlobalDataManager>.I.m_Player, m_CurrentDungeonData.decks);
                        
                        // 各種フラグ受け取り
                        Singleton<GlobalDataManager>.I.m_spTipsGroups = ret.result.dungeonHint;
                    }
                    else
                    {
                        // エラー処理
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, ( selectButtonKind) =>
                                                                                                 {
                                                                                                    // Yes starts a new copy of this coroutine. The outer
                                                                                                    // copy is still looping on m_CurrentDungeonData, so
                                                                                                    // the retry's success also lets the outer copy
                                                                                                    // finish.
                                                                                                    if( selectButtonKind == Dialog.Result.Yes )
                                                                                                    {
                                                                                                        // リトライ
                                                                                                        StartCoroutine(RequestInfiniteDungeonTopRoutine());
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // ダンジョンに入らない場合は
                                                                                                        // ここでオペレーションのリセットをしなければならない
                                                                                                        Singleton<GlobalDataManager>.I.m_InfniteTopOption = 0;

                                                                                                        // エリアへ戻る
                                                                                                        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                                                                                                    }
                                                                                                }
                                                                                               );

                    }
                    }));

        // リクエストが終わるまで待機
        while( m_CurrentDungeonData == null )
        {
            // Yields one frame per pass. If the user declines the retry, the scene changes to the
            // area while this loop is still waiting.
            yield return 0;
        }

        // The blur ceiling comes from the dungeon info and replaces the default of 10. Both blur
        // coroutines scale iterations up to this value.
        m_blurMax = m_CurrentDungeonData.info.bgBlurMax;
    }
    
    /// <summary>ボタンの有効無効切替</summary>
    /// <param name="button">ボタン</param>
    /// <param name="enable">trueなら有効になる</param>
    protected void SetButtonEnable( UIButton button, bool enable )
    {
        // Disabling the collider blocks taps. Every child sprite is tinted gray when disabled or
        // white when enabled, so any custom sprite color is overwritten.
        button.collider.enabled = enable;
        UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
        foreach( UISprite sprite in sprites )
        {
            // Applies to all UISprite components under the button, including nested ones.
            sprite.color = (!enable) ? Color.gray : Color.white;
        }
    }
    #endregion
    #region サウンド
    /// <summary>BGMをセットアップする</summary>
    protected void SetupBGM()
    {
        // BGM設定
        if(string.IsNullOrEmpty(m_CurrentDungeonData.topBGM) == true)
        {
            // ポータルBGM再生
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true, null, false);
        }
        else
        {
            // 再生
            Singleton<SoundManager>.I.Play(m_CurrentDungeonData.topBGM, true, null, false);
        }
    }
    #endregion

    #region ダンジョン情報
    
    /// <summary>地域ポータル画面の表示を制御する</summary>
    /// <param name="_visible">表示する？</param>
    protected virtual void SetDungeonTopView( bool _visible )
    {
        // Only the portal root is toggled here. The unit menu and equipment handlers call this
        // with false to clear the screen for edit views.
        m_RootPortal.SetActive( _visible );
    }
    #endregion

    #region 背景

    /// <summary>背景をセットアップする</summary>
    protected virtual void SetupLocation(string path)
    {
        //前の背景を消去。
        if(m_Location != null)
        {
            // The previous background is destroyed before the new one loads. If the load below
            // fails, the field is not reassigned.
            Destroy(m_Location);
        }

        // 地域背景を表示する
        UnityEngine.Object location = Singleton<ResourceManager>.I.Load( path );
        // A failed load creates neither a background nor a blur component.
        if( location != null )
        {
            // The instance is placed at the origin with unit scale.
            m_Location = (GameObject)Instantiate ( location );
            m_Location.transform.localPosition = Vector3.zero;
            m_Location.transform.localScale = Vector3.one;

            // The background must contain a camera. Its viewport y moves to 0.5 while x, width and
            // height are kept.
            Camera cam = m_Location.GetComponentInChildren<Camera>();
            cam.rect = new Rect( cam.rect.x, 0.5f, cam.rect.width, cam.rect.height);

            // ブラー
            m_BlurEffect = cam.gameObject.AddComponent<VariableDivisionSizeBlur>();
            
            // ブラー用シェーダ
            m_BlurEffect.blurSpread = 0.05f;
            // Iterations starts at 0 and the component is disabled below. StartEnemyBulurRoutine
            // enables it and raises iterations over time.
            m_BlurEffect.blurSizeDivine = 1;
            m_BlurEffect.iterations = 0;
            // The shader is looked up by name at run time.
            m_BlurEffect.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
            
            // 無効にしておく
            m_BlurEffect.enabled = false;

            // エリア背景はライトマップ用シェーダーのままだと描画がおかしくなるため、置き換える
            Renderer[] renderers = m_Location.GetComponentsInChildren<Renderer>(true);
            // The true argument includes renderers on inactive children.
            foreach( Renderer r in renderers )
            {
                // Renderer.materials returns per-renderer instances, so the shader swap below does
                // not touch the shared material assets.
                Material[] materials = r.materials;
                foreach( Material m in materials )
                {
                    // Any shader whose name contains this text is replaced with the unlit
                    // transparent colored shader.
                    if( m.shader.name.Contains("Supports Lightmap") )
                    {
                        m.shader = Shader.Find("Unlit/Transparent Colored");
                    }
                }
            }
        }
    }
    #endregion

    #region 物品交換所
    /// <summary>物品交換所ボタンを設定</summary>
    protected virtual void SetupTradeShopButton()
    {
        // 物品交換所ボタン作成
        if( m_TradeShopUIButton != null )
        {
            // An existing button is destroyed first, so repeated calls do not stack buttons.
            Destroy( m_TradeShopUIButton );
        }
        
        LocationModel.EventTradeShop param = m_CurrentDungeonData.eventTradeShop;
        // Without trade shop data the method returns with no button, since the old one was already
        // destroyed.
        if( param == null )
        {
            return;
        }

        // The button is parented under the button root. Tapping it opens the trade shop, whose
        // status callback writes the updated event status onto the current location. The unlock
        // callback does nothing.
        UI_EventActionButton buttonObj = UI_TradeShop.CreateTradeShopButton( param, m_ObjButtonRoot.transform, () =>
        {
           UI_TradeShop.ShowTradeShop( param, 
                                        (updatedEventStatus) =>
                                        {
                                            // サーバー側からのフラグ更新を行う
                                            Singleton<GlobalDataManager>.I.m_CurrentLocation.eventStatus = updatedEventStatus;
                                        }, 
                                        (unlockNpcUser) =>
                                        {
                                        },
                                        null
                                    );
        } );

        // Keeps the button's GameObject so Close and the next call can destroy it.
        m_TradeShopUIButton = buttonObj.gameObject;
    }
    #endregion

    #region ステータス
    /// <summary>プレイヤーのスタミナをセットアップする</summary>
    protected void SetupStamina(InfiniteTopModel.Param data)
    {
        // デッキ全部
        foreach( DeckModel.Param deck in m_CurrentDungeonData.decks )
        {
            // ユニットID
            foreach( UnitModel.Param unit in deck.units )
            {
                // Every unit in every deck of m_CurrentDungeonData sets its stamina from the
                // passed data. RequestRefreshDeck passes m_CurrentDungeonData itself.
                unit.SetStaminaFromDungeonData(data);
            }
        }
    }
    #endregion

    #region デッキ情報

    /// <summary>出演できないキャラが含まれているかチェック</summary>
    protected bool IsContainsRestrictMember()
    {
        // m_CurrentDeckNo is a list index, which is the absolute deck number minus deckNoStart, as
        // set in OnCenterOfChild.
        int currentDeckNo = m_DeckInfoUI.m_CurrentDeckNo;
        DeckModel.Param deck = m_CurrentDungeonData.decks[currentDeckNo];
        QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;

        foreach( UnitModel.Param unit in deck.units )
        {
            // Units with order -1 are skipped. Any other order counts as placed, just as
            // IsChallengeEnabled treats it.
            if(unit.order != -1)
            {
                // A null restriction means no unit is restricted.
                if (quest.restrict != null && quest.restrict.IsUnitRestricted(unit,deck))
                {
                    return true;
                }
            }
        }
        // Also false when the deck has no placed units.
        return false;
    }
    
    #endregion

    #region 説明ボタン

    /// <summary>説明ボタンを押した時</summary>
    protected void OpenDescription()
    {
        // Opens the dungeon's help link through the notification manager.
        Singleton<NotificationManager>.I.Open(m_CurrentDungeonData.helpLink, null);
    }
    #endregion
    #region チュートリアル
    
    /// <summary>チュートリアルがあるか確認</summary>
    protected bool IsTutorial()
    {
        // True only when tutorialRes is non-empty and either the save data does not mark it as
        // read or tutorialAnyTime is above 0. Example: a read tutorial gives false with
        // tutorialAnyTime 0 and true with 1.
        bool isTutorial = false;
        if( string.IsNullOrEmpty(m_CurrentDungeonData.tutorialRes) == false )
        {
            if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(m_CurrentDungeonData.tutorialRes) == false
                || m_CurrentDungeonData.tutorialAnyTime > 0 )
            {
                // みていない or 常駐
                isTutorial = true;
            }
        }
        // The same check decides whether GetAssetPaths requests the tutorial resource.
        return isTutorial;
    }
    
    /// <summary>チュートリアルをジャンプする前にセットアップする</summary>
    protected void SetupTutorial()
    {
        // チュートリアル読み込み
        UnityEngine.Object tutorialPrefab = Singleton<ResourceManager>.I.Load( m_CurrentDungeonData.tutorialRes );
        
        // なければスルー
        if( tutorialPrefab != null )
        {
            // Instantiates the tutorial content, then the shared tutorial UI prefab from
            // Resources. The UI is parented to this screen at the origin with unit scale. A failed
            // load skips both, and m_Tutorial stays as it was.
            GameObject tutorial = (GameObject)Instantiate ( tutorialPrefab );

            GameObject tutorialUI= (GameObject)Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteDungeonTutorial"));
            tutorialUI.transform.parent = transform;
            tutorialUI.transform.localPosition = Vector3.zero;
            tutorialUI.transform.localScale = Vector3.one;

            // A non-null m_Tutorial keeps the start button's collider disabled in
            // UpdateDungeonStartEnable.
            m_Tutorial = tutorialUI.GetComponent<UI_InfiniteDungeonTutorial>();
            m_Tutorial.Init( tutorial, m_CurrentDungeonData.tutorialTitle );
        }
    }

    /// <summary>チュートリアル中のボタンセットアップ</summary>
    protected virtual void SetupTutorialButton()
    {
       // Passes true to UpdateRestrict, the same value UpdateDungeonStartEnable passes when
       // starting is not allowed.
       m_DeckInfoUI.UpdateRestrict(true);
    }

    /// <summary>チュートリアルを終わらせる</summary>
    protected virtual void OnCompleteTutorial()
    {
        // チュートリアル破棄
        if( m_Tutorial != null )
        {
            // Clearing the reference before the start button update lets that update re-enable the
            // OK collider. The tutorial is then marked as read in the save data.
            Destroy( m_Tutorial );
            m_Tutorial = null;
        }
             
        // 更新
        UpdateDungeonStartEnable();
        
        // チュートリアル終了
        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(m_CurrentDungeonData.tutorialRes);
    }
    #endregion
    #region ブラー
    /// <summary>敵がでてくるブラーを開始する</summary>
    protected void StartBlur()
    {
        // Both ramps are stopped by name before this one starts, so an ongoing fade-out cannot run
        // against the fade-in. A name-based StopCoroutine only stops coroutines started by name,
        // which is why StartCoroutine is given the name too.
        StopCoroutine("StartEnemyBulurRoutine");
        StopCoroutine("FinishBulurRoutine");

        StartCoroutine("StartEnemyBulurRoutine");
    }
    
    /// <summary>敵が出てくるブラー内にあるコルーチン</summary>
    private System.Collections.IEnumerator StartEnemyBulurRoutine()
    {
        // Without a background there is no blur component, so the ramp is skipped.
        if(m_BlurEffect == null)
        {
            yield break;
        }
        
        // Starts from zero and enables the effect before the first step.
        m_BlurEffect.iterations = 0;
        m_BlurEffect.enabled = true;
        
        float time = 0.0f;
        // The blur ramps up linearly over BLUR_TIME, which is 0.3 seconds. Example with m_blurMax
        // 10: after 0.15 seconds, iterations is (int)(10 × 0.5) = 5. The loop ends once the summed
        // frame time reaches 0.3.
        while(time < BLUR_TIME)
        {
            time += Time.deltaTime;
            m_BlurEffect.iterations = (int)(m_blurMax * ( time / BLUR_TIME ) );
            yield return 0;
        }
    }
    
    /// <summary>ブラーの終了処理</summary>
    protected void FinishBlur()
    {
        // Stops both ramps first for the same reason as StartBlur.
        StopCoroutine("StartEnemyBulurRoutine");
        StopCoroutine("FinishBulurRoutine");

        StartCoroutine("FinishBulurRoutine");
    }

    /// <summary>ブラーの終了処理のコルーチン</summary>
    private System.Collections.IEnumerator FinishBulurRoutine()
    {
        // A missing blur component skips the fade-out, and nothing is disabled.
        if(m_BlurEffect == null)
        {
            yield break;
        }
        
        float time = 0.0f;
        // The fade-out mirrors the ramp up. With m_blurMax 10, after 0.15 seconds iterations is
        // (int)(10 − 5) = 5, falling to 0 by the end.
        while(time < BLUR_TIME)
        {
            time += Time.deltaTime;
            m_BlurEffect.iterations = (int)(m_blurMax - m_blurMax * ( time / BLUR_TIME ) );
            yield return 0;
        }
        
        // The effect is disabled only after a full fade-out. A fade-out stopped by StartBlur
        // leaves it enabled for the new ramp.
        m_BlurEffect.enabled = false;
    }
    #endregion

    #region デッキ編成
    
    /// <summary>デッキ編成を閉じる処理</summary>
    protected virtual void FinishDeckEdit()
    {    
    }
    
    /// <summary>デッキ編成を開く（シーン上にデッキ編成を作ってしまう）</summary>
    protected virtual void OpenDeckEdit()
    {
        // The blur starts before the edit screen is built. FinishDeckEdit runs when the unit edit
        // list closes and is empty in this class.
        StartBlur();
        
        int currentDeckNo = m_DeckInfoUI.m_CurrentDeckNo;
        // Opens the editor on the deck the list is centered on.
        DeckModel.Param currentDeck = m_CurrentDungeonData.decks[currentDeckNo];

        CreateUnitEditScene(m_CurrentDungeonData.decks, currentDeck, false,
            () =>
            {
               FinishDeckEdit();
            }
        );
    }
    
    /// <summary>ダンジョン出発できるか判定する</summary>
    protected virtual bool IsChallengeEnabled()
    {
        int currentDeckNo = m_DeckInfoUI.m_CurrentDeckNo;
        DeckModel.Param deck = m_CurrentDungeonData.decks[currentDeckNo];
        QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
        // Starting is allowed only when at least one unit is placed, no placed unit is in the
        // dungeon's limit list or blocked by the quest restriction, and allFloorClear is 0.
        // Example: a deck whose units all have order -1 returns false even with no restriction.
        bool isRestrictOver = false;
        bool isFieldUnit = false;
        foreach( UnitModel.Param unit in deck.units )
        {
            if(unit.order != -1)
            {
                isFieldUnit = true;
                // The dungeon limit list is checked before the quest restriction, and either hit
                // stops the loop.
                if( m_CurrentDungeonData.IsContinasLimitUnit(unit.ucId) == true)
                {
                    isRestrictOver = true;
                    break;
                }
                if (quest.restrict != null && quest.restrict.IsUnitRestricted(unit, deck))
                {
                    isRestrictOver = true;
                    break;
                }
            }
        }

        // A deck that passes every unit check still cannot start once allFloorClear is non-zero.
        return (isRestrictOver == false && isFieldUnit == true && m_CurrentDungeonData.allFloorClear == 0); 
    }

    /// <summary>ユニット編集画面を作成</summary>
    protected virtual void CreateUnitEditScene(List<DeckModel.Param> decks, DeckModel.Param currentDeck,
                                                                            bool disableSoulAndWeapon,
                                                                            System.Action onCloseUnitEditList )
    {
        // 装備更新完了時にデッキを更新する
        m_UnitStatusEditController.OnCompleteWeaponUpdateRequest = m_UnitStatusEditController.OnCompleteAccessoryUpdateRequest = ( oncomp ) => this.RequestRefreshDeck( oncomp );
        
        // ポータルをどける
        this.SetDungeonTopView( false );
        
        // メニュー引っ込める
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1.0f);
        
        // データを渡しておく
        m_UnitStatusEditController.SetDeckData( decks, currentDeck );
        
        // ユニットリストを表示する
        m_UnitStatusEditController.SetupUnitEditList("UI/Prefabs/InfiniteDungeon/UI_InfiniteUnitSelectList",disableSoulAndWeapon, onCloseUnitEditList);
        // The list was set up from the infinite-dungeon prefab path just above, so the edit list
        // is cast to that type. It then gets the dungeon data, a deck refresh hook and its
        // restriction setup before it opens.
        UI_InfiniteUnitSelectList edit = (UI_InfiniteUnitSelectList)m_UnitStatusEditController.UnitEditList;

        
        // 現在のダンジョン情報セットアップ
        edit.SetCurrentInfiniteData(m_CurrentDungeonData);
        // Unit status changes inside the list trigger a server deck refresh with the list's
        // callback.
        edit.OnUpdateUpdateUnitStatus = ( oncomp ) => this.RequestRefreshDeck( oncomp );
        // Runs after SetCurrentInfiniteData, so the restriction setup sees this dungeon's data.
        edit.SetupRestrict();
        
        // ユニット編集を表示
        m_UnitStatusEditController.OpenUnitEditList();
    }
    
    /// <summary>デッキを更新する</summary>
    protected virtual void RefreshDeck()
    {
        // Re-applies the current deck list to the player model without a network call.
        // RequestRefreshDeck fetches new decks first and then calls this.
        PlayerModel.Param data = Singleton<GlobalDataManager>.I.m_Player;
        PlayerModel.RefreshDecks( data, m_CurrentDungeonData.decks );
    }
    #endregion
    #region デッキ情報

    /// <summary>インフィニットダンジョンデッキリスト更新</summary>
    protected virtual void UpdateInfiniteDeckItems()
    {
        // デッキへ適応する
        RefreshDeck();

        // 一時的にコールバックを外す
        m_DeckInfoUI.m_UICenterOfChild.onStart = null;

        // 必要な数だけ生成
        int count = m_CurrentDungeonData.decks.Count;
        // Existing items are reused by index, and new ones are created only for indexes past the
        // current item list. onStart is set to null above and OnCenterOfChild is added back with
        // += at the end, so exactly one such handler remains after each call.
        for( int i = 0; i < count; ++i )
        {
            // Filled by either branch below before use.
            UI_InfiniteDeckListItem item = null;

            // 足りなかったら生成・・・デッキ数は減ることがないため、生成でOK
            if( i >= m_DeckInfoUI.m_DeckListItems.Count )
            {
                // The prefab path comes from GetUIDeckListItemPath, so derived screens can supply
                // their own item.
                GameObject itemObj = Instantiate(Resources.Load(this.GetUIDeckListItemPath()))as GameObject;
                // The name embeds the absolute deck number, deckNoStart + i, which OnCenterOfChild
                // parses back. Example: deckNoStart 3 and i 1 give UI_DeckListItem4. Reused items
                // keep the name they were created with.
                itemObj.name = "UI_DeckListItem" + ( m_CurrentDungeonData.deckNoStart + i );
                // Parented under the deck list before scale and position are set.
                itemObj.transform.parent = m_DeckInfoUI.m_DeckList.transform;
                itemObj.transform.localScale = Vector3.one;

                // The prefab must carry UI_InfiniteDeckListItem, because it is used below without
                // a null check.
                item = itemObj.GetComponent<UI_InfiniteDeckListItem>();
                // Adding the item keeps the list index equal to i for the next call.
                m_DeckInfoUI.m_DeckListItems.Add(item);
            }
            else
            {
                // The stored item is cast with as, so an entry of another type becomes null at
                // this point.
                item = m_DeckInfoUI.m_DeckListItems[i] as UI_InfiniteDeckListItem;
            }

            // 位置変更
            item.transform.localPosition = Vector3.right * 900.0f * (i - m_DeckInfoUI.m_CurrentDeckNo);

            // コールバック設定
            this.SetDeckListItemCallBack( item );

            // 表示を更新する
            DeckModel.Param deck = m_CurrentDungeonData.decks[i];
            // Each item sits 900 units to the right per index, measured from the current deck.
            // With current index 1, item 0 is at -900, item 1 at 0 and item 2 at 900. Open then
            // fills the item from its deck and the dungeon data.
            item.Open(deck, m_CurrentDungeonData, null, this.gameObject, true, false, true);
        }

        // 再設定
        float x = m_DeckInfoUI.m_UIScrollView.transform.localPosition.x;
        // Moves the scroll view by minus its own x, so its local x returns to 0 to match the
        // layout above. The spring is then disabled so no leftover centering motion moves it.
        m_DeckInfoUI.m_UIScrollView.MoveRelative(new Vector3(-x, 0, 0));
        m_DeckInfoUI.m_UIScrollView.DisableSpring();

        // １個の場合は移動を禁止する
        if(count == 1)
        {
            // With a single deck, scrolling is turned off. Nothing here turns it back on if the
            // count grows.
            m_DeckInfoUI.m_UIScrollView.enabled = false;
        }

        // コールバックを登録する
        m_DeckInfoUI.m_UICenterOfChild.onStart += OnCenterOfChild;
    }

    /// <summary>デッキリストアイテムの母体の取得</summary>
    /// <returns>デッキリストアイテム母体</returns>
    protected virtual string GetUIDeckListItemPath()
    {
        // Resources path of the deck list item prefab. Derived screens can override it.
        return "UI/Prefabs/InfiniteDungeon/UI_InfiniteDeckListItem";
    }

    /// <summary>デッキリストアイテムにコールバックを登録する</summary>
    protected void SetDeckListItemCallBack(UI_InfiniteDeckListItem _item)
    {
        // A null item is ignored, which matters for the as cast in UpdateInfiniteDeckItems.
        if (_item == null) return;
        // Plain assignment replaces any earlier handlers, so calling this again on a reused item
        // does not stack callbacks.
        _item.OnOpenTree = OnOpenTree;
        _item.OnOpenWeaponEdit = OnOpenWeaponEdit;
        _item.OnOpenAccessoryEdit = OnOpenAccessoryEdit;
        _item.OnClickExBoardChange = OnClickExBoardChange;
        _item.OnClickCostumeChange = OnClickCostumeChange;
        _item.OnComplteClassChange = OnCompleteClassChange;
        _item.OnLoadEquipmentSet = OnLoadEquipmentSet;
        _item.OnCloseUnitMenu = OnCloseUnitMenu;
    }
    
    /// <summary>ダンジョン出発ボタンを更新する</summary>
    protected void UpdateDungeonStartEnable()
    {
        // UpdateRestrict receives the inverse of IsChallengeEnabled.
        bool enabled = IsChallengeEnabled();
        m_DeckInfoUI.UpdateRestrict( !enabled );
        
        // チュートリアル中は開始できるようにしない
        if(m_Tutorial != null)
        {
            // While m_Tutorial is set, the OK collider is off. Otherwise it is on whatever
            // IsChallengeEnabled returned.
            m_DeckInfoUI.m_ButtonOK.collider.enabled = false;
        }
        else
        {
            m_DeckInfoUI.m_ButtonOK.collider.enabled = true;
        }

        // リストラクトラベルの強調表示を更新する
        UpdateRestrictLabelState();
    }

    /// <summary>リストラクトラベルの強調表示を更新する</summary>
    protected virtual void UpdateRestrictLabelState()
    {

    }

    /// <summary>現在のデッキデータにデッキデータを適応する</summary>
    protected virtual void SetCurrentDeckData()
    {
        // Hands the full deck list and the deck at m_CurrentDeckNo to the edit controller, so edit
        // screens act on the centered deck.
        int currentDeckNo = m_DeckInfoUI.m_CurrentDeckNo;
        DeckModel.Param current = m_CurrentDungeonData.decks[currentDeckNo];
        m_UnitStatusEditController.SetDeckData(m_CurrentDungeonData.decks, current);
    }
    #endregion

    #region デッキ情報のコールバック群

    /// <summary>ツリー達成度を開く</summary>
    public virtual void OnOpenTree(UI_UnitMenu menu)
    {
        // Remembers the menu so OnUpdateUnitDataFromUnitMenu can reopen it. Then it hides the
        // portal and both menus at once, starts the blur and hides the unit menu.
        m_CurrentUnitMenu = menu;
        SetDungeonTopView(false);
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0.0f);
        Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.0f);
        StartBlur();
        menu.gameObject.SetActive(false);

        // When the tree closes, the deck is refetched before the menu is restored, and the bottom
        // menu slides back in.
        System.Action callback = () =>
            {
                RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
                Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1.0f);
            };

        // The deck data must be set before ShowEnhanceTree opens on the unit.
        SetCurrentDeckData();
        m_UnitStatusEditController.ShowEnhanceTree( menu.m_Unit, callback);
        m_UnitStatusEditController.SetEditPlayerCameraEnable(true);
    }
    
    /// <summary>武器編集を開く</summary>
    public void OnOpenWeaponEdit(UI_UnitMenu menu)
    {
        // The close callback restores the menu without a deck request. Weapon saves refresh the
        // deck through the hook set in ReadyForOpenEquipmentEdit.
        ReadyForOpenEquipmentEdit(menu);

        m_UnitStatusEditController.ShowEquipmentEdit(menu.m_Unit, new ShowEquipmentEditConfig(), () =>
            {
                OnUpdateUnitDataFromUnitMenu();
            });
    }

    /// <summary>装備ボタンを押した時のセットアップ</summary>
    protected virtual void ReadyForOpenEquipmentEdit(UI_UnitMenu menu)
    {
        // Shared setup for weapon and accessory edit: it remembers the menu, hides the portal,
        // starts the blur and hides the unit menu.
        m_CurrentUnitMenu = menu;
        SetDungeonTopView(false);
        // Records whether the top menu was showing, so OnUpdateUnitDataFromUnitMenu slides it back
        // only in that case.
        m_isInScreenTopMenu = Singleton<OutGameManager>.I.Menu.isInScreenTopMenu;
        if (m_isInScreenTopMenu)
        {
            Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1.0f);
        }
        StartBlur();
        menu.gameObject.SetActive(false);

        // Both hooks are reassigned on every open, so equipment saves from either editor trigger a
        // deck refresh.
        m_UnitStatusEditController.OnCompleteWeaponUpdateRequest = comp => RequestRefreshDeck(comp);
        m_UnitStatusEditController.OnCompleteAccessoryUpdateRequest = comp => RequestRefreshDeck(comp);

        SetCurrentDeckData();
        m_UnitStatusEditController.SetEditPlayerCameraEnable(true);
    }
    /// <summary>アクセサリ編集を開く</summary>
    protected void OnOpenAccessoryEdit(UI_UnitMenu menu, int index)
    {
        // Uses the accessory variant of the config with the chosen slot. On close, the deck is
        // refetched before the menu is restored.
        ReadyForOpenEquipmentEdit(menu);

        m_UnitStatusEditController.ShowEquipmentEdit(menu.m_Unit, 
            new ShowEquipmentEditConfig(){ equipmentType = ShowEquipmentEditConfig.EquipmentType.ACCESSORY, accessoryIndex = index}, 
            () =>
            {
                RequestRefreshDeck( OnUpdateUnitDataFromUnitMenu );
            });
    }
    /// <summary>ExBoard変更をした時</summary>
    protected virtual void OnClickExBoardChange()
    {
        // currentDeckNo is absolute and deckNoStart is its offset, so their difference is the list
        // index. Example: currentDeckNo 4 with deckNoStart 3 selects item 1. The item's menu
        // becomes the one reopened after the refresh.
        UI_InfiniteDeckListItem deckListItem = (UI_InfiniteDeckListItem)m_DeckInfoUI.m_DeckListItems[m_CurrentDungeonData.currentDeckNo - m_CurrentDungeonData.deckNoStart];
        m_CurrentUnitMenu = deckListItem.UnitMenu;
        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }
    
    /// <summary>コスチューム変更ボタンが押された時</summary>
    protected virtual void OnClickCostumeChange()
    {
        // Same item lookup and refresh path as the ExBoard change.
        UI_InfiniteDeckListItem deckListItem = (UI_InfiniteDeckListItem)m_DeckInfoUI.m_DeckListItems[m_CurrentDungeonData.currentDeckNo - m_CurrentDungeonData.deckNoStart];
        m_CurrentUnitMenu = deckListItem.UnitMenu;
        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }
    
    /// <summary>クラス変更が終わった時</summary>
    protected virtual void OnCompleteClassChange()
    {
        // Same item lookup and refresh path as the ExBoard change, run after a class change.
        UI_InfiniteDeckListItem deckListItem = (UI_InfiniteDeckListItem)m_DeckInfoUI.m_DeckListItems[m_CurrentDungeonData.currentDeckNo - m_CurrentDungeonData.deckNoStart];
        m_CurrentUnitMenu = deckListItem.UnitMenu;
        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }
    
    /// <summary>装備セットの読み込みが終わった時</summary>
    protected virtual void OnLoadEquipmentSet(UnitModel.Param _unit)
    {
        // The loaded unit argument is not used. The centered item's menu is refreshed as in the
        // other callbacks.
        UI_InfiniteDeckListItem deckListItem = (UI_InfiniteDeckListItem)m_DeckInfoUI.m_DeckListItems[m_CurrentDungeonData.currentDeckNo - m_CurrentDungeonData.deckNoStart];
        m_CurrentUnitMenu = deckListItem.UnitMenu;
        RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
    }

    /// <summary>ユニットメニューを閉じた時</summary>
    protected virtual void OnCloseUnitMenu( UI_UnitMenu item )
    {
        // Brings the top menu back, hides the closed menu and re-applies decks locally without a
        // server call.
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);
        item.gameObject.SetActive(false);

        // デッキを更新する
        RefreshDeck();
    }

    /// <summary>状態を取得した時</summary>
    protected virtual void OnUpdateUnitDataFromUnitMenu()
    {
        // Reverses the edit setup: the player camera is turned off, the blur fades out, and the
        // top menu returns only if it was shown before.
        m_UnitStatusEditController.SetEditPlayerCameraEnable(false);
        FinishBlur();

        if (m_isInScreenTopMenu)
        {
            Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);
        }

        // 全部更新しておわる。
        UnitModel.Param unitData = null;

        // Finds the edited unit in the current deck by ucId. The deck may have just been replaced
        // by RequestRefreshDeck, so the menu reopens with fresh data.
        DeckModel.Param deck = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];
        for(int i = 0; i < deck.units.Count; i++)
        {
            if(m_CurrentUnitMenu.m_Unit.ucId == deck.units[i].ucId)
            {
                unitData = deck.units[i];
                break;
            }
        }

        // Rebuilds every deck item before the menu is reopened.
        UpdateInfiniteDeckItems();

        // 位置を戻す
        if(m_CurrentUnitMenu != null && unitData != null)
        {
            // The menu is shown again only when the unit was found in the current deck.
            m_CurrentUnitMenu.gameObject.SetActive(true);
            m_CurrentUnitMenu.Open(unitData, true, true, false, false);
        }
    }
    
    /// <summary>アイテムが中央に来たときの、インフィニットダンジョン処理</summary>
    protected void OnCenterOfChild(GameObject centeredObject)
    {
        // Only items named by UpdateInfiniteDeckItems are handled. The suffix is the absolute deck
        // number: it is stored in currentDeckNo, and minus deckNoStart it becomes the list index.
        // Example: UI_DeckListItem5 with deckNoStart 3 sets index 2.
        if( centeredObject.name.Contains("UI_DeckListItem") )
        {
            string deckNoString = centeredObject.name.Replace("UI_DeckListItem", string.Empty);
            int deckNo = 0;
            // A suffix that is not an integer skips the update, but the refresh and button checks
            // at the end still run.
            if( int.TryParse( deckNoString, out deckNo ))
            {
                // デッキ番号更新
                m_CurrentDungeonData.currentDeckNo = deckNo;
                m_DeckInfoUI.m_CurrentDeckNo = deckNo - m_CurrentDungeonData.deckNoStart;

                // アニメ
                if( m_DeckInfoUI.m_SpriteArrowL != null )
                {
                    // The previous named tween is stopped first, so repeated centering does not
                    // stack loops.
                    iTween.StopByName(m_DeckInfoUI.m_SpriteArrowL.gameObject, "ArrowLAnimation");

                    // The left arrow is hidden at deck number 0 or below. Otherwise it loops from
                    // 10 units left back to its rest position every 2 seconds.
                    if( deckNo <= 0 )
                    {
                        m_DeckInfoUI.m_SpriteArrowL.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_DeckInfoUI.m_SpriteArrowL.gameObject.SetActive(true);

                        Vector3[] path = new Vector3[2];
                        path[0] = new Vector3(-10, 0);
                        path[1] = Vector3.zero;

                        iTween.MoveTo(m_DeckInfoUI.m_SpriteArrowL.gameObject,
                                      iTween.Hash("name", "ArrowLAnimation",
                                                  "path", path,
                                                  "islocal", true,
                                                  "time", 2.0f,
                                                  "easetype",iTween.EaseType.linear,
                                                  "looptype",iTween.LoopType.loop)
                                      );
                    }
                }

                // アニメ
                if( m_DeckInfoUI.m_SpriteArrowR != null )
                {
                    iTween.StopByName(m_DeckInfoUI.m_SpriteArrowR.gameObject, "ArrowRAnimation");
                    // The right arrow is hidden once the deck number reaches the last page icon
                    // index. Example: with 3 icons it is hidden at 2 or more.
                    if( deckNo >= m_DeckInfoUI.m_SpritePageIcons.Count - 1 )
                    {
                        m_DeckInfoUI.m_SpriteArrowR.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_DeckInfoUI.m_SpriteArrowR.gameObject.SetActive(true);

                        Vector3[] path = new Vector3[2];
                        path[0] = new Vector3(10, 0);
                        path[1] = Vector3.zero;

                        iTween.MoveTo(m_DeckInfoUI.m_SpriteArrowR.gameObject,
                                      iTween.Hash("name", "ArrowRAnimation",
                                                  "path", path,
                                                  "islocal", true,
                                                  "time", 2.0f,
                                                  "easetype",iTween.EaseType.linear,
                                                  "looptype",iTween.LoopType.loop)
                                      );
                    }
                }

                // アイコンアニメ
                for( int i = 0; i < m_DeckInfoUI.m_SpritePageIcons.Count; i++ )
                {
                    // Icons are compared with the deck number itself, and only the icon at that
                    // position uses the on sprite.
                    UISprite sprite = m_DeckInfoUI.m_SpritePageIcons[i] as UISprite;

                    if(sprite != null)
                    {
                        sprite.spriteName = (i == deckNo ? "quest_deck_on" : "quest_deck_off");
                    }
                }
            }
        }
        
        // リフレッシュ
        RefreshDeck();
        
        // ダンジョン出発ボタン判定
        UpdateDungeonStartEnable();
        
        // リストラクトラベルの強調表示を更新する
        UpdateRestrictLabelState();
    }
    #endregion

    /// <summary>報酬を表示する</summary>
    protected void OpenPooledRewardList()
    {
        // ダンジョン情報
        GameObject rewardObj = Instantiate( Resources.Load( "UI/Prefabs/InfiniteDungeon/UI_InfiniteReward" ) ) as GameObject;
        // Parented to this screen at the origin with unit scale.
        rewardObj.transform.parent = transform;
        rewardObj.transform.localPosition = Vector3.zero;
        rewardObj.transform.localScale = Vector3.one;

        // The close action destroys the reward object. The null check is false once the object has
        // already been destroyed, because Unity's equality treats destroyed objects as null.
        System.Action closeAction = () =>
                {
                    if(rewardObj != null)
                    {
                        Destroy(rewardObj);
                    }
                };

        UI_InfiniteReward reward = rewardObj.GetComponent<UI_InfiniteReward>();
        // The reward view receives the dungeon data and the close action.
        reward.Open(m_CurrentDungeonData, closeAction);
    }

    /// <summary>クエスト生成リクエストを送信する</summary>
    protected void RequestDungeonGenerate( QuestGenerateModel.RequestSendForm sendParam )
    {
        // The front collider blocks input during the request. It is cleared on success and in
        // several dialog handlers below.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;


        // Startup bundles are checked first. A false result returns here with nothing sent.
        RequestCheckStartupData( (isValid)=>
        {
            if( isValid == false )
            {
                return;
            }

            // Only the branches that build their own text fill this message. The others pass the
            // error through.
            string msg = string.Empty;


            Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(
                InfiniteQuestGenerateModel.Addres,
                sendParam,
                ( ret ) =>
                {
                    // Each error code gets its own dialog and destination. Unlisted codes fall
                    // into the default case.
                    switch ( ret.Error )
                    {
                        // 成功
                        case App.Network.Error.NONE:
                        {
                            // Success stores the deck id and the generated quest, clears the
                            // event-resume flags, plays the start jingle and stops the BGM. It
                            // then clears co-op state and marks the run as an infinite dungeon
                            // before the scene changes toward in-game.
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                            // 生成したクエストを保持してインゲームへ
                            Singleton<GlobalDataManager>.I.m_InfiniteDeckNo = sendParam.did;
                            Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = false;
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = false;
                            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
                            Singleton<SoundManager>.I.StopBGM(0.0f);
                            Singleton<CoopManager>.I.Clear();
                            Singleton<GlobalDataManager>.I.isExploreQuest = false;
                            Singleton<GlobalDataManager>.I.m_IsInfiniteDungeon = true;
                            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
                        }
                            break;

                        // エラー処理
                        case App.Network.Error.ERR_QUEST_NOT_OPEN:
                        {
                            // For event areas, the area data is refreshed from the server before
                            // returning to the area scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (result) =>
                            {
                                // 戻る
                                if(Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent) //現在のエリア内容がイベントであった場合リクエストしてイベント情報を更新
                                {
                                    Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
                                }
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);

                            } );
                        }
                            break;

                        // コストオーバーエラー
                        case App.Network.Error.ERR_QUEST_COST_OVER:
                        {
                            // Cost overflow stays on this screen: the collider is released and the
                            // deck editor opens.
                            msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, ( result ) =>
                                                                                            {
                                                                                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                                                                                // 編成の画面を開く
                                                                                                OpenDeckEdit();
                                                                                            }
                                                                                       , false);
                            break;
                        }
                        
                        // 武器のエラーオーバー
                        case App.Network.Error.ERR_QUEST_WEAPON_OVER:
                        {
                            // メッセージ表示
                            msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
                            // Weapon overflow sends the player to the inn scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, ( result ) =>
                                                                                            {
                                                                                                SceneManager.ChangeOutGame(OutGameManager.Scene.Inn );
                                                                                            }
                                                                                       , false);
                        }
                            break;
                        
                        // 部屋の作成失敗(クエストの参加制限違反)
                        case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
                        {
                            // Uses the restriction text in the message when there is any, and a
                            // generic message otherwise. A deck change prompt is appended after a
                            // blank line.
                            QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                            if ( quest.restrict != null && !string.IsNullOrEmpty( quest.restrict.text ) )
                            {
                                msg = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), quest.restrict.text );
                            }
                            else
                            {
                                msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
                            }
                            msg += "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_DECK_CHANGE);
                            
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, 
                                                                        (result) =>
                                                                        {
                                                                            // Yes opens the deck editor and No just releases
                                                                            // input. Both stay on this screen.
                                                                            if( result == Dialog.Result.Yes )
                                                                            {
                                                                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                                                                OpenDeckEdit();
                                                                            }
                                                                            else
                                                                            {
                                                                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                                                            }
                                                                        } , false );
                            
                        }
                            break;

                        // パーティのアクセサリが多いとき
                        case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
                        {
                            msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_ACCESSORY_OVER );
                            // Accessory overflow also sends the player to the inn.
                            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, ( result ) =>
                                                                                                {
                                                                                                    // 編成できない状態なので、宿へ
                                                                                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Inn );
                                                                                                }
                                                                                          , false );
                        }
                            break;

                        // BP不整合エラー
                        case App.Network.Error.ERR_QUEST_UPDATE_USER_BP:
                        // 部屋の作成失敗(hardが存在しない)
                        case App.Network.Error.ERR_QUEST_NOT_FOUND_TALK:
                        // 部屋の作成失敗(流血表現未チェック)
                        case App.Network.Error.ERR_QUEST_NOT_OPEN_TALK:
                        // 部屋の作成失敗(カットインチェック)
                        case App.Network.Error.ERR_QUEST_READED:
                        // The listed codes share the default handling. Yes resends the same
                        // parameters, which repeats the startup check, and No goes to the fatal
                        // scene.
                        default:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, 
                                                    (result) =>
                                                    {
                                                        if( result == Dialog.Result.Yes )
                                                        {
                                                            RequestDungeonGenerate(sendParam);
                                                        }
                                                        else
                                                        {
                                                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                                        }
                                                    });
                        }
                            break;
                    }
                });
        } );
    }
    /// <summary>デッキ情報を更新する</summary>
    protected virtual void RequestRefreshDeck(System.Action<bool> onComplete)
    {
        // Adapts the bool callback. The inner call reports true, and only on success, since
        // failures either retry or leave the scene.
        RequestRefreshDeck( () => Util.SafeInvoke( onComplete, true ) );
    }
    
    /// <summary>デッキ情報を更新する</summary>
    protected virtual void RequestRefreshDeck(System.Action onComplete)
    {
        // Input stays blocked until a response arrives.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                        
        // リクエスト
        Singleton<NetworkManager>.I.Request<InfiniteRefreshDeck>(
            InfiniteRefreshDeck.URL,
            ( ret ) =>
              {
                // Cleared as soon as any response arrives. A retry sets it again.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch(ret.Error)
                {
                    case App.Network.Error.NONE:
                    {
                        // The order matters: the decks are replaced first, then applied to the
                        // player, stamina is recomputed from the new decks, and the edit
                        // controller gets the new current deck, all before onComplete runs.
                        m_CurrentDungeonData.decks = ret.result.decks;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshStockCards(ret.result.cards);

                        // デッキ更新
                        RefreshDeck();
                        
                        // デッキのスタミナ更新
                        SetupStamina(m_CurrentDungeonData);
                        
                        SetCurrentDeckData();

                        Util.SafeInvoke( onComplete );
                    }
                        break;
                    default:
                    {
                        //エラーダイアログ
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo, ret.Error, (s) =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                // The retry keeps the same callback, so the caller is notified
                                // once a later attempt succeeds.
                                RequestRefreshDeck(onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                        break;
                }
            }
        );
    }
    
    /// <summary>イベントクエスト一覧を取得する</summary>
    protected void RequestEventQuestList(System.Action onComplete)
    {
        // Fetches the event list, then picks the current location and quest from it using the news
        // transition location id.
        Singleton<NetworkManager>.I.Request<QuestEventListModel>(
            QuestEventListModel.URL,
            ( ret ) =>
            {
                switch(ret.Error)
                {
                    case App.Network.Error.NONE:
                    {
                        // 更新
                        Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;

                        // ここで現在の地域を検索しておく
                        for( int i = 0; i < ret.result.events.Count; i++ )
                        {
                            // The first event whose locationId matches the transition id becomes
                            // the current location. If none matches, the previous location stays.
                            if( ret.result.events[i].locationId == Singleton<GlobalDataManager>.I.m_NewsTransitionLocationId)
                            {
                                Singleton<GlobalDataManager>.I.m_CurrentLocation = ret.result.events[i];
                                break;
                            }
                        }
                        
                        // The difficulty is the one last selected for the location now current.
                        // Its quest list is searched for the same location id.
                        AreaModel.Param.Difficulty difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
                        
                        List<QuestModel.Param> questList = ret.result.GetQuestList(difficulty);

                        for( int i = 0; i < questList.Count; i++ )
                        {
                            if( questList[i].locationId == Singleton<GlobalDataManager>.I.m_NewsTransitionLocationId)
                            {
                                Singleton<GlobalDataManager>.I.m_CurrentQuest = questList[i];
                                break;
                            }
                        }
                        // The transition id is reset to -1 after both searches, and only on
                        // success. On error it is kept for the retry.
                        Singleton<GlobalDataManager>.I.m_NewsTransitionLocationId = -1;
                        
                        // 完了コールバック
                        if(onComplete != null)
                        {
                            // onComplete may be null, in which case it is skipped.
                            onComplete();
                        }
                        
                        break;
                    }
                    default:
                    {
                        //リトライダイアログ
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo, ret.Error, (sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestEventQuestList(onComplete);
                                }
                                else
                                {
                                    // Declining releases input and moves to the fatal scene.
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                    }
                        break;
                }
            });
    }
    #region イベント

    /// <summary>起動時に必要なデータが存在するか確認する</summary>
    private void RequestCheckStartupData(System.Action<bool> onComplete)
    {
        // Runs the version check coroutine on this component and forwards its result.
        // RequestDungeonGenerate sends its request only when the result is true.
        StartCoroutine( Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(
                this,
                (bool r) =>
                {
                    onComplete(r);
                }
        ));
    }

    #endregion
}
