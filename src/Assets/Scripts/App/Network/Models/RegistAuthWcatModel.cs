// 引き継ぎ認証（ID・パスワード）: 返る内容はログイン時（checkregister）と同じ
public class RegistAuthWcatModel : BaseModel
{
	public static string URL = "ajax/regist/authwcat";

	/// <summary>
	/// Reply parsed as CheckRegisterModel.Param, the same shape as login's reply.
	/// </summary>
	public CheckRegisterModel.Param result = new CheckRegisterModel.Param();
}
