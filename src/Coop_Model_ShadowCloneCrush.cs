/// <summary>
/// Packet naming a shadow clone body by id, sent as SHADOW_CLONE_CRUSH.
/// </summary>
public class Coop_Model_ShadowCloneCrush : Coop_Model_Base
{
	public int bodyId;

	public
	Coop_Model_ShadowCloneCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_CRUSH;
	}
}
