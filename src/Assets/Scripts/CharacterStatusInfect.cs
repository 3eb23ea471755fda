/*
 * Makes an infection debuff that lands one delayed hit instead of ticking. Every 0.1 of space
 * time, the status checks whether the owner is outside an action skill and carries another bad
 * status (or any debuff when num1 is set). If so, OnSlipAction spawns the end effect, may play a
 * sound, and arms a trigger. Once effectTriggerTime has passed, Update deals damage scaled from
 * the attacker's attack value and ends the status through OnTimeupStatus. The Setup overloads
 * choose effect ids and sound from num0 and num2, and the duration from statVal2 or a weapon
 * parameter.
 */
using UnityEngine;

public class CharacterStatusInfect : CharacterStatusSpaceTimeEffectBase
{
	public enum EEffectID
	{
		ePlayEffect = 5667,
		eEndEffect = 5760,
	}

	int damageValue;
	float effectTime;
	/// <summary>
	/// This is only set by the overloads that take a StageObject. When it is null, the damage falls
	/// back to 1.
	/// </summary>
	Character attaker;

	float effectTriggerTime = 0.5f;
	bool effectTriggerFlag = false;
	bool playSe = false;

	int playEffect;
	int endEffect;
	string attackSe;

	bool isDebuffCheck;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attaker)
	{
		SetBadStatusTimeUpRate(owner, attaker);

		this.attaker = attaker as Character;
		Setup(owner, hit);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		if(hit.num0 <= 0)
		{
			playEffect = (int)EEffectID.ePlayEffect;
			endEffect = (int)EEffectID.eEndEffect;
			attackSe = SoundManager.SE.jc_attack_se.ToString();
		}
		else
		{
			playEffect = hit.num0;
			endEffect = hit.num0 + 1;
			if (0 < hit.num2)
			{
				attackSe = "attack_se_" + hit.num2;
			}
		}

		isDebuffCheck = (0 < hit.num1);
		base.Setup(owner, hit, playEffect);


		statusId = (int)Refer.Status.Infect;

		SetDamageValue(hit.statVal1);

		if (hit.statVal2 <= 0)
		{
			effectTime = GetDefaultTime();
		}
		else
		{
			effectTime = hit.statVal2;
		}
		// Durations of 1000 or more turn the sound off, and the modulo keeps only the remainder as
		// the time. For example, 1008 gives a silent 8, which is then scaled by
		// badStatusTimeUpRate.
		playSe = !(1000f <= effectTime);

		timer = (effectTime % 1000f) * (1f + badStatusTimeUpRate);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attaker)
	{
		SetBadStatusTimeUpRate(owner, attaker);

		this.attaker = attaker as Character;
		Setup(owner, hit, weaponParamStatVal1, weaponParamStatVal2);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		// The effect time must be set before the three-argument Setup, because that overload,
		// unlike the two-argument one, does not read statVal2.
		effectTime = GetDefaultTime();
		// 持続時間(武器パラメーター優先)
		if (0 < weaponParamStatVal2)
		{
			effectTime = weaponParamStatVal2;
		}

		Setup(owner, hit, weaponParamStatVal1 );
	}

	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		if(hit.num0 <= 0)
		{
			playEffect = (int)EEffectID.ePlayEffect;
			endEffect = (int)EEffectID.eEndEffect;
			attackSe = SoundManager.SE.jc_attack_se.ToString();
		}
		else
		{
			playEffect = hit.num0;
			endEffect = hit.num0 + 1;
			if (0 < hit.num2)
			{
				attackSe = "attack_se_" + hit.num2;
			}
		}

		isDebuffCheck = (0 < hit.num1);
		base.Setup(owner, hit, playEffect);
		
		statusId = (int)Refer.Status.Infect;

		SetDamageValue(weaponParamStatVal1);

		playSe = !(1000f <= effectTime);

		timer = (effectTime % 1000f) * (1f + badStatusTimeUpRate);
	}

	void SetDamageValue(int val)
	{
		if (attaker != null)
		{
			// val is in thousandths of the attacker's attack. For example, attack 2000 with val
			// 150 deals 300.
			damageValue = Util.Ftoi(attaker.AttackValue * (val * 1e-3f));
		}
		if (damageValue < 1)
		{
			damageValue = 1;	// 最弱
		}
	}

	protected override void Update()
	{
		base.Update();

		if (effectTriggerFlag)
		{
			effectTriggerTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (effectTriggerTime <= 0)
			{
				// エフェクト表示から時間が経過して今ダメージを与える
				if (IsDamage())
				{
					DamageData damage = CreateDamageData();
					owner.Damage(damage);
				}

				// Zeroing the timer before OnTimeupStatus makes the status end right after the
				// single hit.
				timer = 0f;

				OnTimeupStatus();
			}
		}
	}

	private bool IsDamage()
	{
		// In co-op, a standalone owner is damaged only on the room owner. Puppet and mirror copies
		// are skipped, so the hit is not applied on those copies.
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			if(owner.IsStandalone && Singleton<CoopManager>.I.IsRoomOwner() == false)
			{
				return false;
			}
			else
			{
				if(owner.IsPuppet || owner.IsMirror)
				{
					return false;
				}
			}
		}

		return true;
	}

	protected override void OnOverSpaceTime()
	{
		// Once the trigger is armed, later space-time checks are ignored, so only one hit is
		// queued.
		if (effectTriggerFlag == false)
		{
			spaceTimer = 0;

			if (IsDamagedState())
			{
				OnSlipAction();
			}
		}
	}

	protected override void OnSlipAction()
	{
		if (Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Create(endEffect, owner.transform);

			if(playSe)
			{
				Singleton<SoundManager>.I.PlaySE(attackSe);
			}
		}

		effectTriggerFlag = true;
		// The timer is extended by the trigger delay plus 1, so the status cannot expire before
		// the delayed hit lands.
		timer += effectTriggerTime + 1.0f;
	}
	
	protected override bool IsDamagedState()
	{
		// 自分を無視
		// ※他のステータス異常から派生した感染の場合のみ、ダメージを出す
		Character target = owner;
		if (target != null)
		{
			CharacterStateAction targetAction = target.StateContext.CurrentState as CharacterStateAction;
			if (targetAction != null && target.IsActionSkill(targetAction.SkillId))
			{
				return false;
			}

			Refer.Status debuffStatusId = Refer.Status.None;
			// Infect itself is skipped, so an infection alone never triggers the hit.
			for (int i = 0; i < Character.badStatuses.Length; ++i)
			{
				debuffStatusId = Character.badStatuses[i];
				if (debuffStatusId == Refer.Status.Infect)
				{
					continue;
				}
				CharacterStatus badStatus = target.GetStatus(debuffStatusId);
				if (badStatus != null)
				{
					return true;
				}
			}
			//追加パラメーターの亜種を優先する
			if (isDebuffCheck)
			{
				if(target.HaveDebuffStatus())
				{
					return true;
				}
			}
		}

		return false;
	}

	protected override DamageData CreateDamageData()
	{
		AttackCollision.Attack atk = new AttackCollision.Attack();
		atk.AttackValue = damageValue;

		DamageData damage = new DamageData();
		// Attackers in advanced jobs use a separate damage setup that omits StatusAdder.
		if (attaker != null && attaker.IsAdvancedJob())
		{
			damage.SetupAdvancedJobDamage( atk, null, -1, owner.defence, null, false, true, false, DamageFontBase.ColorType.Judgment, true);
		}
		else
		{
			damage.Setup( atk, null, -1, owner.defence, null, false, true, false, DamageFontBase.ColorType.Judgment, true, StatusAdder);
		}

		return damage;
	}

	protected override float GetSpaceTime()
	{
		return 0.1f;
	}

	protected override float GetEffectTime()
	{
		return effectTime > 0 ? effectTime : GetDefaultTime();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		var currState = owner.StateContext.CurrentState;
		if (currState != null && currState.GetID() == (int)Character.StateID.Move)
		{
			owner.Idle();
		}
	}
}
