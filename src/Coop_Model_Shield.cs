/// <summary>
/// Packet holding a single isShield flag, sent as SHIELD.
/// </summary>
public class Coop_Model_Shield : Coop_Model_Base
{
	public bool isShield;

	public
	Coop_Model_Shield()
	{
		packet_type = PACKET_TYPE.SHIELD;
	}
}
