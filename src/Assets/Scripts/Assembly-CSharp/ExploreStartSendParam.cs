/*
 * Request payload for starting an explore. SetUeids copies each hand unit's ueId into the string
 * slot that matches the unit's order, from 0 to 3.
 */
using System.Collections.Generic;

public class ExploreStartSendParam
{
	public int dn;

	public int exId;

	public string ueid0 = (-1).ToString();

	public string ueid1 = (-1).ToString();

	public string ueid2 = (-1).ToString();

	public string ueid3 = (-1).ToString();

	/// <summary>
	/// Units whose order is outside 0 to 3 are skipped. A later unit with the same order overwrites
	/// an earlier one, and any slot that no unit matches keeps "-1".
	/// </summary>
	public void SetUeids(List<UnitModel.Param> handUnits)
	{
		foreach (UnitModel.Param handUnit in handUnits)
		{
			switch (handUnit.order)
			{
			case 0:
				ueid0 = handUnit.ueId;
				break;
			case 1:
				ueid1 = handUnit.ueId;
				break;
			case 2:
				ueid2 = handUnit.ueId;
				break;
			case 3:
				ueid3 = handUnit.ueId;
				break;
			}
		}
	}
}
