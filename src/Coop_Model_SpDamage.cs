/*
 * Carries SP damage: the value, a draw-font flag, the target type stored as an int, and a reserve
 * flag. The one-argument constructor runs the default one first, and the two-argument one adds the
 * reserve flag on top. ConvertToSpDamageData rebuilds an SpDamageData from only the first three
 * values, with a zero Vector3 as the last argument, so the reserve flag is not carried back.
 */
using UnityEngine;

public class Coop_Model_SpDamage : Coop_Model_Base
{
	public int dv;
	public bool idf;
	public int tt;
	public bool dr;	// damageReserve

	public Coop_Model_SpDamage()
	{
		packet_type = PACKET_TYPE.SP_DAMAGE;
	}

	public Coop_Model_SpDamage( SpDamageData spDamageData )
	:this()
	{
		DamageValue 	= spDamageData.DamageValue;
		IsDrawFont 		= spDamageData.IsDrawFont;
		TargetType 		= spDamageData.TargetType;
	}

	public Coop_Model_SpDamage( SpDamageData spDamageData, bool healReserves)
	:this(spDamageData)
	{
		DamageReserves 	= healReserves;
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


	/// <summary>
	/// Stored as its int value in tt, and cast back on read.
	/// </summary>
	public Refer.AttackTarget TargetType
	{
		set { tt = (int)value; }
		get { return (Refer.AttackTarget)tt; }
	}


	public bool DamageReserves
	{
		set { dr = value; }
		get { return dr; }
	}

	public SpDamageData ConvertToSpDamageData()
	{
		var ret = new SpDamageData( DamageValue, IsDrawFont, TargetType, new Vector3());
		return ret;
	}
}
