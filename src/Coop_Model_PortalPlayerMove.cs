/*
 * Packet for a player's walk or stop in the portal room. It holds the walk flag, direction, speed,
 * position and the sender's access id under short wire names, and each one is also exposed by a
 * plain property.
 */
using UnityEngine;

/// <summary>
/// ポータルの部屋でのプレイヤーの移動と停止
/// </summary>
public class Coop_Model_PortalPlayerMove : Coop_Model_Base
{
	public bool iw;					// 歩いているか (false は停止)
	public Vector3 dir;
	public float spd;
	public Vector3 pos;
	public string aid = string.Empty;	// 送り主のアクセスID

	public Coop_Model_PortalPlayerMove()
	{
		packet_type = PACKET_TYPE.PORTAL_PLAYER_MOVE;
	}

	/// <summary>
	/// Chains to the default constructor, so the packet type is set before the fields.
	/// </summary>
	public Coop_Model_PortalPlayerMove(bool isWalk, Vector3 direction, float speed, Vector3 position, string accessId) : this()
	{
		iw = isWalk;
		dir = direction;
		spd = speed;
		pos = position;
		aid = accessId;
	}

	public bool IsWalk
	{
		set { iw = value; }
		get { return iw; }
	}

	public Vector3 Direction
	{
		set { dir = value; }
		get { return dir; }
	}

	public float Speed
	{
		set { spd = value; }
		get { return spd; }
	}

	public Vector3 Position
	{
		set { pos = value; }
		get { return pos; }
	}

	public string AccessId
	{
		set { aid = value; }
		get { return aid; }
	}

	/// <summary>
	/// 受け取ったキャラクターの移動ステートを作る
	/// </summary>
	public IState ToState(Player chara)
	{
		// Builds the move state from speed, direction and position only. The walk flag and access
		// id are not used here.
		PlayerStateMove state = new PlayerStateMove(chara);
		state.Setup(spd, dir, pos);
		return state;
	}
}
