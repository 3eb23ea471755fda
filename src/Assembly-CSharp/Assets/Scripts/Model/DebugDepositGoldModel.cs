//================================================================================
// デバッグ用: ゴールド送金モデルクラス
//================================================================================
public class DebugDepositGoldModel : BaseModel
{
	// リクエストURL保存用変数
	public static string URL = "ajax/debug/depositgold";

	/// <summary>
	/// メッセージ文字列
	/// Result Prameter
	/// </summary>
	public string message = string.Empty;
}
