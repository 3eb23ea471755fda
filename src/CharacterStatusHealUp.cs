/*
 * Heal-up buff with a fixed effect. Its rate is hit.Num0 as a percent, e.g. 20 gives 0.2, and its
 * duration passes through the owner's GetBuffTime.
 */
using UnityEngine;

public class CharacterStatusHealUp : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 1494);
		this.statusId = 51;
	}

	public override float GetRate()
	{
		return hit.Num0 * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		var time = base.GetEffectTime();
		return this.owner.GetBuffTime(time);
	}
}
