/*
 * Shows album stills one per screen in a horizontally wrapping, snap-to-center scroll list and
 * reports which still is centered and which is clicked. Setup builds one item per data entry from
 * the hidden template, centers the requested entry at once and reports it through the change
 * callback. After that, both the wrap content's center-item event and the end of each center-on
 * scroll feed UpdateCurrentItem, which calls the callback only when the centered index differs
 * from the last one. Clicks that arrive while a scroll is running are cached and replayed in
 * OnEndScroll once the scroll ends on the clicked item. m_CurrentIndex indexes both m_DataList and
 * m_ItemList, so the two lists must stay parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ShareHouseAlbumDetailList : MonoBehaviour
{
    [SerializeField]
    private UIScrollView m_ScrollView;

    [SerializeField]
    private UIWrapContent m_WrapContent;

    [SerializeField]
    private UICenterOnChild m_CenterOnChild;

    [SerializeField]
    private UIGrid m_ListGrid;

    [SerializeField]
    private GameObject m_OriginItem;

    [SerializeField]
    private Transform m_ListRoot;

    private Action<ShareHouseAlbumModel.StillData> m_OnChangeStill;

    private Action<UI_ShareHouseAlbumDetailListItem, int, int> m_OnClickStill;

    private List<ShareHouseAlbumModel.StillData> m_DataList = new List<ShareHouseAlbumModel.StillData>();

    private List<UI_ShareHouseAlbumDetailListItem> m_ItemList = new List<UI_ShareHouseAlbumDetailListItem>();

    /// <summary>
    /// Index of the centered item in both m_DataList and m_ItemList; Setup sets it to -1 before its
    /// first UpdateCurrentItem.
    /// </summary>
    private int m_CurrentIndex;

    private bool m_IsDuringDrag;

    /// <summary>
    /// A click that arrived mid-scroll; OnEndScroll replays it when the scroll ends on the same
    /// index, and ClearList drops it.
    /// </summary>
    private UI_ShareHouseAlbumDetailListItem m_ClickItemCache;

    public bool IsDragging
    {
        get
        {
            return m_IsDuringDrag;
        }
    }

    public Texture CurrentTexture
    {
        get
        {
            return m_ItemList[m_CurrentIndex].Texture;
        }
    }

    public UI_ShareHouseAlbumDetailListItem CurrentItem
    {
        get
        {
            // Returns null when the index is past the end, for example after OnClose has emptied
            // m_ItemList.
            if(m_ItemList.Count <= m_CurrentIndex)
            {
                return null;
            }

            return m_ItemList[m_CurrentIndex];
        }
    }

    private void Start()
    {
        // The template stays hidden so only its clones appear in the list.
        m_OriginItem.gameObject.SetActive(false);
        // スクロール設定.
        m_CenterOnChild.onStart = OnStartScroll;
        m_CenterOnChild.onFinished = OnEndScroll;
        BindWrapContentsEvent();
        var screenSize = UI_Util.GetScreenSize();
        // Each cell spans the width from UI_Util.GetScreenSize plus a 20-unit gap, and the wrap
        // content steps by the same amount so wrapping lines up with the grid; a 1334-wide screen
        // gives 1354.
        m_ListGrid.cellWidth = screenSize.x + 20;
        m_WrapContent.itemSize = (int)screenSize.x + 20;
    }

    /// <summary>
    /// WrapContentのイベント登録.
    /// </summary>
    private void BindWrapContentsEvent()
    {
        m_WrapContent.onUpdateCenterItem = UpdateCenterObject;
    }

    /// <summary>
    /// WrapContentのイベント登録解除.
    /// </summary>
    private void UnbindWrapContentsEvent()
    {
        m_WrapContent.onUpdateCenterItem = null;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="dataList">データリスト.</param>
    /// <param name="currentIndex">初期にセンターで合わせているインデックス.</param>
    /// <param name="onChangeStill">中央とき変更時用.</param>
    /// <param name="onClickStill">項目クリックとき用.</param>
    public void Setup(List<ShareHouseAlbumModel.StillData> dataList, int currentIndex, Action<ShareHouseAlbumModel.StillData> onChangeStill, Action<UI_ShareHouseAlbumDetailListItem, int, int> onClickStill)
    {
        ClearList();
        // With the center-item event unbound, UpdateCenterObject cannot fire while the items are
        // being created and wrapped; the event is bound again after WrapContent.
        UnbindWrapContentsEvent();
        m_IsDuringDrag = false;
        m_OnChangeStill = onChangeStill;
        m_OnClickStill = onClickStill;
        // The caller's list is kept by reference, not copied; ChangeStill and UpdateCurrentItem
        // index into it.
        m_DataList = dataList;
        for (int i = 0;i < dataList.Count; i ++)
        {
            GameObject go = Instantiate(m_OriginItem);
            go.name = "Item " + i;
            go.transform.SetParent(m_ListRoot, false);
            // Keeps the hierarchy order equal to the data order.
            go.transform.SetSiblingIndex(i);
            var item = go.GetComponent<UI_ShareHouseAlbumDetailListItem>();
            // Items report clicks to this class's OnClickStill rather than to the caller, so
            // clicks during a drag can be deferred.
            item.Setup(i, dataList[i], OnClickStill);
            m_ItemList.Add(item);
        }

        // Lays out the freshly added children before one of them is centered.
        m_WrapContent.SortBasedOnScrollMovement();
        m_WrapContent.WrapContent();
        BindWrapContentsEvent();
        // No item index is ever -1, so the UpdateCurrentItem call below always counts as a change
        // and reports the starting still.
        m_CurrentIndex = -1;

        // currentIndex must be a valid index into dataList; otherwise the indexing here throws.
        m_CenterOnChild.CenterOnImmediate(m_ItemList[currentIndex].transform, false);
        UpdateCurrentItem(m_ItemList[currentIndex]);
    }

    /// <summary>
    /// 図鑑を開いているの場合の画像置き換え.
    /// </summary>
    /// <param name="name">画像名.</param>
    public bool ChangeStill( string name )
    {
        // Both lists are range-checked because m_CurrentIndex is read from each of them.
        if (m_DataList.Count <= m_CurrentIndex)
        {
            return false;
        }
        if (m_ItemList.Count <= m_CurrentIndex)
        {
            return false;
        }

        var data = m_DataList[m_CurrentIndex];
        // Only names listed in the centered still's largeTexList are accepted; any other name
        // returns false without touching the item.
        if (data.largeTexList.Contains(name)==false)
        {
            return false;
        }

        var item = m_ItemList[m_CurrentIndex];

        item.Reload(name);

        return true;
    }

    public void OnClose()
    {
        ClearList();
    }


    /// <summary>
    /// 中央のオブジェクト更新.
    /// </summary>
    /// <param name="item">中央として映っているオブジェクト.</param>
    private void UpdateCenterObject(Transform item)
    {
        // UpdateCurrentItem ignores a null component, so an object without the item script changes
        // nothing.
        var listItem = item.gameObject.GetComponent<UI_ShareHouseAlbumDetailListItem>();
        UpdateCurrentItem(listItem);
    }

    /// <summary>
    /// スクロール開始時イベント.
    /// </summary>
    /// <param name="go">開始時に中心となっているオブジェクト</param>
    private void OnStartScroll(GameObject go)
    {
        // While this flag is set, OnClickStill caches clicks instead of forwarding them.
        m_IsDuringDrag = true;
    }

    /// <summary>
    /// 移動終了時イベント.
    /// </summary>
    void OnEndScroll()
    {
        m_IsDuringDrag = false;

        // When nothing is centered, only the drag flag is reset.
        var centerObj = m_CenterOnChild.centeredObject;
        if(centerObj == null)
        {
            return;
        }

        UI_ShareHouseAlbumDetailListItem item = centerObj.GetComponent<UI_ShareHouseAlbumDetailListItem>();
        UpdateCurrentItem(item);

        // A cached click fires only if its item is the one the scroll settled on; tapping item 3
        // while scrolling from 2 to 3 opens 3 once it centers, while a stop at 4 keeps the cache
        // until a later scroll ends on 3 or the list is cleared.
        if(m_ClickItemCache != null && m_ClickItemCache.Index == m_CurrentIndex)
        {
            OnClickStill(m_ClickItemCache);
            m_ClickItemCache = null;
        }
    }

    /// <summary>
    /// 現在のアイテムで変更時.
    /// </summary>
    /// <param name="next">新しく移動したアイテム.</param>
    private void UpdateCurrentItem(UI_ShareHouseAlbumDetailListItem next)
    {
        if(next == null)
        {
            return;
        }

        if(m_CurrentIndex == next.Index)
        {
            return;
        }

        // The item index equals its position in m_DataList because Setup assigned it from the loop
        // counter.
        m_CurrentIndex = next.Index;
        if(m_OnChangeStill != null)
        {
            m_OnChangeStill(m_DataList[m_CurrentIndex]);
        }
    }

    private void ClearList()
    {

        for(int i = 0;i < m_ItemList.Count; i ++)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied now so
            // properties stop returning the old items.
            Destroy(m_ItemList[i].gameObject);
        }

        m_ItemList.Clear();
        // A cached click would refer to a destroyed item, so it is dropped as well.
        m_ClickItemCache = null;
    }

    private void OnClickStill(UI_ShareHouseAlbumDetailListItem item)
    {
        // During a scroll the click is kept for OnEndScroll; a newer click replaces an older one.
        if(m_IsDuringDrag)
        {
            m_ClickItemCache = item;
            return;
        }

        if (m_OnClickStill != null)
        {
            // The item's current widget width and height are passed along with it.
            m_OnClickStill(item, item.Width, item.Height);
        }
    }
}
