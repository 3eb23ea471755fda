/*
 * Holds the damage amount dealt by a special attack, along with whether to draw the damage number,
 * who it targets and where the attacker stood. The hit-data constructor works out the amount with
 * CalculateDamageValue, casts hit.target to the target type and passes everything to the plain
 * constructor. Values are fixed after construction except the two public fields. A separate static
 * helper scales damage by the HP damage dealt.
 */
using UnityEngine;

/// <summary>
/// 特殊攻撃によるダメージ情報
/// </summary>
public class SpDamageData
{
	/// <summary>
	/// 攻撃によるダメージ値とヒットマーク、ダメージ数値を描画するかどうかを指定します。
	/// </summary>
	public SpDamageData( int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, bool isDrawFont, Vector3 attackerPosition ) : this( CalculateDamageValue( attackValue, hit, actionSkillBuffRate ), isDrawFont, (Refer.AttackTarget)hit.target, attackerPosition )
	{
	}

	public SpDamageData( int damageValue, bool isDrawFont, Refer.AttackTarget targetType = Refer.AttackTarget.Myself, Vector3 attackerPosition = new Vector3() )
	{
		DamageValue = damageValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
		AttackerPosition = attackerPosition;
	}
	
	public int DamageValue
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
		private set;
	}

	public Vector3 AttackerPosition
	{
		get;
		private set;
	}
	
	public int AttackerTeamId = -1;

	public bool AggregateInHpDamage = false;

	public static int CalculateDamageValue( int attackValue, AttackTable.HitData hit, float actionSkillBuffRate )
	{
		// valueRate is hit.value raised by the buff ratio, e.g. value 50 and buff 0.2 give 60;
		// types 1 and 5 then treat it as a percent of attackValue (200 becomes 120), type 0 uses
		// 60 as a flat amount, and any other type returns attackValue unchanged.
		float valueRate = hit.value + hit.value * actionSkillBuffRate;
		switch( hit.type )
		{
		case 1:
		case 5:
			attackValue = Util.Ftoi( ( float )attackValue * valueRate / 100.0f );
			break;
		case 0:
			attackValue = ( int )valueRate;
			break;
		}
		
		return attackValue;
	}

	/// <summary>
	/// HPダメージ量に比例するダメージ量を計算します。
	/// </summary>
	public static int CalculateDamageValueProportionalToHpDamage( AttackTable.HitData hit, int hpDamage )
	{
		int damage = Util.Ftoi( hit.Num0 / hit.Num1 * hpDamage );
		// A num2 above zero caps the result; zero or below leaves it uncapped.
		if( hit.num2 > 0 )
			damage = Mathf.Min( damage, hit.num2 );
		return damage;
	}
}
