/*
 * Heal record whose constructors all chain into the seven-argument one. The attack-based
 * constructor first derives HealValue through CalculateHealValue and takes the target type from
 * hit.target, then fills HitData and Target. The amount and the behaviour flags have private
 * setters and are fixed once built, while Healer, Target, TargetType, HitData and two extra flags
 * stay writable.
 */
using UnityEngine;

/// <summary>
/// HP回復情報データオブジェクト
/// </summary>
public partial class HealData
{
	/// <summary>
	/// 攻撃情報から作る. 回復量は攻撃力とヒット情報から計算し、回復アップ率・回復アップ値を加える.
	/// </summary>
	public HealData( int attackValue, AttackTable.HitData hit, StageObject healer, float actionSkillBuffRate, bool isDrawFont, float healUpRate, int healUpValue, bool isForceHeal, bool isOverFlowHeal, bool isTargetOfHpOverflow, StageObject target )
		: this( CalculateHealValue( attackValue, hit, actionSkillBuffRate, healUpRate, healUpValue ), isDrawFont, healer, (Refer.AttackTarget)hit.target, isForceHeal, isOverFlowHeal, isTargetOfHpOverflow )
	{
		// The chained call has already read hit, so hit must be non-null here.
		HitData = hit;
		Target = target;
	}

	public HealData( int healValue, bool isDrawFont, StageObject healer, Refer.AttackTarget targetType, bool isForceHeal, bool isOverFlowHeal, bool isTargetOfHpOverflow )
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		Healer = healer;
		TargetType = targetType;
		IsForceHeal = isForceHeal;
		IsOverFlowHeal = isOverFlowHeal;
		IsTargetOfHpOverflow = isTargetOfHpOverflow;
	}

	/// <summary>
	/// 回復量だけで作る（自分への回復、数字表示あり）
	/// </summary>
	public HealData( int healValue ) : this( healValue, true, null, Refer.AttackTarget.Myself, false, false, true )
	{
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

	public StageObject Healer
	{
		get;
		set;
	}

	/// <summary>回復の対象になったもの（範囲回復などで指定された時）</summary>
	public StageObject Target
	{
		get;
		set;
	}

	public Refer.AttackTarget TargetType
	{
		get;
		set;
	}

	public bool IsForceHeal
	{
		get;
		private set;
	}

	/// <summary>最大HPを超えて回復する</summary>
	public bool IsOverFlowHeal
	{
		get;
		private set;
	}

	/// <summary>HP超過回復の対象になる</summary>
	public bool IsTargetOfHpOverflow
	{
		get;
		private set;
	}

	/// <summary>
	/// No constructor sets this flag, so it stays false until a caller sets it.
	/// </summary>
	public bool isStopRecoveryLimiter
	{
		get;
		set;
	}

	public bool IsEnemyMultiBugFix
	{
		get;
		set;
	}

	public AttackTable.HitData HitData
	{
		get;
		set;
	}

	public static int CalculateHealValue( int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, float healUpRate, int healUpValue )
	{
		int value = SpHealData.CalculateHealValue( attackValue, hit, actionSkillBuffRate );
		// Example: a base of 100 with healUpRate 0.5 and healUpValue 10 gives 150 + 10 = 160. A
		// negative rate or value can push the result below zero, and the clamp turns that into 0.
		value = Util.Ftoi( ( float )value * ( 1.0f + healUpRate ) ) + healUpValue;
		return Mathf.Max( 0, value );
	}
}
