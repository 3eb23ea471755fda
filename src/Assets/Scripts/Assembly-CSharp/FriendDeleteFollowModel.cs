/*
 * Response model for deleting a follower; the result Param has no fields.
 */
using System;

public class FriendDeleteFollowModel : BaseModel
{
	[Serializable]
	public class Param
	{
	}

	public static string URL = "ajax/friend/deletefollower";

	public Param result = new Param();
}
