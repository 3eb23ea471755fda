/// <summary>
/// Response holder for the name update. It returns deck list data plus the user info, which is
/// created up front.
/// </summary>
public class UserUpdateNameModel : BaseModel
{
	public static string URL = "ajax/user/updatename";
	public UserUpdateNameModel.Param result = new UserUpdateNameModel.Param();
	
	public class Param : DeckAllListModel.Param {
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	}
}
