/// <summary>
/// Request payload of two integers, id and execGachaId, for the gacha info endpoint.
/// </summary>
public class GachaInfoSendParam
{
	public int id;

	public int execGachaId;
}
