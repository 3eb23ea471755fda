/*
 * Packet describing a funnel bullet action: type, number, move time, hit id, bullet type, speed,
 * count and shoot span. Values sit in short public fields. Each named property only reads or
 * writes one of those fields, with no checks or conversion, so setting Type and setting t have the
 * same effect.
 */
using System;

public class Coop_Model_FunnelBulletAction : Coop_Model_Base
{
	public int t;	// Type
	public int n;	// No
	public float mt;// MoveTime
	public int hid;	// HitId
	public int bt;	// BulletType
	public float bs;// BulletSpeed

	public int bn;	// BulletNum
	public float bss;// BulletShootSpan

	public
	Coop_Model_FunnelBulletAction()
	{
		packet_type = PACKET_TYPE.FUNNEL_BULLET_ACTION;
	}


	public int Type
	{
		set { t = value; }
		get { return t; }
	}


	public int No
	{
		set { n = value; }
		get { return n; }
	}


	public float MoveTime
	{
		set { mt = value; }
		get { return mt; }
	}


	public int HitId
	{
		set { hid = value; }
		get { return hid; }
	}


	public int BulletType
	{
		set { bt = value; }
		get { return bt; }
	}


	public float BulletSpeed
	{
		set { bs = value; }
		get { return bs; }
	}


	/// <summary>
	/// Reads and writes bn, the bullet count.
	/// </summary>
	public int bulletNum
	{
		set { bn = value; }
		get { return bn; }
	}


	public float BulletShootSpan
	{
		set { bss = value; }
		get { return bss; }
	}


}
