/*
 * Runs a pumpkin-bomb style projectile that, instead of exploding, applies attack effects to valid
 * characters touching it, then rests for a cooldown. SetupBulletController stores the hit data and
 * attack value, and Setup builds the bullet's own AttackCollision from them. Start sets the hit
 * count and a lead-in window with the collider off. Each frame UpdateEnableHit gates the collider,
 * and the rigidbody is woken periodically so stay contacts keep arriving. Each accepted contact
 * runs every weapon burst: it fires the matching sub-bullet, applies freshly built attack
 * collisions directly, and queues the cooldown that LateUpdate loads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class HitHealBulletController : PumpkinBomb
{
    const float WAKEUP_TIMER = 0.08f;

    /// <summary>
    /// 序数(orderId)と、オーダ開始前に発射されるサブ弾の情報を集めておく型
    /// </summary>
    protected class BurstIndex
    {
        public GlobalDataManager.ProjectileWeapon.Burst v;
        public int i;
    }

    /// <summary>
	/// 設定した情報をもとに、新規に発射されてくる弾を制御させます
	/// </summary>
	protected Character owner;
    private AttackTable.HitData hitData = null;
    private int nowAttackValue;
    protected float disableTime = 0.0f;

    private float effectiveInterval = 0.0f;
    private float nextEffectiveInterval = 0.0f;

    private float m_WakeUpTimer;

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
    	base.Setup(weaponData, startTransform);

		// ダメージ計算基本情報の設置
		owner = shooter as Character;

		AttackCollision atkCol = this.gameObject.AddComponent<AttackCollision>();
		attackCollision = atkCol;
		// Reads the hitData and nowAttackValue fields stored by SetupBulletController; before that
		// call they are null and 0.
		SetupShootAttackCollision(shooter, weaponData.lifeTime, hitData, nowAttackValue, owner.Hit);

    }
    
    /// <summary>
    /// 弾制御クラスを初期化します
    /// </summary>
    public override void SetupBulletController(
        StageObject shooter, 
        float speed, 
        int nowAttackValue, 
        AttackTable.HitData hitData,
        float distanceDamageRate=0.0f,
        float choiceRadius = 10.0f)
    {
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);

        this.hitData = hitData;
        this.nowAttackValue = nowAttackValue;
        
    }

    protected override void Start()
    {
        if (weaponData != null)
        {
            hitCount = weaponData.hitCount;
        }
        if (weaponData != null)
        {
            hitCount = weaponData.hitCount;
        }

        // Guarantees at least one hit, even when weaponData is missing or its hitCount is 0.
        hitCount = System.Math.Max(hitCount, 1);

        //最大弾数まで増えていたら、先頭のものを削除
        CheckBulletNum();

        animator = GetComponentInChildren<Animator>();
        SetupPuppetColor("_Color", new Color(1f, 1f, 1f, 0.5f));
        // Starts with the collider off; UpdateEnableHit turns it on once disableTime runs out and
        // the born animation ends.
        this.collider.enabled = false;

        // ついてる間当たらない時間をセット
        disableTime = Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealDisableTime;
    }

    protected override void Update()
    {
        UpdateCollderWakeUp();

        base.Update();
    }
    protected override void LateUpdate()
    {
        // Cooldown hand-off: a hit only queues nextEffectiveInterval, which is added here once the
        // running interval has reached zero. Example: a hit queues 1.0; the next LateUpdate moves
        // it in, and later frames count it down by the 3D delta time.
        if (this.effectiveInterval > 0.0f)
        {
            this.effectiveInterval -= Singleton<TimeManager>.I.DeltaTime3D;
        }
        else if (nextEffectiveInterval > 0.0f)
        {
            effectiveInterval += nextEffectiveInterval;
            nextEffectiveInterval = 0.0f;
        }

        base.LateUpdate();
    }

    protected override void UpdateEnableHit()
    {
        bool enable = true;

        //発動時間中の場合、判定オフ
        disableTime -= Singleton<TimeManager>.I.DeltaTime3D;
        // disableTime counts down on every call, whether or not the collider ends up enabled.
        if (disableTime > 0f)
        {
            enable = false;
        }
        if (animator != null)
        {
            //アニメーションがbornの場合、判定オフ
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("born"))
            {
                enable = false;
            }
        }

        // Waking the rigidbody as the collider comes back on lets a sleeping body report trigger
        // contacts again.
        if (enable && !this.collider.enabled)
        {
            rigidbody.WakeUp();
        }
        this.collider.enabled = enable;

    }

    /// <summary>
    /// Outside coop sync, wakes the rigidbody every 0.08 s so a resting bullet keeps receiving
    /// OnTriggerStay; the timer resets at the threshold before the frame's delta is added.
    /// </summary>
    protected virtual void UpdateCollderWakeUp()
    {
        if (CoopManager.IsSynchronize)
        {
            return;
        }

        if (m_WakeUpTimer >= WAKEUP_TIMER)
        {
            m_WakeUpTimer = 0.0f;
            rigidbody.WakeUp();
        }

        m_WakeUpTimer += Singleton<TimeManager>.I.DeltaTime3D;
    }

    /// <summary>
    /// 弾が最大数まで増えていたら、先頭のを削除
    /// </summary>
    protected virtual void CheckBulletNum()
    {
        // 弾の上限チェック
        this.CheckBulletCount<HitHealBulletController>();
    }

    /// <summary>
    /// BurstTime間隔で実行されるべきBurstを集めて返す
    /// </summary>
    protected virtual IEnumerable<BurstIndex> GetBursts()
    {
        return weaponData.Bursts.Select((val, index) => new BurstIndex { v = val, i = index });
    }

    /// <summary>
    /// StageObjectの同一性を確認
    /// </summary>
    public bool IsSameObject(StageObject so1, StageObject so2)
    {
        // A null on either side counts as different, so a missing owner never matches.
        if ((so1 == null) || (so2 == null))
            return false;

        return so1.gameObject == so2.gameObject;
    }

    #region IEffectSound
    protected override void OnBursted()
    {
        //主が爆発した通知
        if (CoopManager.IsSynchronize)
        {
            // Only the shooter's original instance broadcasts the crush packet, which carries the
            // body id, the shooter's stage object id and the bullet id.
            if (shooter.IsOriginal)
            {
                Coop_Model_PumpkinBomCrush pb = new Coop_Model_PumpkinBomCrush();
                pb.bodyId = Id;
                pb.dest_object_id = 1001;
                pb.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);
                pb.bulletId = weaponData.burretId;
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(pb, true);
            }
        }

       
    }
	#endregion

	#region 衝突検知
	protected override void OnTriggerStay(Collider collider)
    {
        if (IsInvalidStageCollision(collider)) return;

        if (IsValidCollision(collider))
            OnStay(collider);
    }

    /// <summary>
    /// 指定したコリジョンが有効か
    /// </summary>
    protected override bool IsValidCollision(Collider collider)
    {
        Character character = collider.GetComponent<Character>();
        if (character == null)            return false;

        // In coop, the copy fired by a puppet shooter ignores every contact.
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop 
            && this.shooter.IsPuppet)        return false;

        //アニメーションがbornの場合、当たらない
        if (animator != null)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("born"))
                return false;
        }

        return character.IsValidAttackRelationship(this.attackCollision);
    }

    protected override void OnHit(Collider colliHitOther)
    {
        OnHitEffectiveCollider(colliHitOther);
    }

    protected void OnStay(Collider colliHitOther)
    {
        OnHitEffectiveCollider(colliHitOther);
    }

    private void OnHitEffectiveCollider(Collider colliHitOther)
    {
        // Contacts during the cooldown are dropped entirely, including repeated OnTriggerStay
        // calls.
        if (this.effectiveInterval > 0)
            return;

        Character character = colliHitOther.GetComponent<Character>();

        // Marks the bullet as burst and stops it, unless it is set to keep moving after bursting.
        this.isBursted = true;

        if (!this.isBurstedMove)
            this.speed = 0;

        //オーダごとのAttackCollisionを生成します。
        AttackTable.Data atkTable = AttackTable.Datas[this.AttackId];

        //BurstTime間隔で実行されるべきBurstをforeachしてループ
        foreach (var burst in GetBursts())
        {
            //序数が不正なら無視
            if (burst.v.OrderId < 0
             || atkTable.hitDatas.Count <= burst.v.OrderId)
                continue;

            //orderID => すでに用意しているサブ弾の情報
            Predicate<BulletController.SubBulletInfo> SearchSubBullet = (o) => o.bullet.BurstNo == burst.i;

            //箱庭Bulletの場合は、序数と同じBulletInfoを探して、該当するなら情報をもとに発射させます
            var info = this.subBulletInfos.Find(SearchSubBullet);

            // The prepared sub-bullet whose BurstNo equals this burst's index is fired.
            if (info != null) {
                ShootSubBullet(info);
            }

            // 打つ針（箱庭bulletと自身の）
            var origin = atkTable.hitDatas[burst.v.OrderId];
            // num0 at the burst's order row gives how many following rows to apply. Example:
            // OrderId 2 with num0 3 uses rows 3, 4 and 5, skipping any past the end of the table.
            for (int i = 0; i < origin.num0; i++)
            {
                // 打つ針のインデックス
                int index = burst.v.OrderId + (i + 1);

                if (atkTable.hitDatas.Count <= index)
                    continue;

                var hitData = atkTable.hitDatas[index];
                
                //AttackCollisionを生成
            	AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this.shooter, this.gameObject, 
            		                 atkTable, hitData.orderId, Vector3.zero, Vector3.one, string.Empty, burst.v.LifeTime);
            	attack.SetupAttacker(owner);
            	attack.skillId = SkillId;
            	attack.hit.target = hitData.target;
            	// The collider stays off because the attack is delivered by the BeHurt call below
            	// rather than by physics contact.
            	attack.collider.enabled = false;

            	//ノックバックは無し
                attack.isStatusKnockBack = false;
            	
            	if (attack.attack != null) {
					//弾を起こす
					attack.attack.IsFlying = true;
					attack.attack.ActionUpRateToTheEnd = this.ActionUpRateToTheEnd;
				}

                //レイヤーの設定
                if (this.gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
                    attack.gameObject.layer = LayerMask.NameToLayer("MonsterAction");
                else if (this.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
                    attack.gameObject.layer = LayerMask.NameToLayer("PlayerAction");

                // Self-targeted attacks skip only the bullet's owner; any other touching
                // character, and any attack with another target type, is hurt at its weak point.
                bool isIgnoreSelfHitTarget = attack.hit.target == (int)Condition.TargetType.Self
                    || attack.hit.target == (int)Condition.TargetType.SelfAll;

                // 指定されていて自分に当たりそうなので対象外にする
                // 「自分に」かつ、「発射したキャラではない＝地面からの射撃＝本人以外」のみ弾かれるシチュエーションのため
                if (!isIgnoreSelfHitTarget || !IsSameObject(owner, character))
                {
                    character.BeHurt(character.GetWeakPointTransform().gameObject, attack);
                }

                //演出を生成
                if (burst.v.EffectId != (int)GlobalDataHitEffect.Id.NONE
                 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode
                 && !Singleton<InGameManager>.I.IsLowMultiMode(shooter))
                {
                    // The hit effect is skipped when the burst has none, in low-memory mode, or
                    // when the shooter is in low-multi mode.
                    Singleton<EffectManager>.I.Create(burst.v.EffectId, this.transform.position, Quaternion.identity);
                }

                //音をならして、エフェクトも出す
                if (!string.IsNullOrEmpty(burst.v.SE))
                {
                    Singleton<SoundManager>.I.PlaySplitSE(burst.v.SE);
                }
            }

            // Overwritten on each burst, so the last valid burst's Interval sets the cooldown.
            nextEffectiveInterval = burst.v.Interval;
        }
    }

    protected override void OnBurst()
    {
        OnBursted();
        // Sends the coop notice first, then removes the bullet with no delay.
        RemoveBullet(0.0f);
    }

    public override void Burst()
    {
        // 何もしない
    }
    #endregion //#region 衝突検知
}
