/*
 * Runs the shared overlay UI that other code reaches through UIManager's CommonUI: common dialogs,
 * talk screens, a sliding one-line banner, a fade texture, an input-blocking frontal collider, a
 * loading hint window, and the download, connecting and waiting indicators. Awake instantiates
 * each dialog prefab from Resources and parents it under an entry of m_ObjectLayer, and Open then
 * resets every element to hidden. Update ticks four nested indicator objects each frame, plus the
 * hint countdown. Each indicator eases a 0..1 show level toward visible or hidden from
 * NetworkManager, TimeManager and this object's own fade and collider state. The hint window picks
 * a tips group from GlobalDataManager, batch-loads its images in a coroutine, then cycles tips on
 * a delay or on a tap. The main dialog and one tracked extra dialog queue behind each other
 * through their m_CompleteHandle delegates so they are not shown at the same time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/*==========================================================================*/
/*! @file
    @brief
        UI_Common クラス
==========================================================================*/
public class UI_Common : UIController
{
    //##########################################################################
    //!< @name	インスペクターパラメータ
    //@{
    [SerializeField] public List<GameObject> m_ObjectLayer;
    //@}

    [SerializeField]
    private GameObject m_Fade;
    /// <summary>
    /// Fade overlay texture. WaitingInfo treats its colour alpha at 1 or above as a loading state,
    /// so a fully faded screen brings up the waiting animation unless the main dialog is open.
    /// </summary>
    [SerializeField]
    private UITexture m_FadeTexture;
    /// <summary>
    /// Exposed read-only through CrossFadeTexture so other code can drive it; nothing in this class
    /// changes it.
    /// </summary>
    [SerializeField]
    private UITexture m_CrossFadeTexture;
    [SerializeField]
    private Collider m_FadeCollider;
    /// <summary>
    /// Resources path that SetDefaultLoadingAnimation loads. That method skips the load when the
    /// current sprite's name already contains "loading 01", the last segment of this path, so
    /// renaming the asset means changing both places.
    /// </summary>
    private const string DefaultLoadingSpriteAnimationPath = "OutGame/Loading/loading 01";

    /// <summary>
    /// When true, WaitingInfo keeps easing the waiting animation in, whatever the fade, collider
    /// and network state. Awake resets it to false.
    /// </summary>
    public bool IsShowWaiting = false;

    /// <summary>
    /// Nested helpers serialized from the inspector. Update ticks all four every frame and Awake
    /// calls Clear on this one, so each must be assigned or those calls throw.
    /// </summary>
    [SerializeField]
    private DownloadingInfo m_DownloadingInfo = null;
    [SerializeField]
    private ConnectingInfo m_ConnectingInfo = null;
    [SerializeField]
    private LoadingInfo m_LoadingInfo = null;
    [SerializeField]
    private WaitingInfo m_WaitingInfo = null;
    
    /// <summary>
    /// Dialog instances created in Awake and owned by this object. The properties below return
    /// these same references for callers to drive directly.
    /// </summary>
    private UI_Dialog m_Dialog = null;
    private UI_DialogEvent m_DialogEvent = null;
    private UI_ContinueDialog m_ContinueDialog = null;
    private UI_LineDialog m_WaitForContinueDialog = null;
    private UI_CoopContinueDialog m_CoopContinueDialog = null;
    private UI_CoopRetireDialog m_CoopRetireDialog = null;
    private UI_CoopStatus m_CoopStatusDialog = null;
    private UI_SaveDialog m_SaveDialog = null;
    private UI_ItemsDialog m_ItemsDialog = null;
    public UITexture FadeTexture { get { return m_FadeTexture; } }
    public UITexture CrossFadeTexture { get { return m_CrossFadeTexture; } }
    public Collider FadeCollider { get { return m_FadeCollider; } }

    /// <summary>
    /// Raises the DownloadingInfo flag that the Pop, WailProgress or PopOut state reads on its next
    /// Update. That state then starts one extra iTween value tween, even if a tween is already
    /// marked running, and clears the flag.
    /// </summary>
    public void downloadingInfoStopFlagSetTrue()
    {
        m_DownloadingInfo.setDownloadingInfoFlag(true);
    }
    /*==========================================================================*/
    /*! @name UI_Dialog
    */
    /*==========================================================================*/
    public UI_Dialog CurrentDialog { get { return m_Dialog; } }
	public UI_DialogEvent CurrentDialogEvent{ get{ return m_DialogEvent; } }
    public UI_ContinueDialog ContinueDialog { get { return m_ContinueDialog; } }
    /// <summary>
    /// Backed by the UI_LineDialog built in Awake; OpenWaitForContinueDialog and
    /// OpenNoContinueDialog both reuse this one instance with different messages.
    /// </summary>
    public UI_LineDialog WaitForContinueDialog { get { return m_WaitForContinueDialog; } }
    public UI_CoopContinueDialog CoopContinueDialog { get { return m_CoopContinueDialog; } }
    public UI_CoopRetireDialog CoopRetireDialog { get { return m_CoopRetireDialog; } }
    public UI_CoopStatus CoopStatusDialog { get { return m_CoopStatusDialog; } }
    public UI_SaveDialog DeckSaveDialog { get { return m_SaveDialog; } }
    public UI_ItemsDialog ItemsDialog { get { return m_ItemsDialog; } }

    /*==========================================================================*/
    /*! @name UI_Talk
    */
    /*==========================================================================*/
    [SerializeField]
    private GameObject m_VoiceIcon = null;
    /// <summary>
    /// Tolerates an unassigned icon: when m_VoiceIcon is null the getter reports false and the
    /// setter does nothing.
    /// </summary>
    public bool VoiceIcon
    {
        get { return (m_VoiceIcon != null) ? m_VoiceIcon.activeSelf : false; }
        set { if (m_VoiceIcon != null) { m_VoiceIcon.gameObject.SetActive(value); } }
    }

    /*==========================================================================*/
    /*! @name UI_LineDialog
    */
    /*==========================================================================*/
    [SerializeField]
    private GameObject m_LineDialog = null;
    /// <summary>
    /// Label whose text OpenLineDialog replaces before sliding m_LineDialog in.
    /// </summary>
    [SerializeField]
    private UILabel m_LineDialogText = null;

    /*==========================================================================*/
    /*! @name フロントコライダー
    */
    /*==========================================================================*/
    [SerializeField]
    private Collider m_FrontalCollider = null;
    /// <summary>
    /// Toggles the collider's GameObject. The getter reads activeInHierarchy, so it reports false
    /// while any parent is inactive, even right after setting true. WaitingInfo shows the loading
    /// animation while this reads true and no main dialog is open.
    /// </summary>
    public bool FrontalCollider
    {
        get { return m_FrontalCollider.gameObject.activeInHierarchy; }
        set { m_FrontalCollider.gameObject.SetActive(value); }
    }
    [SerializeField]
    private UISprite m_SpriteFrontalCollider = null;
    /// <summary>
    /// Only enables or disables the sprite renderer; the collider's GameObject keeps whatever
    /// active state it had.
    /// </summary>
    public bool FrontalColliderSpriteVisible
    {
        get { return m_SpriteFrontalCollider.enabled; }
        set { m_SpriteFrontalCollider.enabled = value; }
    }
    /// <summary>
    /// Parent transform of the frontal collider, for callers that need to place objects next to it
    /// in the same hierarchy.
    /// </summary>
    public Transform FrontalColliderParent { get { return m_FrontalCollider.transform.parent; } }
    /// <summary>
    /// Sets the two flags opposite each other. enable=true activates the collider but hides its
    /// sprite, giving an invisible input blocker. enable=false deactivates the collider and turns
    /// the sprite back on for the next time the collider is shown.
    /// </summary>
    public void SetFrontalColliderInvisibleEnable(bool enable)
    {
        FrontalCollider = enable;
        FrontalColliderSpriteVisible = !enable;
    }

    /*==========================================================================*/
    /*! @name ウィンドウヒント
    */
    /*==========================================================================*/
    [SerializeField]
    private UISprite m_WindowHint = null;
    /// <summary>
    /// Set by ShowHintWindow. UpdateHintWindow, OnTouchUp and UpdateTipsWindowSizePosition all
    /// return early while it is false, which stops tip cycling and keeps a late image load from
    /// reactivating a closed window.
    /// </summary>
    private bool m_bHint = false;

    /// <summary>
    /// Tip list of the group chosen in PutNewHint; UpdateNextTips indexes it with m_tipsGroupIndex,
    /// and OnTouchUp needs more than one entry to act.
    /// </summary>
    private List<BaseModel.TipsGroup.TipsInfo> m_tipsInfos = null;
    /// <summary>
    /// Set true only when the batch image load in LoadTipsImageAsync reports Success; ShowTipsGroup
    /// resets it, and OnTouchUp ignores taps while it is false.
    /// </summary>
    bool isLoadTipsImage = false;
    /// <summary>
    /// Seconds left before the next automatic tip; zero or below means no countdown. Example: a tip
    /// with delay 5000 sets 5.0, and UpdateHintWindow subtracts DeltaTime3D each frame until it
    /// crosses zero.
    /// </summary>
    float m_tipsNextDelay = 0.0f;

    /*==========================================================================*/
    /*! @name ヒント2
    */
    /*==========================================================================*/
    public class Hints
    {
        /// <summary>
        /// Message id of one entry in HintTable.
        /// </summary>
        public Message.Common_msg msgId;
        /// <summary>
        /// Whether the entry expects its hint image to be downloaded, as set per row in HintTable.
        /// </summary>
        public bool isImageDownLoad;
        public Hints(Message.Common_msg msgId, bool isImageDownLoad)
        {
            this.msgId = msgId;
            this.isImageDownLoad = isImageDownLoad;
        }

    }

