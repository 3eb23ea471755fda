/*
 * Prepares the area screen for four-star quest play: hides the overlay, turns off the background
 * collider, destroys the existing quest list items, refreshes, and then opens the four-star select
 * list with the current quest's NPCs. Picking an NPC stores it as the four-star deck and requests
 * the quest, while a null result returns to the location.
 */
using UnityEngine;

public partial class UI_Area : UIController
{
    void OnCompleteToFourStar()
    {
        SetOverAll(false);

        var collider = m_CommonBG.GetComponent<BoxCollider>();
        if(collider != null)
                collider.enabled = false;

        // 既存のクエストリストを消す
        for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; i++)
        {
            var _list = m_LocationInfo.m_QuestListItems[i];
            Destroy(_list.gameObject);
        }
        // Clearing after the destroys keeps the list from holding references to destroyed objects.
        m_LocationInfo.m_QuestListItems.Clear();

        ForceRefresh();

        if (m_FourStarSelectList != null)
        {
            var npcList = GlobalDataManager.I.m_CurrentQuest.Npc;

            // サポートリストを開く
            m_FourStarSelectList.m_OpenAction = () => { };

            var type = GlobalDataManager.I.m_CurrentQuest.QuestTrialNpcIconType;

            m_FourStarSelectList.Open(npcList, false, type, (npc) =>
            {
                if (npc != null)
                {
                    // The deck is set and the helper info reset before the quest request that
                    // follows.
                    GlobalDataManager.I.SetFourStarDeck(npc);
                    GlobalDataManager.I.ResetHelperInfo();
                    RequestFouStarQuest();
                }
                else
                {
                    ChangePlace(Place.Location, null, false);
                    if (m_FourStarSelectList != null)
                    {
                        Destroy(m_FourStarSelectList.gameObject);
                        // With the field set to null, later calls skip the select-list branch
                        // entirely.
                        m_FourStarSelectList = null;
                    }
                }
            });
        }
    }
}
