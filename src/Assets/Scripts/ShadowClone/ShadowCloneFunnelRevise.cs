/*
 * Adds a manual mode to the auto funnel. With isAutoMode false, the timer no longer triggers
 * shots; each Attack with SKILL_TYPE.NONE restarts the shoot motion instead, without needing a
 * target. Speed and interval come from the caller, and several bullets may be in flight.
 */
using UnityEngine;


public class ShadowCloneFunnelRevise : ShadowCloneFunnelAuto
{
	private			bool				IsAutoMode		= true;
	
	public void Setup(int id, int maxId, Character owner, int effectId, Vector3 effectPosition, GlobalDataManager.ProjectileWeapon projectileWeapon, AttackTable.HitData hit, float shootSpeed, float shootInterval, bool isAutoMode)
	{
		base.Setup(id, maxId, owner, effectId, effectPosition, projectileWeapon, hit);
		
		// These replace the table speed and default interval set by base.Setup, so they must come
		// after it.
		this.shootSpeed    = shootSpeed;
		this.shootInterval = shootInterval;
		this.IsAutoMode    = isAutoMode;
	}
	
	protected override void AutoShoot()
	{
		if (IsAutoMode)
		{
			base.AutoShoot();
		}
	}
	
	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		if (! IsAttackSkillType(skillType))
		{
			return;
		}
		
		if (! IsAutoMode)
		{
			this.skillId = skillId;
			// Stopping first cancels a running motion and replays the loop clip. The new coroutine
			// then sets attackFlag and starts the shoot clip before Attack returns.
			StopShotRoutine();
			PlayShootMotion();
		}
	}
	
	protected override void LookAtTarget()
	{
		if (effectController == null)
		{
			return;
		}
		
		if (owner.TargetObject == null)
		{
			// Without a target, the shot aims 100 units straight ahead of the effect.
			targetPos = effectController.myTransform.position + effectController.myTransform.forward * 100.0f;
		}
		else
		{
			var pos = owner.TargetObject.GetWeakPointPosition(owner);
			// The target height is flattened to the effect's, so the funnel turns only
			// horizontally.
			pos.y   = effectController.myTransform.position.y;
			effectController.myTransform.LookAt(pos);
			targetPos = pos;
		}
	}
	
	protected override bool IsValidShoot()
	{
        if (projectileWeapon == null)
		{
			return false;
		}
		
		if (! FunnelExists())
		{
			return false;
		}
		
		var player = owner as Player;
		if (player != null && player.IsReturning)
		{
			return false;
		}
		
		return true;
	}
	
	protected override bool IsValidShootMotion()
	{
		if (anim == null)
		{
			return false;
		}
		
		if (IsAutoMode)
		{
			if (owner.TargetObject == null || owner.TargetObject.IsStealth())
			{
				return false;
			}
		}
		return true;
	}
	
	
	protected override void StopShotRoutine()
	{
		base.StopShotRoutine();
		
		if (anim != null)
		{
			anim.wrapMode = WrapMode.Loop;
			Motion.Play(anim, loopAnimName);
		}
	}

}
