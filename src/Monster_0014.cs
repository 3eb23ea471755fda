/*
 * A low-tier monster with two action modes: in mode 1 it shows a barrier effect and nullifies hits
 * that do not come from behind, and in mode 0 it fights normally. Start binds four AI parameters
 * (ActionMode, IsWaitBarrier, IsKnockDown and AxeHitCount), and Update retries the binding while
 * IsKnockDown is still unbound, so the AI graph can branch on this class's state. CreateBarrier
 * starts a barrier timer and a follow-up wait timer. When the barrier timer runs out, or a stun,
 * time stop or bad status breaks it, DestroyBarrier requests ModeChange(0), whose callbacks update
 * actionMode and remove the effect. While IsKnockDown is true, status ailments are dropped and
 * incoming damage rate doubles.
 */
using UnityEngine;
using System;

/// <summary>亀のモンスター</summary>

//========================================================
// class
//========================================================


public class Monster_0014 : LowMonster
{
	/// <summary>
	/// Values start at CharacterState.ID.Max so these states never share an id with the base
	/// character states.
	/// </summary>
	public enum StateID
	{
		// 基本ステートの後に記述する
		// CharacterState.ID = 0 ～ CharacterState.ID.Max - 1
		KnockDown = CharacterState.ID.Max,	// ノックダウン

		RollAttack,				// 転がる（ロジック移譲のみ）

		Max
	}


	/// <summary>
	/// 0 is normal mode and 1 is barrier mode; every change is mirrored into the ActionMode AI
	/// parameter.
	/// </summary>
	private int actionMode = 0;
	/// <summary>
	/// Seconds of barrier left; counted down in Update only while actionMode is 1.
	/// </summary>
	private float barrierTime = 0.0f;
	/// <summary>
	/// Cooldown after a barrier; IsWaitBarrier is true while this is above zero.
	/// </summary>
	private float waitBarrierTime = 0.0f;
	private AISystem.IntParameter modeParameter;
	private AISystem.BoolParameter isWaitBarrierParameter;
	private AISystem.BoolParameter isKnockDownParameter;
	private AISystem.IntParameter axeHitCountParameter;
	private EffectController ecBarrier;
	
	
	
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
			modeParameter = monster.aiRuntimeController.controller.GetParameter("ActionMode") as AISystem.IntParameter;
			if (null != modeParameter)
			{
				modeParameter.Value = actionMode;
			}
			isWaitBarrierParameter = monster.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as AISystem.BoolParameter;
			if (null != isWaitBarrierParameter)
			{
				isWaitBarrierParameter.Value = false;
			}
			isKnockDownParameter = monster.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
			if (null != isKnockDownParameter)
			{
				isKnockDownParameter.Value = false;
			}

