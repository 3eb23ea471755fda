/*
 * Response model for updating favorites; the result Param has no fields.
 */
using System;

public class FriendFavoriteModel : BaseModel
{
	[Serializable]
	public class Param
	{
	}

	public static readonly string URL = "ajax/friend/updatefavorite";

	public Param result = new Param();
}
