/*
 * Packet with a token string and a kick flag, sent as ROOM_LEAVE.
 */
using UnityEngine;

public class Coop_Model_RoomLeave : Coop_Model_Base
{
	public string token;	//	抜けさせるルームマン
	public bool kick;

	public
	Coop_Model_RoomLeave()
	{
		this.packet_type = PACKET_TYPE.ROOM_LEAVE;
	}


}
