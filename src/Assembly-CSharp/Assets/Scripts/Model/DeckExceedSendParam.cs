/// <summary>
/// Exceed request: the unit card id plus an array of exceed types.
/// </summary>
public class DeckExceedSendParam
{
	public string ucId;
	public int[] exceedTypes;
}
