/*
 * Lets the player step through a location group with left and right buttons, wrapping at both
 * ends. Setup instantiates one hidden icon per location. SetSelected shows only the icons of the
 * previous and next locations, in the left and right slots. Each step stores the new location id
 * and reports it through the change callback.
 */
using System;
using UnityEngine;

public class UI_ShareHouseLocationSelector : UI_LocationTab
{
	[SerializeField]
	private Transform m_leftIcon;

	[SerializeField]
	private Transform m_rightIcon;

	private QuestListModel.LocationGroupInfo m_groupInfo;

	private int m_locationIndex;

	private GameObject[] m_locationIconPool;

	public override void Setup(int currentLocationId, QuestListModel.LocationGroupInfo groupInfo, Action<int> onChange)
	{
		base.Setup(currentLocationId, groupInfo, onChange);
		int count = groupInfo.locations.Count;
		this.m_locationIconPool = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			string assetPath = groupInfo.locations[i].GetAssetPath();
			UnityEngine.Object original = (!groupInfo.locations[i].IsExternalAsset) ? Resources.Load(assetPath) : Singleton<ResourceManager>.I.Load(assetPath);
			GameObject locationIcon = UnityEngine.Object.Instantiate(original) as GameObject;
			locationIcon.transform.SetParent(base.transform, false);
			locationIcon.SetActive(false);
			this.m_locationIconPool[i] = locationIcon;
		}
		this.m_groupInfo = groupInfo;
		// currentLocationId has to belong to the group, since SetSelected indexes the locations by
		// the index found here.
		this.SetSelected(groupInfo.locations.FindIndex((QuestListModel.LocationGroupInfo.Member m) => m.locationId == currentLocationId));
	}

	private void SetSelected(int locationIndex)
	{
		this.m_locationIndex = locationIndex;
		this.m_CurrentLocationId = this.m_groupInfo.locations[locationIndex].locationId;
		int count = this.m_groupInfo.locations.Count;
		// Adding count before the modulo keeps the index non-negative: with 4 locations, index 0
		// gives previous 3 and next 1.
		int prevIndex = (locationIndex - 1 + count) % count;
		int nextIndex = (locationIndex + 1) % count;
		for (int i = 0; i < count; i++)
		{
			// The previous-slot test runs first, so with 2 locations, where both neighbours are
			// the same icon, that icon goes left and the right slot stays empty.
			if (i == prevIndex)
			{
				this.m_locationIconPool[i].transform.SetParent(this.m_leftIcon, false);
				this.m_locationIconPool[i].SetActive(true);
			}
			else if (i == nextIndex)
			{
				this.m_locationIconPool[i].transform.SetParent(this.m_rightIcon, false);
				this.m_locationIconPool[i].SetActive(true);
			}
			else
			{
				// Hidden icons keep their last parent until they are picked again as a neighbour.
				this.m_locationIconPool[i].SetActive(false);
			}
		}
	}

	private void InvokeOnChange()
	{
		Util.SafeInvoke(this.m_OnChange, this.m_CurrentLocationId);
	}

	private void OnButton(GameObject buttonObj)
	{
		int count = this.m_groupInfo.locations.Count;
		switch (buttonObj.name)
		{
		case "BtnLeft":
			this.SetSelected((this.m_locationIndex - 1 + count) % count);
			this.InvokeOnChange();
			break;
		case "BtnRight":
			this.SetSelected((this.m_locationIndex + 1) % count);
			this.InvokeOnChange();
			break;
		}
	}

	private void OnDestroy()
	{
		this.m_OnChange = null;
	}
}
