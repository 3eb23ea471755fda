/*
 * A bullet that bursts on its first contact and then chains further bursts from enemy to enemy.
 * OnHit reads the attenuation settings and the two burst hit datas from AttackTable, bursts once
 * at the touched character or at the bullet, and sets IsBurstStart. Each OnBurst damages every
 * character in range, queues new candidates and sets waitTimer to the burst's interval. Update
 * counts that timer down, then bursts on the next queued character with the multi-burst data and
 * lowers chainAttenuation. The bullet is removed once maxBurstCount bursts are counted or the
 * queue is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DropChainBurstBulletController : BulletDropFixedBurstController
{
    private const Int32 SETTING_ORDER_IDX = 0;
    private const Int32 FIRST_BURST_IDX = 0;
    private const Int32 MULTI_BURST_IDX = 1;

    /// <summary>
    /// These are defaults only; OnHit overwrites both with percentages from the attack table.
    /// </summary>
    private const Single ATTENUATION_COEFFICIENT = 0.9f; // 減衰係数
    private const Single MIN_ATTENUATION = 0.25f; // 最大減衰値
    
    [SerializeField]
    private AttackTable.HitData firstBurstHitData;
    
    [SerializeField]
    private AttackTable.HitData multiBurstHitData;

    private List<Character> burstCharacterList = new List<Character>();
    private Queue<Character> hitCharacterList = new Queue<Character>();
    
    private Int32 burstCount;
    private Int32 maxBurstCount;

    private Single attenuationCoefficient = ATTENUATION_COEFFICIENT;

    private Single minAttenuation = MIN_ATTENUATION;
    
    // 減衰率
    private Single chainAttenuation = 1.0f;

    /// <summary>
    /// OnBurst sets this to the current burst's Interval. Update waits until it reaches zero or
    /// below before the next chained burst.
    /// </summary>
    private Single waitTimer;

    private Boolean IsBurstStart;

    private Character shooterCharacter;

    protected override void Start()
    {
        if (weaponData != null)
        {
            // hitCount caps both the number of chained bursts and the number of characters that
            // can ever be queued.
            this.maxBurstCount = this.weaponData.hitCount;

            // List 初期化等で使ってる script で、placement 弾に飛ばされて無限に消えないように消去
            this.RemoveBulletCounter<PenetrateTouchBurstBulletController>(1);;
        }
        base.Start();
    }

    /// <summary>
    /// Every trigger contact goes straight to OnHit, and IsBurstStart makes OnHit ignore contacts
    /// after the first burst.
    /// </summary>
    protected override void OnTriggerEnter(Collider collider)
    {
        OnHit(collider);
    }
    
    protected override void OnHit(Collider colliHitOther)
    {
        if (IsBurstStart)
        {
            return;
        }

        AttackTable.Data AttackData = AttackTable.Datas[this.AttackId];

        // Table values are percentages: num0 of 90 gives a coefficient of 0.9, and num1 of 25
        // gives a floor of 0.25.
        this.attenuationCoefficient = AttackData.hitDatas[SETTING_ORDER_IDX].num0 * 0.01f;
        this.minAttenuation = AttackData.hitDatas[SETTING_ORDER_IDX].num1 * 0.01f;

        GlobalDataManager.ProjectileWeapon.Burst burst = this.weaponData.Bursts[FIRST_BURST_IDX];

        this.firstBurstHitData = AttackData.hitDatas[burst.OrderId];
        this.multiBurstHitData = AttackData.hitDatas[this.weaponData.Bursts[MULTI_BURST_IDX].OrderId];

        this.shooterCharacter = this.Shooter as Character;

        // When a Character shooter hits a character, the burst centres on that character. The
        // character is also queued, so the first chained burst hits around it again with the
        // multi-burst data. Otherwise the burst centres on the bullet, and only the characters it
        // catches are queued.
        if (this.shooterCharacter != null && colliHitOther != null)
        {
            var hitCharacter = colliHitOther.gameObject.GetComponent<Character>();

            // A collider without a Character does nothing and leaves IsBurstStart false, so later
            // contacts are still checked.
            if (hitCharacter != null)
            {
                AttackCollision attackCollision = InGameSkillUtillty.CreateAttackColision(this.firstBurstHitData, this.shooterCharacter, this.SkillId);
                this.OnBurst(hitCharacter, attackCollision, burst);

                // Chain 化して次の敵へ弾を飛ばす
                this.hitCharacterList.Enqueue(hitCharacter);
                this.IsBurstStart = true;
            }
        }
        else
        {
            AttackCollision attackCollision = InGameSkillUtillty.CreateAttackColision(this.firstBurstHitData, this.shooterCharacter, this.SkillId);
            this.OnBurst(null, attackCollision, burst);
            this.IsBurstStart = true;
        }
    }
    

    protected override void Update()
    {
        base.Update();

        if(!this.IsBurstStart)
        {
            return;
        }
        
        if(this.waitTimer > 0)
        {
            this.waitTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        }
        else
        {
            // Chain 処理
            if(this.hitCharacterList.Count > 0)
            {
                Character hitCharacter = this.hitCharacterList.Dequeue();
                if (hitCharacter != null)
                {
                    AttackCollision AC = InGameSkillUtillty.CreateAttackColision(this.multiBurstHitData, this.shooterCharacter, this.SkillId);
                    var multiBurst = this.weaponData.Bursts[MULTI_BURST_IDX];
                    this.OnBurst(hitCharacter, AC, multiBurst);

                    // The drop happens after the burst, so the first chained burst still uses 1.0.
                    // With a coefficient of 0.9 and a floor of 0.25, later bursts use 0.9, 0.81,
                    // 0.729 and so on, never below 0.25.
                    this.chainAttenuation = Mathf.Max(this.chainAttenuation * this.attenuationCoefficient, this.minAttenuation);
                }
                
                // The character is recorded even when it has been destroyed, so it still counts
                // toward burstCount and the chain limit.
                this.burstCharacterList.Add(hitCharacter);
                this.burstCount++;
            }
            
            if(this.IsFinishBurst())
            {
                // This branch runs only when waitTimer is zero or below, and that value is passed
                // to RemoveBullet.
                this.RemoveBullet(this.waitTimer);
            }
        }
    }

    private void OnBurst(StageObject hitObj, AttackCollision ac, GlobalDataManager.ProjectileWeapon.Burst burst)
    {
        // damage
        var AttackVale = this.shooter.AttackValue + this.AttackBoostValue;

        // Damage is (AttackValue + AttackBoostValue) × chainAttenuation. For example, 100 with
        // attenuation 0.81 gives about 81 after Util.Ftoi.
        ac.attack.AttackValue = Util.Ftoi(AttackVale * this.chainAttenuation);
        ac.attack.HitValue = this.shooter.Hit;
        ac.skillId = this.SkillId;
        ac.isForcedCutSpAdd = true;

        if (ac.attack != null)
        {
            ac.attack.IsFlying = true;
            ac.attack.ActionUpRateToTheEnd = this.ActionUpRateToTheEnd;
            ac.attack.ChainDamageNum = this.ChainDamageNum;
            ac.attack.ChargeModeValue = this.ChargeMode;
            ac.attack.UsedSpBySkill = this.usedSpBySkill;

            if (this.skillDamageUpRate > 0)
            {
                ac.attack.SkillDamageUpRate = this.skillDamageUpRate;
            }

            // The distance damage rate is added on top of any skill damage up rate set just above.
            ac.attack.SkillDamageUpRate += this.CalcDistanceDamageRate();
            ac.attack.SoulBoostDamageUpRate = this.soulBoostDamageUpRate;
            ac.attack.RejectBurstDamageUpRate = this.rejectBurstDamageUpRate;
        }
        
        if (null != ac)
        {
            ac.isDistanceAttenator = this.weaponData.isDistanceAttenator;
        }

        var hitRange = burst.Range;
        // A null hitObj means the burst is centred on the bullet.
        var burstPosition = (hitObj != null) ? hitObj.transform.position : this.transform.position;

        // 範囲内にいる全キャラクターに ATTACK判定を掛ける
        var hitCharacters = InGameSkillUtillty.GetCharactersInside(burstPosition, this.Shooter.TeamID, hitRange);

        if (hitCharacters != null)
        {
            for (int i = 0, size = hitCharacters.Count; i < size; ++i)
            {
                var character = hitCharacters[i];
                var hitObject = character.gameObject;

                // A character with a weak point for this shooter is hurt through that weak point's
                // object.
                var weakpointTransform = character.GetWeakPointTransform(this.Shooter);
                if (null != weakpointTransform)
                {
                    hitObject = weakpointTransform.gameObject;
                }

                character.BeHurt(hitObject, ac);

                // A burst never queues its own centre character. Others are queued only while
                // burstCharacterList and hitCharacterList together hold fewer than maxBurstCount,
                // and only if the character is in neither list, so no character is queued twice.
                if(hitObj != character) // 次弾当てる候補に自分を入れないように
                {
                    if(this.GetChainCount() < this.maxBurstCount // チェイン数が設定の数より少ない
                        &&  !burstCharacterList.Contains(character) // 今回の前当たっていない
                        &&  !hitCharacterList.Contains(character) ) // 今回の後当たっていない
                    {
                        hitCharacterList.Enqueue(character);
                    }
                }
            }
        }

        this.PlayEffect(burst, burstPosition);

        this.waitTimer = burst.Interval;
    }
    
    private void PlayEffect(GlobalDataManager.ProjectileWeapon.Burst burst, Vector3 position)
    {
        // The effect is skipped when EffectId is -1, in low-memory mode, and when InGameManager
        // reports low multi mode for the shooter. The sound plays whenever SE is non-empty.
        if (-1 != burst.EffectId 
            && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode 
            && !Singleton<InGameManager>.I.IsLowMultiMode(this.shooter))
        {
            Singleton<EffectManager>.I.Create((EffectManager.Effect)(burst.EffectId),
                                              position, 
                                              Quaternion.identity);
        }
        
        if (!String.IsNullOrEmpty(burst.SE))
        {
            Singleton<SoundManager>.I.PlaySplitSE(burst.SE);
        }
    }
    
   
    // Hit 判定チェック
    private Boolean CheckHitObject(PlacementObject hitObj)
    {
        AttackCollision atkCol = InGameSkillUtillty.CreateAttackColision(this.firstBurstHitData, this.shooterCharacter, this.SkillId);

        if(atkCol != null &&        
        atkCol != null &&                       // 作成できている
            hitObj.IsValidAttackRelationship(atkCol)) // 敵である
        {
            return true;
        }

        return false;
    }

    private Boolean IsFinishBurst()
    {
        // The chain is finished once burstCount reaches maxBurstCount or nothing is left in the
        // queue.
        return this.maxBurstCount <= this.burstCount ||                 // Chain 回数	
               !(this.hitCharacterList.Count > 0);                      // 次に当てる敵がいない
    }

    // バーストしたチャージ数
    private Int32 GetChainCount()
    {
        // Counts characters already burst on plus those still waiting; OnBurst compares this total
        // to maxBurstCount.
        return this.burstCharacterList.Count + this.hitCharacterList.Count;
    }
}
