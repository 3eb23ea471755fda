/*
 * Holds one stamp description that GachaStampModel looks up by descKey.
 */
using UnityEngine;

public partial class GachaStampDescription 
{
	public string descKey;
	public string title;
	public string desc;
	public int resType;
	public int itemId;
	public int weaponId;
}
