//================================================================================
// デバッグ用: ゴールド送金用パラメータクラス
//================================================================================
public class DebugDepositGoldSendParam
{
	/// <summary>
	/// IDテキスト
	/// Request Prameter
	/// </summary>
	public string itemId = string.Empty;
}
