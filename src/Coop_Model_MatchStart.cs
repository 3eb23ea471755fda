/// <summary>
/// Carries no fields. The MATCH_START packet type alone is the message.
/// </summary>
public class Coop_Model_MatchStart : Coop_Model_Base
{
	public Coop_Model_MatchStart()
	{
		this.packet_type = PACKET_TYPE.MATCH_START;
	}
}
