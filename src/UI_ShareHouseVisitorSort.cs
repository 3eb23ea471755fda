/*
 * Edits the visitor list sort settings. Filter, sort type and order buttons change the held sort
 * data, and each change re-runs Setup to refresh every filter button and selection marker. OK
 * hands the data to the completion callback given to Open.
 */
using System;
using UnityEngine;

public class UI_ShareHouseVisitorSort : MonoBehaviour
{
	[SerializeField]
	protected UI_ShareHouseFilterButton[] m_filters;

	[SerializeField]
	protected GameObject[] m_sortSelected;

	[SerializeField]
	protected GameObject[] m_orderSelected;

	private UI_ShareHouse2VisitorList.SortData m_data;

	private Action<UI_ShareHouse2VisitorList.SortData> m_onComplete;

	public void Open(UI_ShareHouse2VisitorList.SortData data, Action<UI_ShareHouse2VisitorList.SortData> onComplete)
	{
		this.m_data = data;
		this.m_onComplete = onComplete;
		this.Setup();
	}

	private void Setup()
	{
		UI_ShareHouseFilterButton[] filters = this.m_filters;
		for (int i = 0; i < (int)filters.Length; i++)
		{
			UI_ShareHouseFilterButton uiShareHouseFilterButton = filters[i];
			uiShareHouseFilterButton.Setup(this.m_data, new Action<UI_ShareHouse2VisitorList.SortData.FilterType, bool>(this.OnFilter));
		}
		for (int j = 0; j < (int)this.m_sortSelected.Length; j++)
		{
			GameObject gameObject = this.m_sortSelected[j];
			// The marker at the sort type's integer value is the one shown, so the array order
			// must follow the SortType values.
			gameObject.SetActive(j == (int)this.m_data.sortType);
		}
		// Marker 0 stands for ascending and marker 1 for descending.
		this.m_orderSelected[0].SetActive(!this.m_data.descOrder);
		this.m_orderSelected[1].SetActive(this.m_data.descOrder);
	}

	protected void OnFilter(UI_ShareHouse2VisitorList.SortData.FilterType type, bool on)
	{
		this.m_data.SetFilter(type, on);
		this.Setup();
	}

	protected void OnButtonOK()
	{
		// Without a callback, OK does nothing.
		if (this.m_onComplete != null)
		{
			this.m_onComplete(this.m_data);
		}
	}

	protected void OnButtonSort(GameObject obj)
	{
		// Buttons are told apart by GameObject name; an unmatched name changes nothing but still
		// refreshes the display.
		switch (obj.name)
		{
		case "Button (sort_wall)":
			this.m_data.sortType = UI_ShareHouse2VisitorList.SortData.SortType.FavoriteWall;
			break;
		case "Button (sort_floor)":
			this.m_data.sortType = UI_ShareHouse2VisitorList.SortData.SortType.FavoriteFloor;
			break;
		case "Button (sort_furniture)":
			this.m_data.sortType = UI_ShareHouse2VisitorList.SortData.SortType.FavoriteFurniture;
			break;
		case "Button (sort_rarity)":
			this.m_data.sortType = UI_ShareHouse2VisitorList.SortData.SortType.Rarity;
			break;
		}
		this.Setup();
	}

	protected void OnButtonOrder(GameObject obj)
	{
		switch (obj.name)
		{
		case "Button (order_asc)":
			this.m_data.descOrder = false;
			break;
		case "Button (order_desc)":
			this.m_data.descOrder = true;
			break;
		}
		this.Setup();
	}
}
