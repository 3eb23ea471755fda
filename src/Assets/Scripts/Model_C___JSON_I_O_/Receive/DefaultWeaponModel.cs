/*
 * Response listing the default weapons that the deck screen receives.
 */
using System;
using System.Collections.Generic;

public class DefaultWeaponModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}

	public DefaultWeaponModel.Param result = new DefaultWeaponModel.Param();

	public static string URL = "ajax/deck/defaultweapon";
}
