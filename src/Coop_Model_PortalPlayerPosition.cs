/*
 * Request-and-reply packet for character placement in the portal room. The sync type is stored as
 * an int in st and read back through SyncType, with position and direction alongside.
 */
using UnityEngine;

/// <summary>
/// クエストに出発する時のポータルの部屋でのキャラクター位置の要求と応答
/// </summary>
public class Coop_Model_PortalPlayerPosition : Coop_Model_Base
{
	public enum Type
	{
		/// <summary>
		/// None is 0, so a packet whose type was never set reads back as None.
		/// </summary>
		None,
		Request,
		Success,
		Fail,
	}

	public int st;
	public Vector3 pos;
	public Vector3 dir;

	public Coop_Model_PortalPlayerPosition()
	{
		packet_type = PACKET_TYPE.PORTAL_PLAYER_POSITION;
	}

	public Coop_Model_PortalPlayerPosition(Type syncType, Vector3 position, Vector3 direction) : this()
	{
		st = (int)syncType;
		pos = position;
		dir = direction;
	}

	/// <summary>
	/// 位置を他のメンバーに要求するパケット
	/// </summary>
	public static Coop_Model_PortalPlayerPosition GetRequest()
	{
		// A request carries a zero position and a zero direction.
		return new Coop_Model_PortalPlayerPosition(Type.Request, Vector3.zero, Vector3.zero);
	}

	public Type SyncType
	{
		set { st = (int)value; }
		get { return (Type)st; }
	}

	public Vector3 Position
	{
		set { pos = value; }
		get { return pos; }
	}

	public Vector3 Direction
	{
		set { dir = value; }
		get { return dir; }
	}
}
