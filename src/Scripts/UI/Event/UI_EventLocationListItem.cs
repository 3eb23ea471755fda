/*
 * Drives one entry in the event location list. Open fills the labels, the reward icon and the
 * action point widget from a LocationEventModel.Param, hides the name and date labels, and marks
 * the resources as needing a load. BeginLoadResoureces then starts asynchronous banner and stamp
 * loads through ResourceManager. Their callbacks apply the texture, reveal the date label and lock
 * sprite, and place the stamp under its root. StopLoading and RestartLoading pause and resume
 * those loads through stopped flags, and OnDestroy cancels any pending download and unloads what
 * was loaded. SetQuestStatus sets the badge sprites and the sort keys that the nested comparers
 * read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_EventLocationListItem : MonoBehaviour
{
    [SerializeField]
    public UILabel m_LabelName;
    [SerializeField]
    public UILabel m_LabelDate;
    [SerializeField]
    public UITexture m_TextureHeader;

    [SerializeField]
    private BoxCollider m_BoxcolliderButton;
    [SerializeField]
    private UISprite m_SpriteNewBG;
    [SerializeField]
    private UISpriteAnimation m_SpriteNewShine;
    [SerializeField]
    private UISprite m_SpriteCleared;
    [SerializeField]
    private UISprite m_SpriteClearedQuestion;
    [SerializeField]
    private UISprite m_SpriteComplete;
    [SerializeField]
    private UISprite m_SpriteLock;
    [SerializeField]
    private UILabel m_LabelLock;
    [SerializeField]
    private GameObject m_stampRoot;
    [SerializeField]
    private GameObject m_RewardRoot;

    /// <summary>
    /// The location shown by this item. It is null until Open runs, and StopLoading, CancelLoading,
    /// UnloadBanner and IsNeedStamp each return early while it is null.
    /// </summary>
    private LocationEventModel.Param m_EventLocation;
    /// <summary>
    /// Called by OnButton with the shown location. When Open receives null, it disables the
    /// collider so taps do nothing.
    /// </summary>
    private Action<LocationEventModel.Param> m_OnButton;

    /// <summary>
    /// A non-null handle means that load is still running. The load callback sets it back to null
    /// when the load finishes, and StopLoading clears it when it aborts the load.
    /// </summary>
    private IEnumerator m_LoadBannerImageRoutine = null;
    private IEnumerator m_LoadStampPrefabRoutine = null;
    /// <summary>
    /// Set by StopLoading when it aborts a load, so RestartLoading knows which load to begin again.
    /// RestartLoading clears the flag afterwards.
    /// </summary>
    private bool m_IsLoadBannerImageStopped = false;
    private bool m_IsLoadStampPrefabStopped = false;
    /// <summary>
    /// The stamp instance. A successful stamp load replaces it, and OnDestroy destroys it.
    /// </summary>
    private GameObject m_Stamp;
    private UI_PresentIcon m_RewardIcon;
    private UILabel m_RewardCount;

    public LocationEventModel.Param EventLocation { get { return m_EventLocation; } }

    /// <summary>
    /// True from Open until BeginLoadResoureces consumes it. The first call after Open starts both
    /// loads, and later calls only resume loads that were stopped.
    /// </summary>
    public bool IsNeedLoadResourceBegin { get; private set; }
    /// <summary>
    /// Sort keys read by the nested comparers, where smaller values sort first. Open sets RestTime
    /// and Popular, SetQuestStatus sets StatusOrder, and UpdateQuestStatus sets LastPlayed.
    /// </summary>
    public int RecommendOrder { get; set; }
    public int StatusOrder { get; set; }
    public int RestTime { get; set; }
    public int LastPlayed { get; set; }
    public int Popular { get; set; }
    public string GroupName { get; set; }
    public string SubGroupName { get; set; }

    /// <summary>
    /// Instantiates the list item prefab from Resources and attaches it under parent with
    /// SetParentAndReset. It returns the GameObject, not this component.
    /// </summary>
    public static GameObject CreatePrefab(Transform parent)
    {
        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_EventLocationListItem")) as GameObject;
        obj.transform.SetParentAndReset(parent);
        return obj;
    }

    /// <summary>
    /// Must run before any load or status method, because those methods read m_EventLocation.
    /// </summary>
    public void Open(LocationEventModel.Param eventLocation, Action<LocationEventModel.Param> onButton)
    {
        m_EventLocation = eventLocation;
        m_OnButton = onButton;


        if (m_OnButton == null)
            m_BoxcolliderButton.enabled = false;

        m_LabelName.text = m_EventLocation.name;
        m_LabelDate.text = m_EventLocation.limitTimeInfo;

        // The labels stay hidden while the banner loads. The banner callback turns only the date
        // label back on.
        m_LabelName.gameObject.SetActive(false);
        m_LabelDate.gameObject.SetActive(false);
        m_TextureHeader.gameObject.SetActive(true);

        // Lets the next BeginLoadResoureces call start both loads.
        IsNeedLoadResourceBegin = true;

        this.RestTime = eventLocation.restTime;
        this.Popular = eventLocation.rankPriority;

        // Normal falls into SetQuestStatus's default branch. That branch hides every badge and
        // resets StatusOrder to 0 until UpdateQuestStatus supplies the real status.
        this.SetQuestStatus(QuestModel.Param.Status.Normal, false);

        if (m_LabelLock != null)
        {
            m_LabelLock.text = m_EventLocation.lockText;
        }
        if (m_SpriteLock != null)
        {
            m_SpriteLock.gameObject.SetActive(false);
        }

        var dungeonReward = eventLocation.dungeonReward;
        // The reward is shown only when num > 0. The count label reads "x3" when num is 3 and is
        // hidden when num is 1.
        if (dungeonReward.num > 0)
        {
            m_RewardRoot.SetActive(true);
            m_RewardCount = m_RewardRoot.GetComponentInChildren<UILabel>();
            int num = dungeonReward.num;
            if (num > 1)
            {
                m_RewardCount.text = "x" + num;
            }
            else
            {
                m_RewardCount.gameObject.SetActive(false);
            }
            m_RewardIcon = UI_Util.CreateUI<UI_PresentIcon>(m_RewardRoot.transform);
            m_RewardIcon.SetPresent(dungeonReward);
            // Locked events dim the icon to 0.7 grey, the same tint the banner callback gives the
            // header.
            if (m_EventLocation.IsLockedEvent)
            {
                m_RewardIcon.SetIconColor(new Color(0.7f, 0.7f, 0.7f));
            }
            else
            {
                m_RewardIcon.SetIconColor(Color.white);
            }
        }

        var apInfo = eventLocation.userActionPointInfo;
        // The action point widget is created only when the location carries action point info. It
        // is placed under the header texture at a fixed local offset.
        if (apInfo != null)
        {
            var resource = Resources.Load("UI/Prefabs/Area/WeaponEnhance/UI_LocationActionPoint") as GameObject;
            var actionPointObj = (GameObject)Instantiate(resource);
            actionPointObj.transform.parent = m_TextureHeader.transform;
            actionPointObj.transform.localPosition = new Vector3(172.0f, 7.0f, 0.0f);
            actionPointObj.transform.localScale = Vector3.one;
            UI_LocationActionPoint actionPoint = actionPointObj.GetComponent<UI_LocationActionPoint>();
            actionPoint.SetupActionPoint(apInfo);
        }
    }

    /// <summary>
    /// Entry point for loading. The first call after Open clears the flag and starts both loads.
    /// Any later call only restarts the loads that StopLoading aborted.
    /// </summary>
    public virtual void BeginLoadResoureces()
    {
        // ロードが必要なリソースが無い場合はロード処理を無視する
        if (!IsNeedLoadResourceBegin)
        {
            this.RestartLoading(); // ロード処理を無視した時は、リスタートで落とされたロード処理を再ロードする
            return;
        }
        IsNeedLoadResourceBegin = false;

        // バナー画像
        this.BeginLoadBannerImage();

        // スタンプ
        this.BeginLoadStampPrefab();
    }

    /// <summary>
    /// Requests the one banner path. The callback runs when ResourceManager finishes, possibly
    /// after this item has been destroyed.
    /// </summary>
    public void BeginLoadBannerImage()
    {
        var url = m_EventLocation.GetBannerImgPath();
        var downloadList = new List<string>();
        downloadList.Add(url);

        m_LoadBannerImageRoutine = ResourceManager.I.LoadAsync(downloadList, this, (assets) =>
        {
            // ロード後コルーチンは依然としてメモリにあるので、nullにする
            m_LoadBannerImageRoutine = null;

            // The null check uses Unity's equality, so a destroyed header texture is skipped. A
            // path missing from the results leaves the texture unset.
            if (m_TextureHeader != null && assets.results.ContainsKey(url))
            {
                var model = assets.results[url];
                m_TextureHeader.mainTexture = model.asset as Texture2D;
                m_TextureHeader.gameObject.SetActive(true);
                m_TextureHeader.color = m_EventLocation.IsLockedEvent ? new Color(0.7f, 0.7f, 0.7f) : Color.white;
            }
            // The date label and the lock sprite are revealed even when the banner was not in the
            // results.
            if (m_LabelDate != null)
            {
                m_LabelDate.gameObject.SetActive(true);
            }
            if (m_SpriteLock != null)
            {
                m_SpriteLock.gameObject.SetActive(m_EventLocation.IsLockedEvent);
            }
        });

        // The coroutine runs on ResourceManager, not on this item. For that reason StopLoading and
        // CancelLoading also stop it through ResourceManager.
        ResourceManager.I.StartCoroutine(m_LoadBannerImageRoutine);
    }

    public void BeginLoadStampPrefab()
    {
        // Returns when no stamp asset is set, which leaves m_LoadStampPrefabRoutine null.
        if (!IsNeedStamp())
        {
            return;
        }

        var url = m_EventLocation.GetStampPath();
        var downloadList = new List<string>();
        downloadList.Add(url);

        m_LoadStampPrefabRoutine = ResourceManager.I.LoadAsync(downloadList, this, (assets) =>
        {
            // ロード後コルーチンは依然としてメモリにあるので、nullにする
            m_LoadStampPrefabRoutine = null;

            // Each missing piece (the path, the result or its asset) ends the callback quietly
            // without creating a stamp.
            if (!assets.results.ContainsKey(url))
            {
                return;
            }

            var result = assets.results[url];
            if (result == null)
            {
                return;
            }

            var prefab = result.asset;
            if (prefab == null)
            {
                return;
            }

            // Unity's overloaded equality makes this true once the item has been destroyed. That
            // keeps a late callback from creating a stamp with no owner.
            if (this == null || this.gameObject == null)
            {
                return;
            }

            // Removes any earlier stamp so that a repeated load, for example after RestartLoading,
            // does not stack two instances.
            if (m_Stamp != null)
            {
                Destroy(m_Stamp);
                m_Stamp = null;
            }

            // インスタンス生成
            m_Stamp = Instantiate(prefab) as GameObject;
            // Passing false keeps the prefab's local transform values, and the position is then
            // zeroed at the stamp root.
            m_Stamp.transform.SetParent(m_stampRoot.transform, false);
            m_Stamp.transform.localPosition = Vector3.zero;
        });

        ResourceManager.I.StartCoroutine(m_LoadStampPrefabRoutine);
    }

    public bool IsLoadingBannerImage()
    {
        return m_LoadBannerImageRoutine != null;
    }

    public bool IsNeedStamp()
    {
        return m_EventLocation != null && !string.IsNullOrEmpty(m_EventLocation.stampAsset);
    }

    /// <summary>
    /// Aborts only a load whose download hash differs from ResourceManager.CurrentDownloadHash. A
    /// download that is currently running for this item is left to finish. Each aborted load is
    /// flagged for RestartLoading.
    /// </summary>
    public void StopLoading()
    {
        if (m_EventLocation == null)
        {
            return;
        }

        // バナー画像
        if (IsLoadingBannerImage())
        {
            // 現在実行中のダウンロードハッシュと、ダウンロードハッシュが異なれば、ダウンロード処理をブレイク
            var loadHash = ResourceManager.CalculateDownloadHash(m_EventLocation.GetBannerImgPath());
            if (loadHash != ResourceManager.I.CurrentDownloadHash)
            {
                ResourceManager.I.StopCoroutine(m_LoadBannerImageRoutine);
                m_LoadBannerImageRoutine = null;
                m_IsLoadBannerImageStopped = true;
            }
        }

        // スタンプ
        if (m_LoadStampPrefabRoutine != null && !string.IsNullOrEmpty(m_EventLocation.stampAsset))
        {
            // 現在実行中のダウンロードハッシュと、ダウンロードハッシュが異なれば、ダウンロード処理をブレイク
            var loadHash = ResourceManager.CalculateDownloadHash(m_EventLocation.GetStampPath());
            if (loadHash != ResourceManager.I.CurrentDownloadHash)
            {
                ResourceManager.I.StopCoroutine(m_LoadStampPrefabRoutine);
                m_LoadStampPrefabRoutine = null;
                m_IsLoadStampPrefabStopped = true;
            }
        }
    }

    /// <summary>
    /// Begins again each load that StopLoading flagged, then clears its flag. When no flag is set,
    /// it does nothing.
    /// </summary>
    public void RestartLoading()
    {
        if (m_IsLoadBannerImageStopped)
        {
            BeginLoadBannerImage();
            m_IsLoadBannerImageStopped = false;
        }

        if (m_IsLoadStampPrefabStopped)
        {
            BeginLoadStampPrefab();
            m_IsLoadStampPrefabStopped = false;
        }
    }

    /// <summary>
    /// Unlike StopLoading, this stops the coroutines without checking hashes. While ResourceManager
    /// is executing, it also cancels the download itself by hash. IsValid guards against the
    /// manager already being gone during shutdown.
    /// </summary>
    private void CancelLoading()
    {
        if (m_EventLocation == null)
        {
            return;
        }

        if (m_LoadBannerImageRoutine != null)
        {
            if (ResourceManager.IsValid())
                ResourceManager.I.StopCoroutine(m_LoadBannerImageRoutine);

            // イベント遷移時にロード中だったらダウンロードもキャンセル処理を行う
            if (ResourceManager.IsValid() && ResourceManager.I.m_IsExec)
            {
                var loadHash = ResourceManager.CalculateDownloadHash(m_EventLocation.GetBannerImgPath());
                ResourceManager.I.CancelExec(loadHash);
            }
        }

        if (m_LoadStampPrefabRoutine != null)
        {
            if (ResourceManager.IsValid())
                ResourceManager.I.StopCoroutine(m_LoadStampPrefabRoutine);

            // イベント遷移時にロード中だったらダウンロードもキャンセル処理を行う
            if (ResourceManager.IsValid() &&
                ResourceManager.I.m_IsExec &&
                !string.IsNullOrEmpty(m_EventLocation.stampAsset))
            {
                var loadHash = ResourceManager.CalculateDownloadHash(m_EventLocation.GetStampPath());
                ResourceManager.I.CancelExec(loadHash);
            }
        }
    }

    /// <summary>
    /// eventNum is the LastPlayed value given to locations that have no saved record.
    /// </summary>
    public virtual void UpdateQuestStatus(int eventNum)
    {
        var questStatus = QuestModel.Param.Status.Normal;
        bool submissionComplete = false;

        // AREAイベントの場合
        if (m_EventLocation.areaId > 0)
        {
            questStatus = m_EventLocation.GetAreaLocationStatus();
        }
        // その他のイベントの場合
        else
        {
            // ロケーションに紐付くクエストを全取得
            var questList = GlobalDataManager.I.m_CurrentEvent.GetAllDifficultyQuestList(m_EventLocation.locationId);
            questStatus = m_EventLocation.GetStatus();
            // True when every quest has its submission complete. An empty list also gives true,
            // because 0 == 0.
            submissionComplete = questList.FindAll(q => q.IsSubMissionComplete).Count == questList.Count;
        }

        // クエスト状態を設定
        this.SetQuestStatus(questStatus, submissionComplete);

        // 最終閲覧ロケーションのニューマークを表示
        var index = GlobalDataManager.I.m_CommonSaveData.IndexOfEventLocationIdRecord(m_EventLocation.locationId);
        // A location with no record gets eventNum. For example, with eventNum 10 and records at
        // indices 0 and 1, ascending LastPlayed places unrecorded locations after recorded ones.
        if (0 > index)
        {
            this.LastPlayed = eventNum;

        }
        else
        {
            this.LastPlayed = index;
        }
    }

    /// <summary>
    /// Sets badge visibility for the given status. Only ClearedComplete sets StatusOrder to 1;
    /// every other status leaves it at 0. ComparerRestTime sorts by ascending StatusOrder first.
    /// </summary>
    public void SetQuestStatus(QuestModel.Param.Status questStatus, bool subMissionComplete)
    {
        // ステータス優先度順序をリセット
        StatusOrder = 0;
        switch (questStatus)
        {
            // The New branch leaves the new-mark sprites to SetupNewIcon, which shows them and
            // starts their animation.
            case QuestModel.Param.Status.New:
                {
                    m_SpriteCleared.gameObject.SetActive(false);
                    m_SpriteClearedQuestion.gameObject.SetActive(false);
                    m_SpriteComplete.gameObject.SetActive(false);

                    this.SetupNewIcon();
                    break;
                }
            // A partial clear shows only the question-mark badge.
            case QuestModel.Param.Status.ClearedHalfway:
                {
                    m_SpriteNewBG.gameObject.SetActive(false);
                    m_SpriteNewShine.gameObject.SetActive(false);
                    m_SpriteCleared.gameObject.SetActive(false);
                    m_SpriteClearedQuestion.gameObject.SetActive(true);
                    m_SpriteComplete.gameObject.SetActive(false);
                    break;
                }
            case QuestModel.Param.Status.ClearedComplete:
                {
                    m_SpriteNewBG.gameObject.SetActive(false);
                    m_SpriteNewShine.gameObject.SetActive(false);
                    m_SpriteClearedQuestion.gameObject.SetActive(false);

                    // When every submission is complete, the complete badge replaces the cleared
                    // badge.
                    if (subMissionComplete)
                    {
                        m_SpriteCleared.gameObject.SetActive(false);
                        m_SpriteComplete.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_SpriteCleared.gameObject.SetActive(true);
                        m_SpriteComplete.gameObject.SetActive(false);
                    }

                    // ステータス優先度順序を設定：クリア済みは上位
                    StatusOrder = 1;
                    break;
                }
            default:
                {
                    m_SpriteNewBG.gameObject.SetActive(false);
                    m_SpriteNewShine.gameObject.SetActive(false);
                    m_SpriteCleared.gameObject.SetActive(false);
                    m_SpriteClearedQuestion.gameObject.SetActive(false);
                    m_SpriteComplete.gameObject.SetActive(false);
                    break;
                }
        }
    }

    /// <summary>
    /// Shows the new-mark sprites and starts their looping animation.
    /// </summary>
    public void SetupNewIcon()
    {
        m_SpriteNewBG.gameObject.SetActive(true);
        m_SpriteNewShine.gameObject.SetActive(true);
        NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
    }

    /// <summary>
    /// Builds a loop. The mark snaps to (1.25, 0.5), then springs elastically to full size over
    /// 0.75 s. Next the sprite animation restarts, and after a 1.75 s delay the mark snaps back to
    /// the start scale in 0.01 s. That final tween's oncomplete calls NewAnimation again, so the
    /// cycle repeats.
    /// </summary>
    public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
    {
        // Stopping the named tween first keeps repeated calls from running two loops on the same
        // object.
        iTween.StopByName(obj, "NewAnimation");
        var startScale = new Vector3(1.25f, 0.5f, 1.0f);
        Action act = () =>
        {
            spriteAnimation.Reset();
            Action oncomplete = () =>
            {
                NewAnimation(obj, spriteAnimation);
            };
            iTween.ScaleTo(obj, iTween.Hash(
                "name", "NewAnimation",
                "scale", startScale,
                "islocal", true,
                "time", 0.01f,
                "delay", 1.75f,
                "oncomplete", oncomplete
                ));
        };

        obj.transform.localScale = startScale;
        iTween.ScaleTo(obj, iTween.Hash(
            "name", "NewAnimation",
            "scale", Vector3.one,
            "islocal", true,
            "time", 0.75f,
            "easetype", iTween.EaseType.easeOutElastic,
            "oncomplete", act
            ));
    }

    /// <summary>
    /// Forwards a press to the callback given to Open, passing the shown location. Nothing happens
    /// when no callback was given.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name as string)
        {
            default:
                break;
        }

        if (m_OnButton != null)
        {
            m_OnButton(m_EventLocation);
        }
    }

    /// <summary>
    /// Loads are cancelled before unloading, so no callback arrives after the resources are
    /// released. Destroy is deferred to the end of the frame, so m_Stamp still compares non-null in
    /// UnloadStamp, and the stamp asset is unloaded.
    /// </summary>
    private void OnDestroy()
    {
        this.CancelLoading();
        this.UnloadBanner();

        if (m_Stamp != null)
        {
            Destroy(m_Stamp);
        }
        this.UnloadStamp();
    }

    private void UnloadBanner()
    {
        // 何らかの理由でUnityが早期終了の場合、ISingletonはUnityからの参照が既に切れているため、nullになっている
        // その場合処理をスキップする
        if (m_TextureHeader == null || !ResourceManager.IsValid() || m_EventLocation == null)
            return;

        // Drops the texture reference before ResourceManager releases the banner asset.
        m_TextureHeader.mainTexture = null;
        ResourceManager.I.Unload(m_EventLocation.GetBannerImgPath(), this);
    }

    /// <summary>
    /// Unloads only when a stamp was created, so a skipped or failed stamp load releases nothing.
    /// </summary>
    private void UnloadStamp()
    {
        if (m_Stamp == null || !ResourceManager.IsValid() || m_EventLocation == null)
            return;

        ResourceManager.I.Unload(m_EventLocation.GetStampPath(), this);
        m_Stamp = null;
    }


    /// <summary>
    /// These queries read sprite visibility, so they reflect the last SetQuestStatus call.
    /// </summary>
    public int GetTextureHeight() { return this.m_TextureHeader.height; }
    public virtual float GetHeightOffset() { return 0.0f; }
    public bool IsQuestComplete() { return this.m_SpriteComplete.gameObject.activeSelf; }
    public bool IsQuestCleared() { return this.m_SpriteCleared.gameObject.activeSelf; }
    public bool IsQuestNew() { return this.m_SpriteNewBG.gameObject.activeSelf; }


    /// <summary>
    /// Any unlisted sort type falls back to the recommend order.
    /// </summary>
    public static IComparer<UI_EventLocationListItem> CreateComparer(ConfigModel.Param.SortTypeEvent type)
    {
        switch (type)
        {
            case ConfigModel.Param.SortTypeEvent.Recommend: return new ComparerRecommend();
            case ConfigModel.Param.SortTypeEvent.LastPlayed: return new ComparerLastPlayed();
            case ConfigModel.Param.SortTypeEvent.RestTime: return new ComparerRestTime();
            case ConfigModel.Param.SortTypeEvent.Popular: return new ComparerPopular();
            default: return new ComparerRecommend();
        }
    }

    // 比較スーパークラス
    public class ComparerBase : IComparer<UI_EventLocationListItem>
    {
        public ComparerBase() { }

        /// <summary>
        /// Compares up to three keys in turn, and the first non-zero result decides. The base keys
        /// return 0, so any level a subclass leaves alone counts as a tie.
        /// </summary>
        public int Compare(UI_EventLocationListItem x, UI_EventLocationListItem y)
        {
            int compare1 = this.CompareFirst(x, y);
            if (compare1 != 0) return compare1; // 0以外だったらそのまま戻り値にして終了

            int compare2 = this.CompareSecond(x, y);
            if (compare2 != 0) return compare2; // 0以外だったらそのまま戻り値にして終了

            return this.CompareThird(x, y);
        }

        /// <summary>
        /// Ascending RecommendOrder by subtraction. For example, 3 against 5 gives -2, so x sorts
        /// first.
        /// </summary>
        protected int CompareDefault(UI_EventLocationListItem x, UI_EventLocationListItem y)
        {
            return x.RecommendOrder - y.RecommendOrder;
        }

        protected virtual int CompareFirst(UI_EventLocationListItem x, UI_EventLocationListItem y) { return 0; }
        protected virtual int CompareSecond(UI_EventLocationListItem x, UI_EventLocationListItem y) { return 0; }
        protected virtual int CompareThird(UI_EventLocationListItem x, UI_EventLocationListItem y) { return 0; }
    }

    // その比較クラス
    public class ComparerRecommend : ComparerBase
    {
        public ComparerRecommend() : base() { }

        protected override int CompareFirst(UI_EventLocationListItem x, UI_EventLocationListItem y) { return this.CompareDefault(x, y); }
    }

    public class ComparerRestTime : ComparerBase
    {
        public ComparerRestTime() : base() { }

        /// <summary>
        /// Orders by StatusOrder, then RestTime, then RecommendOrder, all ascending. For example,
        /// two uncleared items with RestTime 100 and 50 put the 50 first.
        /// </summary>
        protected override int CompareFirst(UI_EventLocationListItem x, UI_EventLocationListItem y) { return x.StatusOrder - y.StatusOrder; }
        protected override int CompareSecond(UI_EventLocationListItem x, UI_EventLocationListItem y) { return x.RestTime - y.RestTime; }
        protected override int CompareThird(UI_EventLocationListItem x, UI_EventLocationListItem y) { return this.CompareDefault(x, y); }
    }

    public class ComparerLastPlayed : ComparerBase
    {
        public ComparerLastPlayed() : base() { }

        /// <summary>
        /// A smaller saved record index sorts first, with ties broken by RecommendOrder.
        /// </summary>
        protected override int CompareFirst(UI_EventLocationListItem x, UI_EventLocationListItem y) { return x.LastPlayed - y.LastPlayed; }
        protected override int CompareSecond(UI_EventLocationListItem x, UI_EventLocationListItem y) { return this.CompareDefault(x, y); }
    }

    public class ComparerPopular : ComparerBase
    {
        public ComparerPopular() : base() { }

        /// <summary>
        /// Ascending Popular, which Open copies from rankPriority, with ties broken by
        /// RecommendOrder.
        /// </summary>
        protected override int CompareFirst(UI_EventLocationListItem x, UI_EventLocationListItem y) { return x.Popular - y.Popular; }
        protected override int CompareSecond(UI_EventLocationListItem x, UI_EventLocationListItem y) { return this.CompareDefault(x, y); }
    }
}
