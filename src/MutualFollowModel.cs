/// <summary>
/// Mutual follow call: Request holds the endpoint path, the target's code and a dryRun int, and the
/// result returns the target user's id and name.
/// </summary>
public class MutualFollowModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int targetUserId;
		public string targetUserName;
	}

	public class Request
	{
		public static string path = "/ajax/friend/mutualfollow";

		public string targetCode;
		public int dryRun;
	}
}
