/*
 * Shows a country picker built from GuildInfoHelper.m_CountryInfoList, with one prefab row per
 * country. Choosing a row passes that country's id to m_OnSelect and then destroys the picker. The
 * back button destroys it without selecting anything. Destroying the picker also destroys its rows
 * through OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_GuildSelectCountry : MonoBehaviour
{
	[SerializeField]
	private UIPanel m_PanelItemList;

	public Action<int> m_OnSelect;

	private List<CountryInfoModel> m_GuildListItems = new List<CountryInfoModel>();

	private List<UI_GuildSelectCountryListItem> m_GuildSelectCountryListItems = new List<UI_GuildSelectCountryListItem>();

	private void OnDestroy()
	{
		DestroySelectCountryListItem();
	}

	public void Open()
	{
		CreateSelectCountryList();
	}

	public void Close()
	{
		// DestroyImmediate runs OnDestroy at once, which destroys the rows as well.
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}

	public void DestroySelectCountryListItem()
	{
		m_GuildSelectCountryListItems.ForEach(delegate(UI_GuildSelectCountryListItem x)
		{
			if (!(x == null))
			{
				UnityEngine.Object.Destroy(x.gameObject);
			}
		});
		m_GuildSelectCountryListItems.Clear();
	}

	private void CreateSelectCountryList()
	{
		List<CountryInfoModel> countryInfoList = GuildInfoHelper.m_CountryInfoList;
		// With no country list, nothing is built and any earlier rows stay in place.
		if (countryInfoList == null)
		{
			return;
		}
		DestroySelectCountryListItem();
		int num = 0;
		foreach (CountryInfoModel item in countryInfoList)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountryListItem")) as GameObject;
			gameObject.transform.parent = m_PanelItemList.transform;
			gameObject.transform.localScale = Vector3.one;
			// Rows step down 130 units from y = 325. For example, the second row (num 1) sits at
			// 195.
			gameObject.transform.localPosition = Vector3.up * 325f + Vector3.down * 130f * num;
			UI_GuildSelectCountryListItem component = gameObject.GetComponent<UI_GuildSelectCountryListItem>();
			component.Open(item);
			component.m_OnButton = OnSelectCountryListItem;
			m_GuildSelectCountryListItems.Add(component);
			num++;
		}
	}

	private void OnBackButton()
	{
		Close();
	}

	private void OnSelectCountryListItem(CountryInfoModel countryInfo)
	{
		// The callback runs before Close, so it sees the picker still alive. m_OnSelect must be
		// set, because it is not null-checked.
		m_OnSelect(countryInfo.id);
		Close();
	}
}
