// デバッグ用: 行動設定 パラメータ送信用クラス
public class DebugActionSendParam
{
	/// <summary>
	/// The single action id sent with the debug action request.
	/// </summary>
	public string actionId;
}
