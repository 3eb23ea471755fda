/*
 * Shows location tabs as a calendar dialog. Setup replaces the previous entries with one prefab
 * per location under the grid. Each prefab is loaded through ResourceManager or Resources,
 * depending on IsExternalAsset. Setup marks the current location and copies its icon onto the
 * button. OnSelect reports the choice, closes the dialog, moves the selection and stores the new
 * id.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ShareHouseQuestCalender : UI_LocationTab
{
	[SerializeField] private GameObject m_DialogRoot;
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UISprite m_ButtonSprite;
	[SerializeField] private UISprite m_DayLabel;
	private List<UI_LocationTabItem> m_Items = new List<UI_LocationTabItem>();


	private void Start()
	{
		m_DialogRoot.SetActive(false);
	}

	public override void Setup(int currentLocationId, QuestListModel.LocationGroupInfo groupInfo, System.Action<int> onChangeFilter)
	{
		base.Setup(currentLocationId, groupInfo, onChangeFilter);

		// Previous entries are destroyed first, so calling Setup again does not duplicate tabs.
		ClearList();
		for (int i = 0; i < groupInfo.locations.Count; ++i)
		{
			QuestListModel.LocationGroupInfo.Member member = groupInfo.locations[i];
			string assetPath = member.GetAssetPath();
			Object asset     = member.IsExternalAsset ? Singleton<ResourceManager>.I.Load( assetPath ) : Resources.Load( assetPath );

			GameObject obj = GameObject.Instantiate( asset ) as GameObject;
			obj.transform.SetParent(m_Grid.transform, false);
			UI_LocationTabItem item = obj.GetComponent<UI_LocationTabItem>();
			item.Setup(groupInfo.locations[i].locationId, OnSelect);
			bool isMatch = member.locationId == currentLocationId;
			item.SetSelected(isMatch);

			if (isMatch == true)
			{
				UpdateButton(item.Sprite.spriteName);
			}

			m_Items.Add(item);
		}

		m_Grid.Reposition();
	}

	private void ClearList()
	{
		for (int i = 0; i < m_Items.Count; ++i)
		{
			GameObject.DestroyImmediate(m_Items[i].gameObject);
		}
		m_Items.Clear();
	}
	
	private void OnClickButton(GameObject button)
	{
		m_DialogRoot.SetActive(true);
	}

	private void OnSelect(int locationId)
	{
		// The callback runs before the dialog closes and before the selection state changes.
		if (m_OnChange != null)
		{
			m_OnChange(locationId);
		}

		m_DialogRoot.SetActive(false);

		for (int i = 0; i < m_Items.Count; ++i)
		{
			bool isMatch = (m_Items[i].LocationId == locationId);
			m_Items[i].SetSelected(isMatch);

			if (isMatch == true)
			{
				UpdateButton(m_Items[i].Sprite.spriteName);
			}
		}

		m_CurrentLocationId = locationId;
	}

	/// <summary>
	/// Takes the day from the icon name and shows the matching day sprite. For example,
	/// "icn_house_date_7" leaves "7", which becomes "txt_house_date_07". An unparsable remainder
	/// leaves day at 0, giving "txt_house_date_00".
	/// </summary>
	private void UpdateButton(string iconSpriteName)
	{
		m_ButtonSprite.SetSprite(iconSpriteName, false);
		string rawDay = iconSpriteName.Replace("icn_house_date_", string.Empty);
		int day = 0;
		int.TryParse(rawDay, out day);
		// The day sprite is updated only while its label is active.
		if (m_DayLabel.gameObject.activeSelf)
		{
			m_DayLabel.SetSprite(string.Format("txt_house_date_{0:D2}", day), false);
		}
	}

	private void OnClickClose(GameObject button)
	{
		m_DialogRoot.SetActive(false);
	}

	private void OnDestroy()
	{
		ClearList();
	}
}
