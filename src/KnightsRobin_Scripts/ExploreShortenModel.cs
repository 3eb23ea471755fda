/*
 * Holds the response to shortening an exploration: updated user status and explore list, along
 * with the endpoint path.
 */
using System.Collections.Generic;

/// <summary>
/// 時間短縮
/// </summary>
public class ExploreShortenModel : BaseModel
{
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
	}

	public static string URL = "ajax/explore/shorten";

	public Param result = new Param();
}
