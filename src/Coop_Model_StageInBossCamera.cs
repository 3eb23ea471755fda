/// <summary>
/// Stage-in boss camera packet carrying a single stage id, stored in sid.
/// </summary>
public class Coop_Model_StageInBossCamera : Coop_Model_Base
{
	public Coop_Model_StageInBossCamera()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN_BOSSCAMERA;
	}
	public int sid;
	public int StageId { get {return sid;} set{sid = value;}}
}
