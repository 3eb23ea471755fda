
// パスワード確認
public class UserCheckPasswordSendParam
{
	/// <summary>
	/// Starts empty rather than null, so the field is never null unless reassigned.
	/// </summary>
	public string password = string.Empty;		// パスワード
}
