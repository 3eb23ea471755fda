/*
 * A placed zone that damages or heals by radius, not by physics contact. On Start it counts the
 * shooter's existing zones. Past placementMax it destroys the first one found and takes over that
 * zone's id; otherwise it takes the next id. It then disables its own collider and runs BurstProc.
 * For each configured burst, BurstProc builds an attack collision and applies it straight to every
 * valid character within range on the horizontal plane, then waits the burst interval. After the
 * last burst it sends a coop event when this client owns the shooter, and removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ZoneHealBulletController_TW : PumpkinBomb
{
	public ZoneHealBulletController_TW()
	{
	}
	int id= 0;

	private StageObject m_DecoyCore= null;
	private AttackCollision m_AttackCollision = null;
	private int HpMax = 0;
	private int Hp= 0;

	public void SetUpHealInfo()
	 {
	 }

	 private Character owner = null;
	private int placementMax = 3;
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
		base.Setup(weaponData, startTransform);
		// owner stays null unless the shooter is a Character; a null owner makes IsSameObject
		// false, so no one is excluded.
		owner = null;
		if (shooter != null)
		{
			if(shooter is Character)
			owner = shooter as Character;
		}
    }
	protected override void Update()
	{
		base.Update();
	
	}
	private void Start()
	{
			int myCount = 0;
			ZoneHealBulletController_TW oldTR=null;
			foreach (var item in shooter.bullets)
			{
				if (item == null)
					continue;
				var zone = item.GetComponent<ZoneHealBulletController_TW>();
				if (zone != null)
				{
					if (oldTR == null)
					{
						oldTR = zone;
					}
					myCount++;
				}
			}


			// With placementMax 3, finding 4 zones destroys the first one found and reuses its id;
			// finding 2 gives id 1.
			if (myCount>placementMax)
			{
				id=oldTR.id;
				shooter.bullets.Remove(oldTR.gameObject);
				Destroy(oldTR.gameObject);
			}
			else
			{
				id = myCount-1;
			}


			this.animator = base.GetComponentInChildren<Animator>();
			base.SetupPuppetColor("_Color", new Color(1f, 1f, 1f, 0.5f));
			// The collider is disabled because hits come from ApplyCollistion's distance check,
			// not from collisions.
			base.collider.enabled = false;
			this.BeginBurst();
	
	}


	protected virtual void StartProc()
	{

	}
	protected void BeginBurst()
	{
		if (this.isBursted)
		{
			return;
		}
		if (this.weaponData.Bursts.Any<GlobalDataManager.ProjectileWeapon.Burst>())
		{
			base.StartCoroutine("BurstProc");
		}
	}
	private IEnumerator BurstProc()
	{
		// isBursted is set before any yield, so a second BeginBurst call will not start another
		// BurstProc.
		this.isBursted = true;
		if (!this.isBurstedMove)
		{
			this.speed = 0f;
		}
		AttackTable.Data atkData = AttackTable.Datas[this.AttackId];
		using (List<GlobalDataManager.ProjectileWeapon.Burst>.Enumerator enumerator = this.weaponData.Bursts.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GlobalDataManager.ProjectileWeapon.Burst burst = enumerator.Current;
				// Bursts whose OrderId is negative or outside hitDatas are skipped entirely,
				// including their Interval wait.
				if (burst.OrderId >= 0 && atkData.hitDatas.Count > burst.OrderId)
				{
					AttackTable.HitData hitData = atkData.hitDatas[burst.OrderId];
					AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this.shooter, base.gameObject, atkData, burst.OrderId, Vector3.zero, Vector3.one, string.Empty, burst.LifeTime);
					ac.SetupAttacker(this.owner);
					ac.skillId = this.SkillId;
					ac.attack.IsFlying = true;
					ac.hit.target = hitData.target;
					// This collision is only passed to BeHurt, so its collider is turned off.
					ac.collider.enabled = false;
					// The attack takes the bullet's layer only for these two named layers; any
					// other layer is left unchanged.
					if (base.gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
					{
						ac.gameObject.layer = LayerMask.NameToLayer("MonsterAction");
					}
					else if (base.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
					{
						ac.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
					}
					float range = burst.Range;
					this.ApplyCollistion(ac, range);
					if (burst.EffectId != -1)
					{
						Singleton<EffectManager>.I.Create(burst.EffectId, base.transform.position, Quaternion.identity);
					}
					if (!string.IsNullOrEmpty(burst.SE))
					{
						Singleton<SoundManager>.I.PlaySE(burst.SE, false, 0f, false, false);
					}
					if (burst.Interval > 0f)
					{
						yield return new WaitForSeconds(burst.Interval);
					}
				}
			}
		}
		this.OnBursted();
		// The zone removes itself once every burst has run.
		base.RemoveBullet(0f);
		yield break;
	}
	protected virtual void ApplyCollistion(AttackCollision ac, float range)
	{
		// For these two hit targets the owner is excluded from the hits; for any other target the
		// owner is hit too if it is in range.
		bool includeTargetMonster = ac.hit.target == AttackHit.Target.AddEmplumentMonster || ac.hit.target == AttackHit.Target.MonsterAndMonsterAddEmplument;
		if (Singleton<CharacterManager>.IsValid())
		{
			using (List<Character>.Enumerator enumerator = Singleton<CharacterManager>.I.GetValidCharas().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Character character = enumerator.Current;
					if (!includeTargetMonster || !this.IsSameObject(this.owner, character))
					{
						if (this.IsInside(character, range))
						{
							character.BeHurt(character.GetWeakPointTransform(null).gameObject, ac);
						}
					}
				}
			}
		}
	}
	 public bool IsSameObject(StageObject so1, StageObject so2)
	 {
	  if (so1 == null || so2 == null)
	  {
	   return false;
	  }
	  return so1.gameObject == so2.gameObject;
	 }

	 public bool IsInside(StageObject chara, float radius)
	 {
	  if (chara == null)
	  {
	   return false;
	  }
	  // y is zeroed, so only horizontal distance counts.
	  Vector3 a = chara.GetWeakPointTransform(null).position - base.transform.position;
	  a.y = 0f;
	  // The weak point radius is added to the range: a range of 2 with weak radius 0.5 counts as
	  // inside when the squared distance is below 6.25.
	  float num = radius + chara.GetWeakPointRadius();
	  return a.sqrMagnitude < num * num;
	 }
	/// <summary>
	/// Returning false makes the zone ignore physics collisions; with OnHit empty, Burst() has no
	/// effect.
	/// </summary>
	protected override bool IsValidCollision(Collider collider)
	{
		return false;
	}
	protected virtual void OnBursted()
	{
		// Only the client where the shooter is original broadcasts, and bodyId carries this zone's
		// id.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.shooter.IsOriginal)
		{
			Coop_Model_PumpkinBomCrush coop_Model_PumpkinBomCrush = new Coop_Model_PumpkinBomCrush();
			coop_Model_PumpkinBomCrush.bodyId = id;
			coop_Model_PumpkinBomCrush.dest_object_id = 1001;
			coop_Model_PumpkinBomCrush.shooterId = Singleton<StageManager>.I.GetStageObjectId(this.shooter);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>(coop_Model_PumpkinBomCrush, true, null);
		}
	}

	protected override void OnHit(Collider colliHitOther)
	{
	}
	public virtual void Burst()
	{
		this.OnHit(null);
	}


}
