/// <summary>
/// スペシャルアクションに使うエリア(地形エフェクト)の同期
/// </summary>
public class Coop_Model_SpecialActionArea : Coop_Model_Base
{
	/// <summary>スペシャルアクションの種類</summary>
	public Refer.SpecialActionType actionType;

	public Coop_Model_SpecialActionArea()
	{
		packet_type = PACKET_TYPE.SPECIAL_ACTION_AREA;
	}

	/// <summary>
	/// Chains to the default constructor for the packet type, then aims the packet at the owner's
	/// stage object id. actionType keeps its default value.
	/// </summary>
	public Coop_Model_SpecialActionArea(Player owner) : this()
	{
		dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
	}
}
