// 引き継ぎアカウント作成（ID・パスワード）
public class RegistCreateWcatAccountSendParam
{
	/// <summary>
	/// The secret question fields and confirmPassword travel with the email and password.
	/// </summary>
	public string confirmPassword;
	public string email;
	public string password;
	public string secretQuestionAnswer;
	public int secretQuestionType;
}
