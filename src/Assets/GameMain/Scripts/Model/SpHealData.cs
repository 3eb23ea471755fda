/*
 * Holds a special heal amount with display, target, attacker and force flags. The hit-data
 * constructor derives the amount via CalculateHealValue, forwards it to the plain constructor,
 * then keeps the hit data.
 */
using UnityEngine;

/// <summary>
/// 特殊回復情報データオブジェクト
/// </summary>
public class SpHealData
{
	public SpHealData( int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, bool isDrawFont, StageObject attacker, bool isForceHeal ) : this( CalculateHealValue( attackValue, hit, actionSkillBuffRate ), isDrawFont, (Refer.AttackTarget)hit.target, attacker, isForceHeal )
	{
		// Only this constructor assigns HitData; the plain constructor leaves it at its default.
		HitData = hit;
	}

	public SpHealData( int healValue, bool isDrawFont, Refer.AttackTarget targetType = Refer.AttackTarget.Myself, StageObject attacker = null, bool isForceHeal = false )
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
		Attacker = attacker;
		IsForceHeal = isForceHeal;
	}
	
	public int HealValue
	{
		get;
		private set;
	}
	
	public bool IsDrawFont
	{
		get;
		private set;
	}
	
	public Refer.AttackTarget TargetType
	{
		get;
		set;
	}

	public StageObject Attacker
	{
		get;
		set;
	}
	
	public bool IsForceHeal
	{
		get;
		private set;
	}

	public bool isStopRecoveryLimiter
	{
		get;
		set;
	}

	public AttackTable.HitData HitData
	{
		get;
		set;
	}

	public static int CalculateHealValue( int attackValue, AttackTable.HitData hit, float actionSkillBuffRate )
	{
		float valueRate = hit.value + hit.value * actionSkillBuffRate;
		// Types 1 and 5 take valueRate as a percent of attackValue and type 0 uses valueRate flat,
		// as in the damage calculation.
		switch( hit.type )
		{
		case 1:
		case 5:
			attackValue = Util.Ftoi( ( float )attackValue * valueRate / 100.0f );
			break;
		case 0:
			attackValue = ( int )valueRate;
			break;
		// Type 6 uses the raw hit.value, ignoring both attackValue and the buff rate; unlisted
		// types return attackValue as given.
		case 6:
			attackValue = hit.value;
			break;
		}
		
		return attackValue;
	}
}
