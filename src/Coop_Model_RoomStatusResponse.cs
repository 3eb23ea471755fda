/*
 * Packet returning a list of user id strings. The UserIds setter stores the given list itself, so
 * assigning null leaves ids null.
 */
using System.Collections.Generic;

public class Coop_Model_RoomStatusResponse : Coop_Model_Base
{
	public List<string> ids = new List<string>();

	public
	Coop_Model_RoomStatusResponse()
	{
		this.packet_type = PACKET_TYPE.ROOM_STATUS_RESPONSE;
	}

	public
	List<string> UserIds
	{
		set { ids = value; }
		get { return ids; }
	}
}
