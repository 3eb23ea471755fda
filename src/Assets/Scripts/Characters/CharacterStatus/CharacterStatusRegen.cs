/*
 * Heal-over-time status: every space-time interval, taken from Num0 when hit data exists, it heals
 * the owner with the heal data given to Setup.
 */
using UnityEngine;

//HP再生
public class CharacterStatusRegen : CharacterStatusSpaceTimeEffectBase
{
	protected HealData heal;

	public void Setup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 463);
		statusId = (int)Refer.Status.Regen;
		heal = healData;
	}

	protected override float GetSpaceTime()
	{
		if (hit != null)
		{
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	protected override void OnSlipAction()
	{
		owner.Heal(heal);
	}

	protected override bool IsDamagedState()
	{
		return true;
	}

	public override bool IsBad()
	{
		return false;
	}
}
