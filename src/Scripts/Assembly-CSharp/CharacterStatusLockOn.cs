/*
 * A lock-on status whose duration comes from the applying hit or from weapon values, and whose hit
 * count comes from the hit. Each additional attack uses up one count, and the status ends when the
 * count runs out, unless that attack forces the end itself.
 */
using System.Collections;
using System.Collections.Generic;

public class CharacterStatusLockOn : CharacterStatus
{
	private float effectTime;

	private int playEffect;

	/// <summary>
	/// Remaining additional attacks, from hit.num1.
	/// </summary>
	private int attackCount;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		base.SetBadStatusTimeUpRate(owner, attacker);
		// The default time stays when the override value is zero or negative.
		this.effectTime = this.GetDefaultTime();
		if (hit.statVal2 > 0)
		{
			this.effectTime = (float)hit.statVal2;
		}
		// The two-argument Setup reads playEffect and attackCount from the hit and sets the status
		// id.
		this.Setup(owner, hit);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		base.SetBadStatusTimeUpRate(owner, attacker);
		this.effectTime = this.GetDefaultTime();
		// Same as the hit-based overload, but the duration comes from the weapon's value.
		if (weaponParamStatVal2 > 0)
		{
			this.effectTime = (float)weaponParamStatVal2;
		}
		this.Setup(owner, hit);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.playEffect = hit.num0;
		this.attackCount = hit.num1;
		base.Setup(owner, hit, this.playEffect);
		this.statusId = (int)Refer.Status.LockOn;
	}

	protected override float GetEffectTime()
	{
		// Falls back to the default time when no positive duration was set.
		return (!(this.effectTime > 0f)) ? this.GetDefaultTime() : this.effectTime;
	}

	public override bool IsAddAttack(string targetKeys)
	{
		return base.IsMatchKey(this.playEffect, targetKeys);
	}

	protected override IEnumerator OnAddAttackImpl(Character attacker, string[] attackIds, int attackEffectId, float waitSec, bool isForceEndStatus)
	{
		yield return base.StartCoroutine(base.OnAddAttackImpl(attacker, attackIds, attackEffectId, waitSec, isForceEndStatus));
		this.attackCount--;
		// With a count of 1, or of 0 or less, the status ends after the first additional attack; a
		// forced end skips End here.
		if (!isForceEndStatus && this.attackCount < 1)
		{
			this.End();
		}
		yield break;
	}
}
