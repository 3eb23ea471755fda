/// <summary>
/// 通信相手のアクセスID関連
/// </summary>
public static class AccessIdUtil
{
	/// <summary> 宛先なし（ルーム参加前の送信に使う空白32文字） </summary>
	public const string EMPTY_ACCESS_ID = "                                ";
}
