/*
 * Manages one clone-owned emitter: an effect object parented to the owner that fires once and then
 * waits to reappear. Setup stores the per-clone data and creates the effect. Attack or ShootBullet
 * fires from the effect's position, destroys the effect and sets attackFlag. Update clears
 * attackFlag once bulletController reads as null. When the effect is gone, no attack is pending
 * and the stage is not warping, Update recreates it. OnEnable and OnDisable rebuild or drop the
 * effect only after Setup has run, and OnDestroy broadcasts a crush event in synchronized co-op
 * when the owner is the original.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShadowCloneFunnel : MonoBehaviour
{
    /// <summary>
    /// Index of this clone among maxId clones; Attack uses both to pick this clone's share of the
    /// weapon's bursts.
    /// </summary>
    protected int								id;
	protected int								maxId;
	protected Character							owner;
	protected int								effectId;
	protected Vector3							effectPosition;
	protected GlobalDataManager.ProjectileWeapon projectileWeapon;
	protected AttackTable.HitData				hit;
	
	public EffectController effectController { get; private set; }

	/// <summary>
	/// Set by Setup; until then OnEnable and OnDisable do nothing, because owner and effectId are
	/// not yet known.
	/// </summary>
	protected bool setupFlag = false;
	
	protected BulletController bulletController;
	/// <summary>
	/// True from a shot until bulletController reads as null; it blocks further shots and keeps
	/// Update from recreating the effect.
	/// </summary>
	protected bool attackFlag = false;
	
	public virtual void Setup(int id, int maxId, Character owner, int effectId, Vector3 effectPosition, GlobalDataManager.ProjectileWeapon projectileWeapon, AttackTable.HitData hit)
	{
		this.id					= id;
		this.maxId				= maxId;
		this.owner				= owner;
		this.effectId			= effectId;
        this.effectPosition     = effectPosition;
        this.projectileWeapon = projectileWeapon;
		this.hit				= hit;
		this.setupFlag          = true;
		
		SetupFunnel();
	}
	
	protected virtual void SetupFunnel()
	{
		// Any existing effect is destroyed first, so repeated calls from Setup, OnEnable, Update
		// or the warp callback leave at most one effect on this funnel.
		if (FunnelExists())
		{
			DestroyFunnel();
		}
		
		effectController			= Singleton<EffectManager>.I.Create(effectId, owner.transform);
		effectController.isManaged	= false;
		
		SetupFunnelTransform();
	}
	
	private void SetupFunnelTransform()
	{
		if (FunnelExists())
		{
			this.effectController.myTransform.parent            = owner.transform;
			this.effectController.myTransform.localPosition     = effectPosition;
			this.effectController.myTransform.localRotation     = Quaternion.identity;
		}
	}
	
	protected void OnEnable()
	{
		if (!this.setupFlag)
		{
			return;
		}
				
		SetupFunnel();
	}
	
	protected virtual void OnDisable()
	{
		if (! this.setupFlag)
		{
			return;
        }
		
		DestroyFunnel();
	}
	
    public void OnCompleteWarpEffect()
    {
        SetupFunnel();
    }

	protected virtual void OnDestroy()
	{
		DestroyFunnel();
        // Sent only while co-op is synchronizing and the owner is the original; bodyId carries
        // this clone's id and dest_object_id the owner's stage object id.
        if (CoopManager.IsSynchronize && this.owner.IsOriginal)
        {
            var sendData = new Coop_Model_ShadowCloneFunnelCrush();
            sendData.bodyId = this.id;
            sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(sendData, true);
        }
	}
	
	protected virtual void Update()
	{
		// Clearing attackFlag once the fired bullet is gone lets the block below recreate the
		// effect in the same frame.
		if (attackFlag && bulletController == null)
		{
			attackFlag = false;
		}
		
		if (! FunnelExists() && ! attackFlag)
		{
            if (Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsDuringWarp)
            {
                SetupFunnel();
            }
		}
	}
	
	/// <summary>
	/// Only SKILL_TYPE.NONE counts as an attack trigger; every other skill type makes Attack return
	/// without firing.
	/// </summary>
	public bool IsAttackSkillType(CharacterStateAction.SKILL_TYPE skillType)
	{
		switch (skillType)
		{
			case CharacterStateAction.SKILL_TYPE.NONE:
				return true;
		}
		return false;
	}
	
	public virtual void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
        if (this.projectileWeapon == null)
		{
			return;
		}
		
		if (!IsAttackSkillType(skillType))
		{
			return;
		}

		if (!FunnelExists())
		{
			return;
		}
		
		if (attackFlag)
		{
			return;
		}
		
		// The bullet starts at the effect's local position, so firing must happen before
		// DestroyFunnel clears effectController.
		int attackValue = owner.GetAttackValue(hit);
		var bullet = owner.Shoot(hit, projectileWeapon.burretId, 0.0f, 0.0f, null, effectController.myTransform.localPosition, attackValue, owner.Hit);
		if (bullet != null)
		{
			if (bullet.attackCollision != null)
			{
				bullet.attackCollision.skillId = skillId;
				if(! Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP)
				{
					bullet.attackCollision.isForcedCutSpAdd = true;
				}
			}
			
			var burstIndexs    = new List<int>();
			// Bursts are split by integer division. With 7 bursts and maxId 3, each clone gets 2,
			// clone id 1 gets indices 2 and 3, and index 6 goes to no clone. maxId must be nonzero
			// here.
			int burstNumPerOne = bullet.weaponData.Bursts.Count/maxId;
			int begBurstNum    = burstNumPerOne * id;
			
			for (int i = 0; i < burstNumPerOne; i++)
			{
				burstIndexs.Add(begBurstNum + i);
			}
			
			bullet.burstIndexs            = burstIndexs;
			bullet.burstSpeed             = owner.AttackSpeedRate;
			bullet.burstTransformParent   = owner.myTransform;
			bullet.burstTransformPosition = effectController.transform.localPosition;
			bullet.acTransformPosition    = Vector3.forward * bullet.weaponData.burstRange;
			bullet.Burst(null);
			bulletController              = bullet;
		}
		// The effect is removed and attackFlag is set even when Shoot returned null; Update brings
		// the effect back once bulletController reads as null.
		DestroyFunnel();
		attackFlag = true;
	}
	
	/// <summary>
	/// Unlike Attack, this takes the bullet id, speed, rotation and start position from the caller
	/// and skips the weapon and skill-type checks.
	/// </summary>
	public virtual void ShootBullet(int skillId, float speed, int burretId, Vector3 localPosition, float lotateY)
	{
		if (!FunnelExists())
		{
			return;
		}
		
		if (attackFlag)
		{
			return;
		}

		int attackValue = owner.GetAttackValue(hit);
		var bullet = owner.Shoot(hit, burretId, speed, lotateY, null, localPosition, attackValue, owner.Hit);
		if (bullet != null)
		{
            bullet.SkillId = skillId;
			if (bullet.attackCollision != null)
			{
				bullet.attackCollision.skillId = skillId;
				if (!Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP)
				{
					bullet.attackCollision.isForcedCutSpAdd = true;
				}
			}
			bulletController = bullet;
		}
		DestroyFunnel();
		attackFlag = true;

	}
	
	/// <summary>
	/// Uses EffectManager while it is valid and otherwise destroys the GameObject directly; nulling
	/// the field is what makes FunnelExists report false.
	/// </summary>
	protected void DestroyFunnel()
	{		
		if (effectController != null)
		{
			if (Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(effectController, true);
            }
			else
			{
				GameObject.Destroy(effectController.gameObject);
			}
			effectController = null;
		}
	}
	
	protected bool FunnelExists()
	{
		return effectController != null;
	}
	
}
