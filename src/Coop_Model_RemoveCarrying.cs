/*
 * Packet giving the carryable object's position, the end motion mode and an object id.
 * CarryableObjectPos only wraps the public carryableObjectPos field.
 */
using UnityEngine;


public class Coop_Model_RemoveCarrying : Coop_Model_Base
{
	public Vector3 carryableObjectPos;
	public CharacterStatusCarrying.EndMotionMode endMotionMode;
	public int objectId;

	// デフォルトコンストラクタ
	public
	Coop_Model_RemoveCarrying()
	{
		packet_type = PACKET_TYPE.REMOVE_CARRYING;
	}


	public Vector3 CarryableObjectPos
	{
		set { carryableObjectPos = value; }
		get { return carryableObjectPos; }
	}
}
