/*
 * Applies a shock status. The duration is taken from hit data or weapon parameters and scaled by
 * the attacker's bad-status time-up rate. Setup then forces the owner to idle and resets its
 * charge and normal-attack index. Subclasses can replace the status id, effect id and idle
 * behaviour. On destroy, an owner still in the Action state is set idle again.
 */
using UnityEngine;

public class CharacterStatusShock : CharacterStatus
{
	private const float effectTimeDefault = 3f;
	private float effectTime;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		// The rate must be set before Setup, because the duration is scaled by it there.
		SetBadStatusTimeUpRate(owner, attacker);
		Setup(owner, hit);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Uses a positive Num1 first, then statVal2 if it is 1 or more, and otherwise 3 seconds.
		// For example, Num1 0 and statVal2 5 give 5.
		float time = effectTimeDefault;
		if (hit != null)
		{
			if (0f < hit.Num1)
			{
				time = (float)hit.Num1;
			}
			else if (1 <= hit.statVal2)
			{
				time = hit.statVal2;
			}
		}
		Setup(owner, time);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		float time = 3f;
		// Only weaponParamStatVal2 affects the time, and values below 1 keep 3 seconds.
		if(1 <= weaponParamStatVal2)
		{
			time = weaponParamStatVal2;
		}
		SetBadStatusTimeUpRate(owner, attacker);
		Setup(owner, time);
	}

	protected virtual void Setup(Character owner, float time)
	{
		// For example, 4 seconds with a rate of 0.5 gives 6 seconds.
		this.effectTime = time * (1f + badStatusTimeUpRate);
		base.Setup(owner, hit, GetEffectId());
		statusId = (int)GetStatusId();
		SetOwnerIdle();

		// Only a UserController has its charge and attack index reset.
		UserController controller = owner.controller as UserController;
		if (null != controller)
		{
			controller.ResetCharge();
			controller.NormalAttackIndex = 0;
		}
	}

	protected virtual Refer.Status GetStatusId()
	{
		return Refer.Status.Shock;
	}

	protected virtual int GetEffectId()
	{
		return 401;
	}

	protected override float GetEffectTime()
	{
		// Any scaled time below 1 second falls back to the 3-second default.
		return effectTime < 1f ? effectTimeDefault : effectTime;
	}

	protected override float GetDefaultTime()
	{
		return effectTime < 1f ? effectTimeDefault : effectTime;
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		IState iState = owner.StateContext.CurrentState;
		if (null != iState && iState.GetID() == (int)Character.StateID.Action)
		{
			SetOwnerIdle();
		}
	}

	protected virtual void SetOwnerIdle()
	{
		owner.Idle(false);
	}
}
