/*
 * Packet holding a world position vector and a float direction.
 */
using UnityEngine;

public class Coop_Model_Position : Coop_Model_Base
{
	public Vector3 position;
	public float direction;

	// デフォルトコンストラクタ
	public Coop_Model_Position()
	{
		packet_type = PACKET_TYPE.POSITION;
	}
}
