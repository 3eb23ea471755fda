/*
 * Paged monster book screen. Open shows the menus and creates the detail, mission, jump and sort
 * sub-screens, then chains three asynchronous steps: it loads the background, requests the current
 * page (forced) and builds the menu, and only then reports completion. Every page change, jump or
 * sort goes through RequestMonsterList, which replaces m_MonsterList and caches thumbnails before
 * SetupMenu rebuilds the icons and labels from it. Close releases the sub-screens, destroys the
 * icons and unloads the background.
 */
using UnityEngine;
using System.Collections.Generic;
using MonsterBookExtension;

/// <summary>
/// モンスター図鑑
/// </summary>
public class UI_MonsterBook : UIController
{
    [SerializeField]
    private UIGrid m_Grid;
    [SerializeField]
    private Transform m_Anchor;
    [SerializeField]
    private UILabel m_PageLabel;
    [SerializeField]
    private UILabel m_CollectionNumLabel;
    [SerializeField]
    private UILabel m_SortLabel;
    [SerializeField]
    private UIButton m_LeftButton;
    [SerializeField]
    private UIButton m_RightButton;
    [SerializeField]
    private UI_NewIcon m_MissionNewIcon;
    [SerializeField]
    private UI_CheckIcon m_MissionClearIcon;
    private UI_MonsterBookDetail m_MonsterBookDetail;
    private UI_MonsterBookJumpDialog m_MonsterBookJumpDialog;
    private UI_MonsterBookMission m_MonsterBookMission;
    private UI_MonsterBookSortList m_MonsterBookSortDialog;
    /// <summary>
    /// Holds the current page's server result and is replaced wholesale on each request; page,
    /// maxPage, totals and the entry list are all read from it.
    /// </summary>
    private MonsterBook.MonsterListModel.Param m_MonsterList = new MonsterBook.MonsterListModel.Param();
    /// <summary>
    /// Room for 25 icons is reserved up front; the list is emptied and refilled on every page
    /// build.
    /// </summary>
    private List<UI_MonsterIcon> m_MonsterIconList = new List<UI_MonsterIcon>(25);

