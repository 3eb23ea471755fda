/// <summary>
/// Photo studio info: SendParam sends a cId, and the result tells whether the studio is active and
/// lists its actions, each an id with a button name.
/// </summary>
public class PhotoStudioInfoModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/photo-studio/info";

	public class Param
	{
		public bool isActive = false;
		/// <summary>
		/// Starts as an empty array, so a result with no actions has an empty list rather than
		/// null.
		/// </summary>
		public ActionInfo[] actionList = new ActionInfo[0];
	}

	public class SendParam
	{
		public int cId;
	}

	public class ActionInfo
	{
		public int actId;
		public string btnName = string.Empty;
	}
}