    /// <summary>
    /// Static table of 62 rows, HINT2_01 through HINT2_62 in order, and every row has the download
    /// flag set to true.
    /// </summary>
    public static Hints[] HintTable =
    {	//メッセージID				画像ダウンロードするのか？ 通常は画像ダウンロードする。画像ファイルが未配信時は、意味ないテキストだけ表示されたらまずいからという理由でfalseにしてる
        new Hints(Message.Common_msg.HINT2_01, 		true),
        new Hints(Message.Common_msg.HINT2_02, 		true),
        new Hints(Message.Common_msg.HINT2_03, 		true),
        new Hints(Message.Common_msg.HINT2_04, 		true),
        new Hints(Message.Common_msg.HINT2_05, 		true),
        new Hints(Message.Common_msg.HINT2_06, 		true),
        new Hints(Message.Common_msg.HINT2_07, 		true),
        new Hints(Message.Common_msg.HINT2_08, 		true),
        new Hints(Message.Common_msg.HINT2_09, 		true),
        new Hints(Message.Common_msg.HINT2_10, 		true),
        new Hints(Message.Common_msg.HINT2_11, 		true),
        new Hints(Message.Common_msg.HINT2_12, 		true),
        new Hints(Message.Common_msg.HINT2_13, 		true),
        new Hints(Message.Common_msg.HINT2_14, 		true),
        new Hints(Message.Common_msg.HINT2_15, 		true),
        new Hints(Message.Common_msg.HINT2_16, 		true),
        new Hints(Message.Common_msg.HINT2_17, 		true),
        new Hints(Message.Common_msg.HINT2_18, 		true),
        new Hints(Message.Common_msg.HINT2_19, 		true),
        new Hints(Message.Common_msg.HINT2_20, 		true),
        new Hints(Message.Common_msg.HINT2_21, 		true),
        new Hints(Message.Common_msg.HINT2_22, 		true),
        new Hints(Message.Common_msg.HINT2_23, 		true),
        new Hints(Message.Common_msg.HINT2_24, 		true),
        new Hints(Message.Common_msg.HINT2_25, 		true),
        new Hints(Message.Common_msg.HINT2_26, 		true),
        new Hints(Message.Common_msg.HINT2_27, 		true),
        new Hints(Message.Common_msg.HINT2_28, 		true),
        new Hints(Message.Common_msg.HINT2_29, 		true),
        new Hints(Message.Common_msg.HINT2_30, 		true),
        new Hints(Message.Common_msg.HINT2_31, 		true),
        new Hints(Message.Common_msg.HINT2_32, 		true),
        new Hints(Message.Common_msg.HINT2_33, 		true),
        new Hints(Message.Common_msg.HINT2_34, 		true),
        new Hints(Message.Common_msg.HINT2_35, 		true),
        new Hints(Message.Common_msg.HINT2_36, 		true),
        new Hints(Message.Common_msg.HINT2_37, 		true),
        new Hints(Message.Common_msg.HINT2_38, 		true),
        new Hints(Message.Common_msg.HINT2_39, 		true),
        new Hints(Message.Common_msg.HINT2_40, 		true),
        new Hints(Message.Common_msg.HINT2_41, 		true),
        new Hints(Message.Common_msg.HINT2_42, 		true),
        new Hints(Message.Common_msg.HINT2_43, 		true),
        new Hints(Message.Common_msg.HINT2_44, 		true),
        new Hints(Message.Common_msg.HINT2_45, 		true),
        new Hints(Message.Common_msg.HINT2_46, 		true),
        new Hints(Message.Common_msg.HINT2_47, 		true),
        new Hints(Message.Common_msg.HINT2_48, 		true),
        new Hints(Message.Common_msg.HINT2_49, 		true),
        new Hints(Message.Common_msg.HINT2_50, 		true),
        new Hints(Message.Common_msg.HINT2_51, 		true),
        new Hints(Message.Common_msg.HINT2_52, 		true),
        new Hints(Message.Common_msg.HINT2_53, 		true),
        new Hints(Message.Common_msg.HINT2_54, 		true),
        new Hints(Message.Common_msg.HINT2_55, 		true),
        new Hints(Message.Common_msg.HINT2_56, 		true),
        new Hints(Message.Common_msg.HINT2_57, 		true),
        new Hints(Message.Common_msg.HINT2_58, 		true),
        new Hints(Message.Common_msg.HINT2_59, 		true),
        new Hints(Message.Common_msg.HINT2_60, 		true),
        new Hints(Message.Common_msg.HINT2_61, 		true),
        new Hints(Message.Common_msg.HINT2_62, 		true),
	};

    /*==========================================================================*/
    /*! @name ウィンドウヒントの開放
    */
    /*==========================================================================*/
    public void ShowHintWindow(bool isShow)
    {
        // Cancels any running countdown first, so a stale delay cannot fire UpdateNextTips just
        // after the window is shown again or closed.
        m_tipsNextDelay = 0.0f;
        // Stored before the early return, so a call that matches the current visibility still
        // updates the flag that gates the timer, taps and layout.
        m_bHint = isShow;

        // No-op when the window's active state already matches. The window is only activated
        // later, in UpdateTipsWindowSizePosition, so while images are still loading this check
        // still sees it inactive.
        if (m_WindowHint.gameObject.activeSelf == isShow)
        {
            return;
        }

        if (!isShow)
        {
            // Closing unloads the hint resources, hides the window and detaches OnTouchUp.
            CloseHintWindow();
        }

        else
        {
            // Showing picks a tips group and starts loading it; the window becomes visible only
            // once layout runs.
            PutNewHint();
        }
    }

    /// <summary>
    /// Called from Update each frame. It counts m_tipsNextDelay down by TimeManager's DeltaTime3D
    /// and advances to the next tip on the frame the value crosses from positive to zero or below.
    /// </summary>
    private void UpdateHintWindow()
    {
        if (!m_bHint)
        {
            return;
        }
        // A delay already at or below zero means no timer is running, for example right after
        // ShowHintWindow or after a tip whose delay is 0.
        if (0.0f >= m_tipsNextDelay)
        {
            return;
        }
        m_tipsNextDelay -= Singleton<TimeManager>.I.DeltaTime3D;
        if (0.0f >= m_tipsNextDelay)
        {
            // UpdateNextTips reloads m_tipsNextDelay from the next tip, which restarts the
            // countdown.
            UpdateNextTips();
        }
    }

