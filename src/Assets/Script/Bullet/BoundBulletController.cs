/*
 * Bullet that bounces in the horizontal plane off stage walls, and optionally off monsters,
 * players and counter-skill attacks, until a bounce limit is reached. Setup reads the current hit
 * row for the exit count, bounce limit and per-hit attack increase, and reads three on/off flags
 * from the next row. OnHitStage, OnTriggerEnter and OnHit call Bound, which raycasts at the
 * collider for a surface normal and mirrors forward. A stage bounce also stores the collider, so
 * FixedUpdate bounces against it once more and then clears it. Reaching the limit, or a hit end,
 * bursts or removes the bullet.
 */
using UnityEngine;

/// <summary>
/// バウンドする弾コントローラ
/// </summary>
public class BoundBulletController : BulletController
{
    /// <summary>
    /// Fallback value passed to RemoveBulletCounter when num0 is not positive.
    /// </summary>
    protected const int DEFAULT_EXIT_COUNT = 3;
    /// <summary>
    /// Fallback bounce limit used when num1 is not positive.
    /// </summary>
    protected const int DEFAULT_BOUND_COUNT_MAX = 5;

    /// <summary>
    /// 弾道方向への長さ
    /// </summary>
    protected float m_RayRange;

    /// <summary>
    /// ステージと当たった後のフラグ
    /// </summary>
    protected bool m_IsAfterHitStage;

    /// <summary>
    /// 現在の床コリジョン
    /// </summary>
    protected Collider m_CurrentStageCollision;

    /// <summary>
    /// 現在のバウンド回数
    /// </summary>
    protected int m_TotalBoundCount;

    /// <summary>
    /// バウンド回数上限
    /// </summary>
    protected int m_BoundCountMax;

    /// <summary>
    /// 当たるたびに上昇するATK倍率
    /// </summary>
    protected float m_HitAtkUpRatio;

    /// <summary>
    /// 敵にバウンドするフラグ
    /// </summary>
    protected bool m_IsBoundEnemy;

    /// <summary>
    /// プレイヤーにバウンドするフラグ
    /// </summary>
    private bool m_IsPlayer;

    /// <summary>
    /// カウンタースキルでバウンドできるフラグ
    /// </summary>
    private bool m_IsBoundAttack;

    /// <summary>
    /// プレイヤーレイヤー
    /// </summary>
    private int playerLayer = LayerMask.NameToLayer("Player");

    /// <summary>
    /// カウンタースキル用のレイヤー
    /// </summary>
    private int playerActionLayer = LayerMask.NameToLayer("PlayerAction");

    #region Unityイベント

    /// <summary>
    /// 起動時処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ResetStageHitInfo();

        m_RayRange = 0f;
        if (stageHitBoxCollider != null)
        {
            // Ray length is the stage hit box depth plus a 1.5 margin; a size.z of 0.5 gives 2.
            // Without a box, the length stays 0.
            m_RayRange = stageHitBoxCollider.size.z + 1.5f;
        }

