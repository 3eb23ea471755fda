/// <summary>
/// Response holder for setting the stopper; result.success holds the integer outcome.
/// </summary>
public class UserSetStopperModel : BaseModel
{
	public static string URL = "ajax/user/setstopper";
	public UserSetStopperModel.Param result = new UserSetStopperModel.Param();
	
	public class Param {
		public int success;
	}
}
