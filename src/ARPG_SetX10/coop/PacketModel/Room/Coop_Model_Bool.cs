/// <summary>
/// Packet carrying one bool Value, tagged as PACKET_TYPE.BOOLEAN on creation.
/// </summary>
public class Coop_Model_Bool : Coop_Model_Base
{
	public bool Value;

	public Coop_Model_Bool()
	{
		packet_type = PACKET_TYPE.BOOLEAN;
	}
}