        m_TotalBoundCount = 0;
        removeTimeOnBurstOne = 0f;
    }
    #endregion


    #region BulletControllerのオーバーライド
    /// <summary>
    /// 弾設定
    /// </summary>
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
        if (attackCollision == null)
        {
            // Without an attack collision, no hit data is read, so the bounce limit and flags keep
            // their previous values (0 and false on a fresh instance).
            return;
        }
        int bulletType = DEFAULT_EXIT_COUNT;
        if (attackCollision.hit.num0 > 0)
        {
            // For example, num0 of 0 or less passes 3 to RemoveBulletCounter.
            bulletType = attackCollision.hit.num0;
        }
        RemoveBulletCounter<BoundBulletController>(bulletType);

        m_BoundCountMax = DEFAULT_BOUND_COUNT_MAX;
        if (attackCollision.hit.num1 > 0)
        {
            m_BoundCountMax = attackCollision.hit.num1;
        }

        m_HitAtkUpRatio = 0f;
        if (attackCollision.hit.num2 > 0)
        {
            // num2 is a percentage: 20 becomes 0.2, the fraction of the hit's base value added to
            // attack on each later hit.
            m_HitAtkUpRatio = (float)attackCollision.hit.num2 * 0.01f;
        }

        // m_IsBoundEnemy is reset here, but m_IsPlayer and m_IsBoundAttack keep their earlier
        // values when there is no next row.
        m_IsBoundEnemy = false;

        //攻撃データ取得
        int orderId = attackCollision.hit.orderId + 1;
        if (AttackTable.Datas[AttackId].hitDatas.Count > orderId)
        {
            AttackTable.HitData nextHitData = AttackTable.Datas[AttackId].hitDatas[orderId];
            // The next row's num0, num1 and num2 are flags that are on only when equal to 1.
            m_IsBoundEnemy = (nextHitData.num0 == 1);
            m_IsPlayer = (nextHitData.num1 == 1);
            m_IsBoundAttack = (nextHitData.num2 == 1);
        }
    }
    #endregion


    #region BoundBulletController独自実装処理
    /// <summary>
    /// ステージと当たった後の情報を初期化する
    /// </summary>
    protected virtual void ResetStageHitInfo()
    {
        m_IsAfterHitStage = false;
        m_CurrentStageCollision = null;
    }

    /// <summary>
    /// FixedUpdateのイベントハンドル
    /// </summary>
    protected override void FixedUpdate()
    {
        // This acts only in the physics step after a stage bounce. If the repeated raycast hits,
        // it counts as another bounce, and clearing afterwards limits this to one follow-up per
        // stage hit.
        if (!m_IsAfterHitStage || m_CurrentStageCollision == null)
        {
            return;
        }
        Bound(m_CurrentStageCollision);

        ResetStageHitInfo();
    }

    /// <summary>
    /// バウンドさせる
    /// </summary>
    protected virtual bool Bound(Collider collider)
    {
        // The probe direction is forward by default. For monsters when m_IsBoundEnemy is set, it
        // points at the monster's position instead.
        Vector3 normalBoundVec = myTransform.forward;
        if (m_IsBoundEnemy && collider.gameObject.layer == LayerMask.NameToLayer("Monster"))
        {
            normalBoundVec = collider.gameObject.transform.position - myTransform.position;
        }
        normalBoundVec.y = 0;

        // The ray starts one unit back along the flattened probe direction, at the height of the
        // collider's bounds center.
        Vector3 origine = (myTransform.position - normalBoundVec.normalized);
        origine.y = collider.bounds.center.y;

        var ray = new Ray(origine, normalBoundVec);
        RaycastHit gross;

        // A miss within m_RayRange returns false and changes neither direction nor count.
        if (collider.Raycast(ray, out gross, m_RayRange))
        {
            Vector3 currentBoundVec = new Vector3(myTransform.forward.x, 0f, myTransform.forward.z).normalized;
            Vector3 normalVec = new Vector3(gross.normal.x, 0f, gross.normal.z).normalized;

            // Mirror reflection r = d − 2(d·n)n on the flattened vectors. For example, forward
            // (1,0,0) against normal (−1,0,0) gives dotTemp 1 and r = (−1,0,0).
            float dotTemp = -1f * Vector3.Dot(currentBoundVec, normalVec);
            Vector3 reflectVec = currentBoundVec + 2f * dotTemp * normalVec;

            myTransform.forward = reflectVec;
            m_TotalBoundCount++;
            attackCollision.BoundNum = m_TotalBoundCount;
            // For example, with a limit of 5 the fifth bounce bursts or removes the bullet; Bound
            // still returns true.
            if (m_TotalBoundCount >= m_BoundCountMax)
            {
                // 爆発を実行
                if (IsBurst())
                {
                    Burst(collider);
                }
                else
                {
                    RemoveBullet(0f);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 指定コリジョンにあたった時のイベントハンドル
    /// </summary>
    protected override void OnTriggerEnter(Collider collider)
    {
        // The order matters: a counter-skill bounce comes first, then a player bounce, and only
        // otherwise the base trigger handling. Bounced contacts skip the base handling.
        if (m_IsBoundAttack && IsBoundAttackCollision(collider))
        {
            Bound(collider);
        }
        else if (m_IsPlayer && collider != null && collider.gameObject.layer == playerLayer)
        {
            Bound(collider);
        }
        else
        {
            base.OnTriggerEnter(collider);
        }
    }

    /// <summary>
    /// 指定コリジョンがバウンド攻撃対象かどうかを判定する
    /// </summary>
    protected bool IsBoundAttackCollision(Collider collider)
    {
        int targetLayer = collider.gameObject.layer;
        if (targetLayer == playerLayer)
        {
            // A Player-layer contact counts only when that player is performing a counter skill.
            return CounterCheckOnPlayerLayer(collider);
        }
        else if (targetLayer == playerActionLayer)
        {
            return CounterCheckOnPlayerActionLayer(collider);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// カウンター判定
    /// playerLayerかどうか
    /// </summary>
    protected bool CounterCheckOnPlayerLayer(Collider collider)
    {
        Player player = collider.gameObject.GetComponent<Player>();
        if (player == null)
        {
            return false;
        }

        // The player must be in an action state whose skill has ActionSkillTable type 1.
        PlayerStateAction playerAction = player.StateContext.CurrentState as PlayerStateAction;
        if (playerAction == null)
        {
            return false;
        }
        if (ActionSkillTable.Datas.ContainsKey(playerAction.SkillId) &&
            ActionSkillTable.Datas[playerAction.SkillId].type == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// カウンター判定
    /// playerActionLayerかどうか
    /// </summary>
    protected bool CounterCheckOnPlayerActionLayer(Collider collider)
    {
        AttackCollision actionCollision = collider.gameObject.GetComponent<AttackCollision>();
        if (actionCollision == null)
        {
            return false;
        }

        // The attack must belong to a Player, and its skillId must have table type 1.
        Player attacker = actionCollision.Attacker as Player;
        if (attacker == null)
        {
            return false;
        }
        if (ActionSkillTable.Datas.ContainsKey(actionCollision.skillId) &&
            ActionSkillTable.Datas[actionCollision.skillId].type == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ステージとの当たり判定時のイベントハンドル
    /// </summary>
    protected override void OnHitStage(Collider collider)
    {
        if (IsValidCollision(collider))
        {
            // Clearing before the bounce keeps only the latest successful stage bounce for
            // FixedUpdate.
            ResetStageHitInfo();
            bool isBound = Bound(collider);

            // Valid colliders that are not stage colliders can bounce but are not stored for the
            // follow-up.
            if (isBound && IsStageCollision(collider))
            {
                m_IsAfterHitStage = true;
                m_CurrentStageCollision = collider;
            }
        }
    }

    /// <summary>
    /// 命中時のイベントハンドル
    /// </summary>
    protected override void OnHit(Collider colliHitOther)
    {
        if (m_IsBoundEnemy && colliHitOther != null && colliHitOther.gameObject.layer == LayerMask.NameToLayer("Monster"))
        {
            Bound(colliHitOther);
        }

        // hitCount is checked before it is incremented, so attack grows from the second hit on.
        // For example, a hit value of 100 with ratio 0.2 adds 20 at each later hit, cumulatively.
        if (m_HitAtkUpRatio > 0f && hitCount > 0)
        {
            attackCollision.attack.AttackValue += Util.Ftoi(attackCollision.hit.value * m_HitAtkUpRatio);
        }

        // Incremented before IsHitEnd, so the check includes this hit.
        hitCount++;
        if (IsHitEnd())
        {
            // 爆発を実行
            if (IsBurst())
            {
                Burst(colliHitOther);
            }
            else
            {
                RemoveBullet(0f);
            }
        }
    }

    /// <summary>
    /// 爆破処理
    /// </summary>
    protected override void OnBurst()
    {
        // IsInvokedOnBurst makes this run only once; later calls return immediately.
        if (IsInvokedOnBurst)
        {
            return;
        }
        IsInvokedOnBurst = true;

        if (IsBurst())
        {
            if (!isBursted)
            {
                Burst(null);
            }
        }
        else
        {
            // Without a burst, the GameObject is destroyed directly instead of going through
            // RemoveBullet.
            Destroy(gameObject);
        }
    }
    #endregion
}
