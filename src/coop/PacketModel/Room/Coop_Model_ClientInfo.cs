/// <summary>
/// Packet carrying one message string, tagged PACKET_TYPE.CLIENT_INFO when constructed.
/// </summary>
public class Coop_Model_ClientInfo : Coop_Model_Base 
{
	public string message;

	public Coop_Model_ClientInfo()
	{
		packet_type = PACKET_TYPE.CLIENT_INFO;
	}
}
