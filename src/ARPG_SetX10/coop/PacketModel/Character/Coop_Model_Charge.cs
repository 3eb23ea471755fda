/// <summary>
/// Packet with charge fields; the constructor tags it as PACKET_TYPE.CHARGE.
/// </summary>
public class Coop_Model_Charge : Coop_Model_Base
{
	public bool isEnable;
	public int mode;
	public bool InSkill;
	public int max;

	public Coop_Model_Charge()
	{
		packet_type = PACKET_TYPE.CHARGE;
	}
}
