/*
 * Toggles one visitor filter bit. Setup shows the on or off graphic from the given sort data.
 * Pressing either graphic reports the flag and its requested new state to the caller. The graphics
 * are not switched here, so the display changes only when Setup runs again.
 */
using System;
using UnityEngine;


public class UI_ShareHouseFilterButton : MonoBehaviour
{
	#region Inspector Field
	[SerializeField]
	protected GameObject m_onButton = null;
	[SerializeField]
	protected GameObject m_offButton = null;
	[SerializeField]
	protected UI_ShareHouse2VisitorList.SortData.FilterType m_filter = 0;
	#endregion
	#region Public Method
	public UI_ShareHouse2VisitorList.SortData.FilterType Filter
	{
		get
		{
			return m_filter;
		}
	}
	public void Setup(UI_ShareHouse2VisitorList.SortData data, Action<UI_ShareHouse2VisitorList.SortData.FilterType, bool> onSelect)
	{
		m_onSelect = onSelect;
		var b = data.GetFilter(m_filter);
		m_onButton.SetActive(b);
		m_offButton.SetActive(!b);
	}
	#endregion
	#region Protected Method
	protected void OnButtonOff()
	{
		Util.SafeInvoke(m_onSelect, m_filter, true);
	}
	protected void OnButtonOn()
	{
		Util.SafeInvoke(m_onSelect, m_filter, false);
	}
	#endregion
	Action<UI_ShareHouse2VisitorList.SortData.FilterType, bool> m_onSelect;
}
