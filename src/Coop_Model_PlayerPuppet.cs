/// <summary>
/// Packet with a player id, a ringleader object id and eid.
/// </summary>
public class Coop_Model_PlayerPuppet : Coop_Model_Base
{
	public int playerId;
	public int ringleaderObjectId;
	public int eid;

	// デフォルトコンストラクタ
	public Coop_Model_PlayerPuppet()
	{
		packet_type = PACKET_TYPE.PLAYER_PUPPET;
	}
}
