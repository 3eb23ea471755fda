/*
 * Response model for unfollowing a user; the result Param has no fields.
 */
using System;

public class FriendUnfollowModel : BaseModel
{
	[Serializable]
	public class Param
	{
	}

	public static string URL = "ajax/friend/unfollow";

	public Param result = new Param();
}
