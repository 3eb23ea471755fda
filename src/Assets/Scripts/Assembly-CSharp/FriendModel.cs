/*
 * Response model for friend lists. RequestFriendList carries the page to fetch and the paths for
 * the following and follower lists, and result returns the maximum page number with the entries.
 */
using System;
using System.Collections.Generic;

public class FriendModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int pageNumMax;

		public List<FriendInfo> friendInfoList = new List<FriendInfo>();
	}

	public class RequestFriendList
	{
		public static string followPath = "ajax/friend/followlist";

		public static string followerPath = "ajax/friend/followerlist";

		public int page;
	}

	public Param result = new Param();
}
