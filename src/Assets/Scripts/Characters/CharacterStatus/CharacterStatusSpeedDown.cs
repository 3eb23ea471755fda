/*
 * Lowers movement speed and reports it as a negative rate. There are three setup paths: a plain
 * hit using hit.value percent; an attacker-aware one that first applies the attacker's bad-status
 * time rate; and a weapon-ability one that takes the percent from val1 and the duration from val2.
 */
using UnityEngine;

/// <summary>
/// 移動速度ダウン. hit.value（武器の能力からなら weaponParamStatVal1）: 下がる割合（%）
/// </summary>
public partial class CharacterStatusSpeedDown : CharacterStatus
{
	private float downRate = 0f;
	private float effectTime = 0f;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		Setup(owner, hit);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		downRate = (hit != null) ? hit.value * 0.01f : 0f;
		base.Setup(owner, hit);
		statusId = (int)Refer.Status.SpeedDown;
	}

	/// <summary>武器の能力から（val1: 下がる割合%, val2: 時間）</summary>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		// Example: val2 10 with badStatusTimeUpRate 0.5 gives 15. A val2 of zero or less leaves 0,
		// so the base duration is used.
		effectTime = (weaponParamStatVal2 > 0) ? weaponParamStatVal2 * (1 + badStatusTimeUpRate) : 0f;
		base.Setup(owner, hit);
		statusId = (int)Refer.Status.SpeedDown;
		// val1 replaces whatever hit.value set during base Setup.
		downRate = weaponParamStatVal1 * 0.01f;
	}

	protected override float GetEffectTime()
	{
		return (effectTime > 0f) ? effectTime : base.GetEffectTime();
	}

	public override float GetRate()
	{
		// Negated, so a 30 percent slow returns -0.3.
		return -downRate;
	}
}
