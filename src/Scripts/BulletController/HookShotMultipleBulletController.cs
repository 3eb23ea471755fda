/*
 * A hook-shot bullet that travels out and then drags the characters it holds toward the shooter on
 * the ground plane. SetupBulletController stores the hit data and attack value and reads tuning
 * from the next hit entry of the same attack; Setup then builds the AttackCollision from those
 * stored values. While m_IsGoAhead is true the bullet advances, and touching the Stage or
 * StageObject layer calls StartReturn, which clears the flag, removes the collision and may reset
 * the player's action animation. After that, Update pulls the enemies added through
 * AddAttractEnemy, and IsAttracting switches the speed factor. OnDestroy clears the list and
 * destroys the target effects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フックショットの多重化用バレットコントローラ.
/// </summary>
public class HookShotMultipleBulletController : HookShotBulletControllerBase
{
    /// <summary>
    /// Set by SetupBulletController and passed to the attack collision in Setup, so that call must
    /// come first; otherwise Setup passes 0 and null.
    /// </summary>
    int m_NowAttackValue = 0;               //弾発射時の攻撃力.
    AttackTable.HitData m_HitData = null;   //弾のヒットデータ.

    /// <summary>
    /// Filled only by AddAttractEnemy, which rejects duplicates and respects
    /// m_AttractEnemyCountMax; dead or destroyed entries are dropped in UpdateAttractedEnemy.
    /// </summary>
    List<Character> m_AttractedEnemies = new List<Character>();    //誘引対象の敵リスト.

    /// <summary>
    /// Replaced in Start by the measured hook-to-weapon distance and used as the end threshold in
    /// IsEndLength.
    /// </summary>
    float m_StartLength = 1.0f;     //開始時の弾とプレイヤー間の距離.

    /// <summary>
    /// These defaults are replaced in SetupBulletController when the next hit entry holds a
    /// positive value in hundredths, e.g. num0 150 gives 1.5.
    /// </summary>
    float m_DefaultSpeed = 3.0f;        //フック時の弾の飛んでくる速度.
    float m_AttractSpeed = 1.2f;        //敵誘引時の弾の飛んでくる速度.
    /// <summary>
    /// int.MaxValue leaves the number of held enemies unlimited unless statVal1 is positive.
    /// </summary>
    int m_AttractEnemyCountMax = int.MaxValue;    //誘引対象の敵の最大数.

    /// <summary>
    /// One effect per attracted enemy, created only when burstEffectId is not -1, and destroyed in
    /// OnDestroy.
    /// </summary>
    List<EffectController> m_TargetEffects = new List<EffectController>();

    //==================================================
    //プロパティ.
    //==================================================
    protected override bool IsAttracting
    {
        get
        {
            // True only after the bullet stops advancing and at least one enemy is held; it
            // selects m_AttractSpeed and makes OnHit ignore collisions.
            return (m_AttractedEnemies != null) &&
                   (m_AttractedEnemies.Count > 0) &&
                   !m_IsGoAhead;
        }
    }

    //==================================================
    //オーバーライド.
    //==================================================
    protected override void Start()
    {
        // The distance measured below becomes the threshold for IsEndLength, so the hook ends once
        // it is back about as close as it started.
        base.Start();

        //破裂アクションは必ず入る.
        isBurstedMove = true;

        //距離は取っておく.
        m_StartLength = Vector3.Distance(
            m_Hook.transform.position,
            m_WepTrans.position);
    }

    /// <summary>
    /// 武器データとプレイヤー情報をセットアップする.
    /// </summary>
    /// <param name="weaponData">武器データ.</param>
    public override void Setup(
        GlobalDataManager.ProjectileWeapon weaponData,
        Transform startTransform)
    {
        base.Setup(weaponData, startTransform);

        //当たり判定.
        AttackCollision atkCol = gameObject.AddComponent<AttackCollision>();
        // Kept in the field so StartReturn can destroy this collision when the hook starts coming
        // back.
        this.attackCollision = atkCol;
        //弾に与えるダメージ.
        SetupShootAttackCollision(
            shooter,
            weaponData.lifeTime,
            m_HitData,
            m_NowAttackValue,
            m_ShootPlayer.Hit);
    }

    protected override void Update()
    {
        base.Update();

        // Enemies are pulled only after the hook has stopped advancing.
        if (!m_IsGoAhead)
        {
            //誘引する敵の移動処理.
            UpdateAttractedEnemy();
        }
    }

    /// <summary>
    /// 長さによる終了判定.
    /// </summary>
    /// <returns>終了したらtrue.</returns>
    protected override bool IsEndLength()
    {
        // The dot product with the player's forward keeps only the distance straight ahead: a hook
        // 3 units ahead and 4 to the side gives 3, which with a threshold of 1.0 does not end; a
        // hook behind the player gives a negative value and ends.
        Vector3 targetLen = m_Hook.transform.position - m_ShootPlayer.myTransform.position;
        //弾による発射位置から算出.
        float distance = Vector3.Dot(
            m_ShootPlayer.myTransform.forward,
            targetLen);

        if (distance < m_StartLength)
        {
            //終了.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hook状態時の移動速度係数を返す.
    /// </summary>
    /// <returns>速度係数.</returns>
    protected override float GetSpeedFact(float distance)
    {
        // The distance argument is not used; the factor depends only on whether enemies are being
        // pulled.
        return IsAttracting ? m_AttractSpeed : m_DefaultSpeed;
    }

    /// <summary>
    /// ヒット時の処理.
    /// </summary>
    /// <param name="colliHitOther">コライダー.</param>
    protected override void OnHit(Collider colliHitOther)
    {
        // While enemies are being pulled, collisions are ignored so nothing restarts the return.
        if (IsAttracting)
        {
            //無効.
            return;
        }

        // Only the two stage layers start the return; colliders on other layers do nothing here.
        int layer = colliHitOther.gameObject.layer;

        //ギミック、障害物は終了.
        if ((layer == LayerMask.NameToLayer("Stage")) ||
            (layer == LayerMask.NameToLayer("StageObject")))
        {
            //戻り開始.
            StartReturn();
            return;
        }

    }

    /// <summary>
    /// 発射元が有効状態か.
    /// </summary>
    /// <returns>有効ならtrue</returns>
    protected override bool IsShooterValid()
    {
        // The shooter counts as invalid if it is returning, dead, or no longer acting.
        if ((m_ShootPlayer.IsReturning) ||
            m_ShootPlayer.IsDead() ||
            !m_ShootPlayer.IsActingAction())
        {
            return false;
        }

        //使用中のスキルが変わっていたら処理を終了する.
        if (m_ShootPlayer.GetCurrentSkillId() != SkillId)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 弾をセットアップする.
    /// </summary>
    public override void SetupBulletController(
        StageObject shooter,
        float speed,
        int nowAttackValue,
        AttackTable.HitData hitData,
        float distanceDamageRate = 0.0f,
        float choiceRadius = 10.0f)
    {
        //BulletController.SetupBulletControllerと同じ内容.
        base.SetupBulletController(
            shooter,
            speed,
            nowAttackValue,
            hitData,
            distanceDamageRate,
            choiceRadius);

        // Stored for Setup, which builds the AttackCollision after this call.
        this.m_HitData = hitData;
        this.m_NowAttackValue = nowAttackValue;
        
        //次のアタックEffecterを見つける.
        if (AttackTable.Datas[hitData.attackId].hitDatas.Count > (hitData.orderId + 1))
        {
            // The entry after this hit in the same attack supplies tuning: num0 and num1 set the
            // hook and attract speeds, num2 the rope length limit, all in hundredths, and statVal1
            // the enemy cap. Values of 0 or less keep the defaults. For example, num2 800 gives a
            // rope length limit of 8.0.
            AttackTable.HitData nextHitData = AttackTable.Datas[hitData.attackId].hitDatas[hitData.orderId + 1];

            if (nextHitData.num0 > 0)
            {
                m_DefaultSpeed = nextHitData.num0 * 0.01f;
            }
            if (nextHitData.num1 > 0)
            {
                m_AttractSpeed = nextHitData.num1 * 0.01f;
            }
            if (nextHitData.num2 > 0)
            {
                m_RopeLengthLimit = nextHitData.num2 * 0.01f;
            }
            if (nextHitData.statVal1 > 0)
            {
                m_AttractEnemyCountMax = nextHitData.statVal1;
            }
        }
    }

    /// <summary>
    /// 誘導する敵を追加する.
    /// </summary>
    /// <param name="enemy">エネミー</param>
    public void AddAttractEnemy(Character enemy)
    {
        // An enemy is added only if it is new, valid, attractable and under the cap; with statVal1
        // 3, a fourth distinct enemy is not added.
        if (!m_AttractedEnemies.Contains(enemy) &&
            IsValidEnemy(enemy) &&
             enemy.IsAttractEnabled &&
             (m_AttractedEnemies.Count < m_AttractEnemyCountMax)) {
            m_AttractedEnemies.Add(enemy);

            if (weaponData.burstEffectId != -1)
            {
                EffectController effect = Singleton<EffectManager>.I.Create(weaponData.burstEffectId, enemy.myTransform);
                // The effect is parented to the enemy, so it follows the enemy while it is
                // dragged.
                effect.Parent = enemy.myTransform;
                m_TargetEffects.Add(effect);
            }
        }
    }

    /// <summary>
    /// エネミーが誘導可能か.
    /// </summary>
    /// <returns>true..可能.</returns>
    /// <param name="enemy">エネミー.</param>
    protected override bool IsEnableAttractEnemy(Character enemy)
    {
        if (!IsValidEnemy(enemy))
        {
            return false;
        }

        if (!enemy.IsAttractEnabled)
        {
            return false;
        }

        // Players are pulled only when they accept being pushed.
        if ((enemy is Player) && !enemy.IsEnablePush())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 移動する敵の状態を更新する.
    /// </summary>
    protected override void UpdateAttractedEnemy()
    {
        // The index advances only when an entry is kept, so RemoveAt does not skip the enemy that
        // moves into slot i.
        for (int i = 0; i < m_AttractedEnemies.Count;)
        {
            Character enemy = m_AttractedEnemies[i];

            if ((enemy == null) || enemy.IsDead())
            {
                m_AttractedEnemies.RemoveAt(i);
                continue;
            }

            // Enemies that fail IsEnableAttractEnemy stay in the list and can be pulled on a later
            // frame.
            i++;
            if (!IsEnableAttractEnemy(enemy))
            {
                continue;
            }

            // The direction is flattened so enemies are dragged horizontally. With Speed 10 and
            // m_SpeedFact 1.2, an enemy moves at 12 units per second toward the shooter, and
            // SimpleMove adds gravity itself.
            Vector3 direction = shooter.myTransform.position - enemy.myTransform.position;
            direction.y = 0;

            Vector3 velocity = direction.normalized * Speed * m_SpeedFact;

            //エネミーを強制的に移動させる.
            enemy.characterController.SimpleMove(velocity);
        }
    }

    /// <summary>
    /// フックが終わるかどうか.
    /// </summary>
    /// <returns>終了したらtrue.</returns>
    public override bool IsHitEnd()
    {
        //基本は常に引き延ばす.
        return false;
    }

    protected override System.Collections.IEnumerator BurstMulti()
    {
        yield return StartCoroutine(BurstMultiImpl());
    }


    /// <summary>
    /// 戻りを開始する.
    /// </summary>
    protected override void StartReturn()
    {
        // This guard makes the return sequence run at most once.
        if (!m_IsGoAhead)
        {
            //進行中でなければ無効.
            return;
        }

        //進行中止.
        m_IsGoAhead = false;

        // If nothing was hit on the way out, OnHitImpl(null) runs once so that a missed shot still
        // goes through the hit path.
        if (this.hitCount == 0)
        {
            OnHitImpl(null);
        }

        //ヒット判定コリジョンを削除.
        if (attackCollision != null)
        {
            Destroy(attackCollision);
        }

        //自機をリセット.
        PlayerStateAction action = m_ShootPlayer.StateContext.CurrentState as PlayerStateAction;
        if (action != null)
        {
            int currentSkillId = action.nowPlayingActionId;
            // The action animation reset is started only when the playing action id is 0.
            if(currentSkillId == 0)
            {
                StartCoroutine(m_ShootPlayer.SkipCurrentActionAnimationReset(action, currentSkillId));
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The list and effects are released here because the bullet no longer drives the enemies.
        m_AttractedEnemies.Clear();

        for (int i = 0; i < m_TargetEffects.Count; i++)
        {
            EffectController effect = m_TargetEffects[i];
            Destroy(effect);
        }
    }
}
