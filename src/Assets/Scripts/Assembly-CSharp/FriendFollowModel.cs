/*
 * Response model for following a user; the result Param has no fields.
 */
using System;

public class FriendFollowModel : BaseModel
{
	[Serializable]
	public class Param
	{
	}

	public static string URL = "ajax/friend/follow";

	public Param result = new Param();
}
