/*
 * Packet with a collision count and a skip flag. The two-argument constructor first runs the
 * default one to set the packet type, then fills both values through their properties.
 */
using UnityEngine;

public class Coop_Model_OperateBomb : Coop_Model_Base
{
	public
	Coop_Model_OperateBomb()
	{
		packet_type = PACKET_TYPE.OPERATE_BOMB;
	}


	public
	Coop_Model_OperateBomb( int count, bool skipFlag)
	:this()
	{
		CollisionCount	= count;
		SkipFlag		= skipFlag;
	}

	public int cc;	// collisionCount
	public int CollisionCount
	{
		set { cc = value; }
		get { return cc; }
	}

	public bool sf;	// skipFlag
	public bool SkipFlag
	{
		set { sf = value; }
		get { return sf; }
	}
}
