/*
 * Packet with the position and rotation of a tap-area attack.
 */
using UnityEngine;

/// <summary>
/// タップ攻撃エリアの攻撃の同期
/// </summary>
public class Coop_Model_TapAreaAttack : Coop_Model_Base
{
	public Vector3 attackPos;
	public Quaternion rotation;

	public Coop_Model_TapAreaAttack()
	{
		packet_type = PACKET_TYPE.TAP_AREA_ATTACK;
	}
}
