/// <summary>
/// Carries no fields. The MATCH_START_CONFIRM packet type alone is the message.
/// </summary>
public class Coop_Model_MatchConfirm : Coop_Model_Base
{
	public Coop_Model_MatchConfirm()
	{
		this.packet_type = PACKET_TYPE.MATCH_START_CONFIRM;
	}


}
