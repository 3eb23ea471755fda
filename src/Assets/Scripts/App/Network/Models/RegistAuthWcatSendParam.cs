// 引き継ぎ認証（ID・パスワード）
public class RegistAuthWcatSendParam
{
	/// <summary>
	/// Email and password credentials, sent together with a uniqueId field.
	/// </summary>
	public string email;
	public string password;
	public string uniqueId;
}
