/*
 * Packet carrying an edit status as an int. The Status property casts between that int and the
 * StatusType enum, tagged CLIENT_EDIT_STATUS.
 */
using UnityEngine;

public class Coop_Model_ClientEditStatus : Coop_Model_Base
{
	public enum StatusType
	{
		NONE,
		EQUIP,
		CHARACTER,
		DECK,
		EQUIPMENT_SET,
	}

	public int status;


	public Coop_Model_ClientEditStatus()
	{
		packet_type = PACKET_TYPE.CLIENT_EDIT_STATUS;
	}



	public StatusType Status 
	{
		get { return (StatusType)status; }
		set { status = (int)value; }
	}
}
