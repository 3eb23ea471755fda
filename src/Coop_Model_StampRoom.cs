/// <summary>
/// Room stamp packet carrying only a stamp id, with no player id.
/// </summary>
public class Coop_Model_StampRoom : Coop_Model_Base {
	public Coop_Model_StampRoom()
	{
		packet_type = PACKET_TYPE.STAMP_ROOM;
	}
	public int stampId;
}
