/*
 * Builds a wrapping carousel of area banners with page dots and advances it on a timer.
 * GenerateBunnerDataList turns quest event data into banner entries. Setup clones a hidden
 * template banner for each entry, plus one page dot per banner when there are two or more. Update
 * moves the carousel to the next banner every m_Interval seconds. Callbacks from the centering
 * helper, the scroll view and the wrap content keep m_CurrentIndex, m_IsDrag and m_AnimTimer
 * matched to the banner shown in the center. Setup only appends, so call Init first when
 * rebuilding: it destroys the old banners and dots and sets m_IsInit, which Setup clears at its
 * end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UI_AreaBannerList : MonoBehaviour
{
    /// <summary>
    /// バナーとして利用するデータ
    /// </summary>
    public class Data
    {
        /// <summary>
        /// A value of -1 marks the placeholder "no event" banner; OnClickBunner drops negative ids
        /// before they reach the caller's callback.
        /// </summary>
        public int locationId;
        public string imagePath;
    }

    #region Serialize
    /// <summary>
    /// Seconds between automatic advances, counted by m_AnimTimer in Update.
    /// </summary>
    [SerializeField]
    private float m_Interval = 2.0F;
    /// <summary>
    /// Template banner. Awake hides it and Setup clones it once per entry; it must carry a
    /// UI_AreaBanner component.
    /// </summary>
    [SerializeField]
    private GameObject m_OriginalBanner = null;
    [SerializeField]
    private Transform m_ListRoot = null;
    [SerializeField]
    private UICenterOnChild m_CenterOnChild = null;
    [SerializeField]
    private UIWrapContent m_WrapContent = null;
    [SerializeField]
    private UIScrollView m_ScrollView = null;
    [SerializeField]
    private Transform m_PageRoot = null;
    [SerializeField]
    private UIGridCustom m_PageGrid = null;
    /// <summary>
    /// Template page dot, cloned once per banner when there are at least two.
    /// </summary>
    [SerializeField]
    private UISprite m_PageOrigin = null;
    #endregion

    /// <summary>
    /// クリック時のコールバック
    /// </summary>
    private Action<int> m_OnClickBunner;
    private List<UI_AreaBanner> m_AreaBunnerList = new List<UI_AreaBanner>();
    private List<UISprite> m_PageList = new List<UISprite>();
    /// <summary>
    /// Seconds since the last advance. It is reset by drag start, auto-scroll start and finish,
    /// center changes and SetCenterBunner, so the full interval restarts after any movement.
    /// </summary>
    private float m_AnimTimer;
    /// <summary>
    /// Index of the centered banner. Update advances it, and OnUpdateCenterItem overwrites it with
    /// the centered banner's own Index.
    /// </summary>
    private int m_CurrentIndex;
    /// <summary>
    /// Set by drag start or auto-scroll start and cleared only in OnFinishAutoScroll; while it is
    /// set, Update neither counts nor advances.
    /// </summary>
    private bool m_IsDrag;
    /// <summary>
    /// Set by Init and cleared near the end of Setup; while it is set, OnUpdateCenterItem ignores
    /// center changes caused by the rebuild.
    /// </summary>
    private bool m_IsInit;

    #region Unity lifecycle
    private void Awake()
    {
        // The template stays hidden; clones are activated one by one in Setup.
        this.m_OriginalBanner.gameObject.SetActive(false);

        this.m_CenterOnChild.onStart = this.OnStartAutoScroll;
        this.m_CenterOnChild.onFinished = this.OnFinishAutoScroll;

        this.m_ScrollView.onDragStart = this.OnStartDrag;

        this.m_WrapContent.onUpdateCenterItem = this.OnUpdateCenterItem;

        // The page grid stays disabled; Setup lays out the dots itself by calling Reposition.
        this.m_PageGrid.enabled = false;
    }
    /// <summary>
    /// Updateは更新時のみ呼ばれる
    /// </summary>
    private void Update()
    {
        // With zero or one banner there is nothing to rotate, so the timer never runs.
        if (m_AreaBunnerList.Count <= 1)
        {
            return;
        }

        if (this.m_IsDrag == true)
        {
            // ドラッグ中はスルー
            return;
        }

        this.m_AnimTimer += Time.deltaTime;

        if (this.m_AnimTimer >= this.m_Interval)
        {
            this.m_AnimTimer = 0.0F;
            // Wraps around to the first banner. For example, with 3 banners, index 2 becomes (2 +
            // 1) % 3 = 0.
            this.m_CurrentIndex = (this.m_CurrentIndex + 1) % this.m_AreaBunnerList.Count;
            this.SetCenterBunner(this.m_CurrentIndex);
        }
    }
    /// <summary>
    /// 破棄
    /// </summary>
    private void OnDestroy()
    {
        // Removes every handler set in Awake, so the scroll components stop calling into this
        // object once it is gone; the null checks cover references that are already destroyed.
        m_OnClickBunner = null;

        if (this.m_CenterOnChild != null)
        {
            // CenterOnChildのコールバックを解除
            this.m_CenterOnChild.onStart  = null;
            this.m_CenterOnChild.onFinished = null;
        }

        if (this.m_ScrollView != null)
        {
            this.m_ScrollView.onDragStart = null;
        }

        if (this.m_WrapContent != null)
        {
            this.m_WrapContent.onUpdateCenterItem = null;
        }
    }
    #endregion

    /// <summary>
    /// 表示用データを生成する
    /// </summary>
    /// <returns></returns>
    public static UI_AreaBannerList.Data[] GenerateBunnerDataList(QuestEventListModel.Param param)
    {
        // The result always has at least one entry: a placeholder when there are no events, the
        // first event when there are no top banners, otherwise one entry per top banner. Setup
        // depends on this.
        List<UI_AreaBannerList.Data> dataList = new List<UI_AreaBannerList.Data>();

        if (param == null || param.events == null || param.events.Count <= 0)
        {
            // テーブルがからの場合は表示するバナーなし
            UI_AreaBannerList.Data noEventData = new UI_AreaBannerList.Data();
            // The placeholder uses the not-found advertise image, and its negative id makes taps
            // on it do nothing.
            noEventData.locationId = -1;
            noEventData.imagePath = LocationEventModel.Param.GetAdvertiseNotFoundImgPath();
            dataList.Add(noEventData);

            return dataList.ToArray();
        }

        if (param.topBannerList == null || param.topBannerList.Count <= 0)
        {
            // 個別のバナーがない

            LocationEventModel.Param tmp = param.events[0];
            UI_AreaBannerList.Data dataTmp = new UI_AreaBannerList.Data();
            dataTmp.locationId = tmp.locationId;
            dataTmp.imagePath = LocationEventModel.Param.GetAdvertiseImgPath(tmp.advertiseImg);

            dataList.Add(dataTmp);
        }
        else
        {
            // One entry per top banner, in list order; the event list is then ignored.
            for (int i = 0; i < param.topBannerList.Count; i++)
            {
                QuestEventListModel.EventTopBannerInfo info = param.topBannerList[i];
                
                UI_AreaBannerList.Data dataTmp = new UI_AreaBannerList.Data();
                dataTmp.locationId = info.locationId;
                dataTmp.imagePath = LocationEventModel.Param.GetAdvertiseImgPath(info.advertiseImg);

                dataList.Add(dataTmp);
            }
        }

        return dataList.ToArray();
    }

    /// <summary>
    /// セットアップ処理
    /// </summary>
    /// <param name="dataList"></param>
    public void Setup(Data[] dataList, Action<int> onClickBunner, bool isTapFlag)
    {
        this.m_OnClickBunner = onClickBunner;

        // バナー
        for (int i = 0; i < dataList.Length; i++)
        {
            Data data = dataList[i];

            // Each clone gets sibling index i and the name ItemN, so child order matches dataList
            // before the wrap content arranges them.
            GameObject newObj = Instantiate(this.m_OriginalBanner) as GameObject;
            newObj.name = String.Format("Item{0}", i);
            newObj.transform.SetParent(this.m_ListRoot, false);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.SetSiblingIndex(i);
            newObj.gameObject.SetActive(true);

            UI_AreaBanner areaBanner = newObj.GetComponent<UI_AreaBanner>();
            // Index i is stored in the banner and read back later as Index by OnUpdateCenterItem
            // and UpdatePage.
            areaBanner.Initialize(i, data, this.OnClickBunner, isTapFlag);
            this.m_AreaBunnerList.Add(areaBanner);
        }

        // Lets the wrap content arrange the new children; the scroll offset is then reset to the
        // origin.
        this.m_WrapContent.SortBasedOnScrollMovement();

        this.ResetScrollView();

        // ページ
        var bannerNum = this.m_AreaBunnerList.Count;
        // Dots appear only for two or more banners. With one banner m_PageList stays empty, and
        // UpdatePage returns early because index 0 is not below count 0.
        if (bannerNum > 1)
        {
            for (int i = 0; i < bannerNum; i++)
            {
                GameObject newObj = Instantiate(this.m_PageOrigin.gameObject) as GameObject;
                newObj.name = String.Format("Page{0}", i);
                newObj.transform.SetParent(this.m_PageRoot, false);
                newObj.transform.localPosition = Vector3.zero;
                newObj.transform.SetSiblingIndex(i);
                newObj.gameObject.SetActive(true);

                UISprite pageUI = newObj.GetComponent<UISprite>();
                this.m_PageList.Add(pageUI);
            }
        }
        this.m_PageGrid.Reposition();

        // Requires at least one banner; m_CurrentIndex is 0 after Init, so the first banner's dot
        // is lit.
        this.UpdatePage(this.m_AreaBunnerList[this.m_CurrentIndex].Index);

        // m_IsInit is cleared before centering, so center-change callbacks from here on update the
        // index and the dots.
        this.m_IsInit = false;
        this.m_CenterOnChild.CenterOnImmediate(this.m_AreaBunnerList[this.m_CurrentIndex].transform, true);
    }
    /// <summary>
    /// スクロールビュー位置をリセット
    /// </summary>
    private void ResetScrollView()
    {
        // Returns quietly if the scroll view or its UIPanel is missing.
        if (m_ScrollView == null)
        {
            return;
        }

        UIPanel panel = m_ScrollView.gameObject.GetComponent<UIPanel>();

        if (panel == null)
        {
            return;
        }

        Util.ClearPanelScroll(panel, Vector3.zero);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        this.m_CurrentIndex = 0;
        this.m_IsInit = true;

        this.ClearList();
        this.ClearPageList();
    }
    /// <summary>
    /// リストをクリアする
    /// </summary>
    private void ClearList()
    {
        for (int i = 0; i < m_AreaBunnerList.Count; i++)
        {
            // Pending image loads are stopped first. DestroyImmediate removes the objects at once,
            // so a Setup in the same frame does not find old banners still under m_ListRoot.
            this.m_AreaBunnerList[i].StopLoad();
            DestroyImmediate(this.m_AreaBunnerList[i].gameObject);
        }

        this.m_AreaBunnerList.Clear();
    }
    /// <summary>
    /// ページリストをクリアする
    /// </summary>
    private void ClearPageList()
    {
        for (int i = 0; i < m_PageList.Count; i++)
        {
            // Destroy only takes effect at the end of the frame, so each dot is hidden first and
            // never shows beside the new ones.
            this.m_PageList[i].gameObject.SetActive(false);
            Destroy(this.m_PageList[i].gameObject);
        }

        this.m_PageList.Clear();
    }
    /// <summary>
    /// ページの状態を更新する
    /// </summary>
    /// <param name="index"></param>
    private void UpdatePage(int index)
    {
        // An index outside the dot list does nothing, which also covers the case with no dots.
        if (index >= this.m_PageList.Count)
        {
            return;
        }

        for (int i = 0; i < this.m_PageList.Count; i++)
        {
            // Every dot is turned off, then only the selected one is turned on.
            this.m_PageList[i].spriteName = "quest_deck_off";
        }

        this.m_PageList[index].spriteName = "quest_deck_on";
    }

    /// <summary>
    /// バナーがクリックされた時の処理
    /// </summary>
    /// <param name="locationId"></param>
    private void OnClickBunner(int locationId)
    {
        // Negative ids, such as the placeholder's -1, are swallowed here.
        if (locationId < 0)
        {
            return;
        }

        if (this.m_OnClickBunner != null)
        {
            this.m_OnClickBunner(locationId);
        }
    }
    /// <summary>
    /// バナーをセンターに持ってくる
    /// </summary>
    /// <param name="index"></param>
    private void SetCenterBunner(int index)
    {
        // Out-of-range indexes are ignored. Otherwise the timer restarts and the centering helper
        // animates to the banner at m_CurrentIndex, which Update sets just before calling.
        if (index >= this.m_AreaBunnerList.Count)
        {
            return;
        }

        this.m_AnimTimer = 0.0F;
        this.m_CenterOnChild.CenterOn(this.m_AreaBunnerList[this.m_CurrentIndex].transform);
    }
    /// <summary>
    /// ドラッグ開始
    /// </summary>
    private void OnStartDrag()
    {
        // Stops auto-advance for the rest of the drag; the flag is cleared only in
        // OnFinishAutoScroll.
        this.m_IsDrag = true;
        this.m_AnimTimer = 0.0F;
    }
    /// <summary>
    /// 自動スクロール時に呼ばれる
    /// </summary>
    /// <param name="obj"></param>
    private void OnStartAutoScroll(GameObject obj)
    {
        // Automatic centering counts as a drag, so Update cannot start another advance while the
        // animation runs.
        this.m_IsDrag = true;
        this.m_AnimTimer = 0.0F;
    }
    /// <summary>
    /// 自動スクロール終了時に呼ばれる
    /// </summary>
    private void OnFinishAutoScroll()
    {
        this.m_IsDrag = false;
        this.m_AnimTimer = 0.0F;
    }
    /// <summary>
    /// 中央に位置する要素の更新時に呼ばれる
    /// </summary>
    /// <param name="item"></param>
    private void OnUpdateCenterItem(Transform item)
    {
        // Ignored while a rebuild is in progress between Init and the end of Setup.
        if (m_IsInit)
        {
            return;
        }

        UI_AreaBanner bunner = item.gameObject.GetComponent<UI_AreaBanner>();

        if (bunner != null)
        {
            this.m_AnimTimer = 0.0F;
            // Uses the banner's stored Index instead of its child position, because the wrap
            // content reorders the transforms.
            this.m_CurrentIndex = bunner.Index;
            this.UpdatePage(this.m_CurrentIndex);
        }
    }
}
