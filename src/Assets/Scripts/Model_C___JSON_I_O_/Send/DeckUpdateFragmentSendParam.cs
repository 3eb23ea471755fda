/// <summary>
/// Request that changes a board fragment slot on a card; all values are sent as strings.
/// </summary>
public class DeckUpdateFragmentSendParam
{
	public string ucId;

	public string slot;

	public string ufId;

	public string isOpenSlot;

	public string openItemSetId;
}
