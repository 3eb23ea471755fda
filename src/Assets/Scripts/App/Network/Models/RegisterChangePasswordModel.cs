// 引き継ぎパスワード変更
public class RegisterChangePasswordModel : BaseModel
{
	/// <summary>
	/// Each subclass gives its own endpoint through GetUrl. Callers can send either one through
	/// this base type with the same three password fields.
	/// </summary>
	public abstract class RequestChangePassword
	{
		public string currentPassword;
		public string newPassword;
		public string newPasswordConfirm;

		public abstract string GetUrl();
	}

	// ID・パスワードのアカウント
	public class RequestWcatChangePassword : RequestChangePassword
	{
		public static string URL = "ajax/regist/changewcatpassword";
		public override string GetUrl() { return URL; }
	}

	// Googleのアカウント
	public class RequestGoogleChangePassword : RequestChangePassword
	{
		public static string URL = "ajax/regist/changegooglepassword";
		public override string GetUrl() { return URL; }
	}
}
