/// <summary>
/// チャット投稿送信用パラメータ
/// </summary>
public class BoardPostSendParam
{
	//ルームID
	public int roomId;
	//ルーム種別
	public int roomType = 1;
	//メッセージ
	public string message = string.Empty;
}
