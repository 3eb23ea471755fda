/// <summary>
/// Packet with a single token string, sent as ROOM_KICK.
/// </summary>
public class Coop_Model_RoomKick : Coop_Model_Base
{
	public string token;	// 抜けさせるユーザ

	public
	Coop_Model_RoomKick()
	{
		this.packet_type = PACKET_TYPE.ROOM_KICK;
	}


}
