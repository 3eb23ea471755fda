/*
 * Sets up a fuel counter for a quest button. Setup moves the button to m_ButtonTop's position and
 * applies its disabledColor when every quest at the target location is a locked event. It then
 * shows the player's count of the given item as a digit sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_SpaceAdventureFuel : MonoBehaviour
{
    [SerializeField] private UISprite m_FuelCountSprite;
    [SerializeField] private GameObject m_ButtonTop;
    public void Setup( GameObject questButton, int targetLocationId, int itemId )
    {
        //位置移動
        Transform t = questButton.transform;
        t.transform.position = m_ButtonTop.transform.position;

        List<QuestModel.Param> questList = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests.FindAll( ( QuestModel.Param o ) =>
        {
            return o.locationId == targetLocationId;
        } );

        // isClear starts true, so a location with no quests also counts as cleared and takes the
        // disabled colour.
        bool isClear = true;
        for (int i = 0; i < questList.Count; i++)
        {
            if (!questList[i].IsLockedEvent())
            {
                isClear = false;
                break;
            }
        }

        UIButton uiButton = questButton.GetComponent<UIButton>();
        if (uiButton != null)
        {
            if (isClear)
            {
                Util.SetupColor(uiButton, uiButton.disabledColor);
            }
        }

        QuestListModel.UserItemInfo[] infoArray = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.requirementMyItem.userItemInfoList;
        QuestListModel.UserItemInfo info = Array.Find( infoArray, ( QuestListModel.UserItemInfo info_ ) => 
        {
            return info_.id == itemId;
        } );

        // With no matching item, the sprite keeps what it showed before.
        if ( info != null )
        {
            SetFuelCount( info.num );
        }
    }

    void SetFuelCount(int fuelCount)
    {
        // Counts above 9 are capped, e.g. 12 shows "space_num_09".
        fuelCount = Mathf.Min(fuelCount, 9);
        m_FuelCountSprite.spriteName = string.Format( "space_num_{0:00}", fuelCount);
    }
}
