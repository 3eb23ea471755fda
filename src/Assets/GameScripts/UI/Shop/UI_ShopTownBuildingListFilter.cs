/*
 * Shows a filter dialog whose single toggle is preloaded from the saved config. The button named
 * "Button OK" passes a three-slot flag array to the callback given to Open. Only slot 2 carries
 * the toggle value, and the other two slots are always false. Any other button hides the dialog
 * without calling back.
 */
using UnityEngine;
using System;


public class UI_ShopTownBuildingListFilter : MonoBehaviour
{
	[SerializeField]
	private UI_Toggle		m_ToggleShowEnableLevelUpOnly;

	private Action<bool[]>	m_OnClose	= null;


	public void Open( Action<bool[]> onClose )
	{
		m_OnClose = onClose;

		if ( m_ToggleShowEnableLevelUpOnly != null )
		{
			m_ToggleShowEnableLevelUpOnly.IsValid = Singleton<GlobalDataManager>.I.m_Config.showEnableLevelUpBuildingOnly;
		}
	}

	public void Close()
	{
		gameObject.SetActive( false );
	}

	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
			case "Button OK":
				m_OnClose(GetConfigs());
				break;
			case "Button Back":
				Close();
				break;
			default:
				Close();
				break;
		}
	}

	/// <summary>
	/// 更新したフィルターを取得
	/// </summary>
	private bool[] GetConfigs()
	{
		bool[] isFilters = { false, false, false };
		int filterIndex = 2;

		// 強化できるもののみ表示する
		isFilters[filterIndex] = false;
		if ( m_ToggleShowEnableLevelUpOnly != null )
		{
			isFilters[filterIndex] = m_ToggleShowEnableLevelUpOnly.IsValid;
		}

		return isFilters;
	}
}
