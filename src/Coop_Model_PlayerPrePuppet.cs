/// <summary>
/// Packet carrying a player id and an eid value, sent as PLAYER_PRE_PUPPET.
/// </summary>
public class Coop_Model_PlayerPrePuppet : Coop_Model_Base
{
	public int playerId;
	public int eid;

	// デフォルトコンストラクタ
	public Coop_Model_PlayerPrePuppet()
	{
		packet_type = PACKET_TYPE.PLAYER_PRE_PUPPET;
	}
}
