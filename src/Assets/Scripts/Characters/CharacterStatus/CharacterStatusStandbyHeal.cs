/// <summary>
/// 待機中回復. 待機している間、一定間隔(hit.Num0秒)で最大HPの hit.value% を回復する
/// </summary>
public class CharacterStatusStandbyHeal : CharacterStatusSpaceTimeEffectBase
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.StandbyHeal;
	}

	protected override float GetSpaceTime()
	{
		// The interval is Num0 seconds when positive; otherwise the base default of 1 second is
		// used.
		if (hit != null && 0 < hit.Num0)
		{
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	protected override void OnSlipAction()
	{
		// Heals only while idle. A tick that lands outside idle is lost, because the base timer
		// has already reset.
		if (!(owner.StateContext.CurrentState is CharacterStateIdle))
		{
			return;
		}
		// Example: MaxHp 2000 with value 5 heals 100. The result is truncated, and an amount of 0
		// is skipped.
		int healValue = (int)(owner.MaxHp * hit.value * 0.01f);
		if (0 < healValue)
		{
			owner.Heal(new HealData(healValue));
		}
	}

	public override bool IsBad()
	{
		return false;
	}
}
