/// <summary>
/// Packet with a shadow clone body id plus burst and chase flags.
/// </summary>
public class Coop_Model_ShadowCloneRoundCrush : Coop_Model_Base
{
	public int bodyId;
	public bool isBurst;
	public bool isChase;

	public
	Coop_Model_ShadowCloneRoundCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH;
	}
}
