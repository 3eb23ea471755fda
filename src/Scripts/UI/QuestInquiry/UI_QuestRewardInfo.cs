/*
 * Shows up to five reward item banners on the quest start screen. Setup runs only once per
 * instance. It clears old banners, requests every reward image in one async load, and builds
 * banners from the results in the callback. Banners fill m_Items from index 0 without gaps, so
 * ClearList and SetLabelColor stop at the first empty slot. OnDestroy releases the resources
 * loaded under this owner.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト開始画面の報酬を表示
/// </summary>
public class UI_QuestRewardInfo : MonoBehaviour
{
    static readonly int ITEM_COUNT_MAX = 5;

    [SerializeField]
    UIGridCustom m_ItemListGrid = null;

    UI_RewardItemQuestBanner[] m_Items = new UI_RewardItemQuestBanner[ITEM_COUNT_MAX];

    bool m_loadRequested;

    public void Setup(List<ItemModel.Param> rewardItems, bool isQuestLocked)
    {
        // After the first request, later calls are ignored even when given different items.
        if (m_loadRequested) return;

        ClearList();

        var paths = new List<string>(rewardItems.Count);
        for (var i = 0; i < rewardItems.Count; i++)
        {
            paths.Add(rewardItems[i].GetImagePath());
        }

        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (asset) =>
        {
            // The callback can arrive after this component is destroyed; Unity's null check on
            // this catches that.
            if (this == null || asset == null || asset.results == null) return;
            for (var i = 0; i < rewardItems.Count; i++)
            {
                // Example: with 7 rewards, all 7 images are requested, but only indices 0 to 4
                // become banners.
                if (i == ITEM_COUNT_MAX)
                    break;

                var row = rewardItems[i];

                var image_path = row.GetImagePath();
                Texture2D tex = null;

                tex = asset.results[image_path].asset as Texture2D;

                var item = UI_RewardItemQuestBanner.Create(m_ItemListGrid.transform);
                item.SetItem(row, tex, !isQuestLocked);

                m_Items[i] = item;
            }

            m_ItemListGrid.Reposition();

        }, true);

        m_loadRequested = true;
    }

    void ClearList()
    {
        for (var i = 0; i < ITEM_COUNT_MAX; i++)
        {
            // The first empty slot ends the loop, since slots are filled contiguously from 0.
            if (m_Items[i] == null)
                break;
            Destroy(m_Items[i].gameObject);
            m_Items[i] = null;
        }
    }

    public void SetLabelColor(Color color)
    {
        for (var i = 0; i < ITEM_COUNT_MAX; i++)
        {
            if (m_Items[i] == null)
                break;
            m_Items[i].SetLabelColor(color);
        }
    }

    void OnDestroy()
    {
        // Unloads only while the manager still exists, since its singleton may already be gone at
        // teardown.
        if (Singleton<ResourceManager>.IsValid())
            Singleton<ResourceManager>.I.Unload(this);
    }
}
