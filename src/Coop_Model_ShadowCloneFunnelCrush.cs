/// <summary>
/// Packet naming a shadow clone body by id, sent as SHADOW_CLONE_FUNNEL_CRUSH.
/// </summary>
public class Coop_Model_ShadowCloneFunnelCrush : Coop_Model_Base
{
	public int bodyId;

	public
	Coop_Model_ShadowCloneFunnelCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH;
	}
}
