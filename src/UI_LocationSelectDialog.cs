/*
 * Builds a grid of location tab items from a location group, one instantiated prefab per member,
 * and reports the picked location id through the change callback; the Close button reports cancel
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_LocationSelectDialog : UI_LocationTab
{
	[SerializeField]
	private UIGrid m_grid;

	private Action m_onCancel;

	private List<UI_LocationTabItem> m_items = new List<UI_LocationTabItem>();

	public void Setup(UI_Area uiArea, QuestListModel.LocationGroupInfo groupInfo, Action<int> onChange, Action onCancel)
	{
		// The first member is the starting selection, so the group needs at least one location.
		base.Setup(groupInfo.locations[0].locationId, groupInfo, onChange);
		this.m_onCancel = onCancel;
		AreaModel.Param currentArea = Singleton<GlobalDataManager>.I.m_CurrentArea;
		Transform transform = this.m_grid.transform;
		int i = 0;
		int count = groupInfo.locations.Count;
		while (i < count)
		{
			QuestListModel.LocationGroupInfo.Member member = groupInfo.locations[i];
			string assetPath = member.GetAssetPath();
			// Members flagged as external assets load through ResourceManager; the rest load from
			// Resources.
			UnityEngine.Object original = (!member.IsExternalAsset) ? Resources.Load(assetPath) : Singleton<ResourceManager>.I.Load(assetPath);
			GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
			gameObject.transform.SetParent(transform, false);
			UI_LocationTabItem component = gameObject.GetComponent<UI_LocationTabItem>();
			component.Setup(member.locationId, new Action<int>(this.OnSelect));
			component.SetSelected(false);
			component.ShowNewIcon(QuestModel.ExistsNewQuestOrTalk(currentArea.questList.quests, member.locationId, false, uiArea.openedQuestIds));
			this.m_items.Add(component);
			i++;
		}
		// Runs after every item is parented, so the grid lays out all the children at once.
		this.m_grid.Reposition();
	}

	private void OnSelect(int locationId)
	{
		this.m_CurrentLocationId = locationId;
		Util.SafeInvoke(this.m_OnChange, locationId);
	}

	private void OnButton(GameObject btnObj)
	{
		switch (btnObj.name)
		{
		case "Close":
			Util.SafeInvoke(this.m_onCancel);
			break;
		}
	}

	private void OnDestroy()
	{
		// Drops both callbacks so no reference to them outlives the dialog.
		this.m_OnChange = null;
		this.m_onCancel = null;
	}
}
