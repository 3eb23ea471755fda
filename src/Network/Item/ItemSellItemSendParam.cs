/// <summary>
/// Sell request entry: item id, amount to sell, and current count.
/// </summary>
public class ItemSellItemSendParam
{
	public int iId;

	public int sellNum;

	public int nowNum;
}
