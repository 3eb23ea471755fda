/// <summary>
/// Packet with a single string room id, sent as ROOM_JOIN.
/// </summary>
public class Coop_Model_RoomJoin : Coop_Model_Base
{
	public string roomId;	//	JoinするルームID

	public
	Coop_Model_RoomJoin()
	{
		this.packet_type = PACKET_TYPE.ROOM_JOIN;
	}


}
