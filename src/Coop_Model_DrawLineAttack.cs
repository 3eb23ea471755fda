/*
 * Packet carrying the stage points of a drawn line. For a new packet the list starts empty, not
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 線を描く攻撃の、描いた線の同期
/// </summary>
public class Coop_Model_DrawLineAttack : Coop_Model_Base
{
	public List<Vector3> points = new List<Vector3>();

	public Coop_Model_DrawLineAttack()
	{
		packet_type = PACKET_TYPE.DRAW_LINE_ATTACK;
	}
}
