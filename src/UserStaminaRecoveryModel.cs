/// <summary>
/// Response holder for stamina recovery. The server sends back the refreshed user status, which is
/// created up front so it is never null.
/// </summary>
public class UserStaminaRecoveryModel : BaseModel
{
	public static string URL = "ajax/user/staminarecovery";
	public UserStaminaRecoveryModel.Param result = new UserStaminaRecoveryModel.Param();
	
	public class Param {
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
}
