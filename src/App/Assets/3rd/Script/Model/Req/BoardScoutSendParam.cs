/// <summary>
/// 斥候メッセージ送信用パラメータ
/// </summary>
public class BoardScoutSendParam
{
	//メッセージ
	public string message;
	//向け先のユーザーID
	public int targetUser;
	/// <summary>
	/// Defaults to 0 when the caller does not assign it.
	/// </summary>
	public int guildId;
}
