/// <summary>
/// Response holder for the stopper reset call; result.success holds the server's integer outcome.
/// </summary>
public class UserResetStopperModel : BaseModel
{
	public static string URL = "ajax/user/resetstopper";
	public UserResetStopperModel.Param result = new UserResetStopperModel.Param();
	
	public class Param {
		public int success;
	}
}
