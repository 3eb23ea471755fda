/// <summary>
/// Response holder for setting a password; result.success holds the integer outcome.
/// </summary>
public class UserSetPasswordModel : BaseModel
{
	public static string URL = "ajax/user/setpassword";
	public UserSetPasswordModel.Param result = new UserSetPasswordModel.Param();
	
	public class Param {
		public int success;
	}
}
