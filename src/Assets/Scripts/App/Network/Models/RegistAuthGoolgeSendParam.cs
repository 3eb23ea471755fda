// 引き継ぎ認証（Google）
public class RegistAuthGoolgeSendParam
{
	/// <summary>
	/// These four fields are sent for Google transfer authentication, including uniqueId.
	/// </summary>
	public string account;
	public string accountKey;
	public string password;
	public string uniqueId;
}
