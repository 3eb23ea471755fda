/*
 * Base for lock-on attacks. It keeps a capped list of locked targets, each with a marker effect,
 * and turns an attack request into one delayed attack sequence per locked target. Subclasses add
 * targets through LockOn after CanLock. Attack builds a LockOnAttacking per target, and
 * UpdateAttackFlow steps its enumerator by hand each frame. UpdateLockContinue drops targets that
 * died, went stealthy or stopped being targetable. Hit ids cycle through a configured range, one
 * step per Attack call. In coop the original owner broadcasts each attack effect, and
 * HandlePlayEffectEvent recreates it from a received model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class LockOnCtrl
{
	public struct LockOnAttackData
	{
		public int attackEffectId;

		public float attackEffectLifeTime;

		public int hitId;

		public float attackInterval;

		public float attackMaxDelay;

		public string AttackSeName;
	}

	public class LockOnCtrlData
	{
		public Player owner;

		public int lockOnEffectId;

		public int maxLockOnCount;

		public int beginSubLoopHitId;

		public int endSubLoopHitId;
	}

	private class SubLoopAttackCtrl
	{
		private readonly Character Owner;

		private readonly int OffsetId;

		private readonly int LoopCount;

		public int currentId
		{
			get;
			private set;
		}

		public SubLoopAttackCtrl(Character owner, int beginId, int endId)
		{
			this.Owner = owner;
			this.OffsetId = beginId;
			// Number of ids in the inclusive range: a begin of 10 and an end of 12 give 3.
			this.LoopCount = endId - beginId + 1;
			this.currentId = beginId;
		}

		/// <summary>
		/// Steps forward within the range and wraps. From 12 with offset 10 and count 3: (12 - 10 +
		/// 1) % 3 + 10 = 10.
		/// </summary>
		public void SetNextAttackId()
		{
			this.currentId -= this.OffsetId;
			this.currentId++;
			this.currentId %= this.LoopCount;
			this.currentId += this.OffsetId;
		}
	}

	private class LockOnAttacking
	{
		private readonly Character Owner;

		private readonly StageObject Target;

		public IEnumerator attackFlow;

		public LockOnAttacking(Character owner, StageObject target)
		{
			this.Owner = owner;
			this.Target = target;
		}

		/// <summary>
		/// Enumerator stepped by UpdateAttackFlow, not started as a Unity coroutine. It waits a
		/// random delay in [0, attackMaxDelay], then shows the attack effect at the target facing
		/// the owner. It then waits attackInterval and applies the hit. If the target is gone after
		/// either wait, the sequence ends with no hit.
		/// </summary>
		public IEnumerator Attack(LockOnCtrl.LockOnAttackData lockOnAttackData, Action<StageObject, int, float> createdEffect, int subHitId = -1)
		{
			float randomDelay = UnityEngine.Random.Range(0f, lockOnAttackData.attackMaxDelay);
			float beginTime = Time.time;
			while (Time.time <= beginTime + randomDelay)
			{
				yield return null;
			}
			if (this.Target == null)
			{
				yield break;
			}
			EffectController effect = LockOnCtrl.CreateEffect(this.Target, lockOnAttackData.attackEffectId);
			effect.SetLifeTime(lockOnAttackData.attackEffectLifeTime);
			// Detached from the target and placed at the target's current world position, so the
			// effect stays put if the target moves.
			effect.Parent = null;
			effect.isDependPosition = false;
			effect.LocalPosition = this.Target.myTransform.position;
			createdEffect(this.Target, lockOnAttackData.attackEffectId, lockOnAttackData.attackEffectLifeTime);
			Vector3 toOwner = this.Owner.myTransform.position - this.Target.myTransform.position;
			Vector3 lookPlayerDir = toOwner.normalized;
			effect.LocalRotation = Quaternion.FromToRotation(Vector3.forward, lookPlayerDir);
			beginTime = Time.time;
			while (Time.time <= beginTime + lockOnAttackData.attackInterval)
			{
				yield return null;
			}
			if (this.Target == null)
			{
				yield break;
			}
			string hitId;
			// A non-negative sub-loop id overrides the data's hitId.
			if (subHitId >= 0)
			{
				hitId = subHitId.ToString();
			}
			else
			{
				hitId = lockOnAttackData.hitId.ToString();
			}
			// Characters take a box collision that is routed through BeHurt on their weak-point
			// transform. Other stage objects are hit through AttackToTarget. Either way, the
			// collision carries the owner's current action skill id when the owner is in an action
			// state.
			if (this.Target is Character)
			{
				AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this.Owner, this.Owner.currentAttack, hitId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
				CharacterStateAction state = this.Owner.StateContext.CurrentState as CharacterStateAction;
				if (state != null)
				{
					ac.skillId = state.SkillId;
				}
				Character targetChara = this.Target as Character;
				if (targetChara != null)
				{
					targetChara.BeHurt(targetChara.GetWeakPointTransform(this.Owner).gameObject, ac);
				}
			}
			else
			{
				AttackCollision ac = this.Owner.AttackToTarget(this.Target, hitId, this.Owner.currentAttack);
				CharacterStateAction state = this.Owner.StateContext.CurrentState as CharacterStateAction;
				if (state != null)
				{
					ac.skillId = state.SkillId;
				}
			}
			if (lockOnAttackData.AttackSeName != string.Empty)
			{
				Singleton<SoundManager>.I.PlaySplitSE(lockOnAttackData.AttackSeName, false, 0f, false, false, -1f);
				Singleton<SoundManager>.I.SendPlaySeEvent(this.Owner, lockOnAttackData.AttackSeName);
			}
			yield break;
		}
	}

	private class LockTarget
	{
		public readonly StageObject Target;

		private EffectController lockOnEffect;

		public LockTarget(StageObject target, int lockOnEffectId)
		{
			this.Target = target;
			this.lockOnEffect = LockOnCtrl.CreateEffect(target, lockOnEffectId);
			// Raised by 0.1 on y from the target's origin.
			this.lockOnEffect.LocalPosition += new Vector3(0f, 0.1f, 0f);
			// EndLock runs when the target is destroyed, and it unsubscribes itself.
			target.OnDestroyAction += new Action(this.EndLock);
		}

		public void EndLock()
		{
			if (this.Target)
			{
				this.Target.OnDestroyAction -= new Action(this.EndLock);
			}
			if (this.lockOnEffect == null)
			{
				return;
			}
			Singleton<EffectManager>.I.Destroy(this.lockOnEffect, true);
		}

		public bool CheckLockContinue()
		{
			// A lock holds only while the target exists, is alive, is not stealthy and is
			// targetable.
			return !(this.Target == null) && !this.Target.IsDead() && !this.Target.IsStealth() && this.Target.IsTargetable;
		}
	}

	protected readonly Player Owner;

	private readonly int LockOnEffectId;

	private readonly int MaxLockOnCount;

	private LockOnCtrl.SubLoopAttackCtrl subLoopAttackCtrl;

	private List<LockOnCtrl.LockTarget> currentLockList = new List<LockOnCtrl.LockTarget>();

	private List<LockOnCtrl.LockOnAttacking> lockOnAttackers = new List<LockOnCtrl.LockOnAttacking>();

	public bool canAttackFlag = true;

	public LockOnCtrl(LockOnCtrl.LockOnCtrlData lockOnCtrlData)
	{
		this.Owner = lockOnCtrlData.owner;
		this.LockOnEffectId = lockOnCtrlData.lockOnEffectId;
		this.MaxLockOnCount = lockOnCtrlData.maxLockOnCount;
		this.subLoopAttackCtrl = new LockOnCtrl.SubLoopAttackCtrl(lockOnCtrlData.owner, lockOnCtrlData.beginSubLoopHitId, lockOnCtrlData.endSubLoopHitId);
	}

	public void Attack(LockOnCtrl.LockOnAttackData lockOnAttackData)
	{
		int lockCount = Util.Size(this.currentLockList);
		for (int i = 0; i < lockCount; i++)
		{
			LockOnCtrl.LockOnAttacking lockOnAttacking = new LockOnCtrl.LockOnAttacking(this.Owner, this.currentLockList[i].Target);
			// Every sequence created by one call shares the same sub-loop id. The id advances once
			// per call, not once per target.
			lockOnAttacking.attackFlow = lockOnAttacking.Attack(lockOnAttackData, new Action<StageObject, int, float>(this.SendPlayEffectEvent), this.subLoopAttackCtrl.currentId);
			this.lockOnAttackers.Add(lockOnAttacking);
		}
		this.subLoopAttackCtrl.SetNextAttackId();
	}

	protected bool CanAttack()
	{
		return !Singleton<InGameManager>.I.IsDuringPause && this.canAttackFlag && Util.Size(this.currentLockList) > 0;
	}

	public bool UpdateAttackFlow()
	{
		// Returns true while any sequence is still running. Finished sequences are collected first
		// and removed after the loop, so the list isn't modified while it is iterated.
		int attackerCount = Util.Size(this.lockOnAttackers);
		if (attackerCount <= 0)
		{
			return false;
		}
		List<LockOnCtrl.LockOnAttacking> finishedAttackers = new List<LockOnCtrl.LockOnAttacking>();
		for (int i = 0; i < attackerCount; i++)
		{
			if (!(this.lockOnAttackers[i] == null))
			{
				if (this.lockOnAttackers[i].attackFlow != null)
				{
					if (!this.lockOnAttackers[i].attackFlow.MoveNext())
					{
						finishedAttackers.Add(this.lockOnAttackers[i]);
					}
				}
			}
		}
		int finishedCount = Util.Size(finishedAttackers);
		for (int j = 0; j < finishedCount; j++)
		{
			this.lockOnAttackers.Remove(finishedAttackers[j]);
		}
		attackerCount = Util.Size(this.lockOnAttackers);
		return attackerCount > 0;
	}

	protected void LockOn(StageObject target)
	{
		LockOnCtrl.LockTarget item = new LockOnCtrl.LockTarget(target, this.LockOnEffectId);
		this.currentLockList.Add(item);
	}

	public void ClearAllLockOn()
	{
		int lockCount = Util.Size(this.currentLockList);
		for (int i = 0; i < lockCount; i++)
		{
			this.currentLockList[i].EndLock();
		}
		this.currentLockList.Clear();
	}

	private bool IsLockTargetContains(List<LockOnCtrl.LockTarget> lockList, StageObject target)
	{
		int lockCount = Util.Size(lockList);
		for (int i = 0; i < lockCount; i++)
		{
			if (lockList[i].Target == target)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rejects dead, stealthy, mimicking, already-locked or untargetable targets. It also rejects
	/// any target once the list holds MaxLockOnCount entries.
	/// </summary>
	protected virtual bool CanLock(StageObject target)
	{
		return !target.IsDead() && !target.IsStealth() && !target.IsMimicry(this.Owner) && !this.IsLockTargetContains(this.currentLockList, target) && Util.Size(this.currentLockList) < this.MaxLockOnCount && target.IsTargetable;
	}

	public void UpdateLockContinue()
	{
		// Ends each dropped lock's marker effect and event subscription before removing it.
		this.currentLockList.RemoveAll(delegate(LockOnCtrl.LockTarget lockTarget)
		{
			if (!lockTarget.CheckLockContinue())
			{
				lockTarget.EndLock();
				return true;
			}
			return false;
		});
	}

	private void SendPlayEffectEvent(StageObject target, int effectId, float effectLifeTime)
	{
		if (!Singleton<CoopManager>.IsValid())
		{
			return;
		}
		if (!Singleton<CoopManager>.I.IsCoop)
		{
			return;
		}
		// Only the original copy of the owner broadcasts, and only during coop.
		if (!this.Owner.IsOriginal)
		{
			return;
		}
		Coop_Model_LockOnAttack coop_Model_LockOnAttack = new Coop_Model_LockOnAttack();
		coop_Model_LockOnAttack.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.Owner);
		coop_Model_LockOnAttack.targetObjectId = Singleton<StageManager>.I.GetStageObjectId(target);
		coop_Model_LockOnAttack.effectId = effectId;
		coop_Model_LockOnAttack.effectLifeTime = effectLifeTime;
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_LockOnAttack>(coop_Model_LockOnAttack, true, null);
	}

	public void HandlePlayEffectEvent(Coop_Model_LockOnAttack model)
	{
		StageObject stageObject = Singleton<StageManager>.I.GetStageObject(model.targetObjectId);
		if (stageObject == null)
		{
			return;
		}
		EffectController effectController = LockOnCtrl.CreateEffect(stageObject, model.effectId);
		effectController.SetLifeTime(model.effectLifeTime);
	}

	/// <summary>
	/// Attaches the effect to the target's transform at its origin, following the target's position
	/// but not its rotation or scale.
	/// </summary>
	public static EffectController CreateEffect(StageObject target, int effectId)
	{
		EffectController effectController = Singleton<EffectManager>.I.Create(effectId, target.myTransform);
		effectController.Parent = target.myTransform;
		effectController.isDependPosition = true;
		effectController.isDependRotation = false;
		effectController.isDependScale = false;
		effectController.LocalPosition = Vector3.zero;
		effectController.LocalRotation = Quaternion.identity;
		effectController.LocalScale = Vector3.one;
		return effectController;
	}
}
