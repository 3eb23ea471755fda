/*
 * Shows one country name in the picker list and, when clicked, passes its stored country to
 * m_OnButton if one is set.
 */
using System;
using UnityEngine;

public class UI_GuildSelectCountryListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_NameLabel;

	public CountryInfoModel m_CountryInfo;

	public Action<CountryInfoModel> m_OnButton;

	private void OnDestroy()
	{
		m_OnButton = null;
	}

	public void Open(CountryInfoModel countryInfo)
	{
		m_CountryInfo = countryInfo;
		m_NameLabel.text = countryInfo.name;
	}

	private void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton(m_CountryInfo);
		}
	}
}
