/// <summary>
/// Packet sending stage object ids as one string, together with two maximum id values.
/// </summary>
public class Coop_Model_StageObjectIdCheck : Coop_Model_Base {
	public Coop_Model_StageObjectIdCheck()
	{
		packet_type = PACKET_TYPE.STAGE_OBJECT_ID_CHECK;
	}

	public string StageObjectIds;
	public int MaxStageObjectId;
	public int MaxStandaloneStageObjectId;
}
