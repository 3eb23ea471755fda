/*
 * Applies a push velocity to opposing characters near the bullet. Setup reads the push radius and
 * strength from the hit data stored by SetupBulletController, falling back to 10 and 4. Update
 * only advances the timer and velocity until the bullet hits the stage and stops. OnHit collects
 * opposing characters, and each LateUpdate drops those that no longer qualify and sets
 * PushVelocity on the rest.
 */
using System.Collections.Generic;
using UnityEngine;


public class ExtrusionBulletController : BulletController
{
    /// <summary>
    /// The default horizontal radius within which collected characters keep being pushed.
    /// </summary>
    private const float DEFAULT_ENABLE_EFFECT_RADIUS = 10f; //押し出し影響半径
    private const float DEFAULT_EXTRUSION_SPEED = 4f;

    bool IsMove { get; set; }
    float enableEffectDistance;
    float extrusionSpeed;

    List<Character> targetCharacters = new List<Character>();

    private AttackTable.HitData m_HitData;

    protected override void Awake()
    {
        base.Awake();
        isBurstedMove = true;
        IsMove = true;
    }

    protected override void Start()
    {
        base.Start();

        if (IsBurst())
        {
            Burst(null);
        }

        // 押し出し処理中に新しく弾を撃たれないようにする
        this.RemoveBulletCounter<ExtrusionBulletController>(this.weaponData.hitCount);
    }

    public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = DEFAULT_ENABLE_EFFECT_RADIUS)
    {
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);

        // Setup reads this value, so SetupBulletController must run before Setup for num0 and num1
        // to take effect; otherwise the defaults stay.
        this.m_HitData = hitData;
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);

        enableEffectDistance = DEFAULT_ENABLE_EFFECT_RADIUS;
        extrusionSpeed = DEFAULT_EXTRUSION_SPEED;

        if (this.m_HitData == null)
        {
            return;
        }

        // 押し出しの影響半径
        if (this.m_HitData.num0 > 0)
        {
            enableEffectDistance = this.m_HitData.num0;
        }

        // 押し出し強度
        if (this.m_HitData.num1 > 0)
        {
            extrusionSpeed = this.m_HitData.num1;
        }
    }
    
    protected override void OnHitStage(Collider collider)
    {
        // The first valid stage contact stops the bullet, and nothing here sets IsMove back to
        // true after Awake.
        if (IsMove && IsValidCollision(collider))
        {
            rigidbody.velocity = Vector3.zero;
            IsMove = false;
        }
    }

    protected override void OnHit(Collider colliHitOther)
    {
        bool isTargetHit = false;

        if (colliHitOther == null)
        {
            return;
        }

        if (this.gameObject == null)
        {
            return;
        }

        // Monster bullets collect Player and Friend characters, and player bullets collect Monster
        // characters. Bullets on any other layer collect nothing.
        if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
        {
            if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Player") || colliHitOther.gameObject.layer == LayerMask.NameToLayer("Friend"))
            {
                isTargetHit =true;
            }
        }
        else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
        {
            if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Monster"))
            {
                isTargetHit = true;
            }
        }

        if( !isTargetHit)
        {
            return;
        }

        Character enemy = colliHitOther.gameObject.GetComponent<Character>();
        if (!enemy)
        {
            return;
        }

        // キャラクターが対象に含まれていない場合は追加
        if (targetCharacters.Find(v => (enemy == v)) != null)
        {
            return;
        }

        targetCharacters.Add(enemy);
    }

    protected override void Update()
    {
        // Update does not call the base, so once stopped the bullet neither moves nor advances
        // timer.
        if (IsMove == true)
        {
            timer += Singleton<TimeManager>.I.DeltaTime3D;
            if (rigidbody.isKinematic == false && speed > 0)
            {
                rigidbody.velocity = myTransform.forward * speed;
            }
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        UpdateExtrusion();
    }

    private void UpdateExtrusion()
    {
        // A character is dropped when it is destroyed, inactive, dead, without an enabled
        // CharacterController, not attractable, not in hit mode, or horizontally farther than
        // enableEffectDistance from the bullet. A dropped character must touch the bullet again to
        // be re-added.
        targetCharacters.RemoveAll(v =>
        {
            if (v == null)
            {
                return true;
            }
            if ( !v.gameObject.activeInHierarchy)
            {
                return true;
            }
            if (v.IsDead())
            {
                return true;
            }
            if (v.characterController == null)
            {
                return true;
            }
            if ( !v.characterController.enabled)
            {
                return true;
            }
            if (!v.IsAttractEnabled)
            {
                return true;
            }

            // 無敵中は押し出しをすり抜ける
            if(!v.IsHitMode())
            {
                return true;
            }

            Vector3 d = v.GetWeakPointTransform(null).position - myTransform.position;
            d.y = 0;

            if (enableEffectDistance < d.magnitude)
            {
                return true;
            }

            return false;
        });

        foreach (Character c in targetCharacters)
        {
            if (c == null)
            {
                continue;
            }

            // これまでの移動
            Vector3 pushVelocity = c.MoveDirection * c.MoveSpeed * -1f;
            
            // プレイヤーから離れるように
            Vector3 pos = c.GetCenterPosition();
            pos.y = 0;
            Vector3 dir = myTransform.position - pos;
            
            // len is taken before dir.y is cleared, so the bullet's height still counts. A bullet
            // 1 unit up and 3 units away horizontally gives len of about 3.16.
            var len = dir.magnitude;
            
            dir.y = 0;    // 垂直方向は消しておく
            Vector3 normDir = dir;
            normDir.Normalize();                
            // The added term points from the character's centre toward the bullet and scales with
            // len and the bullet's speed. With speed 2 and extrusionSpeed 4, the example above
            // contributes about 3.16 × 2 × 4 ≈ 25 to PushVelocity.
            pushVelocity += len * speed * normDir;

            //押し出しを設定
            c.PushVelocity = pushVelocity * extrusionSpeed;
        }
    }
}
