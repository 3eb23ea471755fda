/*
 * A popup panel where the user picks which present types to hide and one sort order. Filter
 * buttons report clicks through a delegate registered in Awake, and the panel toggles their omit
 * state but refuses to hide the last visible type. Open stores the close callback and snapshots
 * the current hidden types and sort order. Cancel restores that snapshot and reports no change,
 * while OK compares the current state with the snapshot and passes the result to the callback.
 */
using System.Linq;
using Param = PresentModel.Param;
using TypeIndex = PresentModel.Param.TypeIndex;
using UnityEngine;

public class UI_PresentFilter : MonoBehaviour
{

    public delegate void OnClose(bool isChange);

    private OnClose m_OnClose;
    [SerializeField]
    private System.Collections.Generic.List<UI_PresentFilterButton> m_FilterButtonList =
        new System.Collections.Generic.List<UI_PresentFilterButton>();
    [SerializeField]
    private System.Collections.Generic.List<UI_PresentSortButton> m_SortButtonList =
        new System.Collections.Generic.List<UI_PresentSortButton>();

    void Awake()
    {
        for (int i = 0; i < m_FilterButtonList.Count; ++i)
        {
            m_FilterButtonList[i].AddListener(OnClickFilterButton);
        }
    }

    public TypeIndex[] CurrentHideFilters()
    {
        // The array follows m_FilterButtonList order, so two calls list the same types in the same
        // order; IsChangeFromOpened's position-by-position comparison depends on this.
        var result = m_FilterButtonList.Where((b) => b.IsOmit).Select((b) => b.TypeIndex).ToArray();
        return result;
    }

    public Param.SortOrder CurrentSortOrder()
    {

        if (m_SortButtonList == null)
        {
            return Param.SortOrder.Asc;
        }

        // The first non-null selected button in list order wins, and Asc is returned when the list
        // is null or nothing is selected.
        for (int i = 0; i < m_SortButtonList.Count; ++i)
        {
            var button = m_SortButtonList[i];
            if (button == null)
            {
                continue;
            }
            if (button.IsSelect)
            {
                return button.SortOrder;
            }
        }
        return Param.SortOrder.Asc;
    }

    public void SetHideFilterAndSortOrder(Param.TypeIndex[] currentHideFilterSettings, Param.SortOrder currentSortOrder)
    {
        // A null argument is treated as hiding nothing, so every filter button ends up shown.
        currentHideFilterSettings = currentHideFilterSettings ?? new Param.TypeIndex[0];
        for (int i = 0; i < m_FilterButtonList.Count; ++i)
        {
            var button = m_FilterButtonList[i];
            bool isOmit = currentHideFilterSettings.Where((o) => o == button.TypeIndex).Any();
            button.SetOmitStatus(isOmit);
        }

        for (int i = 0; i < m_SortButtonList.Count; ++i)
        {
            var button = m_SortButtonList[i];
            // Only buttons whose order equals currentSortOrder are selected; if none match,
            // CurrentSortOrder falls back to Asc.
            bool isOmit = button.SortOrder == currentSortOrder;
            button.SetSelect(isOmit);
        }
    }

    private Param.TypeIndex[] m_HideFilterWhenOpened;
    private Param.SortOrder m_SortOrderWhenOpened;
    public void Open(OnClose onClose)
    {
        m_OnClose = onClose;

        this.gameObject.SetActive(true);
        // This snapshot feeds both IsChangeFromOpened and the cancel restore, so Open must run
        // before either close handler.
        m_HideFilterWhenOpened = this.CurrentHideFilters();
        m_SortOrderWhenOpened = this.CurrentSortOrder();
    }

    private bool IsChangeFromOpened()
    {
        bool isFilterChanged = false;
        var result = this.CurrentHideFilters();
        // Example: [A] hidden at open and [A, B] now gives different lengths, so the filter counts
        // as changed; equal lengths are compared element by element.
        if (m_HideFilterWhenOpened.Length != result.Length)
        {
            isFilterChanged = true;
        }
        else
        {
            for (int i = 0; i < result.Length; ++i)
            {
                var t1 = m_HideFilterWhenOpened[i];
                var t2 = result[i];

                if (t1 != t2)
                {
                    isFilterChanged = true;
                    break;
                }
            }
        }

        var isSortChanged = m_SortOrderWhenOpened != this.CurrentSortOrder();
        return isFilterChanged || isSortChanged;
    }

    private void Close(bool isChange)
    {
        // The callback runs while the panel is still active, and deactivation happens afterwards.
        if (m_OnClose != null)
        {
            m_OnClose.Invoke(isChange);
        }
        this.gameObject.SetActive(false);
    }

    private int GetEnableFilterCount()
    {
        var count = 0;
        for (int i = 0; i < m_FilterButtonList.Count; ++i)
        {
            // Only filters that are not omitted are counted.
            count += (m_FilterButtonList[i].IsOmit ? 0 : 1);
        }
        return count;
    }
    void OnClickSortButton(GameObject bt)
    {
        // The clicked object is walked up to its sort button, and every button is then set so that
        // only that one is selected.
        var target = bt.gameObject.GetComponentInParent<UI_PresentSortButton>();
        for (int i = 0; i < m_SortButtonList.Count; ++i)
        {
            var button = m_SortButtonList[i];
            bool isSelected = (target == button);
            button.SetSelect(isSelected);
        }
    }

    void OnClickFilterButton(UI_PresentFilterButton button)
    {
        // Example: with three filters and two hidden, clicking the visible one gives a count of 1
        // and a button that is not omitted, so the dialog is shown and nothing toggles. Clicking a
        // hidden one still toggles it back on.
        var isSelectLast = (this.GetEnableFilterCount() == 1) && (!button.IsOmit);
        if (isSelectLast)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                                                       Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_FILTER_SELECTED_ALL),
                                                       (Dialog.Result ret) =>
            {
                ;
            },
                                                       false
            );
            return;
        }

        button.SetOmitStatus(!button.IsOmit);
    }

    void OnClickClose(GameObject button)
    {
        // Restoring the snapshot undoes every toggle made since Open, and Close(false) tells the
        // caller that nothing changed.
        this.SetHideFilterAndSortOrder(m_HideFilterWhenOpened, m_SortOrderWhenOpened);
        Close(false);
    }

    void OnClickOK(GameObject button)
    {
        // OK keeps the current choices and reports whether they differ from the snapshot.
        Close(IsChangeFromOpened());
    }
}
