/// <summary>
/// Packet carrying one actionId, tagged PACKET_TYPE.CLIENT_ACTION when constructed.
/// </summary>
public class Coop_Model_ClientAction : Coop_Model_Base
{
	public int actionId;

	public Coop_Model_ClientAction () 
	{
		packet_type = PACKET_TYPE.CLIENT_ACTION;
	}
}
