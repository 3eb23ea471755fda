/// <summary>
/// Response holder for the comment update; its Param is exactly the user info type.
/// </summary>
public class UserUpadateCommentModel : BaseModel
{
	public static string URL = "ajax/user/updatecomment";
	public UserUpadateCommentModel.Param result = new UserUpadateCommentModel.Param();
	
	public class Param : UserInfoModel.Param {}
}
