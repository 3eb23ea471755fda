// 上級職リセット
public class ResetAdvancedJobSendParam
{
	/// <summary>
	/// The only value sent; it stays null unless the caller assigns it.
	/// </summary>
	public string ucId;
}
