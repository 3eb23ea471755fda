/// <summary>
/// Request that sets a deck's four hand units. In coop play the constructor records the current
/// game type; outside coop, gt stays -1.
/// </summary>
public class DeckUpdateDeckSendParam : CoopUpdateSendParamBase
{
	private const int GAME_TYPE_NOT_COOP = -1;

	public int dn;
	public int gt = -1;
	public string ueid0 = (-1).ToString();
	public string ueid1 = (-1).ToString();
	public string ueid2 = (-1).ToString();
	public string ueid3 = (-1).ToString();

	public DeckUpdateDeckSendParam()
	{
		// The CoopManager instance is checked for null first, so the request can also be built
		// when no coop manager exists.
		if (Singleton<CoopManager>.I != null && Singleton<CoopManager>.I.IsCoop) {
			gt = (int)Singleton<CoopManager>.I.gameType;
		}
	}

	/// <summary>
	/// Copies the ueId of up to four hand units into slots 0 to 3 by position. A null entry, or a
	/// missing position, leaves that slot at "-1", so a gap at index 1 still keeps index 2 in slot
	/// ueid2.
	/// </summary>
	public void SetUeids(UnitModel.Param[] handUnits)
	{
		int num = handUnits.Length;
		if (num > 0 && handUnits[0] != null) {
			ueid0 = handUnits[0].ueId;
		}
		if (num > 1 && handUnits[1] != null) {
			ueid1 = handUnits[1].ueId;
		}
		if (num > 2 && handUnits[2] != null) {
			ueid2 = handUnits[2].ueId;
		}
		if (num > 3 && handUnits[3] != null) {
			ueid3 = handUnits[3].ueId;
		}
	}
}
