/*
 * Runs the vote tournament match-up screen: it fetches the tournament state from the server, loads
 * the asset bundles it needs, builds the background and staging objects, and then shows one of
 * four views: top, match-up list, round result or end. Server data lands in a VoteTournamentWork
 * held in m_Work, and every view, staging step and character update reads from it. On the first
 * visit for a given location and last result round, timed animation sequences play before the top
 * or end view. Shown characters are loaded on demand and recorded in m_ModelCacheList so they can
 * be reused or unloaded. A nested StagingAsset plays the animation sequences and reports how long
 * each one runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 投票トーナメントの対戦相手決定画面
/// </summary>
public class UI_VoteMatchUp : UIController
{
    /// <summary>
    /// Chooses which view and button states ChangeView activates; List and ListResult share the
    /// list view and differ only in the flag passed to its Setup.
    /// </summary>
    enum ViewMode
    {
        Top,
        List,
        ListResult,
        Result,
        End,        // 終了画面
    }

    // リソースの名前
    private const string SCREEN_NODE_NAME_FORMAT = "Screen_{0}";
    /// <summary>
    /// Suffix for the background screen node when voting has ended, so the node looked up is
    /// "Screen_result" rather than "Screen_" followed by a round type number.
    /// </summary>
    private const string SCREEN_NODE_NAME_RESULT_POSTFIX = "result";

    // モーションパス
    private static readonly string[] MOTION_PATH_VS_IDLE = { "anm_00000047", "anm_00000048" };
    /// <summary>
    /// Index 0 and 1 match the two characters of a match-up; OnVoteEnd uses the same index to pick
    /// the model, voice and matching idle motion.
    /// </summary>
    private static readonly string[] MOTION_PATH_VOTE_THANKS = { "anm_00000120", "anm_00000121" };
    /// <summary>
    /// Holds three entries so the end screen can give each of the top three characters its own
    /// motion.
    /// </summary>
    private static readonly string[] MOTION_PATH_RESULT = { "anm_00000046", "anm_00000047", "anm_00000048" };

    // 状態
    private ViewMode m_CurrentMode = ViewMode.List;
    /// <summary>
    /// Created in OpenImp; it is null until then, so every other method here assumes OpenImp has
    /// already started.
    /// </summary>
    private VoteTournamentWork m_Work;
    
    // 参照するオブジェクト
    [SerializeField]
    private GameObject m_AnchorCommon;

    [SerializeField]
    private GameObject m_FadeObject;
    [SerializeField]
    private GameObject m_SkipButton;

    // モーダレスビューのレファレンス
    [SerializeField]
    private UI_VoteMatchUpTopView m_MatchUpTopView;
    [SerializeField]
    private UI_VoteMatchUpListView m_MatchUpListView;
    [SerializeField]
    private UI_VoteMatchUpResultView m_MatchUpResultView;
    [SerializeField]
    private UI_VoteMatchUpEndView m_MatchUpEndView;

    /// <summary>
    /// Background instance; it is only set when the master data names a background asset.
    /// </summary>
    private GameObject m_BgObject;
    /// <summary>
    /// One entry per displayed character, in the same order as the card list it was built from, so
    /// index i also selects motion i and voice i.
    /// </summary>
    private List<ModelCacheData> m_ModelCacheList = new List<ModelCacheData>();
    /// <summary>
    /// Created at construction, so Unload and SetAllInactive can be called even when no staging
    /// prefab was set up; each of its Play methods then returns 0.
    /// </summary>
    private StagingAsset m_StagingAsset = new StagingAsset();
    [SerializeField]
    private GameObject m_VSItemRoot;
    /// <summary>
    /// Cloned only when staging is shown, so only the staging paths use it.
    /// </summary>
    private UI_VoteMatchUpListItem m_VSItem;

    private UI_VoteMatchUpViewBase m_CurrentView;
    /// <summary>
    /// Once set, every loop in the specific result staging stops and loading waits skip playback;
    /// nothing here sets it back to false.
    /// </summary>
    private bool m_IsSkippedResultStaging = false;

    /// <summary>
    /// Records the current location and sets the last-event flags in the common save data before
    /// any loading starts, then hands the rest of the work to a coroutine.
    /// </summary>
    public override void Open(System.Action<bool> onComplete)
    {
        Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = true;

        StartCoroutine(OpenImp(onComplete));
    }

    private IEnumerator OpenImp(System.Action<bool> onComplete)
    {
        // A fresh work object per open, so MasterData is null until the server response arrives.
        m_Work = new VoteTournamentWork();

        RequestVoteTopInfo();
        // Polls once per frame until the response callback fills MasterData; on a network error
        // the loop keeps waiting while the dialog offers a retry or a scene change.
        while (m_Work.MasterData == null)
        {
            yield return 0;
        }

        // アセットバンドルロード
        List<string> paths = GetAssetbundlePaths();
        // The list is built from MasterData, which is why this request must wait for the server
        // response.
        RequestAssetBundle(paths);
        while (!IsCompleteAssetBundleRequest())
        {
            yield return 0;
        }

        Singleton<SoundManager>.I.Play(SoundManager.BGM.Music19, true);

        // Both builders instantiate assets from the bundles loaded above, so they must run after
        // the bundle request completes.
        CreateBgModel();
        CreateStagingAsset();


        // 演出を開く
        if (CheckToShowStagingView())
        {
            // VSアイコンは使いまわしのクローンをとる
            GameObject go = Object.Instantiate(Resources.Load("UI/Prefabs/Vote/UI_VoteMatchUpListItem")) as GameObject;
            // The false argument keeps the clone's local transform values instead of keeping its
            // world position, and the layer copy makes it render with the same camera as its root.
            go.transform.SetParent(m_VSItemRoot.transform, false);
            Util.SetLayerInChildren(go.transform, m_VSItemRoot.layer);
            m_VSItem = go.GetComponent<UI_VoteMatchUpListItem>();
            m_VSItem.Setup();

            // Kept hidden until a specific result staging needs it.
            m_VSItemRoot.SetActive(false);

            // 演出を挟んで　終了画面 or 結果 or TOP
            if (m_Work.IsVoteEnd())
            {
                // 投票終了演出なら一蓮の流れを一気に
                m_MatchUpResultView.SetDelegates(ShowVoteEnd, OnSkipInResultStaging);

                // On the end path the result view's end callback and skip callback point to
                // ShowVoteEnd and the skip handler, so skipping or finishing leads straight to the
                // end screen.
                StartResultDayStaging(ShowVoteEnd);
            }
            else
            {
                // If a result round exists, the result staging plays first and then the next-day
                // staging, which ends on the top view.
                if (m_Work.HasResultRound())
                {
                    StartResultDayStaging(StartNextDayStaging);
                }
                else
                {
                    StartNextDayStaging();
                }
            }
        }
        else
        {
            // 演出をしない場合
            if (m_Work.IsVoteEnd())
            {
                ShowVoteEnd();
            }
            else
            {
                ShowVoteTop();
            }
        }

        // Called once the views and staging have been started, not once they finish, because the
        // staging runs in separate coroutines.
        onComplete(true);
    }

    /// <summary>
    /// Builds the end screen: reopens both menus, picks a random section and shows its top three
    /// characters with the result motions.
    /// </summary>
    private void ShowVoteEnd()
    {
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();

        // On the end screen the list view opens in result mode, and the list's back action returns
        // to the end view.
        m_MatchUpEndView.SetDelegate(OnButtonMatchUpListResult);
        m_MatchUpListView.SetDelegates(null, OnButtonMatchUpListEnd);
        
        // セクションを決める
        m_Work.SelectedSectionIndex = Random.Range(0, m_Work.MasterData.sectionList.Count);
        // Must come before the coroutine below, which reads the cached top-three list this call
        // fills.
        m_Work.CreateTop3CharactersListInSelectedSection();
        StartCoroutine(UpdateShowCharactersCoroutine(m_Work.Top3CharactersListInSelectedSectionCache, MOTION_PATH_RESULT));

        m_MatchUpEndView.Setup(m_Work);

        // Hides any VS item still left visible by an earlier result staging.
        m_VSItemRoot.SetActive(false);
        ChangeView(ViewMode.End);
    }

    // トップ画面にする
    private void ShowVoteTop()
    {
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        
        // The top view reports list requests, completed votes and vote confirmations; the last two
        // pass the index of a character, which is used in m_ModelCacheList.
        m_MatchUpTopView.SetDelegates(OnButtonMatchUpList, OnVoteEnd, OnVoteConfirm);
        // Selecting a match-up in the list either plays the VS staging or returns straight to the
        // top view; back returns to the top view.
        m_MatchUpListView.SetDelegates(OnSelectMatchUpOnMatchUpList, OnButtonBack);

        // セクションを決める
        m_Work.SelectedSectionIndex = Random.Range(0, m_Work.MasterData.sectionList.Count);
        // 対戦を決める
        m_Work.SelectedMatchUpIndex = Random.Range(0, m_Work.SelectedSection.current.matchUpInfoList.Count);
        
        // 一覧を作成する
        m_MatchUpListView.CreateListItems(m_Work, m_Work.SelectedSection.current.matchUpInfoList.Count);
        // Shows the two characters of the randomly chosen match-up; if the same cards are already
        // loaded, nothing is reloaded.
        UpdateShowCharacters(m_Work.SelectedMatchUp);

        // VSアイコン(VS中央アイコンのみアセットを設定されている場合)
        if (m_Work.MasterData.IsAssetPathValid)
        {
            // A new icon is put under the top view's icon root each time this method runs.
            Object asset = Singleton<ResourceManager>.I.GetAssetModel(m_Work.MasterData.VSIconPath).asset;
            GameObject newIcon = Object.Instantiate(asset) as GameObject;
            newIcon.transform.parent = m_MatchUpTopView.VSIconRoot;
            newIcon.transform.localPosition = Vector3.zero;
        }

        ChangeView(ViewMode.Top);
    }

    /// <summary>
    /// Instantiates the background under the common anchor and turns on one screen node in it. For
    /// example, with voting still open and a last result round type of 2, the node searched for is
    /// "Screen_2". A missing node is ignored.
    /// </summary>
    private void CreateBgModel()
    {
        if (!string.IsNullOrEmpty(m_Work.MasterData.bgAsset))
        {
            Object asset = Singleton<ResourceManager>.I.GetAssetModel(m_Work.MasterData.bgAsset).asset;
            m_BgObject = Object.Instantiate(asset) as GameObject;
            m_BgObject.transform.parent = m_AnchorCommon.transform;
            m_BgObject.transform.localPosition = Vector3.zero;

            // The round type is taken from the last finished round, so the background matches the
            // latest results.
            string screenNodeName = string.Format(SCREEN_NODE_NAME_FORMAT, m_Work.IsVoteEnd() ? SCREEN_NODE_NAME_RESULT_POSTFIX : m_Work.CalcLastResultRoundType().ToString());
            Transform t = m_BgObject.transform.Find(screenNodeName);
            if (t != null)
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Instantiates the staging prefab and lets StagingAsset find its animation nodes; if the asset
    /// paths are invalid, the staging stays empty and every Play call returns 0.
    /// </summary>
    private void CreateStagingAsset()
    {
        if (m_Work.MasterData.IsAssetPathValid)
        {
            Object asset = Singleton<ResourceManager>.I.GetAssetModel(m_Work.MasterData.PerformanceAssetPath).asset;
            GameObject newAsset = Object.Instantiate(asset) as GameObject;
            // The prefix from the master data goes into every animation clip name StagingAsset
            // builds.
            m_StagingAsset.Setup(newAsset, m_Work.MasterData.tournamentVoteAssetPrefix);
            newAsset.transform.parent = m_AnchorCommon.transform;
            newAsset.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Returns true only the first time it runs for a given location and last result round, and
    /// marks that pair as seen at once. For example, location 3 with last result round 2 uses the
    /// key "has_see_vote_tournament_3_2"; once that key exists, the result is false.
    /// </summary>
    private bool CheckToShowStagingView()
    {
        int lastResultRound = m_Work.CalcLastResultRound();
        string key = string.Format("has_see_vote_tournament_{0}_{1}", Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId, lastResultRound);

        if (PlayerPrefs.HasKey(key))
        {
            return false;
        }

        // Saving before the staging plays means that leaving the screen partway still counts as
        // having seen it.
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// Called after the list view has changed the selected match-up in m_Work.
    /// </summary>
    private void OnSelectMatchUpOnMatchUpList()
    {
        // A round type of 0 skips the VS animation and goes straight back to the top view; any
        // other value hides the current view and plays the VS staging, which itself returns to the
        // top view.
        if (m_Work.SelectedMatchUp.roundType != 0)
        {
            if (m_CurrentView != null)
            {
                m_CurrentView.Hide();
            }

            StartVSStaging(m_Work.SelectedMatchUp);
        }
        else
        {
            ChangeView(ViewMode.Top);
        }

        // キャラを更新
        UpdateShowCharacters(m_Work.SelectedMatchUp);
    }
    
    /// <summary>
    /// The index must be 0 or 1, because it selects both the cached character and an entry in the
    /// two-element thanks motion array.
    /// </summary>
    private void OnVoteEnd(int index)
    {
        // 台詞流す
        Singleton<SoundManager>.I.PlayVoice(m_ModelCacheList[index].happyVoicePath, null);
        Singleton<SoundManager>.I.PlaySE("dl_applause");

        // The coroutine is started by its name so that this name-based stop can cancel a thanks
        // motion still running from an earlier vote.
        StopCoroutine("PlayVoteThanksMotion");
        StartCoroutine("PlayVoteThanksMotion", index);
    }

    /// <summary>
    /// Adds the thanks clip to the character's Animation component, plays it for its full length
    /// and then falls back to the idle motion for the same slot. The clip is loaded here
    /// synchronously, which depends on GetAssetbundlePaths having queued the thanks motions when
    /// voting is still open.
    /// </summary>
    private IEnumerator PlayVoteThanksMotion(int index)
    {
        GameObject target = m_ModelCacheList[index].model;
        target.animation.AddClip(Singleton<ResourceManager>.I.Load(CardModel.Param.GetMotionPath(MOTION_PATH_VOTE_THANKS[index])) as AnimationClip, MOTION_PATH_VOTE_THANKS[index]);
        target.animation.Play(MOTION_PATH_VOTE_THANKS[index]);
        yield return new WaitForSeconds(target.animation.GetClip(MOTION_PATH_VOTE_THANKS[index]).length);
        // The model may have been destroyed during the wait if the characters were reloaded or the
        // screen closed; Unity's null comparison catches that.
        if (target != null)
        {
            target.animation.Play(MOTION_PATH_VS_IDLE[index]);
        }
    }


    /// <summary>
    /// Plays the join voice of the character at the given index when a vote is about to be
    /// confirmed.
    /// </summary>
    private void OnVoteConfirm(int index)
    {
        // 台詞流す
        Singleton<SoundManager>.I.PlayVoice(m_ModelCacheList[index].choiceVoicePath, null);
    }

    private void OnButtonBack()
    {
        ChangeView(ViewMode.Top);
    }

    private void OnButtonMatchUpList()
    {
        ChangeView(ViewMode.List);
    }

    private void OnButtonMatchUpListResult()
    {
        ChangeView(ViewMode.ListResult);
    }

    private void OnButtonMatchUpListEnd()
    {
        ChangeView(ViewMode.End);
    }


    /// <summary>
    /// Gets a player object from the character manager and puts it under the common anchor.
    /// </summary>
    private Player CreatePlayer(CardModel.Param card)
    {
        Player player = Singleton<CharacterManager>.I.PopVoteTournamentPlayer(card);
        player.gameObject.transform.parent = m_AnchorCommon.transform;
        // This sets the world position to the origin, not the local position within the anchor.
        player.gameObject.transform.position = Vector3.zero;

        return player;
    }

    /// <summary>
    /// Only releases the character resources; OnDestroy does the rest of the cleanup.
    /// </summary>
    public override void Close()
    {
        UnloadResources();
    }

    /// <summary>
    /// Returns every cached player to the character manager, releases each entry's model and two
    /// voice paths held under this owner, and empties the cache.
    /// </summary>
    private void UnloadResources()
    {
        for (int i = 0; i < m_ModelCacheList.Count; i++)
        {
            if (m_ModelCacheList[i].player != null)
            {
                Singleton<CharacterManager>.I.DePopCharacter(m_ModelCacheList[i].player);
            }
        }

        // The resource manager may already be gone during teardown, so unloading is skipped in
        // that case while the players are still returned.
        if (Singleton<ResourceManager>.IsValid())
        {
            for (int i = 0; i < m_ModelCacheList.Count; i++)
            {
                Singleton<ResourceManager>.I.Unload(m_ModelCacheList[i].path, this);
                Singleton<ResourceManager>.I.Unload(m_ModelCacheList[i].choiceVoicePath, this);
                Singleton<ResourceManager>.I.Unload(m_ModelCacheList[i].happyVoicePath, this);
            }
        }

        // After this the cache is empty, so the next character check always reloads.
        m_ModelCacheList.Clear();
    }

    /// <summary>
    /// Cleans up in order: characters first, then every resource still held by this owner, then the
    /// staging material textures, and finally any running coroutines.
    /// </summary>
    void OnDestroy()
    {
        Close();

        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }

        // The materials are shared, so their textures have to be cleared by hand.
        m_StagingAsset.Unload();

        StopAllCoroutines();
    }

    /// <summary>
    /// Hides the current view, selects the new one, runs its Setup with the current work data and
    /// sets the skip button and fade overlay. Only the Result mode shows the skip button; List,
    /// ListResult and Result show the fade.
    /// </summary>
    private void ChangeView(ViewMode mode)
    {
        if (m_CurrentView != null)
        {
            m_CurrentView.Hide();
        }

        m_CurrentMode = mode;
        // End does not call Setup here, because ShowVoteEnd has already set up the end view before
        // switching to it.
        switch (m_CurrentMode)
        {
            case ViewMode.Top:
                m_CurrentView = m_MatchUpTopView;
                m_MatchUpTopView.Setup(m_Work);

                m_SkipButton.SetActive(false);
                m_FadeObject.SetActive(false);

                break;

            case ViewMode.List:
                m_CurrentView = m_MatchUpListView;
                m_MatchUpListView.Setup(m_Work, false);

                m_SkipButton.SetActive(false);
                m_FadeObject.SetActive(true);
                break;

            case ViewMode.ListResult:
                m_CurrentView = m_MatchUpListView;
                m_MatchUpListView.Setup(m_Work, true);

                m_SkipButton.SetActive(false);
                m_FadeObject.SetActive(true);
                break;

            case ViewMode.Result:
                m_CurrentView = m_MatchUpResultView;
                m_MatchUpResultView.Setup(m_Work, m_Work.CalcLastResultRound());
                m_SkipButton.SetActive(true);
                m_FadeObject.SetActive(true);
                break;

            case ViewMode.End:
                m_CurrentView = m_MatchUpEndView;

                m_SkipButton.SetActive(false);
                m_FadeObject.SetActive(false);
                break;

        }

        // Show runs after Setup, so a view is always filled before it appears.
        m_CurrentView.Show();
    }

    /// <summary>
    /// Turns the match-up's character entries into cards from the selected section, in entry order,
    /// then loads and shows them with the VS idle motions.
    /// </summary>
    private void UpdateShowCharacters(VoteTournamentModel.MatchUpInfo matchUpInfo)
    {
        // 選択した対戦の相手を表示する
        List<CardModel.Param> tmpList = new List<CardModel.Param>(matchUpInfo.matchUpCharaInfoList.Count);
        for (int i = 0; i < matchUpInfo.matchUpCharaInfoList.Count; i++)
        {
            tmpList.Add(m_Work.FindCardModelFromSelectedSection(matchUpInfo.matchUpCharaInfoList[i].no));
        }

        // With two entries this uses the two-element idle motion array; the coroutine indexes the
        // motion array by card position.
        StartCoroutine(UpdateShowCharactersCoroutine(tmpList, MOTION_PATH_VS_IDLE));
    }

    /// <summary>
    /// Loads the given cards only if the cache does not already hold the same cards in the same
    /// slots, then builds the player models in the load callback.
    /// </summary>
    private IEnumerator UpdateShowCharactersCoroutine(List<CardModel.Param> cards, string[] motionArray)
    {
        bool isAlreadyLoaded = true;
        for (int i = 0; i < cards.Count; i++)
        {
            // Every slot must exist, have a live model and hold the same card ID. For example,
            // cached IDs [10, 12] against cards [10, 15] fail at slot 1, so everything is
            // reloaded.
            isAlreadyLoaded &= (i < m_ModelCacheList.Count && m_ModelCacheList[i].model != null && m_ModelCacheList[i].id == cards[i].cardId);
        }

        if (isAlreadyLoaded)
        {
            yield break;
        }

        // 今まで読みこんでいたものをアンロード 
        UnloadResources();

        // 新規に読み込み 
        List<string> pathList = new List<string>(cards.Count);
        // Each card gets three paths: its inn model, its happy voice and its join voice. All three
        // are recorded in the cache so UnloadResources can release exactly these.
        for (int i = 0; i < cards.Count; i++)
        {
            ModelCacheData cache = new ModelCacheData()
            {
                path = CardModel.Param.GetModelPath(cards[i].cId, CardModel.Param.JobStyleScene.Inn),
                happyVoicePath = SoundManager.GetAssetVoicePath(cards[i].cId, SoundManager.VoiceType.Happy),
                choiceVoicePath = SoundManager.GetAssetVoicePath(cards[i].cId, SoundManager.VoiceType.Join),
                id = cards[i].cardId,
            };

            // Cache entries are added before loading, with a null model, so a later check cannot
            // mistake a load in progress for a finished one.
            m_ModelCacheList.Add(cache);

            pathList.Add(cache.path);
            pathList.Add(cache.happyVoicePath);
            pathList.Add(cache.choiceVoicePath);
        }

        // The front collider blocks input while the load is running and is turned off in the
        // callback whether or not the load succeeded.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            pathList,
            this,
            delegate(AssetsModel assets)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                if (assets.error == 0)
                {
                    SetupTopCharacterModel(cards, motionArray);
                }
                else
                {
                    // On failure the whole coroutine runs again; because the new entries still
                    // have null models, the cache check fails and the same paths are unloaded and
                    // requested again, with no retry limit.
                    StartCoroutine(UpdateShowCharactersCoroutine(cards, motionArray));
                }
            },
            true,
            false,
            true
            ));
    }

    /// <summary>
    /// Creates a player for each card in its cache slot, sets the light direction on its materials
    /// and starts motion i from motionArray; motionArray must have at least as many entries as
    /// cards.
    /// </summary>
    private void SetupTopCharacterModel(List<CardModel.Param> cards, string[] motionArray)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            m_ModelCacheList[i].player = CreatePlayer(cards[i]);
            m_ModelCacheList[i].model = m_ModelCacheList[i].player.gameObject;

            // ライトの方向を変更(角度的には130°)
            ChangeCharacterLightDirection(m_ModelCacheList[i].model, new Vector4(0.4f, 0, -1, 0));

            // モーションセット
            string motionPath = CardModel.Param.GetMotionPath(motionArray[i]);
            // A synchronous load, which relies on the motion paths having been requested in
            // GetAssetbundlePaths.
            Object o = Singleton<ResourceManager>.I.Load(motionPath);
            // A missing motion is skipped, leaving that character without an added clip.
            if (o != null)
            {
                m_ModelCacheList[i].model.animation.AddClip((AnimationClip)o, motionArray[i]);
                m_ModelCacheList[i].model.animation.Play(motionArray[i]);
            }
        }
    }

    /// <summary>
    /// Lists every bundle path the screen loads synchronously later, so it has to stay in line with
    /// the motions, staging assets and sounds used elsewhere in this class.
    /// </summary>
    private List<string> GetAssetbundlePaths()
    {
        List<string> pathList = new List<string>();

        // 共通の背景ロード
        if (!string.IsNullOrEmpty(m_Work.MasterData.bgAsset))
        {
            // The background is only requested when the master data names one, the same condition
            // CreateBgModel uses.
            pathList.Add(m_Work.MasterData.bgAsset);
        }

        // モーションパス
        string[] array = m_Work.IsVoteEnd() ? MOTION_PATH_RESULT : MOTION_PATH_VS_IDLE;
        // With voting ended, the three result motions are queued; otherwise the two VS idle
        // motions are.
        for (int i = 0; i < array.Length; i++)
        {
            pathList.Add(CardModel.Param.GetMotionPath(array[i]));
        }

        // The thanks motions are only needed while voting is still possible.
        if (!m_Work.IsVoteEnd())
        {
            for (int i = 0; i < MOTION_PATH_VOTE_THANKS.Length; i++)
            {
                pathList.Add(CardModel.Param.GetMotionPath(MOTION_PATH_VOTE_THANKS[i]));
            }
        }

        // アセット
        if (m_Work.MasterData.IsAssetPathValid)
        {
            // These three paths come as a set and depend on the same validity flag that
            // CreateStagingAsset and ShowVoteTop check.
            pathList.Add(m_Work.MasterData.PerformanceAssetPath);
            pathList.Add(m_Work.MasterData.VSIconPath);
            pathList.Add(m_Work.MasterData.ListAnimationAssetPath);
        }

        // SE
        pathList.Add(AssetModel.Sound.GetAssetPath("dl_applause"));

        // Also queues every sound the staging animation event listener may play.
        for (int i = 0; i < VoteMatchUpAnimationEventListener.UseSoundList.Length; i++)
        {
            pathList.Add(AssetModel.Sound.GetAssetPath(VoteMatchUpAnimationEventListener.UseSoundList[i]));
        }

        return pathList;
    }

    /// <summary>
    /// Writes the direction vector to the _LightDir property of every material on every renderer
    /// under the model. Reading renderer.materials gives per-renderer material instances, so other
    /// models are not changed.
    /// </summary>
    private void ChangeCharacterLightDirection(GameObject model, Vector4 direction)
    {
        Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            foreach (Material mat in renderer.materials)
            {
                // The w component of 0 leaves the vector as a pure direction.
                mat.SetVector("_LightDir", direction);
            }
        }
    }

    /// <summary>
    /// Handles buttons by GameObject name; only "ButtonSkip" is handled.
    /// </summary>
    private void OnButton(GameObject go)
    {
        switch (go.name)
        {
            case "ButtonSkip":
                // If the result view is showing, it is told to end; otherwise the skip flag stops
                // a running specific result staging.
                if (m_MatchUpResultView.gameObject.activeSelf)
                {
                    m_MatchUpResultView.End();
                }
                else
                {
                    OnSkipInResultStaging();
                }
                break;
        }
    }

    /// <summary>
    /// Sends the location ID to the vote endpoint; on success the result goes into m_Work, which
    /// lets OpenImp continue.
    /// </summary>
    private void RequestVoteTopInfo()
    {
        VoteTournamentModel.PostParameter postParam = new VoteTournamentModel.PostParameter()
        {
            lid = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId,
        };

        StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<VoteTournamentModel.PostParameter, VoteTournamentModel>(
            VoteTournamentModel.URL,
            postParam,
            delegate(VoteTournamentModel response)
            {
                // Error 29010 gets only an OK dialog followed by a move to the area scene; every
                // other error offers Yes to resend this same request or No to leave for the area
                // scene.
                if (response.error == 0)
                {
                    m_Work.SetMasterData(response.result);
                }
                else if (response.error == 29010)
                {
                    // 期間外エラーの場合はリトライダイアログは出ない
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR_VOTE_NOT_OPEN),
                        (result) =>
                        {
                            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                        });
                }
                else
                {
                    // リトライダイアログ
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        response.Error,
                        (sel) =>
                        {
                            // A retry calls this method again, so OpenImp keeps waiting until some
                            // response succeeds or the scene changes.
                            if (sel == Dialog.Result.Yes)
                            {
                                // リトライ
                                RequestVoteTopInfo();
                            }
                            else
                            {
                                //強制エリアイン
                                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
                            }
                        });
                }
            }, 
            string.Empty));
    }

    /// <summary>
    /// Hides the result view, the skip button and the VS item, then plays the day staging before
    /// the top view.
    /// </summary>
    public void StartNextDayStaging()
    {
        m_MatchUpResultView.Hide();

        m_SkipButton.SetActive(false);
        m_VSItemRoot.SetActive(false);

        StartCoroutine(StartNextDayStagingCoroutine());
    }

    private IEnumerator StartNextDayStagingCoroutine()
    {
        m_FadeObject.SetActive(true);

        // The round number is taken from the first section's current tournament. The returned clip
        // length sets the wait, and 0 when no day animation exists.
        float delay = m_StagingAsset.PlayDayStaging(m_Work.MasterData.sectionList[0].current.round);
        yield return new WaitForSeconds(delay);

        m_FadeObject.SetActive(false);
        // Hides the staging before ShowVoteTop so the top view starts with no staging objects
        // active.
        m_StagingAsset.SetAllInactive();
        ShowVoteTop();
    }

    /// <summary>
    /// Plays the result staging for the last result round, then either shows the result view or
    /// runs the specific result staging; onEnd is called at the end of either path.
    /// </summary>
    public void StartResultDayStaging(System.Action onEnd)
    {
        StartCoroutine(StartResultDayStagingCorotuine(onEnd));
    }

    private IEnumerator StartResultDayStagingCorotuine(System.Action onEnd)
    {
        m_FadeObject.SetActive(true);

        // The fade stays on here; later steps turn it off, for example ChangeView in the Top or
        // End mode.
        float delay = m_StagingAsset.PlayResultStaging(m_Work.CalcLastResultRound());
        yield return new WaitForSeconds(delay);

        m_StagingAsset.SetAllInactive();

        // A round type of None means the plain result view is enough; any other type plays the
        // per-match-up final staging for every section.
        if (m_Work.CalcLastResultRoundType() == (int)VoteTournamentModel.MatchUpInfo.RoundType.None)
        {
            // The result view calls onEnd when it finishes, and its skip calls the same skip
            // handler used by the staging.
            m_MatchUpResultView.SetDelegates(onEnd, OnSkipInResultStaging);
            ChangeView(ViewMode.Result);
        }
        else
        {
            StartSpecificResultStaging(onEnd);
        }
    }

    /// <summary>
    /// Plays the VS animation for a match-up and then returns to the top view.
    /// </summary>
    public void StartVSStaging(VoteTournamentModel.MatchUpInfo matchUpInfo)
    {        
        StartCoroutine(StartVSStagingCoroutine(matchUpInfo));
    }

    private IEnumerator StartVSStagingCoroutine(VoteTournamentModel.MatchUpInfo matchUpInfo)
    {
        // Both menus are closed during the animation and reopened at the end of the coroutine.
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();

        // Entries 0 and 1 are the left and right characters, so the match-up must have at least
        // two entries.
        CardModel.Param cardL = m_Work.FindCardModelFromSelectedSection(matchUpInfo.matchUpCharaInfoList[0].no);
        CardModel.Param cardR = m_Work.FindCardModelFromSelectedSection(matchUpInfo.matchUpCharaInfoList[1].no);

        m_FadeObject.SetActive(true);

        // Holds 2 paths, or 4 when the match-up has both of its own name textures. Those two
        // format strings get the left and right card IDs as {0} and {1}.
        List<string> paths = new List<string>(4);
        paths.Add(cardL.GetImagePath(CardModel.Param.ImageKind.Bust));
        paths.Add(cardR.GetImagePath(CardModel.Param.ImageKind.Bust));
        // VSの中央のアイコンだけ個別設定の場合は使用
        if (!string.IsNullOrEmpty(matchUpInfo.vsNameTex) && !string.IsNullOrEmpty(matchUpInfo.vsNameMaskTex))
        {
            paths.Add(string.Format(matchUpInfo.vsNameTex, cardL.cardId, cardR.cardId));
            paths.Add(string.Format(matchUpInfo.vsNameMaskTex, cardL.cardId, cardR.cardId));
        }

        // Stays 0 if the load callback does not run, so the wait below is then skipped.
        float delay = 0;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            paths,
            this,
            delegate(AssetsModel assets)
            {
                // Results are looked up by the same path strings that were requested; the name
                // textures are null when only the two bust images were loaded.
                delay = m_StagingAsset.PlayVSStaging(
                    assets.results[paths[0]].asset as Texture,
                    assets.results[paths[1]].asset as Texture,
                    paths.Count > 2 ? assets.results[paths[2]].asset as Texture : null,
                    paths.Count > 3 ? assets.results[paths[3]].asset as Texture : null);
            },
            true,
            false,
            true
            ));

        yield return new WaitForSeconds(delay);

        // The busts and name textures are released under this owner right after the animation,
        // because only the staging uses them.
        Singleton<ResourceManager>.I.Unload(paths, this);

        m_StagingAsset.SetAllInactive();
        // The VS staging always ends on the top view, whatever view was open before.
        ChangeView(ViewMode.Top);
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
    }

    /// <summary>
    /// Plays the per-match-up final staging across all sections and calls onEnd when it finishes or
    /// is skipped.
    /// </summary>
    public void StartSpecificResultStaging(System.Action onEnd)
    {
        StartCoroutine(StartSpecificResultStagingCoroutine(onEnd));
    }

    private IEnumerator StartSpecificResultStagingCoroutine(System.Action onEnd)
    {
        // The skip button stays visible for the whole sequence and is hidden only once the loops
        // end.
        m_SkipButton.SetActive(true);

        // The skip flag is checked in both loop conditions, so a skip ends the sequence after the
        // match-up currently playing.
        for (int sectionIndex = 0; sectionIndex < m_Work.MasterData.sectionList.Count && !m_IsSkippedResultStaging; sectionIndex++)
        {
            // Each section uses its most recent round that has results.
            VoteTournamentModel.TournamentInfo targetTournament = m_Work.FindLatestRoundResult(sectionIndex);

            // The list is sorted on a copy, so the order in the master data stays unchanged.
            List<VoteTournamentModel.MatchUpInfo> tmpMatchUpInfoList = new List<VoteTournamentModel.MatchUpInfo>(targetTournament.matchUpInfoList.Count);
            tmpMatchUpInfoList.AddRange(targetTournament.matchUpInfoList);
            tmpMatchUpInfoList.Sort(new VoteTournamentModel.MatchUpInfoComparer());

            for (int matchupIndex = 0; matchupIndex < tmpMatchUpInfoList.Count && !m_IsSkippedResultStaging; matchupIndex++)
            {
                // 対戦データを作る
                VoteTournamentModel.MatchUpInfo matchUpInfo = tmpMatchUpInfoList[matchupIndex];

                // Hidden while the item is refreshed; the inner coroutine shows it again when its
                // animation starts.
                m_VSItemRoot.SetActive(false);
                // Builds one view entry per character, with card, vote count and win flag, looked
                // up in the section being played, which may differ from the selected section.
                List<UI_VoteMatchUpListItem.ViewData> tmpViewData = new List<UI_VoteMatchUpListItem.ViewData>(matchUpInfo.matchUpCharaInfoList.Count);
                for (int data_i = 0; data_i < matchUpInfo.matchUpCharaInfoList.Count; data_i++)
                {
                    tmpViewData.Add(new UI_VoteMatchUpListItem.ViewData()
                    {
                        card = m_Work.MasterData.sectionList[sectionIndex].FindEntryChracter(matchUpInfo.matchUpCharaInfoList[data_i].no),
                        votes = matchUpInfo.matchUpCharaInfoList[data_i].votes,
                        isWin = matchUpInfo.matchUpCharaInfoList[data_i].IsWin,
                    });
                }

                // 終了待ち
                bool isEnd = false;
                // The item calls back when its refresh animation is done; the loop below waits
                // frame by frame for that flag.
                m_VSItem.RefreshForStaging(tmpViewData, () => { isEnd = true; });
                while (!isEnd)
                {
                    yield return null;
                }

                // 演出開始
                CardModel.Param cardL = m_Work.MasterData.sectionList[sectionIndex].FindEntryChracter(matchUpInfo.matchUpCharaInfoList[0].no);
                CardModel.Param cardR = m_Work.MasterData.sectionList[sectionIndex].FindEntryChracter(matchUpInfo.matchUpCharaInfoList[1].no);
                // Passes the left character's win flag, which chooses the L or R variants of the
                // final animations.
                yield return StartCoroutine(StartSpecificResultStagingCoroutineInternal(cardL, cardR, matchUpInfo.roundType, matchUpInfo.matchUpCharaInfoList[0].IsWin));
            }
        }

        m_SkipButton.SetActive(false);

        // Reached after a skip as well, so the result view or end screen still follows.
        Util.SafeInvoke(onEnd);
    }

    /// <summary>
    /// Loads the two bust images, plays the final staging with them unless a skip happened during
    /// the load, waits for its length or a skip, and always unloads the images and hides the
    /// staging.
    /// </summary>
    private IEnumerator StartSpecificResultStagingCoroutineInternal(CardModel.Param cardL, CardModel.Param cardR, int roundType, bool winLeft)
    {
        List<string> paths = new List<string>(4);
        paths.Add(cardL.GetImagePath(CardModel.Param.ImageKind.Bust));
        paths.Add(cardR.GetImagePath(CardModel.Param.ImageKind.Bust));

        // Stays null if the load callback never runs, and playback is then skipped.
        AssetsModel loadedAssets = null;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            paths,
            this,
            delegate(AssetsModel assets)
            {
                loadedAssets = assets;
            },
            true,
            false,
            true
            ));

        if (!m_IsSkippedResultStaging && loadedAssets != null)
        {
            m_VSItemRoot.SetActive(true);
            // Starts the VS item's result staging with a 2.6 second argument next to the final
            // animation.
            m_VSItem.StartResultStaging(2.6f);

            // The returned length is the longest of the three final clips.
            float delay = m_StagingAsset.PlaySpecificResultStaging(
                loadedAssets.results[paths[0]].asset as Texture,
                loadedAssets.results[paths[1]].asset as Texture,
                roundType,
                winLeft
                );

            // Counts the length down by frame time instead of using WaitForSeconds, so a skip can
            // end the wait on the next frame.
            while (delay > 0 && !m_IsSkippedResultStaging)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
        }

        // The images are released and the staging hidden on every path, including a skip or a
        // failed load.
        Singleton<ResourceManager>.I.Unload(paths, this);
        m_StagingAsset.SetAllInactive();
    }

    /// <summary>
    /// Sets the flag the staging loops check and stops any looping sound effect still playing.
    /// </summary>
    private void OnSkipInResultStaging()
    {
        m_IsSkippedResultStaging = true;
        Singleton<SoundManager>.I.StopSELoop();
    }

    /// <summary>
    /// One displayed character: the pooled player, its GameObject, the three resource paths loaded
    /// for it, and the card ID used to check whether the cache can be reused.
    /// </summary>
    class ModelCacheData
    {
        /// <summary>
        /// Returned to the character manager in UnloadResources.
        /// </summary>
        public Player player;
        public GameObject model;
        public string path;
        public string choiceVoicePath;
        public string happyVoicePath;
        /// <summary>
        /// Card ID compared with incoming cards to decide whether a reload is needed.
        /// </summary>
        public int id;
    }

    /// <summary>
    /// Wraps the instantiated staging prefab: it finds the Day, Result, VS and Final nodes by name,
    /// fills the VS materials with textures, and plays prefixed clips while reporting each clip's
    /// length so callers know how long to wait.
    /// </summary>
    class StagingAsset
    {
        /// <summary>
        /// The clip name is the prefix followed by a fixed part and, for most formats, a number or
        /// side. For example, prefix "vt" with round 3 gives "vt_Day_3", and a left win gives
        /// "vt_Event_L".
        /// </summary>
        const string DAY_STAGING_ANIMATION_FORMAT = "{0}_Day_{1}";
        const string RESULT_STAGING_ANIMATION_FORMAT = "{0}_Result_{1}";
        const string FINAL_STAGING_ANIMATION_FORMAT = "{0}_Final_{1}";
        const string FINAL_STAGING_EFFECT_ANIMATION_FORMAT = "{0}_Event_EF_{1}";
        const string FINAL_STAGING_FBX_ANIMATION_FORMAT = "{0}_Event_{1}";
        const string VS_STAGING_ANIMATION_FORMAT = "{0}_Vs";

        private Animation m_DayAnimation;
        private Animation m_ResultAnimation;
        private Animation m_VSAnimation;
        private Animation m_FinalAnimation;
        private Animation m_FinalEffectAnimation;
        private Animation m_FinalFbxAnimation;
        /// <summary>
        /// These are shared materials taken from the prefab's renderers, so setting a texture
        /// changes every renderer that uses them until Unload clears it.
        /// </summary>
        private Material m_CardLMaterial;
        private Material m_CardRMaterial;
        private Material m_NameMaterial;
        /// <summary>
        /// Set from the master data in Setup; it forms the start of every clip name built here.
        /// </summary>
        private string m_AnimationPrefix = string.Empty;

        /// <summary>
        /// Any missing node leaves its field null; each Play method then returns 0 instead of
        /// playing.
        /// </summary>
        public void Setup(GameObject go, string animationPrefix)
        {
            // The prefix must be set before any Play call, since every clip name starts with it.
            m_AnimationPrefix = animationPrefix;

            // Day
            Transform t = go.transform.Find("Day");
            // Each found node gets an animation event listener, the component whose sound list
            // GetAssetbundlePaths preloads.
            if (t != null)
            {
                m_DayAnimation = t.gameObject.GetComponent<Animation>();
                m_DayAnimation.gameObject.AddComponent<VoteMatchUpAnimationEventListener>();
            }

            // Result
            t = go.transform.Find("Result");
            if (t != null)
            {
                m_ResultAnimation = t.gameObject.GetComponent<Animation>();
                m_ResultAnimation.gameObject.AddComponent<VoteMatchUpAnimationEventListener>();
            }

            // VsStaging
            t = go.transform.Find("VS");
            if (t != null)
            {
                m_VSAnimation = t.gameObject.GetComponent<Animation>();
                m_VSAnimation.gameObject.AddComponent<VoteMatchUpAnimationEventListener>();

                // Materials are matched by the name of the shared material on each mesh under
                // VS_fbx; the true argument also includes inactive children.
                Transform fbx = m_VSAnimation.transform.Find("VS_fbx");
                if (fbx != null)
                {
                    MeshRenderer[] renderers = fbx.gameObject.GetComponentsInChildren<MeshRenderer>(true);
                    foreach (MeshRenderer r in renderers)
                    {
                        switch (r.sharedMaterial.name)
                        {
                            case "vote_Name":
                                m_NameMaterial = r.sharedMaterial;
                                break;
                            case "vote_Card_L":
                                m_CardLMaterial = r.sharedMaterial;
                                break;
                            case "vote_Card_R":
                                m_CardRMaterial = r.sharedMaterial;
                                break;
                        }
                    }
                }
            }


            // Final系(現状2パターン)
            t = go.transform.Find("Final");
            {
                // The EFFECT and Final_fbx children are searched only under the Final node;
                // PlaySpecificResultStaging needs all three to be present.
                if (t != null)
                {
                    m_FinalAnimation = t.gameObject.GetComponent<Animation>();
                    m_FinalAnimation.gameObject.AddComponent<VoteMatchUpAnimationEventListener>();

                    t = m_FinalAnimation.transform.Find("EFFECT");
                    if (t != null)
                    {
                        m_FinalEffectAnimation = t.gameObject.GetComponent<Animation>();
                    }

                    t = m_FinalAnimation.transform.Find("Final_fbx");
                    if (t != null)
                    {
                        m_FinalFbxAnimation = t.gameObject.GetComponent<Animation>();
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates the four top-level staging nodes; the Final children are hidden together
        /// with their parent.
        /// </summary>
        public void SetAllInactive()
        {
            if (m_ResultAnimation != null)
            {
                m_ResultAnimation.gameObject.SetActive(false);
            }

            if (m_DayAnimation != null)
            {
                m_DayAnimation.gameObject.SetActive(false);
            }

            if (m_VSAnimation != null)
            {
                m_VSAnimation.gameObject.SetActive(false);
            }

            if (m_FinalAnimation != null)
            {
                m_FinalAnimation.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides all staging, plays the day clip for the round and returns its length in seconds,
        /// or 0 if there is no Day node.
        /// </summary>
        public float PlayDayStaging(int round)
        {
            SetAllInactive();

            if (m_DayAnimation == null)
            {
                return 0;
            }

            m_DayAnimation.gameObject.SetActive(true);
            // Asking for a clip name the Animation component lacks gives a null clip on the next
            // GetClip, so the prefab must contain a clip for every round used.
            string animationName = string.Format(DAY_STAGING_ANIMATION_FORMAT, m_AnimationPrefix, round);
            m_DayAnimation.Play(animationName);

            return m_DayAnimation.GetClip(animationName).length;
        }

        /// <summary>
        /// Same as the day staging but uses the Result node and clip names such as prefix +
        /// "_Result_" + round.
        /// </summary>
        public float PlayResultStaging(int round)
        {
            SetAllInactive();

            if (m_ResultAnimation == null)
            {
                return 0;
            }

            m_ResultAnimation.gameObject.SetActive(true);
            string animationName = string.Format(RESULT_STAGING_ANIMATION_FORMAT, m_AnimationPrefix, round);
            m_ResultAnimation.Play(animationName);

            return m_ResultAnimation.GetClip(animationName).length;
        }

        /// <summary>
        /// Puts the two bust textures and the optional name texture and its mask on the VS
        /// materials, then plays the single VS clip and returns its length.
        /// </summary>
        public float PlayVSStaging(Texture texL, Texture texR, Texture texName, Texture texNameMask)
        {
            SetAllInactive();

            if (m_VSAnimation == null)
            {
                return 0;
            }

            // マテリアルをはめる
            if (m_NameMaterial != null)
            {
                // The name textures may be null when the match-up has no name images of its own;
                // they are set anyway.
                m_NameMaterial.SetTexture("_MainTex", texName);
                m_NameMaterial.SetTexture("_SubTex", texNameMask);
            }
            if (m_CardLMaterial != null)
            {
                m_CardLMaterial.SetTexture("_MainTex", texL);
            }
            if (m_CardRMaterial != null)
            {
                m_CardRMaterial.SetTexture("_MainTex", texR);
            }

            // The node is activated before Play so the Animation component is enabled when the
            // clip starts.
            m_VSAnimation.gameObject.SetActive(true);
            string animationName = string.Format(VS_STAGING_ANIMATION_FORMAT, m_AnimationPrefix);
            m_VSAnimation.Play(animationName);

            return m_VSAnimation.GetClip(animationName).length;
        }

        /// <summary>
        /// Plays three clips together, one chosen by round type and two chosen by winning side, and
        /// returns the longest length. For example, lengths of 3.0, 4.5 and 2.0 seconds give 4.5.
        /// </summary>
        public float PlaySpecificResultStaging(Texture texL, Texture texR, int roundType, bool winLeft)
        {
            SetAllInactive();

            {
                // All three animations are needed; if any is missing nothing plays and 0 is
                // returned, so the caller waits no time.
                if (m_FinalAnimation == null || m_FinalFbxAnimation == null || m_FinalEffectAnimation == null)
                {
                    return 0;
                }

                if (m_CardLMaterial != null)
                {
                    m_CardLMaterial.SetTexture("_MainTex", texL);
                }

                if (m_CardRMaterial != null)
                {
                    m_CardRMaterial.SetTexture("_MainTex", texR);
                }

                string animationName = string.Format(FINAL_STAGING_ANIMATION_FORMAT, m_AnimationPrefix, roundType);                
                m_FinalAnimation.Play(animationName);

                float length = m_FinalAnimation.GetClip(animationName).length;

                // Fbxもあわせて再生する
                animationName = string.Format(FINAL_STAGING_FBX_ANIMATION_FORMAT, m_AnimationPrefix, winLeft ? "L" : "R");                
                // The child nodes are activated one by one because SetAllInactive only deactivates
                // their parent.
                m_FinalFbxAnimation.gameObject.SetActive(true);
                m_FinalFbxAnimation.Play(animationName);

                // Keeps the largest length so far, so the wait covers whichever clip ends last.
                length = Mathf.Max(length, m_FinalFbxAnimation.GetClip(animationName).length);

                // Effectもあわせて再生する
                animationName = string.Format(FINAL_STAGING_EFFECT_ANIMATION_FORMAT, m_AnimationPrefix, winLeft ? "L" : "R");                
                m_FinalEffectAnimation.gameObject.SetActive(true);
                m_FinalEffectAnimation.Play(animationName);

                length = Mathf.Max(length, m_FinalEffectAnimation.GetClip(animationName).length);

                // The parent Final node is activated after all three Play calls.
                m_FinalAnimation.gameObject.gameObject.SetActive(true);

                return length;
            }
        }

        /// <summary>
        /// Removes the textures set on the shared materials, since those materials outlive this
        /// screen.
        /// </summary>
        public void Unload()
        {
            if (m_NameMaterial != null)
            {
                m_NameMaterial.SetTexture("_MainTex", null);
                m_NameMaterial.SetTexture("_SubTex", null);
            }
            if (m_CardLMaterial != null)
            {
                m_CardLMaterial.SetTexture("_MainTex", null);
            }
            if (m_CardRMaterial != null)
            {
                m_CardRMaterial.SetTexture("_MainTex", null);
            }
        }
    }
}
