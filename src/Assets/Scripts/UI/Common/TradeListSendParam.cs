/// <summary>
/// Trade list send parameter.
/// </summary>
public class TradeListSendParam
{
	/// <summary>
	/// There are no defaults here, so any id left unset is sent as 0.
	/// </summary>
	public int bId;
	public int areaId;
	public int groupId;
}
