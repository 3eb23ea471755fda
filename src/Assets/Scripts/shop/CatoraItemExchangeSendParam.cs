/// <summary>
/// Carries an exchange entry id and the number of exchanges requested for it.
/// </summary>
public class CatoraItemExchangeSendParam
{
	public int id;
	public int exchangeCount;
}