    public override void Open(System.Action<bool> onComplete)
    {
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);
        m_MonsterBookDetail = MonsterBookHelper.UI.Create<UI_MonsterBookDetail>(this.transform.parent);
        m_MonsterBookMission = MonsterBookHelper.UI.Create<UI_MonsterBookMission>(Singleton<UIManager>.I.SystemGUIParent.transform);
        m_MonsterBookJumpDialog = MonsterBookHelper.UI.Create<UI_MonsterBookJumpDialog>(Singleton<UIManager>.I.SystemGUIParent.transform);
        m_MonsterBookSortDialog = MonsterBookHelper.UI.Create<UI_MonsterBookSortList>(Singleton<UIManager>.I.SystemGUIParent.transform);
        // Nested callbacks force the order: the background exists before the list is fetched, and
        // the icons are built only once the thumbnails are cached.
        this.SetupBgData(() => {
            this.RequestMonsterList(m_MonsterList.page, () => {
                this.SetupMenu(onComplete);
            }, true);
        });
    }

    public override void Close()
    {
        MonsterBookHelper.UI.Release(m_MonsterBookDetail);
        MonsterBookHelper.UI.Release(m_MonsterBookMission);
        MonsterBookHelper.UI.Release(m_MonsterBookJumpDialog);
        MonsterBookHelper.UI.Release(m_MonsterBookSortDialog);
        m_MonsterIconList.DestroyAndClear<UI_MonsterIcon>();
        // The same path and owner as the load in SetupBgData, so the background is unloaded here.
        Singleton<ResourceManager>.I.Unload(AssetModel.MonsterBook.GetBgPath(), this);
    }

    //===========================================================
    // 表示設定
    //===========================================================

    private void SetupMenu(System.Action<bool> onComplete)
    {
        this.SetupMonsterIcon();
        this.SetupMissionNewIcon();
        //  表示データを更新する
        m_PageLabel.text            = Message.Common_msg.MONSTER_BOOK_PAGEING.GetMessage(m_MonsterList.page + 1, m_MonsterList.maxPage.Natural());
        m_CollectionNumLabel.text   = Message.Common_msg.MONSTER_BOOK_PAGEING.GetMessage(m_MonsterList.collectionNum, m_MonsterList.total);
        // The sort type maps to a message ID by offset from SORT_001: type 1 gives SORT_001, type
        // 3 gives SORT_001 + 2. The enum order must match the message ID order.
        m_SortLabel.text            = ((Message.Common_msg)((int)Message.Common_msg.MONSTER_BOOK_SORT_001 + ((int)Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookType - 1))).GetMessage();
        m_LeftButton.isEnabled      = m_MonsterList.page > 0;
        // With maxPage 5, pages 0 to 3 enable the right button and page 4 disables it.
        m_RightButton.isEnabled     = m_MonsterList.page < m_MonsterList.maxPage - 1;
        onComplete.SafeInvoke(true);
    }

    private void SetupMonsterIcon()
    {
        // Destroys immediately so the old icons are no longer grid children when Reposition runs
        // at the end of this method.
        m_MonsterIconList.DestroyImmediateAndClear<UI_MonsterIcon>();
        for (int i = 0, size = m_MonsterList.monsterList.Count;i < size;i++) {
            MonsterBook.MonsterInfo monsterInfo = m_MonsterList.monsterList[i];
            UI_MonsterIcon monsterIcon = MonsterBookHelper.UI.Create<UI_MonsterIcon>(m_Grid.transform);
            monsterIcon.SetTapEnable(true);
            monsterIcon.SetRequestEnable(false);
            monsterIcon.SetMonsterInfo(monsterInfo);
            monsterIcon.SetTapHandler(this.OnTapMonsterIcon);
            monsterIcon.SetHatena(!monsterInfo.IsEncountered());
            monsterIcon.SetNewIcon(monsterInfo.IsNew());
            monsterIcon.Setup();
            m_MonsterIconList.Add(monsterIcon);
        }
        m_Grid.Reposition();
    }

    private void SetupBgData(System.Action onComplete)
    {

        Singleton<ResourceManager>.I.LoadAsyncRequest(AssetModel.MonsterBook.GetBgPath(), this, (AssetModel asset) => {
            Animation animation = MonsterBookHelper.UI.CreateFromAsset<Animation>(AssetModel.MonsterBook.GetBgPath(), m_Anchor.parent);
            // Divides by the lossy scale measured just after creation, so a background under a
            // parent scaled 0.5 gets a local scale of 2.
            animation.transform.SetLocalScale(1f / animation.transform.lossyScale.x, 1f / animation.transform.lossyScale.y, 1f / animation.transform.lossyScale.z);

            onComplete.SafeInvoke();
        }, true, false, true);
    }

    //===========================================================
    // ミッション
    //===========================================================

    private void SetupMissionNewIcon()
    {
        m_MissionClearIcon.gameObject.SetActive(Singleton<GlobalDataManager>.I.monsterBookData.hasReward);
        Singleton<GlobalDataManager>.I.monsterBookData.hasNewInfo = false;
    }

    /// <summary>
    /// リクエスト
    /// </summary>
    private void RequestMonsterList(int page, System.Action onComplete, bool force = false)
    {
        // Clamps into 0..max(1, maxPage) - 1, for example page 5 with maxPage 3 becomes 2 and -1
        // becomes 0, so Prev on the first page or Next on the last resolves to the current page.
        page = Mathf.Clamp(page, 0, m_MonsterList.maxPage.Natural() - 1);
        // An unforced request for the current page returns without calling onComplete, so the menu
        // is not rebuilt.
        if (page == m_MonsterList.page && !force) {
            return;
        }
        MonsterBookHelper.Network.MonsterList(page, (MonsterBook.MonsterListModel ret) => {
            // The frontal collider blocks input while the thumbnails load, and the list is swapped
            // before that load finishes.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            m_MonsterList = ret.result;
            //  サムネイルをキャッシュする
            Singleton<ResourceManager>.I.LoadAsyncRequest(ret.result.monsterList.GetThumbnailAssetsPath(), this, (AssetsModel assets) => {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                onComplete.SafeInvoke();
            }, true, false, true);
        });
    }

    /// <summary>
    /// モンスターをタップ
    /// </summary>
    private void OnTapMonsterIcon(UI_MonsterIcon monsterIcon)
    {
        MonsterBook.MonsterInfo monsterInfo = (MonsterBook.MonsterInfo)monsterIcon.GetMonsterInfo();
        // The sound plays at once, and the detail view opens only after the detail response
        // arrives.
        MonsterBookHelper.Network.MonsterDetail(monsterInfo, (MonsterBook.DetailModel ret) => {
            monsterIcon.SetNewIcon(false);
            m_MonsterBookDetail.SetCloseHandler(this.OnCloseMonsterBookDetail);
            m_MonsterBookDetail.SetMonsterInfo(monsterInfo);
            m_MonsterBookDetail.Setup();
            // Hiding the anchor removes the list while the detail is open;
            // OnCloseMonsterBookDetail shows it again.
            m_Anchor.gameObject.SetActive(false);
        });
        Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0);
    }

    private void OnCloseMonsterBookDetail(UI_MonsterBookDetail monsterBookDetail)
    {
        // The entry is marked read only when the detail closes, not when it opens.
        monsterBookDetail.GetMonsterInfo().SetAsRead();
        m_Anchor.gameObject.SetActive(true);
    }

    private void OnCloseMonsterBookMission()
    {
        this.SetupMissionNewIcon();
    }

    private void OnCloseSortDialog(ConfigModel.Param.SortTypeMonsterBook sortType, ConfigModel.Param.SortOrder sortOrder, List<ConfigModel.Param.FilterTypeMonsterBook> filterTypes)
    {
        Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookType     = sortType;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookOrder    = sortOrder;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.monsterBookFilterTypes   = filterTypes;

        // Forced because sorting or filtering changes what the same page number contains.
        this.RequestMonsterList(m_MonsterList.page, () => {
            this.SetupMenu(null);
        }, force:true);
    }

    //===========================================================
    // ボタンイベント
    //===========================================================

    private void OnButtonNext(GameObject gameObject)
    {
        // Not forced: at the last page the clamp keeps the page the same, so nothing is requested.
        this.RequestMonsterList(m_MonsterList.page + 1, () => {
            this.SetupMenu(null);
        }, false);
    }

    private void OnButtonPrev(GameObject gameObject)
    {
        this.RequestMonsterList(m_MonsterList.page - 1, () => {
            this.SetupMenu(null);
        }, false);
    }

    private void OnButtonJump(GameObject gameObject)
    {
        // The jump dialog gets the current page and count, and its chosen page is clamped like any
        // other request.
        m_MonsterBookJumpDialog.Setup(m_MonsterList.page, m_MonsterList.maxPage, (int selectPage) => {
            this.RequestMonsterList(selectPage, () => {
                this.SetupMenu(null);
            }, false);
        });
    }

    private void OnButtonMission(GameObject gameObject)
    {
        m_MonsterBookMission.SetCloseHandler(this.OnCloseMonsterBookMission);
        m_MonsterBookMission.Setup();
    }

    private void OnButtonSort(GameObject gameObject)
    {
        m_MonsterBookSortDialog.SetSortType(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookType);
        m_MonsterBookSortDialog.SetSortOrder(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookOrder);
        m_MonsterBookSortDialog.SetFilterTypes(Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.monsterBookFilterTypes);
        m_MonsterBookSortDialog.SetCloseHandler(this.OnCloseSortDialog);
        m_MonsterBookSortDialog.Setup();
    }

    private void OnButtonHelp(GameObject gameObject)
    {
        Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_MonsterBookHelp, null);
    }
}
