/// <summary>
/// Packet carrying a room id string, readable through RoomId or the rid field directly.
/// </summary>
public class Coop_Model_RoomStatusRequest : Coop_Model_Base
{
	public string rid;	//	ルームID

	public
	Coop_Model_RoomStatusRequest() 
	{
		this.packet_type = PACKET_TYPE.ROOM_STATUS_REQUEST;
	}

	public
	string RoomId
	{
		set { rid = value; }
		get { return rid; }
	}
}
