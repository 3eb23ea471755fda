/// <summary>
/// スペシャルアクションへ掛けるバフの同期.
/// </summary>
public class Coop_Model_SpecialActionBuff : Coop_Model_CharacterStatusEvent
{
	/// <summary>
	/// スペシャルアクションの種類.
	/// </summary>
	public Refer.SpecialActionType actionType;

	/// <summary>
	/// Sets only the packet type, so actionType keeps its enum default until filled.
	/// </summary>
	public Coop_Model_SpecialActionBuff()
	{
		packet_type = PACKET_TYPE.SPECIAL_ACTION_BUFF;
	}

	/// <summary>
	/// Same packet type, with owner and statusId passed to the base.
	/// </summary>
	public Coop_Model_SpecialActionBuff(Character owner, int statusId) : base(owner, statusId)
	{
		packet_type = PACKET_TYPE.SPECIAL_ACTION_BUFF;
	}
}
