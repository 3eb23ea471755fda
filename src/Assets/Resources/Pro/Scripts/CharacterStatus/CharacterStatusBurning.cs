/*
 * A burning status that deals a percentage of the owner's MaxHp as damage over time; GetSpaceTime
 * returns 3. The public Setup overloads work out damage and duration from the hit data or from
 * weapon parameters, and some first apply the attacker's bad-status time-up rate. All of them
 * finish in the private Setup, which stores the lengthened time, tints the owner red and hooks
 * OnRolling into the UserController's rolling delegate. When rollingToExtinguish is positive, each
 * roll counts down, and Update ends the burn when the count reaches zero. OnDestroy removes the
 * tint and the hook, and returns an owner in state 0 to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusBurning : CharacterStatusSpaceTimeEffectBase
{
	private const int effectTimeDefault = 15;

	private float damageValue;
	private float effectTime;
	/// <summary>
	/// These are protected fields, so a derived class can change them before the private Setup uses
	/// them.
	/// </summary>
	protected int burningEffectId = 231;
	protected int burningStatusId = 16;
	private int remainRollingCount;
	private UserController controller;

	private void SetupRollingDelegate()
	{
		// The roll budget is read from the global player info each time Setup runs.
		remainRollingCount = Singleton<GlobalDataManager>.I.m_Player.info.rollingToExtinguish;
		this.controller = owner.controller as UserController;
		if (this.controller != null)
		{
			var controller = this.controller;
			// Combine appends OnRolling to any handlers already attached; OnDestroy takes it out
			// again with Remove.
			controller.OnRollingDelegate = (System.Action)System.Delegate.Combine(controller.OnRollingDelegate, new System.Action(OnRolling));
		}
	}

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		
		// The rate is set first so that the Setup chain below lengthens the time with it.
		Setup(owner, hit);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int damage = 0;
		int time = effectTimeDefault;

		//stat == 0の方はDeprecatedに仕様変更
		if(hit.stat == 1)
		{
			// With stat 1, statVal1 is a percent of MaxHp, so MaxHp 2000 and statVal1 5 give 100
			// damage; a positive statVal2 replaces the 15 s default.
			damage = (int)(owner.MaxHp * (hit.statVal1 / 100f));
			if(hit.statVal2 > 0) { time = hit.statVal2; }
		}
		else
		{
			//adventure_burning.tsvやcannon_burning.tsvで使用中
			damage = (int)(owner.MaxHp * (hit.Num0 / 100f));
			// For any other stat, Num0 is the percent and a positive num1 replaces the time.
			if(hit.num1 > 0) { time = hit.num1; }
		}

		Setup(owner, damage, time);
	}

	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		int time = effectTimeDefault;
		// The weapon path uses the default duration and passes no attacker.
		Setup(owner, hit, weaponParamStatVal1, time, null);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{		
		int damage	= (int)(owner.MaxHp * (weaponParamStatVal1 / 100f));
		// Clamped so that a small percent still burns: MaxHp 50 at 1% truncates to 0 and becomes
		// 1.
		damage = Mathf.Max( 1, damage);
		float time	= effectTimeDefault;
		if( weaponParamStatVal2 > 0 ) {
			time = weaponParamStatVal2;
		}

		SetBadStatusTimeUpRate(owner, attacker);

		Setup(owner, damage, time);
	}

	private void Setup(Character owner, int damage, float time)
	{
		// The time is lengthened by the rate, so 15 s with a rate of 0.2 gives 18 s.
		effectTime = time * (1f + badStatusTimeUpRate);
		base.Setup(owner, hit, burningEffectId);
		statusId = burningStatusId;

		this.damageValue = Mathf.Max(1, damage);
		owner.SetStatusColor(this, Color.red);
		SetupRollingDelegate();
	}

	protected override float GetDefaultTime()
	{
		// Times under one second fall back to the 15 s default, here and in GetEffectTime.
		return (effectTime < 1f) ? effectTimeDefault : effectTime;
	}

	protected override float GetEffectTime()
	{
		return (effectTime < 1f) ? effectTimeDefault : effectTime;
	}

	protected override float GetSpaceTime()
	{
		return 3f;
	}

	protected override DamageData CreateDamageData()
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.AttackValue = (int)damageValue;
		DamageData damage = new DamageData();
		StageObject attacker = StatusAdder;
		damage.Setup(attack, null, -1, owner.defence, null, false, true, false, DamageFontBase.ColorType.Burning, true, attacker);
		// Flags the damage as burning for whatever receives it.
		damage.IsBurning = true;
	
		return damage;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		owner.RemoveStatusColor(this);
		// 死体が燃えるので状態復帰.
		var state = owner.StateContext.CurrentState;
		// Only an owner whose current state id is 0 is sent to Idle.
		if(state != null && state.GetID() == 0)
		{
			owner.Idle(false);
		}
		if (this.controller != null)
		{
			var controller = this.controller;
			controller.OnRollingDelegate = (System.Action)System.Delegate.Remove(controller.OnRollingDelegate, new System.Action(OnRolling));
		}
	}

	public override void OnCompleteCharaChangeApper()
	{
		// The owner's controller is looked up again after a character change, and OnRolling is
		// hooked onto it.
		base.OnCompleteCharaChangeApper();
		if(owner != null)
		{
			this.controller = owner.controller as UserController;
			if (this.controller != null)
			{
				var controller = this.controller;
				controller.OnRollingDelegate = (System.Action)System.Delegate.Combine(controller.OnRollingDelegate, new System.Action(OnRolling));
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		// Ends once the roll budget is used up; with rollingToExtinguish at zero or below, rolling
		// never ends the burn.
		if (remainRollingCount <= 0 && Singleton<GlobalDataManager>.I.m_Player.info.rollingToExtinguish > 0)
		{
			this.End();
		}
	}

	private void OnRolling()
	{
		// Rolls count only while the global budget is positive.
		if (Singleton<GlobalDataManager>.I.m_Player.info.rollingToExtinguish > 0)
		{
			remainRollingCount--;
		}
	}
}
