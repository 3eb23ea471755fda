/// <summary>
/// Request that updates a dungeon trading deck. Slot ueid0 is reserved for the leader, and ueid1 to
/// ueid3 hold trading cards. Each call sends one kind: the leader, or the trading cards with the
/// leader slot cleared. "-1" marks a slot as unused.
/// </summary>
public class DungeonUpdateTradingDeckSendParam
{
	private static readonly string INVALIDATE_VALUE_UEID = (-1).ToString();

	public int qid;

	public int hard;

	public string ueid0 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;

	public string ueid1 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;

	public string ueid2 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;

	public string ueid3 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;

	/// <summary>
	/// Sends only the leader and resets the three trading slots to "-1", so earlier trading ids are
	/// not sent along.
	/// </summary>
	public void SetLeaderUeid(UnitModel.Param handUnit)
	{
		this.ueid0 = handUnit.ueId;
		this.ueid1 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;
		this.ueid2 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;
		this.ueid3 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;
	}

	/// <summary>
	/// Shifts hand units 0 to 2 into slots ueid1 to ueid3 and clears the leader slot. Slots 1 to 3
	/// are not reset, so a null or missing unit keeps that slot's earlier value. For example, two
	/// units set ueid1 and ueid2 and leave ueid3 unchanged.
	/// </summary>
	public void SetTradingCardUeids(UnitModel.Param[] handUnits)
	{
		this.ueid0 = DungeonUpdateTradingDeckSendParam.INVALIDATE_VALUE_UEID;
		int num = handUnits.Length;
		if (num > 0 && handUnits[0] != null) {
			this.ueid1 = handUnits[0].ueId;
		}
		if (num > 1 && handUnits[1] != null) {
			this.ueid2 = handUnits[1].ueId;
		}
		if (num > 2 && handUnits[2] != null) {
			this.ueid3 = handUnits[2].ueId;
		}
	}
}
