/*
 * Shows or hides its root depending on whether any visible ticket among the given ids has an
 * impending expiration. It re-checks on Setup and on each player stock-item update while enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaTicketLimitAlert : MonoBehaviour
{
    [SerializeField]
    private GameObject m_root;

    private int[] m_iIds;

    /// <summary>
    /// Subscribes only while enabled and only when the manager and player exist; OnDisable removes
    /// the same handler.
    /// </summary>
    void OnEnable()
    {
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null)
        {
            Singleton<GlobalDataManager>.I.m_Player.OnStockItemUpdated += OnStockItemUpdated;
        }
    }

    void OnDisable()
    {
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null)
        {
            Singleton<GlobalDataManager>.I.m_Player.OnStockItemUpdated -= OnStockItemUpdated;
        }
    }

    private void OnStockItemUpdated(PlayerModel.Param sender)
    {
        Refresh();
    }

    public void Setup(IEnumerable<int> iIds)
    {
        // Copies the ids so later changes to the caller's sequence don't affect refreshes.
        m_iIds = iIds.ToArray();
        Refresh();
    }

    private void Refresh()
    {
        // Stock updates that arrive before Setup are ignored.
        if (m_iIds == null)
        {
            return;
        }

        bool exist = UI_Gacha.GetVisibleTickets(m_iIds).Any(item => item.HasImpendingExpiration());
        m_root.TrySetActive(exist);
    }
}
