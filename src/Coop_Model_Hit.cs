/// <summary>
/// Packet carrying one IsUnlock flag besides its HIT packet type.
/// </summary>
public class Coop_Model_Hit : Coop_Model_Base
{
	public bool IsUnlock;

	public Coop_Model_Hit()
	{
		this.packet_type = PACKET_TYPE.HIT;
	}


}
