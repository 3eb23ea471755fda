/// <summary>
/// Packet naming body, shooter and bullet ids, with the hit point split into separate x, y and z
/// floats.
/// </summary>
public class Coop_Model_PumpkinBomCrush : Coop_Model_Base
{
	public int bodyId;
	public int shooterId;
	public int bulletId;
	public float hitX;
	public float hitY;
	public float hitZ;

	public
	Coop_Model_PumpkinBomCrush()
	{
		packet_type = PACKET_TYPE.PUMPKINBOM_CRUSH;
	}
}
