/*
 * Packet carrying an int status, tagged PACKET_TYPE.CLIENT_STATE when constructed.
 */
using UnityEngine;

public class Coop_Model_ClientStatus : Coop_Model_Base 
{
	public int status;


	public Coop_Model_ClientStatus () 
	{
		packet_type = PACKET_TYPE.CLIENT_STATE;
	}
}
