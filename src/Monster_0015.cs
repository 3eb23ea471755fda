/*
 * A monster that guards against rod, rune saber and orb hits (orb only when the attacker is not
 * changing), and that ignores status ailments from rod and rune saber users. Both rules apply only
 * when it is not bound and not in an action or damage state. Each hit it does not guard adds one
 * to the DamageCount AI parameter, which is bound in Start or retried in Update. Moving to a
 * target always uses a dizzy move state, and Warp starts a warp state heading in a random
 * horizontal direction.
 */
using UnityEngine;
using System;

/// <summary>サイレンダーのモンスター</summary>

//========================================================
// class
//========================================================


public class Monster_0015 : LowMonster
{
	public enum StateID
	{
		// 基本ステートの後に記述する
		// CharacterState.ID = 0 ～ CharacterState.ID.Max - 1
		Warp = CharacterState.ID.Max,	// ワープ

		Max
	}

	/// <summary>
	/// Effect id of the nullified-hit flash; it is played on each guard and stopped in OnDestroy.
	/// </summary>
	private static readonly int invalidEffectId = 461;


	private AISystem.IntParameter damageCountParameter;

	protected string warpStartAnimationName = "anm_10015005_s";
	protected string warpEndAnimationName = "anm_10015005_e";

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		
		var monster = controller as EnemyAIController;
		if (null != monster && null != monster.aiRuntimeController)
		{
			damageCountParameter = monster.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
			if (null != damageCountParameter)
			{
				damageCountParameter.Value = 0;
			}
		}
	}

	protected override void OnDestroy()
	{
		// 無効化エフェクトが、コンテンツ中に出現するとモンスター消滅後に
        // 生き残ることがあるので強制的に消す
		StopEffect(invalidEffectId);

		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();

		var monster = controller as EnemyAIController;
		if (null != monster && null != monster.aiRuntimeController && null == damageCountParameter)
		{
			damageCountParameter = monster.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
			if (null != damageCountParameter)
			{
				damageCountParameter.Value = 0;
			}

			SetHitMode(true);

			Idle(false);
		}
	}

	public override void Status(StatusData status)
	{
		// バインド状態の場合は、状態異常はかからない
		if (!IsBindStatus() &&
			!(StateContext.CurrentState is CharacterStateAction) &&
			!(StateContext.CurrentState is CharacterStateAction) &&
			!(StateContext.CurrentState is CharacterStateDamage) &&
			!(StateContext.CurrentState is CharacterStateDamageBlast) &&
			!(StateContext.CurrentState is CharacterStateDamageUpper)
			)
		{
			Character attacker = status.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon)	// 武器装備時のみ
			{
				if (attacker.EquipWeapon.type == Refer.WeaponType.Rod || attacker.EquipWeapon.type == Refer.WeaponType.RuneSaber)
				{
					// 何も起こらない
					return;
				}
			}
		}

		base.Status(status);
	}

	public override int Damage(DamageData damage)
	{
		// ダメージが入っても攻撃はガード
		// バインド状態の場合は、ガードしない
		if (!IsBindStatus() &&
			!(StateContext.CurrentState is CharacterStateAction) &&
			!(StateContext.CurrentState is CharacterStateDamage) &&
			!(StateContext.CurrentState is CharacterStateDamageBlast) &&
			!(StateContext.CurrentState is CharacterStateDamageUpper)
			)
		{
			Character attacker = damage.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon)	// 武器装備時のみ
			{
				if (attacker.EquipWeapon.type == Refer.WeaponType.Rod ||
					(attacker.EquipWeapon.type == Refer.WeaponType.Orb && !attacker.IsChangingChanger()) ||
					attacker.EquipWeapon.type == Refer.WeaponType.RuneSaber)
				{
					// 会心ガードは鎖骨に関わるので無視
					if (!damage.IsCritical || !Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification)
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
						// Stopping first restarts the flash on each guard instead of stacking
						// copies.
						StopEffect(invalidEffectId);
						PlayEffect(invalidEffectId, name, Vector3.zero);
						damage.IsGuard = true;
						damage.DamageValue = 0;
						damage.ElementDamageValue = 0;
						return base.Damage(damage);
					}
				}
			}
		}
		
		// Counts every hit that got through, including criticals that pierce the guard under the
		// new hit specification.
		if (null != damageCountParameter)
		{
			damageCountParameter.Value += 1;
		}

		return base.Damage(damage);
	}

	public override CharacterStateMoveToTarget MoveToTarget()
	{
		return MoveToTarget(true, false);
	}

	public override CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
	{
		// An ongoing move with pathfinding is reused rather than restarted; without pathfinding a
		// fresh state always replaces it.
		if (StateContext.CurrentState.GetID() == (int)CharacterState.ID.MoveToTarget)
		{
			if (use_path_find)
			{
				return StateContext.CurrentState as CharacterStateMoveToTarget;
			}
		}
		
		var state = new CharacterStateMoveToTarget(this);
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		state.IsDizzy = true;		// ふらつく
		StateContext.SetState(state);

		return state;
	}
	
	public override float GetWalkSpeed()
	{
		return 0.8f * MoveSpeedCoefficient;
	}

	public override float GetRunSpeed()
	{
		return 0.8f * MoveSpeedCoefficient;
	}

	public void Warp()
	{
		var state = new MonsterStateWarp(this);
		state.startAnimationName = warpStartAnimationName;
		state.endAnimationName = warpEndAnimationName;
		state.moveTime = 2.0f;
		// Speed is derived from time: 2.0 s × 2.0 gives 4.0.
		state.moveSpeed = state.moveTime * 2.0f;
		// A random yaw of 0 to 360 degrees about the up axis turns forward into a horizontal unit
		// direction.
		state.moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f), Vector3.up) * Vector3.forward;
		StateContext.SetState(state);
	}
}
