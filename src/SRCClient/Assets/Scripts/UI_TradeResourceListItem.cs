/*
 * List row that keeps a trade item entry, stored by SetInfo and returned by GetInfo unchanged.
 */
using UnityEngine;

public class UI_TradeResourceListItem : MonoBehaviour
{
	[SerializeField]
	public Transform itemRoot;
	[SerializeField]
	public UILabel stockValue;

	private TradeShopListModel.TradeItemInfo m_info;

	public void SetInfo( TradeShopListModel.TradeItemInfo info )
	{
		m_info = info;
	}

	public TradeShopListModel.TradeItemInfo GetInfo()
	{
		return m_info;
	}
}
