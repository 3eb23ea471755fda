/// <summary>
/// Stage-in player camera packet with no payload beyond its packet type.
/// </summary>
public class Coop_Model_StageInPlayerCamera : Coop_Model_Base
{
	public Coop_Model_StageInPlayerCamera()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN_PLAYERCAMERA;
	}
}
