/// <summary>
/// Request for one card's detail. The npc flag is 1 for an NPC card and 0 otherwise.
/// </summary>
public class DeckUserCardDetailSendParam
{
	public string ucId = 0.ToString();

	public int npc;
}
