/*
 * Placement object that always reports it should stay hidden from the minimap.
 */
using UnityEngine;

public class PlacementObjectHideMiniMap : PlacementObject
{
	public override bool IsDispInMiniMap()
	{
		return false;
	}
}
