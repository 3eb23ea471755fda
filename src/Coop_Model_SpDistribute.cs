/*
 * Same SP damage payload as Coop_Model_SpDamage, plus a slot number held in opsn and exposed as
 * oldPlayerSlotNo. The three-argument constructor chains through the one-argument one, which
 * chains through the default one. So the packet type is set first and the reserve flag and slot
 * number last. ConvertToSpDamageData passes a zero Vector3 and leaves out both the reserve flag
 * and the slot number.
 */
using UnityEngine;

public class Coop_Model_SpDistribute : Coop_Model_Base
{
	public int dv;
	public bool idf;
	public int tt;
	public bool dr;	// damageReserve
	public int opsn;

	public Coop_Model_SpDistribute()
	{
		packet_type = PACKET_TYPE.SP_DISTRIBUTE;
	}

	public Coop_Model_SpDistribute( SpDamageData spDamageData )
	:this()
	{
		DamageValue 	= spDamageData.DamageValue;
		IsDrawFont 		= spDamageData.IsDrawFont;
		TargetType 		= spDamageData.TargetType;
	}

	public Coop_Model_SpDistribute( SpDamageData spDamageData, bool healReserves, int slotNo)
	:this(spDamageData)
	{
		DamageReserves 	= healReserves;
		oldPlayerSlotNo	= slotNo;
	}


	public int DamageValue
	{
		set { dv = value; }
		get { return dv; }
	}


	public bool IsDrawFont
	{
		set { idf = value; }
		get { return idf; }
	}


	public Refer.AttackTarget TargetType
	{
		set { tt = (int)value; }
		// The int in tt is cast back to Refer.AttackTarget on each read.
		get { return (Refer.AttackTarget)tt; }
	}


	public bool DamageReserves
	{
		set { dr = value; }
		get { return dr; }
	}

	public int oldPlayerSlotNo
	{
		set{ opsn = value; }
		get{ return opsn; }
	}

	public SpDamageData ConvertToSpDamageData()
	{
		var ret = new SpDamageData( DamageValue, IsDrawFont, TargetType, new Vector3());
		return ret;
	}
}
