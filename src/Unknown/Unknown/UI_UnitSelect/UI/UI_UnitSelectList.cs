/*
 * Unit selection list variant that adds a serialized label for a total price.
 */
using UnityEngine;

public class UI_UnitSellList : UI_UnitSelectList
{
	[SerializeField]
	protected UILabel m_LabelTotalPrice;
}
