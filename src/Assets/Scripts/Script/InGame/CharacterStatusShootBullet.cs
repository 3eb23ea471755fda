/*
 * Base for statuses that make the owner fire projectiles. Setup reads the projectile weapon id,
 * speed and duration from the hit, and stops before base setup if the weapon is unknown.
 * Subclasses fire through CreateBullet, which uses the attack's next hit-data row. Hide and show
 * notifications are queued and replayed in order on Update only while the stage is Playing. Puppet
 * chara-change packets hide or show at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////
/// <summary>
/// ステータス効果:飛び道具状態のNpc用 
/////////////////////////////////////////////////
public abstract class CharacterStatusShootBullet : CharacterStatus
{
	[SerializeField]
	protected int projectileWeaponId;
	protected abstract int GetStatusId();

	[SerializeField]
	protected float bulletSpeed = 9.5f;

	[SerializeField]
	protected float effectTime = 10f;

	List<bool> hideRequests = new List<bool>();

	public override void Setup(Character owner, AttackTable.HitData hit, int effectId, int skillId)
	{
		projectileWeaponId = hit.num0;
		// On an unknown weapon it returns before base.Setup, so statusId and the base state are
		// not set.
		if (!CheckValidProjectileWeapon())
		{
			return;
		}

		// num1 is hundredths, so 1200 gives a speed of 12. A zero or negative num1 keeps the
		// serialized speed, and num2 replaces effectTime only when positive.
		if(0 < hit.num1)
		{
			bulletSpeed = hit.num1 / 100.0f;
		}
		if(0 < hit.num2)
		{
			effectTime = hit.num2;
		}

		base.Setup(owner, hit, effectId, skillId);
		statusId = GetStatusId();
	}

	protected virtual bool CheckValidProjectileWeapon()
	{
		GlobalDataManager.ProjectileWeapon pw = ProjectileWeaponManager.I.GetProjectileWeapon(projectileWeaponId);
		if (pw == null)
		{
			return false;
		}

		return true;
	}

	protected virtual AttackTable.HitData GetBulletHitData(int index)
	{
		// The index is ignored by default and the row after this hit is always used. It returns
		// null when that row does not exist.
		int hitOrder = hit.orderId + 1;
		if (AttackTable.Datas[hit.attackId].hitDatas.Count <= hitOrder) return null;
		return AttackTable.Datas[hit.attackId].hitDatas[hitOrder];
	}

	/// <summary>
	/// 弾を出す処理を追加してください
	/// </summary>
	/// <param name="index"> 何発目か</param>
	/// <returns>弾が出た場合はtrue</returns>
	protected virtual bool CreateBullet(int index)
	{
		return CreateBullet(index, 0f, Vector3.zero) != null;
	}

	protected virtual int GetProjectileWeaponId(int index)
	{
		return projectileWeaponId;
	}

	/// <summary>
	/// 共用化のための弾を出す処理
	/// </summary>
	protected virtual BulletController CreateBullet(int index, float rotateY, Vector3 offset)
	{
		AttackTable.HitData hit = GetBulletHitData(index);
		if (hit == null) return null;

		// The local hit is the bullet's row, while the attack value comes from the status's own
		// hit field.
		BulletController bulletController = owner.Shoot(hit, GetProjectileWeaponId(index), bulletSpeed, rotateY, name, offset, owner.GetAttackValue(this.hit), owner.Hit, false);
		if (null != bulletController)
		{
			// The bullet's collision is tagged with eso as its skill id.
			if (null != bulletController.attackCollision)
				bulletController.attackCollision.skillId = eso;
			SetupBullet(bulletController);
		}

		return bulletController;
	}

	protected virtual bool SetupBullet(BulletController bc)
	{
		return true;
	}

	protected override float GetDefaultTime()
	{
		return effectTime;
	}

	protected override float GetEffectTime()
	{
		// The raw duration is passed through owner.GetBuffTime.
		float effectTime = GetDefaultTime();
		return owner.GetBuffTime(effectTime);
	}

	protected virtual void HideBullet()
	{
	}

	protected virtual void ShowBullet()
	{
	}

	/// <summary>
	/// Lets subclasses queue requests the same way the notification overrides below do.
	/// </summary>
	protected void HideRequest()
	{
		hideRequests.Add(true);
	}
	protected void ShowRequest()
	{
		hideRequests.Add(false);
	}

	/// <summary>
	/// 描画ワープが始まった通知
	/// </summary>
	public override void OnStartWarpEffect()
	{
		base.OnStartWarpEffect();
		hideRequests.Add(true);
	}

	/// <summary>
	/// 描画ワープ完了通知
	/// </summary>
	public override void OnCompleteWarpEffect()
	{
		base.OnCompleteWarpEffect();
		hideRequests.Add(false);
	}

	/// <summary>
	/// 砲撃ワープが始まった通知
	/// </summary>
	public override void OnStartCannonWarp()
	{
		base.OnStartCannonWarp();
		hideRequests.Add(true);
	}

	/// <summary>
	/// 砲撃ワープ完了通知
	/// </summary>
	public override void OnCompleteCannonWarp()
	{
		base.OnCompleteCannonWarp();
		hideRequests.Add(false);
	}

	/// <summary>
	/// 捕食が始まった通知
	/// </summary>
	public override void OnStartPredation()
	{
		base.OnStartPredation();
		hideRequests.Add(true);
	}

	/// <summary>
	/// 捕食が終了した通知
	/// </summary>
	public override void OnEndPredation()
	{
		base.OnEndPredation();
		hideRequests.Add(false);
	}

	public override void OnCompleteCharaChangeDisapper()
	{
		base.OnCompleteCharaChangeDisapper();
		hideRequests.Add(true);
	}
	
	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();
		hideRequests.Add(false);
	}

	public override void OnStartStageChange()
	{
		base.OnStartStageChange();
		hideRequests.Add(true);
	}

	/// <summary>
	/// 場面転換が終了した通知
	/// </summary>
	public override void OnEndStageChange()
	{
		base.OnEndStageChange();
		hideRequests.Add(false);
	}

	public override void OnPuppetCharaChangePacketAppear()
	{
		base.OnPuppetCharaChangePacketAppear();

		// Puppet packets bypass the queue and act at once.
		ShowBullet();
	}

	public override void OnPuppetCharaChangePacketDisppear()
	{
		base.OnPuppetCharaChangePacketDisppear();

		HideBullet();
	}

	/// <summary>
	/// ステータス実行が可能な状況かをチェックする。
	/// </summary>
	protected virtual bool IsValid()
	{
		return true;
	}

	protected override void Update()
	{
		// If IsValid fails, the status destroys itself on this Update.
		if (!IsValid())
		{
			Destroy(this);
			return;
		}

		// Requests wait while the stage is not Playing. They are then replayed in arrival order
		// and cleared.
		if (StageManager.IsValid() && StageManager.I.StateContext.CurrentState.GetID() == (int)StageManager.StateID.Playing)
		{
			if (0 < hideRequests.Count)
			{
				foreach (bool hide in hideRequests)
				{
					if (hide)
					{
						HideBullet();
					}
					else
					{
						ShowBullet();
					}
				}
				hideRequests.Clear();
			}
		}

		base.Update();
	}

	public override bool IsBad()
	{
		return false;
	}
}
