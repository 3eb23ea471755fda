/*
 * Placement object that shadow clones cannot hit; in coop, the room owner runs it as original and
 * other members mirror it.
 */
using UnityEngine;

public class PlacementObjectNoHitShadowClone : PlacementObject
{
	protected override void Start ()
	{
		base.Start ();
		IsHitShadowClone = false;
		
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop)
		{
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				CoopMode = CoopModeType.ORIGINAL;
			}
			else
			{
				CoopMode = CoopModeType.MIRROR;
			}
		}
	}
}