			axeHitCountParameter = monster.aiRuntimeController.controller.GetParameter("AxeHitCount") as AISystem.IntParameter;
			if (null != axeHitCountParameter)
			{
				axeHitCountParameter.Value = 0;
			}
		}
	}

	protected override void OnDestroy()
	{
		if (null != ecBarrier)
		{
			StopEffect(ecBarrier);
			ecBarrier = null;
		}

		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();

		var monster = controller as EnemyAIController;
		// Runs every frame until IsKnockDown is found, for when the AI runtime was not ready in
		// Start; a successful bind also enables hits and forces idle.
		if (null != monster && null != monster.aiRuntimeController && null == isKnockDownParameter)
		{
			modeParameter = monster.aiRuntimeController.controller.GetParameter("ActionMode") as AISystem.IntParameter;
			if (null != modeParameter)
			{
				modeParameter.Value = actionMode;
			}
			isWaitBarrierParameter = monster.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as AISystem.BoolParameter;
			if (null != isWaitBarrierParameter)
			{
				isWaitBarrierParameter.Value = false;
			}
			isKnockDownParameter = monster.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
			if (null != isKnockDownParameter)
			{
				isKnockDownParameter.Value = false;
			}

			axeHitCountParameter = monster.aiRuntimeController.controller.GetParameter("AxeHitCount") as AISystem.IntParameter;
			if (null != axeHitCountParameter)
			{
				axeHitCountParameter.Value = 0;
			}

			SetHitMode(true);

			Idle(false);
		}

		// Only the owning instance (original or standalone) advances the timers and triggers
		// barrier removal.
		if (IsOriginal || IsStandalone)
		{
			// Example: CreateBarrier(5, 3) gives 5 s of barrier; at 0 DestroyBarrier zeroes
			// barrierTime, so the else branch then counts the 3 s wait while IsWaitBarrier stays
			// true.
			if (actionMode == 1 && 0.0f < barrierTime)
			{
				barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0.0f >= barrierTime)
				{
					DestroyBarrier();
				}
			}
			else if (0.0f < waitBarrierTime)
			{
				waitBarrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0.0f >= waitBarrierTime)
				{
					waitBarrierTime = 0.0f;
				}
			}
			if (null != isWaitBarrierParameter)
			{
				isWaitBarrierParameter.Value = 0.0f < waitBarrierTime;
			}
		}
	}

	public override float GetWalkSpeed()
	{
		// Walk and run are the same fixed 0.3 times the coefficient; PlayMotionRun also reuses the
		// walk motion.
		return 1.0f * MoveSpeedCoefficient * 0.3f;
	}

	public override float GetRunSpeed()
	{
		return 1.0f * MoveSpeedCoefficient * 0.3f;
	}

	public override float ReceiveDamageUpRate()
	{
		// Knockdown doubles damage taken: 1.0 becomes 2.0.
		float upRate = 1.0f;
		if (null != isKnockDownParameter && isKnockDownParameter.Value)
		{
			upRate *= 2.0f;
		}

		return upRate;
	}

	public override void Status(StatusData status)
	{
		if (null != isKnockDownParameter && isKnockDownParameter.Value)
		{
			return;
		}

		base.Status(status);
	}

	protected override void EvaluateStatusData(StatusData status)
	{
		base.EvaluateStatusData(status);

		// Precedence is (mode 1 and original) or standalone, so standalone checks even in mode 0;
		// DestroyBarrier then only requests a mode change if actionMode is nonzero.
		if ((actionMode == 1 && IsOriginal) || IsStandalone)
		{
			if (null != GetStatus(Refer.Status.Stun) || IsStatusActive(Refer.Status.TimeStop) || SufferFromBadStatuses())
			{
				DestroyBarrier();
			}
		}
	}


	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		if (IsDead())
		{
			return;
		}

		// Rod hits make the attacker the target, and axe hits add one to AxeHitCount for the AI;
		// skills passing IsIgnoreWeoponTypeSkill skip both.
		Character attacker = damage.Attacker as Character;
		if (null != attacker && null != attacker.EquipWeapon)
		{
			if (IsIgnoreWeoponTypeSkill(damage.SkillId))
			{
				return;
			}

			if (attacker.EquipWeapon.type == Refer.WeaponType.Rod)
			{
				SetTargetObject(attacker);
			}

			if (attacker.EquipWeapon.type == Refer.WeaponType.Axe && null != axeHitCountParameter)
			{
				axeHitCountParameter.Value += 1;
			}
		}
	}

	public override int Damage(DamageData damage)
	{
		// In barrier mode a hit not from behind is turned into a guard with zero damage and zero
		// element damage. A critical still lands when the player uses the new hit specification.
		if (actionMode == 1)
		{
			// バリア展開中はガード
			if (!CharacterUtility.IsBack(damage.Attacker, this))
			{
				// 会心ガードは鎖骨に関わるので無視
				if (!damage.IsCritical || !Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
					damage.IsGuard = true;
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
				}
			}
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// Removes the barrier, then enters a knockdown state that lasts 10 seconds.
	/// </summary>
	private void KnockDown()
	{
		DestroyBarrier();
		Idle(false);
		CharacterState state = new TurtleStateKnockDown(this);
		(state as TurtleStateKnockDown).time = 10.0f;
		StateContext.SetState(state);
	}

	/// <summary>
	/// Resets the knockdown flag and the axe counter together, so the next knockdown needs a fresh
	/// count.
	/// </summary>
	public void ClearKnockDown()
	{
		if (null != isKnockDownParameter)
		{
			isKnockDownParameter.Value = false;
		}
		if (null != axeHitCountParameter)
		{
			axeHitCountParameter.Value = 0;
		}
	}

	/// <summary>
	/// Only mode 1 has an action path; other modes change with an empty path.
	/// </summary>
	public void ModeChange(int mode)
	{
		string actionPath = string.Empty;

		if (mode == 1)
		{
			actionPath = "act_10014103";
		}

		CharacterState state = new MonsterStateModeChange(this);
		(state as MonsterStateModeChange).Setup(mode, actionPath, 0.0f);
		StateContext.SetState(state);
	}

	/// <summary>
	/// Sets actionMode before the mode-change state plays, so Damage and Update already act on the
	/// new mode.
	/// </summary>
	public override void OnPreModeChange(int id)
	{
		actionMode = id;
		if (null != modeParameter)
		{
			modeParameter.Value = actionMode;
		}
	}

	/// <summary>
	/// Returning to mode 0 removes any barrier; with actionMode already 0, DestroyBarrier requests
	/// no further mode change.
	/// </summary>
	public override void OnModeChange(int id)
	{
		if (id == 0)
		{
			DestroyBarrier();
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// 攻撃時のダメージ無効化
		SetHitMode(true);
	}

	/// <summary>
	/// args[0] is barrier seconds and args[1] is wait seconds; both must be boxed floats or the
	/// cast throws.
	/// </summary>
	public void CreateBarrier(System.Object[] args)
	{
		var barrierTimeParam = ((float)args[0]);
		var waitBarrierTimeParam = ((float)args[1]);

		// On the owning instance in a nonzero mode, DestroyBarrier here also queues ModeChange(0)
		// before the new timers are set.
		if (null != ecBarrier)
		{
			// リトライ対策
			DestroyBarrier();
		}

		barrierTime = barrierTimeParam;
		waitBarrierTime = waitBarrierTimeParam;
		// 甲羅の表面に発生。上下に長いので
		ecBarrier = PlayEffect(Effect.Barrier, "Root", Vector3.zero);
	}

	/// <summary>
	/// Only barrierTime is cleared, so a pending waitBarrierTime still runs as the cooldown.
	/// </summary>
	public void DestroyBarrier()
	{
		barrierTime = 0.0f;
		if (null != ecBarrier)
		{
			StopEffect(ecBarrier);
			ecBarrier = null;
		}
		if (actionMode != 0)
		{
			if (IsOriginal || IsStandalone)
			{
				ModeChange(0);
			}
		}
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
}
