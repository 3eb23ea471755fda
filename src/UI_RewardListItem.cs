/*
 * Fills one mission reward row: the target count label with an optional repeat note, and reward
 * icons built from the UI_TownMissionIcon prefab under the slots in m_ItemsObj.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/**
 * @brief ミッション画面リストアイテムの報酬クラス
 */
public class UI_RewardListItem : MonoBehaviour
{
    [SerializeField]
    private UILabel m_RewardNumLabel;
    [SerializeField]
    private UILabel m_EveryLabel;
    [SerializeField]
    private List<GameObject> m_ItemsObj = new List<GameObject>();

    public void Open(GlobalDataManager.RewardItem reward, string tag)
    {
        // For a looping reward with targetNum 10, loopNum 5 and tag pt, the labels read 10pt
        // followed by a line saying more, and every 5pt.
        m_RewardNumLabel.text = reward.targetNum.ToString() + tag;
        if (reward.loop == 1)
        {
            m_EveryLabel.text = "every " + reward.loopNum + tag;
            m_RewardNumLabel.text = m_RewardNumLabel.text + "\nmore";
        }
        else
        {
            m_EveryLabel.text = string.Empty;
        }

        int index = 0;
        // アイテム表示
        if (reward.items.Count > 6)
        {
            // More than six items collapse into one summary icon in the first slot, shown by box
            // rarity.
            makeIcon(m_ItemsObj[index].transform, reward.items, reward.boxRarity);
        }
        else
        {
            // Otherwise each item gets its own icon in the slot at its index. A null slot is
            // skipped but still uses up its index.
            foreach (GlobalDataManager.Item itemData in reward.items)
            {  
                if (m_ItemsObj[index] != null)
                {
                    List<GlobalDataManager.Item> dataList = new List<GlobalDataManager.Item>();
                    dataList.Add(itemData);
                    makeIcon(m_ItemsObj[index].transform, dataList, 0);
                }
                index++;
            }
        }
    }

    private void makeIcon(Transform parent, List<GlobalDataManager.Item> items, int rarity)
    {
        GameObject icon = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
        icon.transform.parent = parent;
        icon.transform.localPosition = Vector3.zero;
        icon.transform.localScale = Vector3.one * 1.2f;
        var iconObj = icon.GetComponent<UI_TownMissionIcon>();

        // A nonzero rarity shows a summary icon carrying the whole list. With rarity 0, only a
        // one-item list gets setIcon.
        if (rarity != 0)
        {
            iconObj.setSumIcon(rarity);
            iconObj.setDialogInfo(string.Empty, string.Empty, items, null);
        }
        else
        {
            if (items.Count == 1)
            {
                iconObj.setIcon(items.First(), true);
            }
        }
    }
}
