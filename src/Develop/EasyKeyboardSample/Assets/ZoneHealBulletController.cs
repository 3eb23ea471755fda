/*
 * Zone bullet that applies its damage or effect directly instead of through physics contact. Setup
 * caches the shooter as a Character owner and the zone's collider. Start tints the model
 * semi-transparent, disables the collider and starts BurstProc. For each weapon burst, BurstProc
 * fires the matching sub-bullet, builds one disabled attack collision per attack-table row after
 * the burst's OrderId, and calls ApplyCollistion. That method hurts every valid character inside
 * the burst range. BurstProc yields only at its end, so every burst is processed during Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


public class ZoneHealBulletController : PumpkinBomb {
	StageObject m_DecoyCore;
	AttackCollision m_AttackCollision;
	/// <summary>
	/// Stays null when the shooter is not a Character; it is then passed as the attacker, and the
	/// self-skip in ApplyCollistion never matches.
	/// </summary>
	protected Character owner;
	
	public void SetUpHealInfo() {
		
		
		
	}
	
	Collider m_collider;
	
	public override void Setup (GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup (weaponData, startTransform);
		owner = null;
		
		//ShooterのCharacter参照
		if (shooter != null && shooter is Character)
		{
			owner = shooter as Character;
		}
		
		
		// Read by IsInside when a burst range is -1.
		m_collider = GetComponent<Collider>();
		
	}
	
	protected override void Update ()
	{
		base.Update ();
	}
	
	
	
	
	protected override void Start ()
	{
		//デフォルト初期化
		if (weaponData != null)
			eto = weaponData.hitCount;
		
		if (weaponData != null)
			eto = weaponData.hitCount;
		
		// Clamped to at least 1, so a hitCount of 0 becomes 1.
		eto = Math.Max(eto, 1);
		
		// Virtual so each subclass counts bullets of its own type.
		CheckBulletNum();
		
		animator = GetComponentInChildren<Animator>();
		SetupPuppetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0.5f));
		
		//当たり判定を凍結する
		collider.enabled = false;
		
		BeginBurst();
		
		
		
	}
	
	protected virtual void CheckBulletNum() {
		CheckBulletCount<ZoneHealBulletController>();
	}
	
	protected virtual void StartProc() {
		
	}
	
	protected void BeginBurst() {
		// Guard against running the bursts twice on the same bullet.
		if (isBursted)
			return;
		
		// With no bursts configured, nothing is applied.
		if ( weaponData.Bursts.Any())
			StartCoroutine ("BurstProc");
	}
	
	protected virtual IEnumerator BurstProc()
	{
		var data = AttackTable.Datas[AttackId];
		
		// Pairs each burst with its index so the sub-bullet whose BurstNo equals that index is
		// fired with it.
		foreach (var b in weaponData.Bursts.Select((v, i) => new {v = v, i = i}))
		{
			var burst = b.v;
			
			var subBullet = subBulletInfos.Find( (o) => o.bullet.BurstNo == b.i );
			if (subBullet != null)
				ShootSubBullet(subBullet);
			
			// The row at OrderId gives the count num0, and the next num0 rows are the attacks. For
			// example, OrderId 4 with num0 2 uses rows 5 and 6. Rows past the table end are logged
			// and skipped.
			var hitData = data.hitDatas[burst.OrderId];
			for(int i=0; i<hitData.num0; ++i) {
				int orderId = burst.OrderId + (i + 1);
				if (data.hitDatas.Count <= orderId) {
					Debug.LogWarning("burst.OrderId is invalid : burst.Index = " + burst.OrderId + ", orderId = " + orderId);
					continue;
				}
				var hittableData = data.hitDatas[orderId];
				var col = AttackCollision.CreateAttackBoxCollision(shooter, gameObject, data, hittableData.orderId, Vector3.zero, Vector3.one, string.Empty, burst.LifeTime);
				col.SetupAttacker(owner);
				col.skillId = SkillId;
				col.hit.target = hittableData.target;
				// The physics collider stays off; the attack reaches characters only through
				// ApplyCollistion below.
				col.collider.enabled = false;
				col.isStatusKnockBack = false;
				
				col.FromIgnorableFieldBullet = IsIgnorableFieldBullet();
				
				if (col.attack != null) {
					col.attack.IsFlying = true;
					col.attack.ActionUpRateToTheEnd = ActionUpRateToTheEnd;
				}
				
				
				
				// レイヤーを変更する
				if (gameObject.layer == LayerMask.NameToLayer(LayerName.MonsterAction)) {
					col.gameObject.layer = LayerMask.NameToLayer(LayerName.MonsterAction);
				} else
					if (gameObject.layer == LayerMask.NameToLayer(LayerName.PlayerAction)) {
					col.gameObject.layer = LayerMask.NameToLayer(LayerName.PlayerAction);
				}
				
				ApplyCollistion(col, burst.Range);
			}
			// Skipped for an id of -1, in low-memory mode, and when InGameManager reports low
			// multi mode for this shooter.
			if (burst.EffectId != -1 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode && !Singleton<InGameManager>.I.IsLowMultiMode(shooter)) {
				Singleton<EffectManager>.I.Create(burst.EffectId, transform.position, Quaternion.identity);
			}
			if (!String.IsNullOrEmpty(burst.SE))
				Singleton<SoundManager>.I.PlaySplitSE(burst.SE);
		}
		
		yield break;
	}
	
	protected virtual void ApplyCollistion(AttackCollision ac, float range) {
		// The owner is excluded only for attacks that target monsters or enemies; other attacks
		// also reach the owner.
		bool targetMonster = ac.hit.target == HitTarget.Monster || ac.hit.target == HitTarget.Enemy;
		if (Singleton<CharacterManager>.IsValid())
		{
			// Every character CharacterManager reports as valid is tested, regardless of team.
			foreach(var chara in Singleton<CharacterManager>.I.GetValidCharas()) {
				//自分自身は当てない
				if (targetMonster && IsSameObject(owner, chara))
					continue;
				
				//敵キャラが自陣のバレットが発動した場合はとりあえず当たる
				
				if (IsInside(chara,range))
				{
					// Damage is delivered against the character's weak-point object.
					chara.BeHurt(chara.GetWeakPointTransform().gameObject, ac);
				}
			}
		}
	}
	public bool IsSameObject(StageObject so1, StageObject so2)
	{
		if(so1 == null || so2 == null)
		{
			return false;
		}
		
		return so1.gameObject == so2.gameObject;
	}

	public bool IsInside(StageObject chara, float radius)
	{
		if(chara == null)
		{
			return false;
		}
		
		// A range of -1 switches to a bounds test against this zone's own collider; without a
		// collider, nothing is inside.
		if (radius.Equals(-1f)) {
			return m_collider != null && m_collider.bounds.Contains(chara.GetWeakPointTransform().position);	
		}
		
		// Flat circle test: with radius 3 and a weak-point radius of 1, an offset of (3, any, 2)
		// gives 13 < 16 and is inside, while (3, any, 3) gives 18 and is not.
		var delta = chara.GetWeakPointTransform().position - transform.position;
		delta.y = 0;
		// squareMagnitudeはmagnitudeがsqrtに持つコストを考慮、結果は一緒
		var radiusHit = radius + chara.GetWeakPointRadius();
		if(radiusHit * radiusHit > delta.sqrMagnitude)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Always false, so physical contacts never trigger the base collision handling.
	/// </summary>
	protected override bool IsValidCollision(Collider collider)
	{
		// ゾーンヒールはとりあえずこの処理自体無効。
		return false;
	}
	
	protected override void OnBursted() {
		
		// Sent only while co-op synchronisation is on and this peer owns the shooter, so the
		// bullet is announced once.
		if (CoopManager.IsSynchronize && shooter.IsOriginal){
			var packet = new Coop_Model_PumpkinBomCrush();
			packet.bodyId = Id;
			packet.dest_object_id = 1001;
			packet.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);
			packet.bulletId = weaponData.burretId;
			
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet);
		}
		
		
	}
	
	protected override void OnHit(Collider colliHitOther)
	{
		
	}
	
	public override void Burst ()
	{
		// OnHit is empty in this class, so Burst has no effect unless a subclass overrides OnHit.
		OnHit(null);
	}
}
