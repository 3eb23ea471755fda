/// <summary>
/// Carries no fields. The MATCH_START_ACCEPT packet type alone is the message.
/// </summary>
public class Coop_Model_MatchAccept : Coop_Model_Base
{
	public Coop_Model_MatchAccept()
	{
		this.packet_type = PACKET_TYPE.MATCH_START_ACCEPT;
	}


}
