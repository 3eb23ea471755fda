// 引き継ぎアカウント作成（Google）
public class RegistCreateGoogleAccountSendParam
{
	/// <summary>
	/// Same first three fields as RegistAuthGoolgeSendParam, without uniqueId.
	/// </summary>
	public string account;
	public string accountKey;
	public string password;
}
