/*
 * Location tab with a popup list of the open locations in a group. Each open location gets one
 * item showing its chapter number, title and clear status, and picking an item reports the
 * location id through m_OnChange. Setup rebuilds the list on every call. The list root is hidden
 * at Start, shown by the open button, and hidden again by close or by a selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_OnsenLocationTab : UI_LocationTab
{
	[SerializeField]
	private GameObject m_itemOriginal;
	[SerializeField]
	private GameObject m_listRoot;
	[SerializeField]
	private UIPanel m_ListPanel;

	private List<UI_LocationTabItem> m_itemList = new List<UI_LocationTabItem>();

	private void Start()
	{
		m_listRoot.SetActive(false);
	}
 
	private void OnDestroy()
	{
		// Destroys the item objects and drops the callback.
		ClearList();
		m_OnChange = null;
	}
	
	public override void Setup(int currentLocationId, QuestListModel.LocationGroupInfo groupInfo, Action<int> onChangeFilter)
	{
        base.Setup(currentLocationId, groupInfo, onChangeFilter);
		
		// Old items are removed first, so repeated Setup calls do not stack rows.
		ClearList();
		
		List<QuestListModel.LocationGroupInfo.Member> members = groupInfo.locations;
		// Sorts by locationId, highest first. The sort runs in place on groupInfo.locations
		// itself.
		members.Sort((QuestListModel.LocationGroupInfo.Member a, QuestListModel.LocationGroupInfo.Member b) =>
		{
			return b.locationId - a.locationId;
		});
		
		int l = members.Count;
		for (int i = 0; i < l; i++)
		{
			QuestListModel.LocationGroupInfo.Member location = members[i];
			// Locked locations are skipped. Row positions come from m_itemList.Count, so skipped
			// entries leave no gaps.
			if (!UI_Area.IsOpenLocation(location.locationId))
			{
				continue;
			}
			
			GameObject o = Instantiate(m_itemOriginal) as GameObject;
			o.gameObject.SetActive(true);
			o.transform.parent = m_ListPanel.cachedTransform;
			o.transform.localScale = Vector3.one;
			// Each row is 250 below the one before it, starting at y=200: 200, -50, -300.
			o.transform.localPosition = new Vector3(0, 200 - m_itemList.Count * 250, 0);
			
			UI_OnsenLocationTabItem item = o.GetComponent<UI_OnsenLocationTabItem>();
			// The title comes from the current area's location params with the same id.
			LocationModel.Param paramLocation = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations.Find(p => p.locationId == location.locationId);
			// The chapter number l - i counts every member, skipped ones included. With three
			// members sorted high to low, the highest id gets 3 and the lowest gets 1.
			item.Setup(location.locationId, l - i, paramLocation.name, OnSelect);
			bool IsComplete;
			QuestModel.Param.Status status = GetClearStatus(location.locationId, out IsComplete);
			item.SetClearStatus(status, IsComplete);
			m_itemList.Add(item);
		}
		
		// The scroll position is reset after the rebuild.
		Util.ClearPanelScroll(m_ListPanel, Vector3.zero);
	}
	
	private void ClearList()
	{
		int l = m_itemList.Count;
		for (int i = 0; i < l; i++)
		{
			Destroy(m_itemList[i].gameObject);
		}
		m_itemList.Clear();
	}
	
	private void OnClickClose(GameObject button)
	{
		m_listRoot.SetActive(false);
	}
	
	private void OnClickButton(GameObject button)
	{
		m_listRoot.SetActive(true);
	}
	
	private void OnSelect(int locationId)
	{
		// The callback runs before the list hides and before the new id is stored.
		Util.SafeInvoke(m_OnChange, locationId);
		
		m_listRoot.SetActive(false);
		
		m_CurrentLocationId = locationId;
	}

    private QuestModel.Param.Status GetClearStatus(int locationId, out bool IsComplete)
    {
        AreaModel.Param areaParam = Singleton<GlobalDataManager>.I.m_CurrentArea;
        List<QuestModel.Param> paramList = areaParam.questList.quests.FindAll(q => q.locationId == locationId);
        List<QuestModel.Param> hasNewElementQuestList = paramList.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
        List<QuestModel.Param> hasNewCleardQuestList = paramList.FindAll(q => q.IsCleared);
        List<QuestModel.Param> clearedHalfwayQuestList = paramList.FindAll(q => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
        List<QuestModel.Param> notCleardSubMissionQuestList = paramList.FindAll(q => q.IsComplete == false);
        // No quests gives Lock; any New quest gives New. If all quests are cleared and none has
        // IsComplete false, the result is ClearedHalfway when any quest is ClearedHalfway and
        // ClearedComplete otherwise. Anything else is Normal. Example: three cleared, complete
        // quests with one ClearedHalfway give ClearedHalfway.
        QuestModel.Param.Status ret = (paramList.Count <= 0) ? QuestModel.Param.Status.Lock
            : (hasNewElementQuestList.Count > 0) ? QuestModel.Param.Status.New
            : (hasNewCleardQuestList.Count >= paramList.Count && notCleardSubMissionQuestList.Count <= 0) ? ((clearedHalfwayQuestList.Count <= 0) ? QuestModel.Param.Status.ClearedComplete : QuestModel.Param.Status.ClearedHalfway) : QuestModel.Param.Status.Normal;
        // True when every quest has its sub-missions complete; with no quests, 0 == 0 makes it
        // true.
        IsComplete = (paramList.FindAll(q => q.IsSubMissionComplete == true).Count == paramList.Count);

        return ret;
    }
}
