/*
 * Base class for placed pumpkin bombs, which limit how many bombs of one bullet id may exist
 * across a shooter and its linked characters. On Start, a bomb either claims a slot number through
 * CheckBulletCount or keeps an Id it was already given. It then tints the puppet color half
 * transparent and disables its collider. Update turns the collider back on once the animator
 * leaves the born state. Collisions count only against enemy-related or breakable stage objects,
 * and hits are broadcast to coop peers with the bomb's Id, the shooter's id and the bullet id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> かぼちゃ爆弾用・基底クラス </summary>
public class PumpkinBomb : MagicBulletController
{
    /// <summary>
    /// Slot index of this bomb among bombs with the same bullet id; Id adds SkillId * 10 to it.
    /// </summary>
    protected int etp;
    public Animator animator;

    /// <summary>
    /// Placement limit, 3 by default and clamped to 1..9 when OverridePlacementMax finds a value.
    /// </summary>
    protected int eto = 3;

    public virtual int PlacementMax
    {
        get
        {
            return this.eto;
        }
    }

    /// <summary> 爆弾ID </summary>
    /// <remarks> スキルIDと種類番号をごっちゃにしないように </remarks>
    public int Id
    {
        get
        {
            // With SkillId 12 and slot 2, Id is 122. The setter subtracts the same offset, so
            // setting 122 restores slot 2.
            return this.etp + Mathf.Min(this.SkillId * 10, System.Int32.MaxValue);
        }

        protected set
        {
            this.etp = value - Mathf.Min(this.SkillId * 10, System.Int32.MaxValue);
        }
    }

    /// <summary> 発射時の球数チェック判定 </summary>
    public bool IsCheckBulletCount { get; protected set; }

    /// <summary> 爆発範囲取得 </summary>
    protected override Vector3 GetBurstSize()
    {
        return new Vector3(this.weaponData.burstRange, 5f, this.weaponData.burstRange);
    }

    /// <summary> 初期化処理 </summary>
    protected override void Awake()
    {
        base.Awake();
        this.removeTimeOnBurstOne = 0.1f;
    }

    /// <summary> カボチャ爆弾初期化 </summary>
    protected override void Start()
    {
        // A bomb already rebuilt through CheckBulletCount(bodyId) has IsCheckBulletCount set and
        // keeps its Id; any other bomb picks a slot now.
        if (!this.IsCheckBulletCount)
        {
            this.CheckBulletCount(-1);
        }

        this.animator = base.GetComponentInChildren<Animator>();
        this.SetupPuppetColor("_Color", new Color(1f, 1f, 1f, 0.5f));

        // The collider starts off; UpdateEnableHit switches it each frame.
        this.collider.enabled = false;
    }

    /// <summary> 個数オーバー判定 </summary>
    /// <param name="bodyId"> 再構築用ID </param>
    public virtual int CheckBulletCount(int bodyId = -1)
    {
        // The limit is refreshed before counting so the current skill's value applies.
        this.OverridePlacementMax();

        int delIndex = -1;

        // A negative bodyId runs the slot search and returns the Id taken over from a destroyed
        // bomb, or -1. A non-negative bodyId just sets Id and returns -1.
        if (bodyId < 0)
        {
            delIndex = this.CheckBulletCount<PumpkinBomb>();
        }
        else
        {
            this.Id = bodyId;
        }

        this.IsCheckBulletCount = true;

        return delIndex;
    }

    protected int CheckBulletCount<T>()
        where T : PumpkinBomb
    {
        T firstBullet = null;
        List<int> cntList = new List<int>(this.PlacementMax);

        // Bombs are gathered from the friendship owner, any ghost owned by this shooter, and the
        // shooter itself, so all of them share one limit.
        List<GameObject> bulletList = new List<GameObject>();
        if( this.shooter.FriendshipOwner != null )
        {
            bulletList.AddRange(this.shooter.FriendshipOwner.bullets);
        }

        Character ghost = Singleton<CharacterManager>.I.ghosts.Find(delegate(Character f)
        {
            return f.FriendshipOwner == this.shooter;
        });

        if (ghost != null)
        {
            bulletList.AddRange(ghost.bullets);
        }

        bulletList.AddRange(this.shooter.bullets);

        foreach (GameObject item in bulletList)
        {
            if (item == null) { continue; }

            T bullet = item.GetComponent<T>();
            if (bullet == null) { continue; }
            // Only bombs with the same bullet id compete; the first match in gather order becomes
            // the removal candidate.
            if (bullet.weaponData.burretId != this.weaponData.burretId) { continue; }

            if (firstBullet == null)
            {
                firstBullet = bullet;
            }

            if (bullet != this)
            {
                cntList.Add(bullet.etp);
            }
        }

        // With limit 3 and three other bombs on slots 0, 1 and 2, the first one found is destroyed
        // and this bomb takes its slot.
        if (cntList.Count >= this.PlacementMax)
        {
            this.DeleteBullet(firstBullet);

            return this.Id;
        }

        if (cntList.Count > 0)
        {
            // Otherwise the lowest free slot is taken: with other bombs on 0 and 2, this bomb gets
            // slot 1.
            for (int i = 0; i < this.PlacementMax; i++)
            {
                if (!cntList.Contains(i))
                {
                    this.etp = i;
                    break;
                }
            }
        }
        else
        {
            this.etp = 0;
        }

        return -1;
    }

    protected virtual void DeleteBullet(PumpkinBomb firstBullet)
    {
        // The new bomb inherits the removed bomb's slot.
        this.etp = firstBullet.etp;

        if (firstBullet.shooter != null)
        {
            // Removed from the shooter's list before Destroy so later counts no longer see it.
            firstBullet.shooter.bullets.Remove(firstBullet.gameObject);
        }

        Destroy(firstBullet.gameObject);
    }

    protected override void Update()
    {
        base.Update();
        this.UpdateEnableHit();
    }

    /// <summary> ヒット判定・有効化・無効化 </summary>
    protected virtual void UpdateEnableHit()
    {
        bool enable = true;

        if (this.animator != null)
        {
            if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("born"))
            {
                enable = false;
            }
        }

        // WakeUp runs only when the collider switches from off to on, so a sleeping rigidbody
        // reports contacts again.
        if (enable && !this.collider.enabled)
        {
            this.rigidbody.WakeUp();
        }

        this.collider.enabled = enable;
    }

    /// <summary> 有効な衝突か判定 </summary>
    protected override bool IsValidCollision(Collider collider)
    {
        StageObject stageObject = collider.GetComponent<StageObject>();
        if (stageObject == null)
        {
            return false;
        }

        if (stageObject.gameObject.layer == LayerMask.NameToLayer("StageEvent"))
        {
            return false;
        }

        // 特定状態下・障害物衝突は烏賊しない
        if (Singleton<CoopManager>.IsValid()
        && Singleton<CoopManager>.I.IsCoop
        && this.shooter.IsPuppet)
        {
            // Bombs whose shooter is a puppet in a coop session never collide here.
            return false;
        }

        // ぶつかる条件判定
        // 生成されていない場合スルー
        if (this.animator != null)
        {
            if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("born"))
            {
                return false;
            }
        }

        // The shooter is cast to Character, so this cast only succeeds for character shooters.
        Character shooter = (Character)this.shooter;

        // タイプの名指し
        if (shooter.IsMatchedRerationShip(stageObject, Relationship.Type.Enemy))
        {
            return true;
        }

        // 破壊可能なオブジェクト
        if (stageObject.gameObject.layer == LayerMask.NameToLayer("BreakableStageObject"))
        {
            return true;
        }

        return false;
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // Moving-floor contacts neither rotate nor burst the bomb.
        if (colliHitOther != null && colliHitOther.gameObject.GetComponent<MoveFloor>() != null)
        {
            return;
        }

        if (!this.weaponData.isNotRotateWhenHit)
        {
            // 何かに当たったら回転を正面に向く
            this.transform.rotation = Quaternion.identity;
        }

        base.OnHit(colliHitOther);

        // Only the original side broadcasts the crush to peers.
        if (CoopManager.IsSynchronize && this.shooter.IsOriginal)
        {
            this.CoopOnHit();
        }
    }

    protected void CoopOnHit()
    {
        Coop_Model_PumpkinBomCrush model = new Coop_Model_PumpkinBomCrush();

        model.bodyId = this.Id;
        model.dest_object_id = 1001;
        model.shooterId = Singleton<StageManager>.I.GetStageObjectId(this.shooter);
        model.bulletId = this.weaponData.burretId;

        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>(model);
    }

    protected override void OnHitStage(Collider collider)
    {
        if (collider != null && collider.gameObject.GetComponent<MoveFloor>() != null)
        {
            //移動床
            return;
        }
        base.OnHitStage(collider);
    }

    public virtual void Burst()
    {
        // A manual burst is an OnHit with no collider, which also skips the moving-floor check.
        this.OnHit(null);
    }

    public virtual void ForceDestroy(Vector3 hitPos)
    {
        this.Burst(null);
    }

    /// <summary> 数を書き換える </summary>
    protected virtual bool OverridePlacementMax()
    {
        ActionSkillTable.Data skill;
        if (ActionSkillTable.Datas.TryGetValue(this.SkillId, out skill))
        {
            // Only the skill's first attack id is consulted.
            int attackId = skill.attackIds[0];

            AttackTable.Data attack;
            if (AttackTable.Datas.TryGetValue(attackId, out attack))
            {
                for (int i = 0; i < attack.hitDatas.Count; i++)
                {
                    if (attack.hitDatas[i].effect == 143)
                    {
                        // The first hit entry with effect 143 sets the limit from num2 after
                        // clamping, so 0 becomes 1 and 12 becomes 9.
                        this.eto = Mathf.Clamp(attack.hitDatas[i].num2, 1, 9);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    protected override void OnTriggerEnter(Collider col)
    {
        if (this.IsInvalidStageCollision(col))
        {
            // 消滅対象外
            return;
        }

        // ダメージ
        if (this.IsValidCollision(col))
        {
            // Damage is checked on every side, before the coop check.
            this.OnHit(col);
        }

        // 制動スルー
        if (CoopManager.IsSynchronize && !this.shooter.IsOriginal)
        {
            // In a synchronized session, only the original side removes the bomb.
            return;
        }

        // バーストさせたあと消す
        if (this.IsDeleteCollider(col))
        {
            // The crush is broadcast before removal so peers can mirror it.
            if (CoopManager.IsSynchronize)
            {
                this.CoopOnHit();
            }

            this.RemoveBullet();
        }
    }

    public override bool IsIgnorableFieldBullet()
    {
        // ギミックタグゾーンの対象にならない flag
        return true;
    }
}
