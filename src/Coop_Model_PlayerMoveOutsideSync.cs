/*
 * Packet with the speed, position and Y-axis heading of a player moving outside the area.
 */
using UnityEngine;

/// <summary>
/// エリア外への移動中の位置・向き・速さの同期
/// </summary>
public class Coop_Model_PlayerMoveOutsideSync : Coop_Model_Base
{
	public float velocity;
	public Vector3 position;
	public float direction;		// Y軸回りの角度

	public Coop_Model_PlayerMoveOutsideSync()
	{
		packet_type = PACKET_TYPE.PLAYER_MOVE_OUTSIDE_SYNC;
	}
}
