// 討伐イベントの報酬一覧
public class CrusadeRewardModelSendParam
{
	/// <summary>
	/// The only field; it stays 0 unless the caller assigns an event id.
	/// </summary>
	public int eventId;
}
