/// <summary>
/// チャット一覧取得時送信用パラメータ
/// </summary>
public class BoardPartyListSendParam
{
	/// <summary>
	/// No default, so this stays null unless set; the post parameter defaults its message to an
	/// empty string.
	/// </summary>
	public string message;
	public int guildId;
}
