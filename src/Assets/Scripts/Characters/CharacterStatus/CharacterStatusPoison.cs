/*
 * Damage-over-time status. Setup picks a per-tick damage and a duration, either from the hit or
 * from weapon parameters. It then stretches the duration by the bad-status time-up rate and tints
 * the owner. The damage that CreateDamageData builds is scaled by DamageRate and never falls below
 * 1. On destroy, the status removes the tint and ends the poison state.
 */
using UnityEngine;

public class CharacterStatusPoison : CharacterStatusSpaceTimeEffectBase
{
	private float damageValue = 0;
	private float effectTime  = 0;

	

	/// <summary>
	/// Multiplier applied to damageValue whenever damage data is built; 1 by default.
	/// </summary>
	private float damageRate = 1f;
	public float DamageRate
	{
		get { return damageRate; }
		set { damageRate = value; }
	}

	protected virtual int GetEffectId
	{
		get { return 23; }
	}

	protected virtual int GetStatusId
	{
		get { return (int)Refer.Status.Poison; }
	}

	protected virtual Color GetStatusColor
	{
		get { return Color.magenta; }
	}

	protected virtual bool IsIgnoreDamageCut
	{
		get { return false; }
	}

	protected int DamageValue
	{
		get
		{
			// ダメージレートを乗算して、再計算する
			int value = (int)(damageValue * damageRate);
			// Truncates, then floors at 1: 10 * 0.25 gives 2, and 3 * 0.2 gives 1.
			if(value < 1)
			{
				value = 1;
			}
			return value;
		}
	}

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		// This must run before Setup so the time-up rate is in place when effectTime is scaled.
		SetBadStatusTimeUpRate(owner, attacker);

		Setup(owner, hit);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// hit.stat が無い場合は、通常のパラメータ使用
		if(hit.stat != 0)
		{
			// With a stat on the hit, statVal1 is the damage and statVal2 the duration, where 0
			// means the default time. Otherwise Num0 and Num1 are used, where a Num1 of -1 means
			// the default time.
			damageValue = hit.statVal1;
			if(hit.statVal2 == 0)
			{ 
				effectTime  = GetDefaultTime();
			}
			else
			{
				effectTime = hit.statVal2;
			}
			
		}
		else
		{
			damageValue = hit.Num0;
			if(hit.Num1 == -1) { effectTime = GetDefaultTime(); }
			else               { effectTime = hit.Num1; }
		}

		// タイマー時間を少商変動させる
		effectTime *= (1 + badStatusTimeUpRate);

		// effectTime was scaled just above: 30 with a rate of 0.2 becomes 36.
		base.Setup(owner, hit, GetEffectId);
		statusId    = GetStatusId;

		if(damageValue < 1) { damageValue = 1; }

		owner.SetStatusColor(this, GetStatusColor);
	}

	protected override float GetEffectTime()
	{
		// A zero or negative time falls back to the default.
		return (effectTime > 0) ? effectTime : GetDefaultTime();
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		// weaponParamStatVal2 replaces the default only when positive; the overload below does the
		// scaling.
		effectTime = GetDefaultTime();
		if (weaponParamStatVal2 > 0)
		{
			effectTime = (float)weaponParamStatVal2;
		}

		SetBadStatusTimeUpRate(owner, attacker);

		Setup(owner, hit, weaponParamStatVal1);
	}

	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		// タイマー時間を少商変動させる
		effectTime *= (1 + badStatusTimeUpRate);

		base.Setup(owner, hit, GetEffectId);
		statusId = GetStatusId;

		damageValue = weaponParamStatVal1;


		if (damageValue < 1) { damageValue = 1; }

		owner.SetStatusColor(this, GetStatusColor);
	}

	protected override DamageData CreateDamageData()
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.AttackValue = DamageValue;

		DamageData damage = new DamageData();
		damage.IsIgnoreDamageCut = IsIgnoreDamageCut;
		// Built from the owner's defence, with poison-colored numbers, and StatusAdder passed
		// along.
		damage.Setup(attack, null, -1, owner.defence, null, false, true, false, DamageFontBase.ColorType.Poison,true, StatusAdder);

		return damage;
	}

	//被毒中、死亡したら、被毒解除
	protected override void OnDestroy()
	{
		base.OnDestroy();

		//属性カラーの解除(プラグインのシリアライズ解除でだとタイミングが合わないようだ)
		owner.RemoveStatusColor(this);

		// Returns the owner to idle only if it is still in the poison state; any other state is
		// left alone.
		IState state = owner.StateContext.CurrentState;
		if( state != null && state.GetID() == (int)Refer.CharacterFSM.Poison ) {
			owner.Idle(false);
		}
	}
}
