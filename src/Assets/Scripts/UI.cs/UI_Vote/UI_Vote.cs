/*
 * Runs the vote screen. Open saves resume data, then OpenImp fetches the vote state from the
 * server and waits for it, requests every asset bundle the screen needs and waits for those, and
 * only then builds the background, up to three top character models and the first view. The Top,
 * Candicate and Ballot views share m_CurrentData and report back through delegates that move
 * ChangeView forward. The back button walks back through the same modes. A successful vote writes
 * the server's new ticket and rank values into m_CurrentData and reloads the top character models.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Vote : UIController
{
    // 上位3キャラ表示
    public const int TOP_CHARACTER_MAX = 3;
    /// <summary>
    /// Background prefab paths are built by prefixing bgAsset with this folder, both when
    /// requesting bundles and when instantiating, so the two strings must stay identical.
    /// </summary>
    private const string VOTE_PREFAB_PATH_PREFIX = "OutGame/FourstarVote/";
    /// <summary>
    /// Names of the two child objects searched for in the background prefab; Setup activates
    /// exactly one of them, chosen by whether balloting has finished.
    /// </summary>
    private const string VOTE_MONITOR_LOGO = "MonitorPanel_Logo";
    private const string VOTE_MONITOR_RESULT = "MonitorPanel_Vote_result";

    /// <summary>
    /// 表示モード.
    /// </summary>
    private enum ViewMode
    {
        Top = 0,
        Candicate,
        Ballot,
        Max,
    }

    [SerializeField]
    private GameObject m_AnchorCommon = null;
    [SerializeField]
    private UILabel m_TicketNumLabel = null;
    [SerializeField]
    private UILabel m_LimitDataLabel = null;
    [SerializeField]
    private GameObject m_HeaderObject = null;
    [SerializeField]
    private UILabel m_CollectLabel = null;
    [SerializeField]
    private GameObject m_CollectTimeRoot = null;

    [SerializeField]
    private GameObject m_FadeObject = null;

    // 各表示加工物
    [SerializeField]
    private UI_VoteTopView m_VoteTopView = null;
    [SerializeField]
    private UI_VoteCandicateView m_VoteCandicateView = null;
    [SerializeField]
    private UI_VoteBallotView m_VoteBallotView = null;

    private GameObject m_BgObject = null;


    // キャラクター1人分のモデル
    private List<GameObject> m_CharacterModelList = new List<GameObject>();
    /// <summary>
    /// Paths of the character models currently requested for the top slots, kept so
    /// UpdateTop3Character can unload exactly these before requesting a new set.
    /// </summary>
    private List<string> m_TopModelPaths = new List<string>();
    private ViewMode m_CurrentMode = ViewMode.Top;

    /// <summary>
    /// The view that is active now; it is null until the first ChangeView call.
    /// </summary>
    private UI_VoteViewBase m_CurrentView = null;

    // 現在のステータス
    private VoteTopModel.Param m_CurrentData = null;
    // 選択中のキャラ
    private VoteTopModel.VoteCandicateInfo m_SelectCharacter = null;

    /// <summary>
    /// Stored by Open and invoked once with true by OpenImp after the first view is built.
    /// </summary>
    private Action<bool> OnComplete;
    /// <summary>
    /// Both motion arrays are indexed by display rank 0 to 2, so each needs at least
    /// TOP_CHARACTER_MAX entries; GetMotionNames picks which array is used.
    /// </summary>
    readonly string[] VOTE_MOTION_RANK = { "anm_00000046", "anm_00000047", "anm_00000048" };
    readonly string[] VOTE_MOTION_DURING_VOTE = { "anm_00000057", "anm_00000058", "anm_00000059" };

    /// <summary>
    /// The location id and resume flags are written to the common save data before loading starts,
    /// so they are recorded even if loading never finishes.
    /// </summary>
    public override void Open(Action<bool> onComplete)
    {
        Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = true;
        
        OnComplete = onComplete;
        StartCoroutine(OpenImp());       
    }

    IEnumerator OpenImp()
    {
        RequestVoteTopInfo();
        // m_CurrentData is set only by the success callback of RequestVoteTopInfo, so this polls
        // once per frame until the server answers with error 0.
        while(m_CurrentData == null)
        {
            yield return 0;
        }
        // The bundle list depends on m_CurrentData (banners, background, top models, status),
        // which is why it can only be built after the wait above.
        var paths = this.GetAssetbundlePaths();
        RequestAssetBundle(paths);

        while (!this.IsCompleteAssetBundleRequest())
        {
            yield return 0;
        }
        
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        
        // Setup instantiates from the bundles loaded above, and ChangeView passes m_CurrentData to
        // the view, so both must follow the two waits.
        Setup();
        ChangeView(ViewMode.Top);
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Ranking02);

        // The caller is told the screen is ready before the optional voice clip plays.
        OnComplete(true);

        // 順位報酬受け取り待ち演出発火
        // 演出処理
        if (Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 3)
        {
            // This voice path was added to the bundle request by GetAssetbundlePaths under the
            // same status check, so it is loaded by the time it plays half a second later.
            var path = this.GetRankingTopCharacterVoice();
            if (!string.IsNullOrEmpty(path))
            {
                StartCoroutine(
                    DelayMethod(
                        () =>
                        {
                            Singleton<SoundManager>.I.PlayVoice(path);
                        },
                        0.5f)
                );
            }
        }
    }

    /// <summary>
    /// Waits the given number of seconds, then runs the action once.
    /// </summary>
    IEnumerator DelayMethod(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
        yield break;
    }

    /// <summary>
    /// Wires the view callbacks, places the background prefab under the common anchor, spawns the
    /// top models and fills the collect-date and ticket labels.
    /// </summary>
    void Setup()
    {
        SetupViewDelegate();
        if (!string.IsNullOrEmpty(m_CurrentData.bgAsset))
        {
            UnityEngine.Object asset = Singleton<ResourceManager>.I.GetAssetModel(VOTE_PREFAB_PATH_PREFIX + m_CurrentData.bgAsset).asset;
            m_BgObject = (GameObject)Instantiate(asset);
            m_BgObject.transform.parent = m_AnchorCommon.transform;
            m_BgObject.transform.localPosition = Vector3.zero;

            // ロゴの切り替え
            string activeName = string.Empty;
            // Once balloting has finished, the result monitor panel is shown; otherwise the logo
            // panel is shown.
            if (UI_VoteViewBase.IsFinishBallot())
            {
                activeName = VOTE_MONITOR_RESULT;
            }
            else
            {
                activeName = VOTE_MONITOR_LOGO;
            }
            // If the prefab has no child with that name, nothing is activated and the background
            // stays as authored.
            Transform resultLogoTransform = m_BgObject.transform.FindChild(activeName);
            if (resultLogoTransform != null)
            {
                resultLogoTransform.gameObject.SetActive(true);
            }
        }

        SetupTopCharacterModel();

        m_CollectLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_DATE_TIME_COLLECT), m_CurrentData.collectDate);
        UpdateTicketNumFromCurrentData();
    }

    void SetupViewDelegate()
    {
        m_VoteTopView.OnChangeViewCandicates = OnChangeCandicateView;
        m_VoteCandicateView.OnOpenRankingDialog = OnOpenRankingDialog;
        m_VoteCandicateView.OnChangeViewBallot = OnChangeBallotView;

        m_VoteBallotView.OnPushBallot = OnPushBallot;
    }

    /// <summary>
    /// Instantiates one model per top character, at most TOP_CHARACTER_MAX, in topNpcIds order, and
    /// plays a rank-specific motion on each.
    /// </summary>
    void SetupTopCharacterModel()
    {
        int rank = 0;

        // １位 →3位の順番で登場させたいため、降順→昇順にする
        var returnList = GetTopViewableAscendingOrderList();

        string[] motionName = GetMotionNames();
        for (int i = 0; i < returnList.Count; i++)
        {
            // Candidates whose rank info is missing or whose npcUserId is not in topNpcIds are
            // skipped and do not use up a rank slot.
            var rankInfo = m_CurrentData.GetRankInfo(returnList[i].userInfo.id);
            if (rankInfo == null)
            {
                continue;
            }
            if (!m_CurrentData.topNpcIds.Contains(rankInfo.npcUserId))
            {
                continue;
            }

            // This is the same model path that GetCharacterModelPaths builds for the bundle
            // request, so Load looks up an asset that was requested beforehand.
            string path = CardModel.Param.GetModelPath(returnList[i].card.cId, CardModel.Param.JobStyleScene.Inn);
            UnityEngine.Object model = Singleton<ResourceManager>.I.Load(path);
            if (model != null)
            {
                GameObject asset = (GameObject)Instantiate(model);
                asset.transform.parent = m_AnchorCommon.transform;
                asset.transform.position = Vector3.zero;
                m_CharacterModelList.Add(asset);

                // Every character gets the same fixed light direction written into its materials.
                ChangeCharacterLightDirection(asset, new Vector4(0.4f, 0.0f, -1.0f, 0));

                // The motion is chosen by display slot, so the first model gets motionName[0], the
                // second motionName[1], and so on.
                string motionPath = CardModel.Param.GetMotionPath(motionName[rank]);
                UnityEngine.Object motionData = Singleton<ResourceManager>.I.Load(motionPath);
                if (motionData != null)
                {
                    asset.animation.AddClip((AnimationClip)motionData, motionPath);
                    asset.animation.Play(motionPath);
                }
            }
            // rank advances even when the model fails to load, so the later characters keep the
            // motion for their own slot; the break at 3 keeps rank inside the three-entry motion
            // arrays.
            rank++;
            if (rank >= TOP_CHARACTER_MAX)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Returns the post-vote rank motions when IsFinishBallot reports true, otherwise the
    /// during-vote motions.
    /// </summary>
    string[] GetMotionNames()
    {
        return UI_VoteViewBase.IsFinishBallot()
             ? VOTE_MOTION_RANK
             : VOTE_MOTION_DURING_VOTE;
    }

    /// <summary>
    /// Destroys the spawned character models and then releases every resource loaded with this
    /// screen as owner.
    /// </summary>
    public override void Close()
    {
        if (m_CharacterModelList != null)
        {
            for (int i = 0; i < m_CharacterModelList.Count; i++)
            {
                Destroy(m_CharacterModelList[i]);
            }
            m_CharacterModelList.Clear();
        }

        // The IsValid check means Close does not touch a ResourceManager that is no longer valid,
        // which matters because OnDestroy also calls Close.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// Close can run twice (explicitly and here); the second run finds an empty model list and only
    /// repeats the unload.
    /// </summary>
    void OnDestroy()
    {
        Close();
    }

    /// <summary>
    /// Hides the previous view, selects the new one and sets the header and fade objects for it,
    /// then activates the view and passes it m_CurrentData.
    /// </summary>
    void ChangeView(ViewMode mode)
    {
        if (m_CurrentView != null)
        {
            m_CurrentView.gameObject.SetActive(false);
        }
        switch (mode)
        {
            case ViewMode.Top:
                m_CurrentView = m_VoteTopView;
                //「集計結果発表中」テキストの非表示
                m_HeaderObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 1);
                m_FadeObject.SetActive(false);
                break;
            case ViewMode.Candicate:
                m_CurrentView = m_VoteCandicateView;
                //「集計結果発表中」テキストの非表示
                m_HeaderObject.SetActive(false);
                m_FadeObject.SetActive(true);
                break;
            case ViewMode.Ballot:
                m_CurrentView = m_VoteBallotView;
                //「集計結果発表中」テキストの表示(投票中のみ
                m_HeaderObject.SetActive(true);
                m_FadeObject.SetActive(true);
                // The chosen candidate is handed over before the view's Setup runs below.
                m_VoteBallotView.SetVoteCandicate(m_SelectCharacter);
                break;
            default:
                break;
        }

        // The collect-time block is visible in every mode until balloting finishes.
        m_CollectTimeRoot.SetActive(!UI_VoteViewBase.IsFinishBallot());

        m_CurrentMode = mode;

        // For an unknown mode m_CurrentView is left unchanged, so the view hidden above is shown
        // again.
        m_CurrentView.gameObject.SetActive(true);
        m_CurrentView.Setup(m_CurrentData);
    }

    /// <summary>
    /// ３キャラの当て直し.
    /// </summary>
    void UpdateTop3Character()
    {
        // キャラクター削除
        if (m_CharacterModelList != null)
        {
            // Models are destroyed first so that no instance still uses the assets unloaded below.
            for (int i = 0; i < m_CharacterModelList.Count; i++)
            {
                Destroy(m_CharacterModelList[i]);
            }
            m_CharacterModelList.Clear();
        }

        // アセット削除
        for (int i = 0; i < m_TopModelPaths.Count; i++)
        {
            // Only the paths from the previous request are released; other assets owned by this
            // screen stay loaded.
            Singleton<ResourceManager>.I.Unload(m_TopModelPaths[i], this);
        }

        // モデル取得
        m_TopModelPaths = GetCharacterModelPaths();

        // ダウンロード
        StartCoroutine(
            Singleton<ResourceManager>.I.LoadAsync(m_TopModelPaths, this, (AssetsModel assets) =>
            {
                // On success the models are spawned from the fresh paths; on failure the whole
                // destroy, unload and load cycle runs again.
                if (assets.error == 0)
                {
                    SetupTopCharacterModel();
                }
                else
                {
                    this.UpdateTop3Character();
                }
            }, true, false, true));
    }

    /// <summary>
    /// Does nothing until vote data has arrived; otherwise it shows hasTicketNum in the ticket
    /// label.
    /// </summary>
    void UpdateTicketNumFromCurrentData()
    {
        if (m_CurrentData == null)
        {
            return;
        }
        m_TicketNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_TICKET_NUM), m_CurrentData.hasTicketNum);
    }

    /// <summary>
    /// コールバック.
    /// </summary>
    public void OnChangeCandicateView()
    {
        ChangeView(ViewMode.Candicate);
    }

    /// <summary>
    /// Stores the picked candidate so that ChangeView can hand it to the ballot view.
    /// </summary>
    public void OnChangeBallotView(VoteTopModel.VoteCandicateInfo info)
    {
        m_SelectCharacter = info;
        ChangeView(ViewMode.Ballot);
    }

    /// <summary>
    /// 投票確定.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="num"></param>
    public void OnPushBallot(VoteTopModel.VoteCandicateInfo info, int num)
    {
        RequestVoteCharacter(info, num);
    }

    /// <summary>
    /// While the ranking dialog is open the collect-time block is hidden; when it closes, the block
    /// comes back only if the location status is 1.
    /// </summary>
    public void OnOpenRankingDialog(bool active)
    {
        m_CollectTimeRoot.SetActive(!active && Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 1);
    }

    /// <summary>
    /// 取得アセットバンドルのパスを生成する.
    /// </summary>
    /// <returns></returns>
    private List<string> GetAssetbundlePaths()
    {
        // Collects every bundle the screen uses: optional banners and logo, the background, the
        // top models, all motion clips of the current phase, the applause sound and, when the
        // status is 3, the winner voice.
        var paths = new List<string>();
        if (m_CurrentData.HasFinishBanner())
        {
            paths.Add(m_CurrentData.GetFinishBannerPath());
        }
        if (m_CurrentData.HasVotingBanner())
        {
            paths.Add(m_CurrentData.GetVotingBannerPath());
        }
        if (m_CurrentData.HasPrimeLogoTex())
        {
            paths.Add(m_CurrentData.GetPrimeLogoTexPath());
        }
        if (!string.IsNullOrEmpty(m_CurrentData.bgAsset))
        {
            paths.Add(VOTE_PREFAB_PATH_PREFIX + m_CurrentData.bgAsset);
        }

        // This also records the top model paths so that a later UpdateTop3Character can unload
        // them.
        m_TopModelPaths = GetCharacterModelPaths();
        paths.AddRange(m_TopModelPaths);

        // All motions of the current phase are requested, not just one per spawned model, since
        // SetupTopCharacterModel picks them by slot.
        string[] motionName = GetMotionNames();
        for (int i = 0; i < motionName.Length; i++)
        {
            paths.Add(CardModel.Param.GetMotionPath(motionName[i]));
        }

        // Preloaded for the PlaySE call that follows a successful vote.
        paths.Add(AssetModel.Sound.GetAssetPath("dl_applause"));

        // 順位ランキング表示用
        if (Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 3)
        {
            var path = this.GetRankingTopCharacterVoice();
            if (!string.IsNullOrEmpty(path))
            {
                paths.Add(path);
            }
        }

        return paths;
    }

    /// <summary>
    /// 上位3カードのキャラパスを取得する.
    /// </summary>
    /// <returns></returns>
    private List<string> GetCharacterModelPaths()
    {
        // Walks candidates in list order and keeps the first TOP_CHARACTER_MAX whose npcUserId
        // appears in topNpcIds.
        var paths = new List<string>();

        int rank = 0;
        var candicates = m_CurrentData.candidates;
        for (int i = 0; i < candicates.Count; i++)
        {
            var rankInfo = m_CurrentData.GetRankInfo(candicates[i].userInfo.id);
            if (rankInfo == null)
            {
                continue;
            }
            if (!m_CurrentData.topNpcIds.Contains(rankInfo.npcUserId))
            {
                continue;
            }

            paths.Add(CardModel.Param.GetModelPath(candicates[i].card.cId, CardModel.Param.JobStyleScene.Inn));
            rank++;
            if (rank >= TOP_CHARACTER_MAX)
            {
                break;
            }
        }

        return paths;
    }

    /// <summary>
    /// 投票終了時の1位カードのボイスのパスを取得する.
    /// </summary>
    /// <returns></returns>
    private string GetRankingTopCharacterVoice()
    {
        // Returns the victory voice path of the first candidate whose rank is 1, or an empty
        // string when none has rank 1, which callers treat as "no voice".
        var candicates = m_CurrentData.candidates;
        for (int i = 0; i < candicates.Count; i++)
        {
            var rankInfo = m_CurrentData.GetRankInfo(candicates[i].userInfo.id);
            if (rankInfo != null && rankInfo.rank == 1)
            {
                return SoundManager.GetAssetVoicePath(candicates[i].card.cardId, SoundManager.VoiceType.VoteVictory);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// 表示されるモデルとランク番号の組み合わせを作る.
    /// </summary>
    /// <returns>List1位、2位、3位と続く</returns>
    private List<VoteTopModel.VoteCandicateInfo> GetTopViewableAscendingOrderList()
    {
        // Returns an empty list when no vote data has been received yet.
        var returnList = new List<VoteTopModel.VoteCandicateInfo>();

        if ( m_CurrentData == null )
        {
            return returnList;
        }

        // One slot per entry in topNpcIds, so that the result follows the order of topNpcIds
        // rather than the order of candidates.
        VoteTopModel.VoteCandicateInfo[] temporaryList = new VoteTopModel.VoteCandicateInfo[m_CurrentData.topNpcIds.Count];

        var candidates = m_CurrentData.candidates;

        for (int i = 0; i < candidates.Count; i++)
        {
            var rankInfo = m_CurrentData.GetRankInfo( candidates[i].userInfo.id );
            if (rankInfo == null)
            {
                continue;
            }

            if (!m_CurrentData.topNpcIds.Contains(rankInfo.npcUserId))
            {
                continue;
            }
            
           // Example: topNpcIds = [7, 3, 9], and candidates include those for 3 and 7 but not 9;
           // the slots become [c7, c3, null], and the null is dropped below, giving [c7, c3]. Two
           // candidates with the same npcUserId would share a slot, and the later one wins.
           int index = m_CurrentData.topNpcIds.IndexOf( rankInfo.npcUserId );
           temporaryList[index] = candidates[i];
        }

        for (int i = 0; i < temporaryList.Length; i++)
        {
            if (temporaryList[i] != null)
            {
                returnList.Add(temporaryList[i]);
            }
        }

        return returnList;
    }

    public void OnButton(GameObject button)
    {
        // Buttons are told apart by GameObject name, so these strings must match the object names
        // in the prefab exactly.
        switch (button.gameObject.name)
        {
            case "Sprite (common_yes)":
                Singleton<NotificationManager>.I.Open(m_CurrentData.helpUrl);
                break;
            case "Button Back":
                OnPressedBackButton();
                break;
            default:
                break;
        }
    }

    void OnPressedBackButton()
    {
        // Back presses are ignored while a request is in flight, so the mode cannot change under a
        // pending vote callback.
        if (Singleton<NetworkManager>.I.IsConnecting())
        {
            return;
        }

        // Top leaves to the area scene, Candicate goes back to Top, and Ballot first clears the
        // ballot view and frees memory before going back to Candicate.
        switch (m_CurrentMode)
        {
            case ViewMode.Top:
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                break;
            case ViewMode.Candicate:
                ChangeView(ViewMode.Top);
                break;
            case ViewMode.Ballot:
                m_VoteBallotView.Clean();
                Collect();
                ChangeView(ViewMode.Candicate);
                break;
            default:
                break;
        }
    }

    void Collect()
    {
        // Unity's unused assets are unloaded first, then a full GC runs and waits for finalizers;
        // this blocks the frame until both are done.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    #region 各通信

    /// <summary>
    /// 光の向き変更.
    /// </summary>
    /// <param name="model"></param>
    /// <param name="direction"></param>
    void ChangeCharacterLightDirection(GameObject model, Vector4 direction)
    {
        // Covers every renderer under the model, including nested children.
        Renderer[] renderers = model.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            // Reading renderer.materials gives this renderer its own material instances, so the
            // vector change affects only this model.
            Material[] materials = renderer.materials;

            foreach (Material m in materials)
            {
                m.SetVector("_LightDir", direction);
            }
        }
    }

    void RequestVoteTopInfo()
    {
        // Requests the top vote state for the current location with mode and section set to 0.
        VoteTopModel.PostParameter postParam = new VoteTopModel.PostParameter();
        postParam.locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
        postParam.mode = 0;
        postParam.section = 0;

        StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<VoteTopModel.PostParameter, VoteTopModel>(VoteTopModel.URL, postParam,
        (r) =>
        {
            // Storing the result is what releases the wait loop in OpenImp.
            if (r.error == 0)
            {
                m_CurrentData = r.result;
            }
            else if (r.error == 29010)
            {
                // Error 29010 gets a fixed message, and closing the dialog always leaves for the
                // area scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR_VOTE_NOT_OPEN), (result) =>
                {
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                });
            }
            else
            {
                // For any other error the user can retry the same request (Yes) or leave for the
                // area scene (No).
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, r.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestVoteTopInfo();
                    }
                    else
                    {
                        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                    }
                });
            }
        }, string.Empty));
    }

    void RequestVoteCharacter(VoteTopModel.VoteCandicateInfo info, int num)
    {
        // Sends a vote of num tickets for the candidate's userInfo.id in the current location.
        VoteCharacterModel.PostParameter postParam = new VoteCharacterModel.PostParameter();
        postParam.locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
        postParam.mode = 0;
        postParam.section = 0;
        postParam.npcUserId = info.userInfo.id;
        postParam.ticketNum = num;

        // NetworkManager reports connecting while this request is open, so back presses are
        // ignored until it answers.
        StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<VoteCharacterModel.PostParameter, VoteCharacterModel>(VoteCharacterModel.URL, postParam,
        (r) =>
        {
            if (r.error == 0)
            {
                // 投票成功ダイアログ表示
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_BALLOT_MESSAGE), info.card.name, num),
                (result) =>
                {
                    // The ballot view finishes only when the success dialog is closed, while the
                    // data, models, label and sound below update right away.
                    m_VoteBallotView.OnCompleteBallot(r.result.level);

                }, true);

                // Only these three fields are replaced from the vote response; the rest of
                // m_CurrentData keeps the values from the top-info request.
                m_CurrentData.hasTicketNum = r.result.hasTicketNum;
                m_CurrentData.remainingNum = r.result.remainingNum;
                m_CurrentData.rank = r.result.rank;

                // 3位内のキャラ取り替え
                UpdateTop3Character();
                // 持ち票数
                UpdateTicketNumFromCurrentData();
                // SE
				Singleton<SoundManager>.I.PlaySE("dl_applause");
            }
            else if (r.error == 29010)
            {
                // Errors 29010 and 29006 each show their own message, and closing the dialog
                // always leaves for the area scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR_VOTE_NOT_OPEN),
                (result) =>
                {
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                });
            }
            else if (r.error == 29006)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR_NOT_RANK), (result) =>
                {
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                });
            }
            else
            {
                // Any other error offers a retry with the same candidate and ticket count, or
                // leaving for the area scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, r.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestVoteCharacter(info, num);
                    }
                    else
                    {
                        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                    }
                });
            }
        }, string.Empty));
    }

    #endregion

}