    /// <summary>
    /// Position in m_tipsInfos of the tip now shown. It is -1 before the first tip, so the first
    /// increment in UpdateNextTips lands on 0.
    /// </summary>
    int m_tipsGroupIndex = -1;
    /*==========================================================================*/
    /*! @name ウィンドウヒントを閉じる
    */
    /*==========================================================================*/
    private void CloseHintWindow()
    {
        if (m_WindowHint != null)
        {
            // Releases what ResourceManager holds for m_WindowHint, the same object passed as the
            // second argument to the load requests below, then has Unity unload assets that are no
            // longer referenced.
            Singleton<ResourceManager>.I.Unload(m_WindowHint);
			Resources.UnloadUnusedAssets();
            m_WindowHint.gameObject.SetActive(false);
        }

        // Detached even when m_WindowHint is null, balancing the subscription that PutNewHint
        // adds.
        Gesture.onTouchUpE -= this.OnTouchUp;
    }
    /*==========================================================================*/
    /*! @name 新しいヒントを表示する
    */
    /*==========================================================================*/
    void PutNewHint()
    {
        // A handler is added on every call. CloseHintWindow removes one, so each PutNewHint needs
        // a matching close or taps are handled more than once.
        Gesture.onTouchUpE += this.OnTouchUp;

        // Frees the previous group's images before new ones are requested under the same object.
        Singleton<ResourceManager>.I.Unload(m_WindowHint);

        // m_spTipsGroups wins whenever it is non-empty; otherwise m_tipsGroups is used, which may
        // itself be null or empty and is checked below.
        List<BaseModel.TipsGroup> groups;
        if(Singleton<GlobalDataManager>.I.m_spTipsGroups!=null && Singleton<GlobalDataManager>.I.m_spTipsGroups.Count > 0){
            groups = Singleton<GlobalDataManager>.I.m_spTipsGroups;
        }else{
            groups = Singleton<GlobalDataManager>.I.m_tipsGroups;
        }
        bool isDreamQuest = Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream();
        // Tips are used only with a non-empty account token, while m_Tutorial.IsQuestDream() is
        // false, and with at least one group; otherwise the fixed HINT_31 text is shown with no
        // timer.
        if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) && !isDreamQuest && (groups != null) && (0 < groups.Count))
        {
            int num = (int)groups.Count;
            // HintIfQuestHas selects the group, wrapped by the group count. With 5 groups and
            // HintIfQuestHas 12, index is 12 % 5 = 2.
            int index = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.HintIfQuestHas % num;

            // The saved hint counter is wrapped to 0 when it is out of range for the current group
            // count, then bumped by one mod num when it equals the chosen index. With num 5 and
            // index 2, a stored 2 becomes 3. The group shown still comes from index, not from this
            // counter.
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint >= num)
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = 0;
            }
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint == index)
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint + 1) % num;
            }
            // The chosen group's tip list becomes the source that UpdateNextTips and OnTouchUp
            // cycle through.
            m_tipsInfos = groups[index].list;
            ShowTipsGroup();
        }
        else
        {
            // The fallback writes the text and lays the window out at once; no image load or timer
            // is started, so this text stays until the window is closed.
            m_LabelHint.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_31);
            UpdateTipsWindowSizePosition();
        }
    }

    /// <summary>
    /// Handler on Gesture.onTouchUpE. The screen position is ignored, so a touch-up anywhere
    /// advances to the next tip.
    /// </summary>
    private void OnTouchUp(Vector2 screen_pos)
    {
        if (!m_bHint)
        {
            return;
        }
        // A group with 0 or 1 tips has nothing to cycle to, so taps are ignored.
        if (m_tipsInfos == null || m_tipsInfos.Count <= 1)
        {
            return;
        }
        
        // Taps only work after the batch load succeeded. After a failed load this stays false and
        // taps do nothing, while the delay timer still advances tips.
        if (!isLoadTipsImage)
        {
            return;
        }

        UpdateNextTips();
    }

    /// <summary>
    /// Restarts the group display. It clears the loaded flag and stops both image coroutines by
    /// name, so an older load cannot finish into the new group. It then rewinds to before the first
    /// tip, blanks the texture and begins a fresh batch load. Stopping by name works here because
    /// both coroutines are started through the string overload of StartCoroutine.
    /// </summary>
    private void ShowTipsGroup()
    {
        isLoadTipsImage = false;
        StopCoroutine("LoadHintImageAsync");
        StopCoroutine("LoadTipsImageAsync");

        // With a null or empty list nothing more happens; the window is not laid out and stays
        // inactive.
        if (m_tipsInfos==null || m_tipsInfos.Count <= 0)
        {
            return;
        }
        m_tipsGroupIndex = -1;
        m_TextureHint.mainTexture = null;

        StartCoroutine("LoadTipsImageAsync");
    }
    
    /*==========================================================================*/
    /*! @name ヒント画像のロード用
    */
    /*==========================================================================*/

    string GetTipsTexturePath(BaseModel.TipsGroup.TipsInfo tips)
    {
        // A null tip yields an empty path.
        if (tips == null)
        {
            return string.Empty;
        }
        // Builds the download path from the tip's assets name: a tip with assets "abc" maps to
        // "TexturesDL/Tips3/abc.png". LoadTipsImageAsync and UpdateNextTips must build identical
        // paths so the second can load what the first requested.
        return "TexturesDL/Tips3/" + tips.assets + ".png";
    }

    /// <summary>
    /// Coroutine that requests the images of every tip with an assets name in one batch, waits for
    /// the callback, then shows the first tip whether or not the batch succeeded.
    /// </summary>
    System.Collections.IEnumerator LoadTipsImageAsync()
    {
        if (m_tipsInfos==null)
        {
            yield break;
        }

        List<string> paths = new List<string>();
        // Tips without an assets name are left out of the batch. If none of them has one, nothing
        // is requested and this coroutine shows no tip at all.
        foreach (var tips in m_tipsInfos)
        {
            if (string.IsNullOrEmpty(tips.assets))
            {
                continue;
            }
            paths.Add(GetTipsTexturePath(tips));
        }
        if (0 < paths.Count)
        {
            bool isSuccess = false;
            // The callback marks the batch finished on any result. Only an Error of Success sets
            // isLoadTipsImage, which is what enables tap cycling.
            Singleton<ResourceManager>.I.LoadAsyncRequest(paths, m_WindowHint, (AssetsModel r) =>
            {
                if (r.Error == App.Network.Error.Success)
                {
                    isLoadTipsImage = true;
                }
                isSuccess = true;
            }, true);
            // Polls once per frame. If the callback never runs, the coroutine waits until
            // ShowTipsGroup or LoadHintImage stops it by name.
            while (!isSuccess)
            {
                yield return null;
            }
            if (isSuccess)
            {
                UpdateNextTips();
            }
        }
    }

    /// <summary>
    /// Advances cyclically through m_tipsInfos, shows that tip's text and image, arms the
    /// auto-advance timer, then lays out the window.
    /// </summary>
    private void UpdateNextTips()
    {
        m_tipsNextDelay = 0.0f;
        ++m_tipsGroupIndex;
        // Wraps past the end back to 0, so with 3 tips the index runs 0, 1, 2, 0. The lower bound
        // also catches any negative index.
        if (0 > m_tipsGroupIndex || m_tipsInfos.Count <= m_tipsGroupIndex)
        {
            m_tipsGroupIndex = 0;
        }
        var tips = m_tipsInfos[m_tipsGroupIndex];
        // A null entry stops here after the index has moved and with the timer at 0. The window
        // keeps showing the previous tip until a tap advances it.
        if (tips == null)
        {
            return;
        }
        // delay is read as milliseconds: 3000 becomes 3.0 seconds. A delay of 0 leaves the timer
        // off, so that tip stays until tapped.
        m_tipsNextDelay = tips.delay / 1000.0f;
        // Each <BR> marker in the tip text becomes a line break in the label.
        m_LabelHint.text = tips.txt.Replace("<BR>", "\n");

        // Cleared first, so a tip with no image, or with an image that cannot be loaded, is laid
        // out as text only.
        m_TextureHint.mainTexture = null;
        if (!string.IsNullOrEmpty(tips.assets))
        {
            string path = GetTipsTexturePath(tips);
            // Synchronous load of a path that LoadTipsImageAsync already requested. A result that
            // is not a Texture2D is treated as missing.
            Texture2D tex = Singleton<ResourceManager>.I.Load(path) as Texture2D;
            if (null != tex)
            {
                m_TextureHint.mainTexture = tex;
            }
        }

        UpdateTipsWindowSizePosition();
    }

    /// <summary>
    /// Converts a 0-based index into a 1-based hint id (index 0 gives id 1) and restarts the
    /// single-image loader. The tips batch loader is stopped too, so the two cannot both write
    /// m_TextureHint.
    /// </summary>
    void LoadHintImage(int index)
    {
        m_HintId = index + 1;
        StopCoroutine("LoadHintImageAsync");
        StopCoroutine("LoadTipsImageAsync");
        StartCoroutine("LoadHintImageAsync");
    }

    IEnumerator LoadHintImageAsync()
    {
        bool bSuccess = false;
        bool bError = false;

        // The id is zero-padded to three digits: id 7 gives "TexturesDL/Tips2/img_hint007.png".
        string path = "TexturesDL/Tips2/img_hint" + m_HintId.ToString("000") + ".png";
        // Success means the asset casts to Texture2D and is then shown right away; any other
        // result, including a failed load, sets bError.
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, m_WindowHint, delegate(AssetModel r) {
            Texture2D tex = r.asset as Texture2D;
            if (tex != null)
            {
                bSuccess = true;

                if (m_TextureHint != null)
                {
                    m_TextureHint.mainTexture = tex;
                }
            }
            else
            {
                bError = true;
            }
        }, true);

        // Waits one frame at a time until the callback reports either outcome.
        while (bSuccess == false && bError == false)
        {
            yield return null;
        }

        if (bError)
        {
            yield break;	// ロード失敗のときは終了
        }

        // Layout runs only after a successful load; on failure the window is left as it was.
        UpdateTipsWindowSizePosition();
    }
    /// <summary>
    /// 1-based hint id that LoadHintImage sets and LoadHintImageAsync turns into a file name.
    /// </summary>
    private int m_HintId = 0;

    /*==========================================================================*/
    /*! @name ウィンドウヒントのサイズと位置
    */
    /*==========================================================================*/
    private void UpdateTipsWindowSizePosition()
    {
        // Returns without layout or activation unless the hint window is meant to be shown, so a
        // load that finishes after ShowHintWindow(false) does not reopen it.
        if (!m_bHint)
        {
            return;
        }
        if (m_WindowHint != null)
        {
            // This is where the window actually becomes visible, on the first layout after a show.
            m_WindowHint.gameObject.SetActive(true);
        }
        if (m_TextureHint != null)
        {
            // With a texture, the image sits at y -49 and the label below it, lower by the texture
            // height plus 24. For a 200-pixel-tall image the label lands at y -49 - 200 - 24 =
            // -273.
            if (m_TextureHint.mainTexture != null)
            {	// テクスチャがある場合はその下にラベルを配置する
                m_TextureHint.gameObject.SetActive(true);
                // MakePixelPerfect sizes the widget to its texture, so the height used for the
                // label offset is the image's own height.
                m_TextureHint.MakePixelPerfect();
                m_TextureHint.transform.localPosition = new Vector3(0.0f, -49.0f, 0.0f);
                m_LabelHint.transform.localPosition = m_TextureHint.transform.localPosition + new Vector3(0.0f, -m_TextureHint.height - 24.0f, 0.0f);
            }
            else
            {	//テクスチャがない場合は非表示
                // Without a texture the image widget is hidden and the label moves up into the
                // image's slot at y -49.
                m_TextureHint.gameObject.SetActive(false);
                m_LabelHint.transform.localPosition = new Vector3(0.0f, -49.0f, 0.0f);
            }
        }

        if (m_WindowHint != null)
        {
            // ラベルの位置と高さから背景の高さを求める
            float test = Mathf.Abs(m_LabelHint.transform.localPosition.y - (m_LabelHint.height + 48.0f));
            // Background height is the absolute distance between the label's y and its height plus
            // 48. Text only, with a 60-pixel label: |-49 - 108| = 157.
            m_WindowHint.height = (int) (test);
            // The background is moved up by half its height, for example to y 78.5 for a height of
            // 157. The int cast truncates the height, but the position keeps the fraction.
            m_WindowHint.transform.localPosition = new Vector3(0.0f, (test * 0.5f), 0.0f);
        }
    }

    /*==========================================================================*/
    /*! @name ウィンドウヒント
    */
    /*==========================================================================*/
    [SerializeField]
    private UILabel m_LabelHint = null;
    /// <summary>
    /// Hint image widget; UpdateNextTips and LoadHintImageAsync assign its texture, and layout
    /// hides it when no texture is set.
    /// </summary>
    [SerializeField]
    private UITexture m_TextureHint = null;

    // スワイプ用
    [SerializeField]
    private UI_TouchEffect m_TouchEffect = null;

    //共通ダイアログ監視リスト
    private UI_Dialog m_OtherDialog = null;
    //##########################################################################
    //!< @name	メソッド群
    //@{

    /*==========================================================================*/
    /*! @name MonoBehaviourのメソッド
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        Awake
    */
    /*==========================================================================*/
    private void Awake()
    {
        // 初期値設定
        IsShowWaiting = false;
        // Every dialog below is built the same way. The prefab is loaded from Resources and
        // instantiated, then parented under a layer root. Scale is reset to one and local position
        // to zero so it sits at the layer's origin.
        UI_Dialog dlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/BuiltIn/UI_Dialog"))).GetComponent<UI_Dialog>();
        // Slot 6 is the same index as Layer.PriorityHigh in the enum below. m_ObjectLayer must
        // hold at least seven entries or this indexing throws.
        dlg.transform.parent = m_ObjectLayer[6].transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = Vector3.zero;
        m_Dialog = dlg;


        UI_DialogEvent dlg2 = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_DialogEvent"))).GetComponent<UI_DialogEvent>();
        dlg2.transform.parent = m_ObjectLayer[6].transform;
        dlg2.transform.localScale = Vector3.one;
        dlg2.transform.localPosition = Vector3.zero;
        m_DialogEvent = dlg2;

        UI_ContinueDialog contdlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_ContinueDialog"))).GetComponent<UI_ContinueDialog>();
        // The continue, wait-for-continue and coop dialogs go under Layer.PriorityLow, index 4, a
        // different root from the slot-6 dialogs.
        contdlg.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        contdlg.transform.localScale = Vector3.one;
        contdlg.transform.localPosition = Vector3.zero;
        m_ContinueDialog = contdlg;
        
        UI_LineDialog linedlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_LineDialog"))).GetComponent<UI_LineDialog>();
        linedlg.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        linedlg.transform.localScale = Vector3.one;
        linedlg.transform.localPosition = Vector3.zero;
        m_WaitForContinueDialog = linedlg;

        UI_CoopContinueDialog coopcontdlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_CoopContinueDialog"))).GetComponent<UI_CoopContinueDialog>();
        coopcontdlg.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        coopcontdlg.transform.localScale = Vector3.one;
        coopcontdlg.transform.localPosition = Vector3.zero;
        m_CoopContinueDialog = coopcontdlg;

        UI_CoopRetireDialog coopretiredlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_CoopRetireDialog"))).GetComponent<UI_CoopRetireDialog>();
        coopretiredlg.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        coopretiredlg.transform.localScale = Vector3.one;
        coopretiredlg.transform.localPosition = Vector3.zero;
        m_CoopRetireDialog = coopretiredlg;

        UI_CoopStatus coopstatusdlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_CoopStatus"))).GetComponent<UI_CoopStatus>();
        // Coop status goes under Layer.WallText, index 2.
        coopstatusdlg.transform.parent = m_ObjectLayer[(int)Layer.WallText].transform;
        coopstatusdlg.transform.localScale = Vector3.one;
        coopstatusdlg.transform.localPosition = Vector3.zero;
        m_CoopStatusDialog = coopstatusdlg;

        UI_SaveDialog savedlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_SaveDialog"))).GetComponent<UI_SaveDialog>();
        // Save and items dialogs share slot 6 with the main and event dialogs.
        savedlg.transform.parent = m_ObjectLayer[6].transform;
        savedlg.transform.localScale = Vector3.one;
        savedlg.transform.localPosition = Vector3.zero;
        m_SaveDialog = savedlg;

        UI_ItemsDialog itemsdlg = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_ItemsDialog"))).GetComponent<UI_ItemsDialog>();
        itemsdlg.transform.parent = m_ObjectLayer[6].transform;
        itemsdlg.transform.localScale = Vector3.one;
        itemsdlg.transform.localPosition = Vector3.zero;
        m_ItemsDialog = itemsdlg;

        // Builds the talk UI for the initial mode, Normal, then hides it. OpenTalk rebuilds it
        // only when a talk file needs a different mode.
        CreateTalk(m_CurrentTalkMode);
        m_Talk.gameObject.SetActive(false);

        // 通信TIPS表示情報
        m_DownloadingInfo.Clear();
    }
    /*==========================================================================*/
    /*!
        Update
    */
    /*==========================================================================*/
    private void Update()
    {
        // 通信待ち
        m_DownloadingInfo.Update();
        // Each indicator computes its own visibility; none reads another's state, so their order
        // here does not matter.
        m_ConnectingInfo.Update();
        m_LoadingInfo.Update();
        m_WaitingInfo.Update();
        // The hint countdown is advanced in the same frame loop, after the indicators.
        UpdateHintWindow();
    }

    /// <summary>
    /// Download popup driven as a state machine: None, Pop, UpdateGauge, WailProgress, PopOut, then
    /// back to None. It advances once per Update call, and iTween value tweens fade m_SpriteBG in
    /// and out. m_ShowValue is a 0..1 level that rises while progress is reported and falls
    /// otherwise. mInTween marks that the current state's tween was started, so it is not restarted
    /// every frame.
    /// </summary>
    [System.Serializable]
    public class DownloadingInfo
    {
        private enum State
        {
            None,
            Pop,
            UpdateGauge,
            WailProgress,
            PopOut,
        }

        public GameObject m_SpriteRoot = null;
        public UISprite m_SpriteBG = null;
        public UISprite m_SpriteParts = null;
        public UISprite m_SpriteGauge = null;
        public UILabel m_LabelMessage = null;
        public UILabel m_LabelProgress = null;
        /// <summary>
        /// Rates applied per unit of TimeManager.RealTimeSpan. With the defaults of 1 and -1,
        /// m_ShowValue needs a span total of 1 to go from 0 to 1 or back.
        /// </summary>
        public float m_ShowValueAdd = 1.0f;
        public float m_ShowValueSub = -1.0f;
        public float m_ShowValue = 0.0f;
        /// <summary>
        /// Set from outside through setDownloadingInfoFlag. When a tweening state sees it, that
        /// state starts one extra tween and clears it. Clear and the PopOut completion also reset
        /// it.
        /// </summary>
        public bool m_iTweenStoppedFlag = false;
        public void setDownloadingInfoFlag(bool setFlag)
        {
            m_iTweenStoppedFlag = setFlag;
        }
        /// <summary>
        /// Returns the popup to hidden and idle: background invisible and inactive, gauge and text
        /// empty, show level and flags reset. Awake calls it, and Update calls it when it finds a
        /// leftover tween component.
        /// </summary>
        public void Clear()
        {
            m_SpriteBG.alpha = 0.0f;
            m_SpriteBG.gameObject.SetActive(false);
            m_SpriteGauge.fillAmount = 0.0f;
            m_LabelProgress.text = string.Empty;
            m_iTweenStoppedFlag = false;
            m_ShowValue = 0.0f;
            mState = State.None;
            mInTween = false;
        }

        private State mState;
        private bool mInTween;

        public void Update()
        {
            // ローディングメッセージ表示
            float progress = Singleton<NetworkManager>.I.GetDownloadProgress();
            // max starts at 0.01, so the size division below never divides by zero even when the
            // reported total is 0.
            float max = 0.01f;
            float cur = 0.0f;
            // && binds tighter than ||. Sizes are used either when progress is non-negative and
            // per-size display is on, or when total-size display is on, whatever the progress.
            // Example: a converted total of 50 with 20 done gives progress 0.4.
            if (0.0f <= progress && Singleton<NetworkManager>.I.IsShowDownloadSize() || Singleton<NetworkManager>.I.IsShowTotalDownloadSize())
            {
                max = Mathf.Max(max, Util.ByteSizeToMBSize(Singleton<NetworkManager>.I.GetDownloadSizeTotal()));
                // cur is capped at max, so progress computed from sizes never goes above 1.
                cur = Mathf.Min(max, Util.ByteSizeToMBSize(Singleton<NetworkManager>.I.GetDownloadSizeProgress()));
                progress = (float)cur / (float)max;
            }

            // A negative progress counts as nothing to show, and the show level then falls.
            bool bProgressShow = (0.0f <= progress);
            // Example: with rates of +1 and -1 and a span of 0.016, one frame moves m_ShowValue by
            // 0.016 in either direction before it is clamped to 0..1.
            m_ShowValue += bProgressShow ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
            m_ShowValue = Mathf.Clamp01(m_ShowValue);
            bool bShow = (0.0f < m_ShowValue);
            // Catches a leftover: the background is inactive but still carries an iTween component
            // with no id. That component is destroyed and the whole popup is reset with Clear.
            if (!m_SpriteBG.gameObject.activeSelf && m_SpriteBG.transform.GetComponent<iTween>() != null && string.IsNullOrEmpty(m_SpriteBG.transform.GetComponent<iTween>().id))
            {
                UnityEngine.Object.Destroy(m_SpriteBG.GetComponent<iTween>());
                Clear();
            }
            if(m_SpriteBG != null)
            {
                // The background's active state follows bShow every frame, before the state
                // machine may change it again.
                m_SpriteBG.gameObject.SetActive(bShow);
            }

            // Shared reset to idle: alpha zero, active state set to this frame's bShow, tweens on
            // the background stopped, state None. It is used when idle with nothing to show and at
            // the end of PopOut.
            System.Action onCompleteLoading = () =>
            {
                m_SpriteBG.alpha = 0.0f;
                m_SpriteBG.gameObject.SetActive(bShow);
                iTween.Stop(m_SpriteBG.gameObject);
                mState = State.None;
                mInTween = false;
            };

            switch (mState)
            {
                // Idle starts the pop-in once the show level is above zero; otherwise it applies
                // the idle reset again every frame.
                case State.None:
                    if (bShow)
                    {
                        mState = State.Pop;
                        m_SpriteBG.alpha = 0.0f;
                        mInTween = false;
                    }
                    else
                    {
                        onCompleteLoading();
                    }
                    break;
                case State.Pop:
                    {
                        // Fade-in finished: full alpha and unit scale, then the gauge state takes
                        // over on the next Update.
                        System.Action onComplete = () =>
                        {
                                m_SpriteBG.alpha = 1.0f;
                                m_SpriteBG.transform.localScale = Vector3.one;
                                mInTween = false;
                                mState = State.UpdateGauge;

                                iTween.Stop(m_SpriteBG.gameObject);
                        };
                        System.Action<float> onUpdate = (float val) =>
                        {
                            m_SpriteBG.alpha = val;
                        };

                        // The external flag forces one extra fade-in from the current alpha,
                        // before the mInTween check.
                        if (m_iTweenStoppedFlag)
                        {
                            m_iTweenStoppedFlag = false;
                            iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                "from", m_SpriteBG.alpha,
                                "to", 1,
                                "time", 0.5f,
                                "ignoretimescale", true,
                                "onupdate", onUpdate,
                                "oncomplete", onComplete,
                                "easetype", iTween.EaseType.easeOutSine));
                        }

                        // mInTween keeps the regular fade-in from restarting every frame while it
                        // runs.
                        if (mInTween)
                        {
                            break;
                        }
                        mInTween = true;

                        m_SpriteBG.gameObject.SetActive(true);
                        iTween.Stop(m_SpriteBG.gameObject);
                        // Tweens already on the background are stopped first. Then a 0.5 second
                        // fade from 0 to 1 runs with ignoretimescale, so a change of
                        // Time.timeScale does not slow or freeze it.
                        iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                "from", 0,
                                "to", 1,
                                "time", 0.5f,
                                "ignoretimescale", true,
                                "onupdate", onUpdate,
                                "oncomplete", onComplete,
                                "easetype", iTween.EaseType.easeOutSine));
                    }
                    break;
                case State.UpdateGauge:
                    // Once the show level reaches zero the popup skips straight to PopOut, with
                    // the gauge drawn full.
                    if (!bShow)
                    {
                        mState = State.PopOut;
                        m_SpriteGauge.fillAmount = 1.0f;
                        mInTween = false;
                    }
                    else
                    {
                        // While the show level is still above zero but progress is negative, the
                        // gauge is drawn full.
                        if (progress < 0.0f) { progress = 1.0f; }
                        m_SpriteGauge.fillAmount = progress;

                        // ダウンロードサイズ表示
                        if (Singleton<NetworkManager>.I.IsShowDownloadSize())
                        {
                            // Size mode fills the message format with the current and maximum
                            // sizes. Otherwise a whole percentage is shown: progress 0.456 shows
                            // 45.
                            m_LabelProgress.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_DL_LOADING_SIZE), cur, max);
                        }
                        else
                        {
                            m_LabelProgress.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_DOWNLOAD_PROGRESS), (int)(progress * 100f));
                        }

                        // Reaching 1 moves to WailProgress, which holds the full gauge for a while
                        // before fading out.
                        if (progress >= 1.0f)
                        {
                            mState = State.WailProgress;
                            mInTween = false;
                        }
                    }
                    break;
                case State.WailProgress:
                    {
                        // The hold ends by entering PopOut. Its tween is only a timer, and its
                        // onUpdate does nothing.
                        System.Action onComplete = () =>
                        {
                                mState = State.PopOut;
                                mInTween = false;
                                iTween.Stop(m_SpriteBG.gameObject);
                        };
                        System.Action<float> onUpdate = (float v) => { };

                        // Progress falling back under 1 stops the hold tween and resumes gauge
                        // updates.
                        if (progress < 1.0f)
                        {	// 計算上の誤差に対応するため
                            iTween.Stop(m_SpriteBG.gameObject);
                            mState = State.UpdateGauge;
                            mInTween = false;
                        }
                        else
                        {
                            if (m_iTweenStoppedFlag)
                            {
                                m_iTweenStoppedFlag = false;
                                iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                    "from", 0,
                                    "to", 1,
                                    "time", 3.0f,
                                    "onupdate", onUpdate,
                                    "oncomplete", onComplete,
                                    "ignoretimescale", true
                                    ));

                            }
                            if (mInTween)
                            {
                                break;
                            }

                            mInTween = true;
                            // A 3 second tween with an empty update acts as the hold timer before
                            // fade-out.
                            iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                "from", 0,
                                "to", 1,
                                "time", 3.0f,
                                "onupdate", onUpdate,
                                "oncomplete", onComplete,
                                "ignoretimescale", true
                                ));
                        }
                    }
                    break;
                case State.PopOut:
                    {

                        // Fade-out finished: the background is hidden, the state returns to None,
                        // the external flag is cleared, and the shared idle reset runs.
                        System.Action onComplete = () =>
                        {
                                m_SpriteBG.gameObject.SetActive(false);
                                mInTween = false;
                                mState = State.None;

                                iTween.Stop(m_SpriteBG.gameObject);
                                m_iTweenStoppedFlag = false;
                                onCompleteLoading();
                        };
                        System.Action<float> onUpdate = (float val) =>
                        {
                            m_SpriteBG.alpha = val;
                        };

                        // As in Pop, the external flag forces one extra fade-out before the
                        // mInTween check.
                        if (m_iTweenStoppedFlag)
                        {
                            m_iTweenStoppedFlag = false;

                            iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                    "from", 1,
                                    "to", 0,
                                    "time", 0.4f,
                                    "ignoretimescale", true,
                                    "onupdate", onUpdate,
                                    "oncomplete", onComplete,
                                    "easetype", iTween.EaseType.easeOutSine));
                        }
                        // PopOut does not read bShow, so a download that resumes during the
                        // fade-out is only picked up after the state returns to None.
                        if (mInTween)
                        {
                            break;
                        }
                        mInTween = true;

                        iTween.Stop(m_SpriteBG.gameObject);
                        // Fade-out from alpha 1 to 0 over 0.4 seconds, started once per entry into
                        // PopOut.
                        iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                            "from", 1,
                            "to", 0,
                            "time", 0.4f,
                            "ignoretimescale", true,
                            "onupdate", onUpdate,
                            "oncomplete", onComplete,
                            "easetype", iTween.EaseType.easeOutSine));
                    }
                    break;
            }

            

        }
    }
    /// <summary>
    /// Connecting label whose show level climbs at m_ShowValueAdd while NetworkManager reports a
    /// connection and falls at m_ShowValueSub otherwise. The level is clamped to 0..1 and used
    /// directly as the label's alpha.
    /// </summary>
    [System.Serializable]
    public class ConnectingInfo
    {
        public UILabel m_LabelMessage = null;
        public float m_ShowValueAdd = 1.0f;
        public float m_ShowValueSub = -1.0f;
        public float m_ShowValue = 0.0f;
        public void Update()
        {
            // 通信中メッセージ表示
            m_ShowValue += Singleton<NetworkManager>.I.IsConnecting() ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
            m_ShowValue = Mathf.Clamp01(m_ShowValue);
            // Hidden outright during preload, even while the show level is above zero.
            bool bShow = (0.0f < m_ShowValue) && !Singleton<NetworkManager>.I.IsPreload();
            m_LabelMessage.gameObject.SetActive(bShow);
            if (bShow)
            {
                // Alpha is only written while shown. For example, after a span total of 0.5 spent
                // connecting, with rate 1, the label is at 0.5.
                m_LabelMessage.alpha = m_ShowValue;
            }
        }
    }
    /// <summary>
    /// Loading label helper whose Update keeps the label hidden every frame.
    /// </summary>
    [System.Serializable]
    public class LoadingInfo
    {
        public UILabel m_LabelMessage = null;
        public float m_ShowValueAdd = 1.0f;
        public float m_ShowValueSub = -1.0f;
        public float m_ShowValue = 0.0f;

        public void Update()
        {
            // Deactivated unconditionally on every call.
            m_LabelMessage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waiting animation that fades in while the screen is in a loading-like state: a full fade,
    /// the frontal collider up, an active cross-fade plane, IsShowWaiting, or a connection outside
    /// preload.
    /// </summary>
    [System.Serializable]
    public class WaitingInfo
    {
        public UISprite m_SpriteAnimation = null;
        public GameObject m_LoadingRoot = null;
        public float m_SpriteAnimationDir = 1.0f;
        public float m_ShowValueAdd = 1.0f;
        public float m_ShowValueSub = -1.0f;
        public float m_ShowValue = 0.0f;
        
        public void Update()
        {
            // The fade and collider conditions count only while the main dialog is not enabled.
            // The cross-fade, IsShowWaiting and connection terms are added outside that exception.
            bool isLoad = ((1.0f <= Singleton<UIManager>.I.CommonUI.FadeTexture.color.a)
                            || Singleton<UIManager>.I.CommonUI.FrontalCollider)
                            && !Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable();	// ダイアログ表示時は表示しないようにする
            // TransitionManager is consulted only when its singleton is valid and has a cross-fade
            // plane.
            if (Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.crossFadePlane != null)
            {
                isLoad |= Singleton<TransitionManager>.I.crossFadePlane.gameObject.activeSelf;
            }
            bool bShow = isLoad
                        || Singleton<UIManager>.I.CommonUI.IsShowWaiting
                        || (Singleton<NetworkManager>.I.IsConnecting() && !Singleton<NetworkManager>.I.IsPreload());
            // Same ramp as the other indicators: rise at m_ShowValueAdd or fall at m_ShowValueSub
            // per real-time span, then clamp to 0..1.
            m_ShowValue += bShow ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
            m_ShowValue = Mathf.Clamp01(m_ShowValue);
            bool bWaitingShow = (0.0f < m_ShowValue);
            if (m_SpriteAnimation != null)
            {
                m_SpriteAnimation.gameObject.SetActive(bWaitingShow);
                // Alpha follows the show level directly, so the animation fades over the same time
                // the level ramps.
                m_SpriteAnimation.alpha = m_ShowValue;
            }
        }
        /// <summary>
        /// Replaces the waiting sprite with a new instance of animationObject under m_LoadingRoot,
        /// placed at offset. Update reads m_SpriteAnimation, so the field is switched to the new
        /// instance.
        /// </summary>
        public void ChangeSpriteAnimation(UnityEngine.Object animationObject, Vector3 offset)
        {
            if (m_SpriteAnimation != null)
            {
                // A matching name means no change. Unity gives instances a "(Clone)" name suffix,
                // so an instance created here does not match its source's name on a later call.
                // SetDefaultLoadingAnimation adds its own Contains check before calling in.
                if (animationObject.name == m_SpriteAnimation.gameObject.name)
                {
                    return;
                }

                // The old sprite's GameObject is destroyed; Unity destroys it at the end of the
                // frame.
                UnityEngine.Object.Destroy(m_SpriteAnimation.gameObject);
            }

            // animationObject must be a GameObject or this cast throws.
            GameObject go = (GameObject)Instantiate(animationObject);
            m_SpriteAnimation = go.GetComponent<UISprite>();
            // Parent is set first, then position and scale in local space, so offset is relative
            // to m_LoadingRoot.
            go.transform.parent = m_LoadingRoot.transform;
            go.transform.localPosition = offset;
            go.transform.localScale = Vector3.one;
        }
    }

    //##########################################################################
    //!< @name Enum
    //@{
    //! オブジェクトレイヤー
    public enum Layer
    {
        /// <summary>
        /// Values index m_ObjectLayer, so their order matters: NotSystemGUI 0, WallText 2,
        /// PriorityLow 4, PriorityHigh 6. The literal 6 used in Awake relies on this order.
        /// </summary>
        NotSystemGUI,					//!< SystemGUIの表示抑制用レイヤー
        Filter_Collider,				//!< フィルター　コライダー
        WallText,						//!< 障壁テキスト用
        dummy3,
        PriorityLow,					//!< 優先度低オブジェクトレイヤー
        PriorityMiddle,					//!< 優先度中オブジェクトレイヤー
        PriorityHigh,					//!< 優先度高オブジェクトレイヤー
        dummy7,
        dummy8,
        Overlay,
        /// <summary>
        /// Max equals 10, the number of values declared before it.
        /// </summary>
        Max,
    }
    //@}
    //##########################################################################
    //!< @name COMMONポップアップコントロール
    //@{

    /*==========================================================================*/
    /*! @name 初回起動時の表示パーツ配置と表示関係
    */
    /*==========================================================================*/
    public override void Open(System.Action<bool> onComplete)
    {
        this.gameObject.SetActive(true);
        // Resets every common element to hidden: dialogs through Init, the rest by deactivating
        // their GameObjects. None of these serialized references is null-checked here.
        m_Fade.SetActive(false);
        m_Dialog.Init();
        m_DialogEvent.Init();
        m_ContinueDialog.Init();
        m_WaitForContinueDialog.Init();
        m_CoopContinueDialog.Init();
        m_CoopRetireDialog.Init();
        m_LineDialog.gameObject.SetActive(false);
        m_CoopStatusDialog.gameObject.SetActive(false);
        m_SaveDialog.gameObject.SetActive(false);
        m_ItemsDialog.Init();
        m_FrontalCollider.gameObject.SetActive(false);
        m_WindowHint.gameObject.SetActive(false);
        m_TouchEffect.gameObject.SetActive(false);

        m_VoiceIcon.gameObject.SetActive(false);

        // onComplete is optional and, when given, receives true.
        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    /// <summary>
    /// Closes the main dialog with No, stops the line banner, closes coop status and hides the
    /// talk. Continue, coop retire, save, items and event dialogs are left as they are.
    /// </summary>
    public void CloseAll()
    {
        CloseDialog(Dialog.Result.No);
        CloseLineDialog();
        CloseCoopStatusDialog();
        CloseTalk();
    }
    /*==========================================================================*/
    /*! @name UI_Dialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief エラー値指定の表示
    */
    /*==========================================================================*/
    public void OpenDialog(Dialog.Type type, App.Network.Error errorCode, System.Action<Dialog.Result> onComplete = null)
    {
        // Body is the mapped error text, then the code line with the number as 8 digits (1234
        // becomes "00001234"), then a retry suffix for YesNo dialogs.
        string body = GetNetworkErrorMessage(errorCode);
        body += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_DIALOG_ERROR_CODE), ((int)errorCode).ToString("D8"));

        if (type == Dialog.Type.YesNo)
        {
            body += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_DIALOG_SUFFIX_RETRY);
        }

        // Goes through the string overload, so the queueing behind a tracked extra dialog applies
        // here too.
        OpenDialog(type, body, onComplete);
    }
    /*==========================================================================*/
    /*!
        @brief Dialogがあいてるかどうか
    */
    /*==========================================================================*/
    public bool IsOpenDialog()
	{
        // Used by CloseDialog and OpenOtherDialog to decide whether to close now or to queue.
        return m_Dialog.IsEnable();
	}
    /*==========================================================================*/
    /*!
        @brief テキスト指定の表示
    */
    /*==========================================================================*/
    public void OpenDialog(Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false, bool isFrontalCollider = true)
    {
        // 前面コライダーを外してダイアログを操作できるようにする
        if (!isFrontalCollider)
        {
            // This method only ever lowers the frontal collider; raising it again is left to
            // callers.
            FrontalCollider = false;
        }
        // While an extra dialog from OpenOtherDialog is tracked, the main dialog is deferred. A
        // handler appended to that dialog's m_CompleteHandle opens it afterwards, and each
        // deferred call appends one more handler.
        if (IsEnableOtherDialog())
        {	// 共通ダイアログが閉じたら表示する
            m_OtherDialog.m_CompleteHandle += (result) =>
            {
                m_Dialog.Open(type, body, onComplete, isEncoding);
            };
        }
        else
        {
            m_Dialog.Open(type, body, onComplete, isEncoding);
        }
    }
    /*==========================================================================*/
    /*!
        @brief タイトルありの指定の表示
    */
    /*==========================================================================*/
    public void OpenDialogWithTitle(Dialog.Type type, string body, string title, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false)
    {
        // Opens at once, without the deferral behind an extra dialog that OpenDialog applies.
        m_Dialog.Open(type, body, title, onComplete, isEncoding);
    }
    /*==========================================================================*/
    /*!
        @brief Helpの指定の表示
    */
    /*==========================================================================*/
    public void OpenDialogWithHelp(Dialog.Type type, string body, string label, string url, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false)
    {
        // Help variant; it also opens at once, passing the label and url through to m_Dialog.
        m_Dialog.OpenWithHelp(type, body, label, url, onComplete, isEncoding);
    }
    /*==========================================================================*/
    /*!
        @brief Error値指定のDialogClose
    */
    /*==========================================================================*/
    public void CloseDialog(Dialog.Result result)
    {
        // Closing an already closed dialog does nothing.
        if (IsOpenDialog())
        {
            m_Dialog.Close(result);
        }
    }
    /*==========================================================================*/
    /*!
        @brief OtherDialogがあるかどうか
    */
    /*==========================================================================*/
    private bool IsEnableOtherDialog()
    {
        // An extra dialog counts as enabled for as long as m_OtherDialog is set, which lasts until
        // that dialog's completion clears it.
        return m_OtherDialog != null;
    }


    /// <summary>
    /// Instantiates prefab under the given layer and tracks the result in m_OtherDialog until its
    /// own completion clears it. The new dialog is returned at once, even when its opening is
    /// deferred. prefab must instantiate to a GameObject.
    /// </summary>
    public T OpenOtherDialog<T>(UnityEngine.Object prefab, Layer layer, Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false) where T : UI_Dialog
    {
        GameObject prefabDlg = (GameObject)Instantiate(prefab);
        prefabDlg.transform.parent = m_ObjectLayer[(int)layer].transform;
        prefabDlg.transform.localScale = Vector3.one;
        prefabDlg.transform.localPosition = Vector3.zero;

        T dialog = prefabDlg.GetComponent<T>();
        // Appended after the caller's callback, so it runs after theirs; when onComplete is null
        // the combination is just this handler.
        onComplete += (result) =>
        {
            m_OtherDialog = null;
        };

        // If the main dialog is open, the new one is hidden and opened from m_Dialog's completion,
        // so the two are not shown together.
        if (IsOpenDialog())
        {	// ダイアログが開いてるなら閉じたら開くように制御する
            m_Dialog.m_CompleteHandle += (result) =>
            {
                dialog.gameObject.SetActive(true);
                dialog.Open(type, body, onComplete, isEncoding);
            };
            dialog.gameObject.SetActive(false);
        }
        else
        {
            dialog.Open(type, body, onComplete, isEncoding);
        }
        // Only the latest extra dialog is tracked; opening another replaces the reference.
        m_OtherDialog = dialog;
        return dialog;
    }

    /*==========================================================================*/
    /*!
        @brief Dialogがあいてるかどうか
    */
    /*==========================================================================*/
    public bool IsOpenDialogEvent()
    {
        // Reports whether the event dialog is enabled; CloseDialogEvent uses the same check.
        return m_DialogEvent.IsEnable();
    }
    public void OpenDialogEvent(Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null)
    {
        // The window style comes from InGameManager.dialogWindowType, so that singleton must be
        // available when this is called.
        int windowType = Singleton<InGameManager>.I.dialogWindowType;
        m_DialogEvent.Open(type, body, onComplete, windowType);
    }
    public void CloseDialogEvent(Dialog.Result result)
    {
        if (m_DialogEvent.IsEnable())
        {
            m_DialogEvent.Close(result);
        }
    }
    /*==========================================================================*/
    /*! @name UI_ContinueDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief Continue Dialogを開く
    */
    /*==========================================================================*/
    public void OpenContinueDialog(string body, System.Action<Dialog.Result> onComplete = null)
    {
        // Always opens as YesNo, with no encoding.
        m_ContinueDialog.Open(Dialog.Type.YesNo, body, onComplete, false);
    }
    /*==========================================================================*/
    /*!
        @brief Continue Dialogを閉じる
    */
    /*==========================================================================*/
    public void CloseContinueDialog()
    {
        if (m_ContinueDialog.IsEnable())
        {
            // Clearing m_CompleteHandle first keeps handlers chained there from running on this
            // forced No close.
            m_ContinueDialog.m_CompleteHandle = null;
            m_ContinueDialog.Close(Dialog.Result.No);
        }
    }
    /*==========================================================================*/
    /*! @name UI_WaitForContinueDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief WaitForContinue Dialogを開く(Coop用)
    */
    /*==========================================================================*/
    public void OpenWaitForContinueDialog()
    {
        // Shown for float.MaxValue seconds, so it stays until CloseWaitForContinueDialog. It
        // slides from y 1300 to y -350, with y -1300 as its exit.
        UI_LineDialog.LineDialogOpenInfo dialogInfo = new UI_LineDialog.LineDialogOpenInfo()
        {
            m_ShowTimeSec = float.MaxValue,
            m_BeginPosition = Vector3.up * 1300.0f,
            m_TargetPosition = Vector3.down * 350.0f,
            m_EndPosition = Vector3.down * 1300.0f,
        };

        string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_WAIT_FOR_CONTINUE);

        m_WaitForContinueDialog.Open(message, dialogInfo);
    }
    /*==========================================================================*/
    /*! @name UI_WaitForContinueDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief NoContinue Dialogを開く(Coop用)
    */
    /*==========================================================================*/
    public void OpenNoContinueDialog()
    {
        // Same motion as the wait-for-continue banner on the same dialog instance; only the
        // message differs.
        UI_LineDialog.LineDialogOpenInfo dialogInfo = new UI_LineDialog.LineDialogOpenInfo()
        {
            m_ShowTimeSec = float.MaxValue,
            m_BeginPosition = Vector3.up * 1300.0f,
            m_TargetPosition = Vector3.down * 350.0f,
            m_EndPosition = Vector3.down * 1300.0f,
        };

        string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_NO_CONTINUE);

        m_WaitForContinueDialog.Open(message, dialogInfo);
    }
    /*==========================================================================*/
    /*!
        @brief WaitForContinue Dialogを閉じる(Coop用)
    */
    /*==========================================================================*/
    public void CloseWaitForContinueDialog()
    {
        if (m_WaitForContinueDialog.IsEnable())
        {
            m_WaitForContinueDialog.Close();
        }
    }
    /*==========================================================================*/
    /*! @name UI_CoopContinueDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief CoopContinue Dialogを開く
    */
    /*==========================================================================*/
    public void OpenCoopContinueDialog(string userName, int jewelNum, int remainContinueCount, System.Action<UI_CoopContinueDialog.ButtonType> onButton = null, System.Action onComplete = null)
    {
        // Arguments pass straight through to the coop continue dialog.
        m_CoopContinueDialog.Open(userName, jewelNum, remainContinueCount, onButton, onComplete);
    }
    /*==========================================================================*/
    /*!
        @brief CoopContinue Dialogを閉じる
    */
    /*==========================================================================*/
    public void CloseCoopContinueDialog()
    {
        if (m_CoopContinueDialog.IsEnable())
        {
            m_CoopContinueDialog.Close();
        }
    }
    /*==========================================================================*/
    /*! @name UI_CoopRetireDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief CoopRetire Dialogを開く
    */
    /*==========================================================================*/
    public void OpenCoopRetireDialog(System.Action onButton = null, System.Action onComplete = null)
    {
        m_CoopRetireDialog.Open(onButton, onComplete);
    }
    /*==========================================================================*/
    /*!
        @brief CoopRetire Dialogを閉じる
    */
    /*==========================================================================*/
    public void CloseCoopRetireDialog()
    {
        if (m_CoopRetireDialog.IsEnable())
        {
            m_CoopRetireDialog.Close();
        }
    }
    /*==========================================================================*/
    /*! @name UI_CoopStatus
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief CoopStatus Dialogを開く
    */
    /*==========================================================================*/
    public void OpenCoopStatusDialog()
    {
        m_CoopStatusDialog.Open();
    }
    /*==========================================================================*/
    /*!
        @brief CoopStatus Dialogを閉じる
    */
    /*==========================================================================*/
    public void CloseCoopStatusDialog()
    {
        if (m_CoopStatusDialog.IsEnable())
        {
            m_CoopStatusDialog.Close();
        }
    }

    /// <summary>
    /// The save dialog reports a UI_SaveDialog.Result instead of a Dialog.Result.
    /// </summary>
    public void OpenSaveDialog(string body, System.Action<UI_SaveDialog.Result> onComplete)
    {
        m_SaveDialog.Open(body, onComplete);
    }

    public void CloseSaveDialog()
    {
        if (m_SaveDialog.IsEnable())
        {
            // A forced close reports Result.Close.
            m_SaveDialog.Close(UI_SaveDialog.Result.Close);
        }
    }
    /*==========================================================================*/
    /*! @name UI_Talk
    */
    /*==========================================================================*/
    private UI_Talk m_Talk = null;			// 画面内に存在するObject
    /// <summary>
    /// Mode that the current m_Talk prefab was built for; Awake builds for Normal.
    /// </summary>
    private UI_Talk.TalkUIMode m_CurrentTalkMode = UI_Talk.TalkUIMode.Normal;
    /*==========================================================================*/
    /*!
        @brief トーク画面
        @param [in] fileName トーク用ファイルのファイル名
        @param [in] owner 話し手
        @param [in] onComplete トークが終了時に呼ばれるコールバック
    */
    /*==========================================================================*/
    public UI_Talk OpenTalk(string fileName, GameObject owner, System.Action onComplete = null)
    {
        // When a talk file needs another mode, the talk object is destroyed and rebuilt from a
        // different prefab before use.
        UI_Talk.TalkUIMode mode = UI_Talk.GetTalkMode(fileName);
        if (m_CurrentTalkMode != mode)
        {
            m_CurrentTalkMode = mode;
            CreateTalk(m_CurrentTalkMode);
        }

        // Only the plain completion callback is set here. A skip-check callback from an earlier
        // talk stays on the object unless CloseTalk cleared it.
        m_Talk.m_OnComplete = onComplete;
        return OpenTalk_Imp(fileName, owner);
    }

    public UI_Talk OpenTalk(string fileName, GameObject owner, string originalBGM, System.Action onComplete = null)
    {
        UI_Talk.TalkUIMode mode = UI_Talk.GetTalkMode(fileName);
        if (m_CurrentTalkMode != mode)
        {
            m_CurrentTalkMode = mode;
            CreateTalk(m_CurrentTalkMode);
        }

        // originalBGM must exactly name a SoundManager.BGM value, or Enum.Parse throws. The value
        // is set on the current m_Talk, which the inner call keeps because the mode already
        // matches.
        m_Talk.SetOriginalBGM((SoundManager.BGM)(System.Enum.Parse(typeof(SoundManager.BGM), originalBGM)));

        // The inner OpenTalk repeats the mode check as a no-op and then sets the completion
        // callback.
        return OpenTalk(fileName, owner, onComplete);
    }

    /*==========================================================================*/
    /*!
        @brief 戦闘前のトーク画面
        @param [in] fileName トーク用ファイルのファイル名
        @param [in] owner 話し手
        @param [in] onComplete トーク終了時、スキップチェック時に呼ばれるコールバック
    */
    /*==========================================================================*/
    public UI_Talk OpenTalk(string fileName, GameObject owner, System.Action<bool> onComplete)
    {
        UI_Talk.TalkUIMode mode = UI_Talk.GetTalkMode(fileName);
        if (m_CurrentTalkMode != mode)
        {
            m_CurrentTalkMode = mode;
            CreateTalk(m_CurrentTalkMode);
        }

        // Only the skip-check callback is set; the plain completion callback is left as it was.
        m_Talk.m_OnCompleteSkipCheck = onComplete;
        return OpenTalk_Imp(fileName, owner);
    }
    /*==========================================================================*/
    /*!
        @brief 戦闘中のトーク画面(フィールドで敵にぶつかったとき専用)
        @param [in] fileName トーク用ファイルのファイル名
        @param [in] owner 話し手
        @param [in] onComplete トーク終了時、スキップチェック時に呼ばれるコールバック
    */
    /*==========================================================================*/
    public UI_Talk OpenTalkFromWorld(string fileName, GameObject owner, System.Action<bool> onExitComplete, System.Action<bool> onSkipComplete = null)
    {
        UI_Talk.TalkUIMode mode = UI_Talk.GetTalkMode(fileName);
        if (m_CurrentTalkMode != mode)
        {
            m_CurrentTalkMode = mode;
            CreateTalk(m_CurrentTalkMode);
        }

        // A null onSkipComplete keeps any skip-check callback already on the talk.
        if (onSkipComplete != null)
        {
            m_Talk.m_OnCompleteSkipCheck = onSkipComplete;
        }
        // The exit callback is always passed in, even when it is null.
        m_Talk.SetExitCheck(onExitComplete);

        return OpenTalk_Imp(fileName, owner);
    }

    /*==========================================================================*/
    /*!
        @brief トーク画面を開く
    */
    /*==========================================================================*/
    private UI_Talk OpenTalk_Imp(string fileName, GameObject owner)
    {
        // Reactivated here because Awake and CloseTalk leave the talk object inactive.
        m_Talk.gameObject.SetActive(true);

        // オートデストロイON
        m_Talk.m_AutoDestroy = true;
        // Open
        m_Talk.Open(fileName, owner);
        return m_Talk;
    }
    /*==========================================================================*/
    /*!
        @brief TALK生成
    */
    /*==========================================================================*/
    private void CreateTalk(UI_Talk.TalkUIMode mode)
    {
        // 破壊
        if (m_Talk != null)
        {
            // The previous talk object is destroyed first, so only one talk instance exists at a
            // time.
            ClearTalk();
        }

        GameObject prefabTalk = null;
        // MiddleSize and FullScreen have their own prefabs; any other mode uses the default
        // UI_Talk prefab.
        switch (mode)
        {
            case UI_Talk.TalkUIMode.MiddleSize:
                prefabTalk = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Talk_v2"));
                break;
            case UI_Talk.TalkUIMode.FullScreen:
                prefabTalk = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_TalkFullScreen"));
                break;
            default:
                prefabTalk = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Talk"));
                break;
        }
        // Talks go under Layer.NotSystemGUI, index 0.
        prefabTalk.transform.parent = m_ObjectLayer[(int)Layer.NotSystemGUI].transform;
        prefabTalk.transform.localScale = Vector3.one;
        prefabTalk.transform.localPosition = Vector3.zero;
        m_Talk = prefabTalk.GetComponent<UI_Talk>();
    }
    /*==========================================================================*/
    /*!
        @brief トーク画面の破棄
    */
    /*==========================================================================*/
    private void ClearTalk()
    {
        if (m_Talk == null)
        {
            return;
        }
        // Unity destroys it at the end of the frame; the reference is dropped at once.
        GameObject.Destroy(m_Talk.gameObject);
        m_Talk = null;
    }
    /*==========================================================================*/
    /*!
        @brief トーク画面を閉じる
    */
    /*==========================================================================*/
    private void CloseTalk()
    {
        if (m_Talk != null)
        {
            // Callbacks are detached before Close, so this forced close cannot run the caller's
            // completion logic.
            m_Talk.m_OnComplete = null;
            m_Talk.m_OnCompleteSkipCheck = null;
            m_Talk.Close();
            // The object is kept but deactivated, ready for reuse by the next OpenTalk of the same
            // mode.
            m_Talk.gameObject.SetActive(false);
        }
    }
    public bool IsTalkActive()
    {
        // activeInHierarchy, so an active talk under an inactive layer reports false.
        bool bRes = (m_Talk != null) && m_Talk.gameObject.activeInHierarchy;

        return bRes;
    }
    /*==========================================================================*/
    /*! 
        UI_LineDialog
    */
    /*==========================================================================*/

    private LineDialogOpenInfo m_GlobalLineDialogOpenInfo = new LineDialogOpenInfo();

    /// <summary>
    /// Banner motion settings. The defaults slide in from y 1300 to y -350 at speed 2000, hold for
    /// 2 seconds, then leave to y -1300 with exponential easing in and out.
    /// </summary>
    public class LineDialogOpenInfo
    {
        public float m_ScrollSpeed = 2000.0f;
        public float m_ShowTimeSec = 2.0f;
        public Vector3 m_BeginPosition = Vector3.up * 1300.0f;
        public Vector3 m_TargetPosition = Vector3.down * 350.0f;
        public Vector3 m_EndPosition = Vector3.down * 1300.0f;
        public iTween.EaseType m_InEaseType = iTween.EaseType.easeOutExpo;
        public iTween.EaseType m_OutEaseType = iTween.EaseType.easeInExpo;
    }

    public void OpenLineDialog(string text, System.Action onComplete = null)
    {
        // While a mission is finished or in results, a target lower than y -150 is raised to y
        // -100.
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsMissionFinishedOrResult())
        {
            // This writes the shared m_GlobalLineDialogOpenInfo, so the raised target stays for
            // every later call to this overload, in that state or not.
            if (m_GlobalLineDialogOpenInfo.m_TargetPosition.y < -150.0f)
            {
                m_GlobalLineDialogOpenInfo.m_TargetPosition = Vector3.down * 100.0f;
            }
        }

        // Callers that pass their own LineDialogOpenInfo skip this adjustment.
        OpenLineDialog(text, m_GlobalLineDialogOpenInfo, onComplete);
    }
    /*==========================================================================*/
    /*!
        @brief 
    */
    /*==========================================================================*/
    public void OpenLineDialog(string text, LineDialogOpenInfo info, System.Action onComplete = null)
    {
        // もし、開いていたら
        iTween.StopAndCompleteByName(m_LineDialog.gameObject, "OpenLineDialog");
        // Any earlier banner tween with the same name was stopped by name just above, so a new
        // call interrupts the old banner instead of waiting for it.
        m_LineDialog.gameObject.SetActive(true);
        m_LineDialog.transform.localPosition = info.m_BeginPosition;

        m_LineDialogText.text = text;

        // Two chained iTween moves share the name OpenLineDialog. The first slides in to the
        // target; the second waits m_ShowTimeSec and then slides out to the end position. The
        // shared name lets CloseLineDialog and the next open stop either stage.
        iTween.MoveTo(m_LineDialog.gameObject, iTween.Hash(
                "name", "OpenLineDialog",
                "position", info.m_TargetPosition,
                "speed", info.m_ScrollSpeed,
                "islocal", true,
                "easetype", info.m_InEaseType,
                "oncomplete", (System.Action)(() =>
                {
                    iTween.MoveTo(m_LineDialog.gameObject, iTween.Hash(
                        "name", "OpenLineDialog",
                        "position", info.m_EndPosition,
                        "delay", info.m_ShowTimeSec,
                        "speed", info.m_ScrollSpeed,
                        "islocal", true,
                        "easetype", info.m_OutEaseType,
                        "oncomplete", (System.Action)(() =>
                        {
                            // onComplete runs before the banner is deactivated.
                            if (onComplete != null)
                            {
                                onComplete();
                            }
                            m_LineDialog.gameObject.SetActive(false);
                        })));
                })
                )
            );
    }
    /*==========================================================================*/
    /*!
        @brief 
    */
    /*==========================================================================*/
    public void CloseLineDialog()
    {
        // Stops whichever stage is running by name; the banner's active state is not changed here.
        iTween.StopAndCompleteByName(m_LineDialog.gameObject, "OpenLineDialog");
    }

    /*==========================================================================*/
    /*!
        @brief 表示中かどうか
    */
    /*==========================================================================*/
    public bool IsLineDialogOpening()
    {
        // activeSelf stays true from the start of the open until the slide-out completes.
        return m_LineDialog.gameObject.activeSelf;
    }
    public void SetActiveLineDialog(bool value)
    {
        // Unlike the other line-dialog methods, this one tolerates an unassigned m_LineDialog.
        if (m_LineDialog != null)
            m_LineDialog.SetActive(value);
    }

    /// <summary>
    /// Swipe touch effect; Open hides it, and only this pair of methods toggles it.
    /// </summary>
    public void OpenTouchEffect()
    {
        m_TouchEffect.gameObject.SetActive(true);
    }
    public void CloseTouchEffect()
    {
        m_TouchEffect.gameObject.SetActive(false);
    }

    public void OnClick(GameObject buttonObj)
    {
        // Dispatches on the clicked GameObject's exact name. OK and Yes both close with Yes; any
        // other name is ignored.
        switch (buttonObj.name)
        {
            case "Button (OK) Dialog":
                CloseDialog(Dialog.Result.Yes);
                break;
            case "Button (Yes) Dialog":
                CloseDialog(Dialog.Result.Yes);
                break;
            case "Button (No) Dialog":
                CloseDialog(Dialog.Result.No);
                break;
        }
    }

    /*==========================================================================*/
    /*!
        @brief エラー値からエラーの文字を探す
    */
    /*==========================================================================*/
    public static string GetNetworkErrorMessage(App.Network.Error errorCode)
    {
        // Message.Common_msgで照合可能なように字面通りにすること
        string message = string.Empty;
        // First maps the code to a Common_msg member name as a string: the listed errors share one
        // name, TimeOut has its own, and other codes use their own enum name. Codes at 31000 or
        // above, except ERR_NODE_MAX_LIMIT, map to ERR_UNKNOWN.
        switch (errorCode)
        {
            case 0:
            case App.Network.Error.Unknown:
            case App.Network.Error.InvalidURL:
            case App.Network.Error.DecodeFailed:
            case App.Network.Error.NullRequest:
            case App.Network.Error.EmptyRecord:
            case App.Network.Error.NotConnectInternet:
            case App.Network.Error.SignatureIsNull:
            case App.Network.Error.VerifySignatureFailed:
            case App.Network.Error.DecryptFailed:
            case App.Network.Error.DecryptResponceIsNull:
            case App.Network.Error.UncompressFailed:
            case App.Network.Error.AssetNotFound:
            case App.Network.Error.AssetLoadFailed:
            case App.Network.Error.DebugForceError:
            case App.Network.Error.DetectHttpError:
            case App.Network.Error.DetectAssetHttpError:
            case App.Network.Error.InvalidSignature:
                message = "ERR_COMUNICATION";
                break;
            case App.Network.Error.TimeOut:
                message = "ERR_TIMEOUT";
                break;
            default:
                // Example: a code below 31000 named X yields "X". A code with no enum name yields
                // its digits, which Enum.Parse also accepts, as a numeric Common_msg value.
                if (errorCode != App.Network.Error.ERR_NODE_MAX_LIMIT && (int)errorCode >= 31000)
                {
                    message = "ERR_UNKNOWN";
                }
                else
                {
                    message = errorCode.ToString();
                }
                break;
        }

        Message.Common_msg msg = Message.Common_msg.ERR_UNKNOWN;
        try
        {
            // A name that is not a Common_msg member makes Enum.Parse throw, and the catch falls
            // back to ERR_UNKNOWN.
            msg = (Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), message);
        }
        catch
        {
            msg = Message.Common_msg.ERR_UNKNOWN;
        }

        string param = Singleton<MessageManager>.I.GetMessage(msg);
        // An empty text for the mapped message also falls back to the ERR_UNKNOWN text.
        if (string.IsNullOrEmpty(param))
        {
            return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_UNKNOWN);
        }
        else
        {
            return param;
        }
    }

    /*==========================================================================*/
    /*! @name UI_ItemsDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief ItemsDialogがあいてるかどうか
    */
    /*==========================================================================*/
    public bool IsOpenItemsDialog()
    {
        // Reports whether the items dialog is enabled; CloseItemsDialog uses the same check.
        return m_ItemsDialog.IsEnable();
    }
    /*==========================================================================*/
    /*!
        @brief アイテム表示の指定の表示
    */
    /*==========================================================================*/
    public void OpenItemsDialog(Dialog.Type type, string title, string body, List<GlobalDataManager.Item> items, System.Action<Dialog.Result> onComplete = null)
    {
        // Arguments pass straight through; items is handed to the dialog as given.
        m_ItemsDialog.Open(type, title, body, items, onComplete);
    }
    /*==========================================================================*/
    /*! @name UI_ItemsDialog
    */
    /*==========================================================================*/
    /*==========================================================================*/
    /*!
        @brief Error値指定のDialogClose
    */
    /*==========================================================================*/
    public void CloseItemsDialog(Dialog.Result result)
    {
        if (m_ItemsDialog.IsEnable())
        {
            // Clearing m_CompleteHandle first keeps handlers chained there from running on this
            // forced close.
            m_ItemsDialog.m_CompleteHandle = null;
            m_ItemsDialog.Close(result);
        }
    }
    /*==========================================================================*/
    /*!
        @brief Ladingアニメーションをデフォルトのものに設定する
    */
    /*==========================================================================*/
    public void SetDefaultLoadingAnimation()
    {
        // Skips the reload when the current sprite's name already contains "loading 01"; a
        // Contains check still matches with Unity's "(Clone)" suffix added.
        if (m_WaitingInfo.m_SpriteAnimation != null && m_WaitingInfo.m_SpriteAnimation.name.Contains("loading 01"))
        {
            return;
        }

        // The default animation is placed with no offset.
        m_WaitingInfo.ChangeSpriteAnimation(Resources.Load(DefaultLoadingSpriteAnimationPath), Vector3.zero);
    }
    /*==========================================================================*/
    /*!
        @brief Ladingアニメーションを差し替える
    */
    /*==========================================================================*/
    public void SetCustomLoadingAnimation(UnityEngine.Object baseObj)
    {
        // Custom animations are offset by GraphicsManager.loadingOffset and pass through the same
        // name check in ChangeSpriteAnimation.
        m_WaitingInfo.ChangeSpriteAnimation(baseObj, Singleton<GraphicsManager>.I.loadingOffset);
    }
    //@}
}
