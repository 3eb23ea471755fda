/*
 * Response model for the bulk favorite update posted to URL; it holds an accessory list that
 * starts empty.
 */
using System;
using System.Collections.Generic;

// アクセサリのお気に入り一括変更
public class AccessoryUpdateFavoriteModel : BaseModel
{
	public static string URL = "ajax/deck/updateaccessoryfavorite";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
	}
}
