/// <summary>
/// Response holder for the parent password reset call; result.success holds the server's integer
/// outcome.
/// </summary>
public class UserResetParentPassModel : BaseModel
{
	public static string URL = "ajax/user/resetparentpass";
	public UserResetParentPassModel.Param result = new UserResetParentPassModel.Param();
	
	public class Param {
		public int success;
	}
}
