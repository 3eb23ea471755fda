/*
 * Extends FriendInfo with helper data. IsCoop is true only for a positive coopType, so 0 or a
 * negative value is not coop.
 */
using System;

[Serializable]
public class HelperInfo : FriendInfo
{
	public bool adventureFlag;

	public int[] npcPartyIds;

	public int coopType;

	public bool IsCoop
	{
		get
		{
			return coopType > 0;
		}
	}

	public bool isNew;
}
