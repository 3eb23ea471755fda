/*
 * Reply for the bulk favorite update, returning the weapons list; it stays empty when the reply
 * omits it.
 */
using System;
using System.Collections.Generic;

// 武器のお気に入り一括変更
public class WeaponUpdateFavoriteModel : BaseModel
{
	public static string URL = "ajax/deck/updateweaponfavorite";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}
