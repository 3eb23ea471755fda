/*
 * Response model for the friend top screen. It holds follow and follower counts with their limits,
 * plus two flags exposed as booleans that are true only when the raw value is exactly 1.
 */
using System;

public class FriendTopModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int followNum;

		public int followMaxNum;

		public int followerNum;

		public int followerMaxNum;

		public int favoriteOpen;

		public int sortEnable;

		public bool IsFavoriteOpen
		{
			get
			{
				return favoriteOpen == 1;
			}
		}

		public bool IsSortEneble
		{
			get
			{
				return sortEnable == 1;
			}
		}
	}

	public static string URL = "ajax/friend/top";

	public Param result = new Param();
}
