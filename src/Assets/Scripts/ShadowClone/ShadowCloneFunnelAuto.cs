/*
 * Turns the funnel into a self-firing emitter driven by a timer instead of by Attack. Each
 * interval, if the owner has a target that is not a PlacementObject, a coroutine runs. It plays
 * the first shoot clip while aiming, fires one bullet as the second clip starts, then returns to
 * the loop clip and clears attackFlag. attackFlag is set and cleared by that coroutine, so Update
 * recreates the effect without the base bullet check, and StopShotRoutine clears the flag on
 * disable or destroy.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class ShadowCloneFunnelAuto : ShadowCloneFunnel 
{
	protected		int					skillId;
	protected		Animation			anim;
	
	private const float DEFAULT_SHOOT_INTERVAL	= 0.5f;
	private const float DEFAULT_SHOOT_SPEED		= 10.0f;
	
	private string		shootAnimName1;
	private string		shootAnimName2;
	protected string	loopAnimName;
	
	private Coroutine	shotRoutine;
	
	protected Vector3	targetPos;
	
	protected float		shootTimer;
	protected float		shootInterval;
	protected float		shootSpeed;
	
	
	public override void Setup(int id, int maxId, Character owner, int effectId, Vector3 effectPosition, GlobalDataManager.ProjectileWeapon projectileWeapon, AttackTable.HitData hit)
	{
		base.Setup(id, maxId, owner, effectId, effectPosition, projectileWeapon, hit);
		
		this.skillId = this.owner.GetNormalAttackSkillId(0);
		
		// anim was assigned by the SetupFunnel override during base.Setup. Clips are taken in the
		// Animation component's state order: the first is the loop, and the second and third are
		// the two shoot phases.
		var animEnumerator = anim.GetEnumerator();
		int animIndex  = 0;
		while(animEnumerator.MoveNext())
		{
			if(animIndex == 0)
			{
				loopAnimName  = ((AnimationState)animEnumerator.Current).name;
			}
			else if(animIndex == 1)
			{
				shootAnimName1 = ((AnimationState)animEnumerator.Current).name;
			}
			else if(animIndex == 2)
			{
				shootAnimName2 = ((AnimationState)animEnumerator.Current).name;
			}
			animIndex++;
		}
		
		this.shootSpeed    = DEFAULT_SHOOT_SPEED;
		this.shootInterval = DEFAULT_SHOOT_INTERVAL;
		
		
		// Speed comes from the hit row two after this one when that row exists and its num0 is not
		// negative; for orderId 1 that is row 3. The interval stays at its 0.5 default.
		int nextOrderId = hit.orderId +2;
		if (AttackTable.Datas[hit.attackId].hitDatas.Count > nextOrderId)		
		{
			var next = AttackTable.Datas[hit.attackId].hitDatas[nextOrderId];
			if (next.num0 >= 0)
			{
				this.shootSpeed = next.num0;
			}
		}

		// The first shot waits a full interval after Setup.
		this.shootTimer = this.shootInterval;
	}
	
	protected override void SetupFunnel()
	{
		base.SetupFunnel();
		
		anim = effectController.gameObject.GetComponentInChildren<Animation>();
	}
	
	/// <summary>
	/// Empty, so skill-triggered attacks never fire an auto funnel.
	/// </summary>
	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
	}
	
	protected virtual void AutoShoot()
	{
		PlayShootMotion();
	}
	
	protected void PlayShootMotion()
	{
		shotRoutine = StartCoroutine(PlayShootMotion_Impl());
	}
	
	IEnumerator PlayShootMotion_Impl()
	{
		// Returns before setting attackFlag when there is no Animation, no target or a stealthed
		// target, so no shot is taken.
		if (! this.IsValidShootMotion())
		{
			yield break;
		}
		
		attackFlag  = true;

		anim.wrapMode = WrapMode.Once;
		Motion.Play(anim, shootAnimName1);
		LookAtTarget();

		// anim reads as null once the effect is destroyed; the coroutine then exits without
		// firing.
		while (anim != null && anim.IsPlaying(shootAnimName1))
		{
			yield return new WaitForEndOfFrame();
		}

		if (anim == null)
		{
			yield break;
		}

		LookAtTarget();
		anim.wrapMode = WrapMode.Once;
		Motion.Play(anim, shootAnimName2);
		// The bullet leaves as the second clip starts, after aiming again at the target's current
		// weak point.
		ShootBullet();
		while (anim != null && anim.IsPlaying(shootAnimName2))
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (anim == null)
		{
			yield break;
		}
		else
		{
			anim.wrapMode = WrapMode.Loop;
			Motion.Play(anim, loopAnimName);
		}

		attackFlag = false;
		if (effectController != null)
		{
			// After the shot, the effect returns to the identity local rotation that
			// SetupFunnelTransform gave it.
			effectController.myTransform.localRotation = Quaternion.identity;
		}
	}

	protected virtual void LookAtTarget()
	{
        if (effectController != null && owner.TargetObject != null)
		{
			var pos = owner.TargetObject.GetWeakPointPosition(owner);
			effectController.myTransform.LookAt(pos);
			targetPos = pos;
		}
	}

	protected virtual bool IsValidShoot()
	{
        if (projectileWeapon == null)
		{
			return false;
		}
		
		if (! FunnelExists())
		{
			return false;
		}
		
		// Only one bullet may be in flight; a new shot waits until the previous bullet reads as
		// null.
		if (bulletController != null)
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
	
	protected virtual bool IsValidShootMotion()
	{
		if (anim == null || owner.TargetObject == null || owner.TargetObject.IsStealth())
		{
			return false;
		}
		return true;
	}
	
	private void ShootBullet()
	{
		if (! IsValidShoot())
		{
			return;
		}
		
		int attackValue = owner.GetAttackValue(hit);
        var bullet = owner.Shoot(hit, projectileWeapon.burretId, shootSpeed, 0.0f, null, effectController.myTransform.localPosition, attackValue, owner.Hit);
		
		if (bullet != null)
		{
			shootTimer			  = shootInterval;
			// Aims the bullet at targetPos, the weak point stored by the last LookAtTarget call.
			bullet.myTransform.LookAt(targetPos);
			bullet.SkillId = skillId;
			
			if (bullet.attackCollision != null)
			{
				bullet.attackCollision.skillId = skillId;

			}
			bulletController	  = bullet;
		}
	}

	protected override void Update()
	{
		if (! FunnelExists() && ! attackFlag)
		{
            if (Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsDuringWarp)
            {
                SetupFunnel();
            }
		}
		
		if (attackFlag)
		{
			return;
		}
		
		// The timer runs on the 3D delta time. Without a valid target it stays at or below zero,
		// so a shot starts on the first frame a target appears.
		shootTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (shootTimer <= 0)
		{
			if (owner.TargetObject != null && ! (owner.TargetObject is PlacementObject))
			{
				AutoShoot();
				shootTimer = shootInterval;
			}
		}
	}


	protected override void OnDisable()
	{
		base.OnDisable();
		StopShotRoutine();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopShotRoutine();
	}
	
	protected virtual	void StopShotRoutine()
	{
		if (shotRoutine != null)
		{
			StopCoroutine(shotRoutine);
			// attackFlag is cleared here because a stopped coroutine never reaches its own reset.
			attackFlag = false;
		}
	}
}
