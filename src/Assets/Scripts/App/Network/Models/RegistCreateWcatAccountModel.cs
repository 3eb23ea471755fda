// 引き継ぎアカウント作成（ID・パスワード）
public class RegistCreateWcatAccountModel : BaseModel
{
	public static string URL = "ajax/regist/createwcataccount";

	/// <summary>
	/// The reply is parsed into a UserInfoModel.Param.
	/// </summary>
	public UserInfoModel.Param result = new UserInfoModel.Param();
}
