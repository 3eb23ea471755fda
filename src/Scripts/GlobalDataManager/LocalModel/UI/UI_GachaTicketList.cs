/*
 * Pages through a list of ticket items. Open copies the models, sorts them by expire date, resets
 * the pager to page 0 and shows the total count. It then either builds and draws one page of
 * reusable rows or shows an empty caption. The pager's next/prev callbacks are wired only while
 * enabled and redraw the current page. The back button hides the object and fires the close
 * callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_GachaTicketList : MonoBehaviour
{
    [SerializeField]
    private UI_RuneTab.PagerInfo m_pager;

    [SerializeField]
    private UIScrollView m_scroll;
    [SerializeField]
    private UIGrid m_grid;

    [SerializeField]
    private UILabel m_labelCount;
    [SerializeField]
    private GameObject m_captionEmpty;

    /// <summary>
    /// Holds all ticket models, sorted; m_items holds the reusable row views, one page's worth.
    /// </summary>
    private List<ItemModel.Param> m_itemModels = new List<ItemModel.Param>(32);
    private List<UI_GachaTicketItem> m_items = new List<UI_GachaTicketItem>(32);

    private Action m_onClose;

    private void OnEnable()
    {
        // Both directions redraw the same way, so one handler serves both.
        m_pager.OnPageNext = OnPageChanged;
        m_pager.OnPagePrev = OnPageChanged;
    }

    private void OnDisable()
    {
        m_pager.OnPageNext = null;
        m_pager.OnPagePrev = null;
    }

    private void OnDestroy()
    {
        m_onClose = null;
    }

    public void Open(IEnumerable<ItemModel.Param> items, Action onClose = null)
    {
        m_onClose = onClose;

        m_itemModels.Clear();
        m_itemModels.AddRange(items);
        // The sort runs before the pager and rows are set up, so page 0 shows the first entries in
        // expire-date order.
        m_itemModels.Sort(ItemModel.SortByExpireDate);

        // ページャ更新
        m_pager.TotalRowCount = m_itemModels.Count;
        m_pager.CurrentPage = 0;

        // 総数更新
        m_labelCount.text = m_itemModels.GetTotalCount().ToString();

        // リスト更新
        if (m_itemModels.Count > 0)
        {
            m_captionEmpty.SetActive(false);

            // コンテンツ更新
            CachePageContent();
            // Draws page 0 directly once enough row views exist.
            OnPageChanged(0);
        }
        else
        {
            m_captionEmpty.SetActive(true);

            // With no models, every existing row is hidden and only the empty caption shows.
            HidePageContent();
        }
    }

    void Close()
    {
        gameObject.SetActive(false);

        // The field is cleared before the call, so a second Close does nothing and a callback that
        // reopens the list with a new handler keeps it.
        Action callback = m_onClose;
        m_onClose = null;
        callback.SafeInvoke();
    }

    private void CachePageContent()
    {
        var parent = m_grid.transform;
        var prefab = Resources.Load("UI/Prefabs/Gacha/UI_GachaTicketItem");

        // Creates rows until there are CountPerPage of them; rows are never removed, so later Open
        // calls reuse them.
        int pageHeadIndex = m_pager.CountPerPage;
        while (m_items.Count < pageHeadIndex)
        {
            var itemObj = Instantiate(prefab) as GameObject;
            itemObj.transform.SetParent(parent, false);
            m_items.Add(itemObj.GetComponent<UI_GachaTicketItem>());
        }
    }

    private void HidePageContent()
    {
        m_items.ForEach(item => item.gameObject.TrySetActive(false));
    }

    private void InitPageContent(int page)
    {
        // With 10 rows per page and 25 models, page 2 gives offset 20 and max 25, so five rows are
        // filled and five hidden.
        int offset = page * m_pager.CountPerPage;
        int max = Mathf.Min(offset + m_pager.CountPerPage, m_itemModels.Count);

        // 表示するモデルを詰める
        int dispCount = 0;
        for (int i = offset; i < max; i++)
        {
            var item = m_items[dispCount];
            var itemModel = m_itemModels[i];

            item.gameObject.TrySetActive(true);
            item.Open(itemModel);

            dispCount++;
        }

        // 詰めで余ったやつ隠し
        for (int i = dispCount, n = m_items.Count; i < n; i++)
        {
            var item = m_items[i];

            item.gameObject.TrySetActive(false);
        }

        // Repositions the grid after visibility changes, so hidden rows leave no gaps.
        m_grid.Reposition();
    }

    private void ResetScrollPosition()
    {
        m_scroll.ResetPosition();
    }

    //イベント
    void OnPageChanged(int page)
    {
        // ページ初期化
        InitPageContent(page);
        ResetScrollPosition();
    }

    private void OnButton(GameObject buttonObj)
    {
        string name = buttonObj.name;
        switch (name)
        {
        case "Button Page +":
            m_pager.PageNext();
            break;
        case "Button Page -":
            m_pager.PagePrev();
            break;
        case "Button Page Last":
            m_pager.PageLast();
            break;
        case "Button Page First":
            m_pager.PageFirst();
            break;
        case "Button Back":
            Close();
            break;
        }
    }
}
