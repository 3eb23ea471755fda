/*
 * Drives a hook shot that, on contact, turns back, pulls an enemy toward the shooter, or carries
 * the shooter to what it hit. OnHit sorts each contact in a fixed order: stage layer, hook target
 * component, stage object layer, then characters. Depending on the case it sets m_IsGoAhead false
 * so the base class reels the hook in, records m_AttractedEnemy, or calls WarpToTarget. While an
 * enemy is held, Update drags it each frame and new hits are ignored, and while m_IsWarp is set
 * the hook stops following the shooter. OnDestroy ends two specific shooter actions and frees the
 * hit effect made when a hook target is struck.
 */
using UnityEngine;
using System;

/// <summary>
/// フックショットの弾エフェクトのコントローラークラス
/// </summary>
public class FookShotBulletController : HookShotBulletControllerBase
{
    #region Define

    #endregion

    #region Variable

    /// <summary>
    /// 引き寄せる敵
    /// </summary>
    private Character m_AttractedEnemy;

    /// <summary>
    /// ヒットエフェクト
    /// </summary>
    private EffectController m_HitEffect;

    /// <summary>
    /// 射出したPlayerの場所
    /// </summary>
    private Vector3 m_PreShooterPos;

    /// <summary>
    /// ワープ中
    /// </summary>
    private bool m_IsWarp = false;

    #endregion

    #region Property

    /// <summary>
    /// 引き寄せ処理中か
    /// </summary>
    protected override bool IsAttracting
    {
        // Once SetAttractEnemy sets the enemy, the pull lasts until this object is destroyed,
        // because nothing in this class clears m_AttractedEnemy.
        get { return m_AttractedEnemy != null; }
    }

    #endregion

    #region Mono

    /// <summary>
    /// プレイヤーが回避しても戻っていく処理
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // Called every frame after the base movement, and it returns at once unless the held enemy
        // still passes IsEnableAttractEnemy.
        UpdateAttractedEnemy();
    }

    /// <summary>
    /// Playerの座標に弾の座標を同期
    /// </summary>
    protected override void SyncPosition()
    {
        // During a warp the shooter travels to the target, so moving the hook by the shooter's
        // movement would drag it off the target.
        if (m_IsWarp)
        {
            return;
        }
        base.SyncPosition();
    }

    /// <summary>
    /// 当たり判定後処理
    /// </summary>
    /// <param name="colliHitOther"></param>
    protected override void OnHit(Collider colliHitOther)
    {
        // Only one enemy can be held, so any later contact is ignored while one is being pulled.
        if (IsAttracting)
        {
            return;
        }

        //Stage
        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Stage"))
        {
            // Hitting the stage turns the hook back, because the base class's Direction becomes
            // -1.
            m_IsGoAhead = false;
            return;
        }

        //FookShotTargetオブジェクト
        var fookShotTarget = colliHitOther.GetComponent<FookShotTarget>();
        // This is checked before the StageObject layer test, so a hook target on that layer still
        // triggers a warp instead of a bounce.
        if (fookShotTarget != null)
        {
            WarpToTarget(fookShotTarget);
            CreateHitEffect();
            return;
        }

        //StageObject
        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("StageObject"))
        {
            // Other stage objects bounce the hook back in the same way as the stage.
            m_IsGoAhead = false;
            return;
        }

        //キャラクター
        var character = colliHitOther.GetComponent<Character>();
        // A character is tried first as the special monster type, then as something to pull, then
        // as something to warp to; one that fits none leaves the hook flying on.
        if (character != null)
        {
            //魔王
            if (IsValidAshuraman(character))
            {
                //ヒットエフェクト
                character.OnHitFookShot();
                // This monster type is never pulled or warped to; the hook only makes it react and
                // then returns.
                m_IsGoAhead = false;
            }
            //ターゲット
            else if (IsEnableAttractEnemy(character))
            {
                // Pulling needs IsAttractEnabled and warping needs it to be false, so a character
                // can match at most one of these two branches.
                SetAttractEnemy(character);
                character.OnHitFookShot();

            }
            //ワープ
            else if (IsEnableWarpToEnemy(character))
            {
                WarpToTarget(character);
                character.OnHitFookShot();
            }
            return;
        }
    }

    /// <summary>
    /// ヒットエフェクト生成
    /// </summary>
    private void CreateHitEffect()
    {
        //サウンド再生
        Singleton<SoundManager>.I.PlaySE(SoundManager.SE.FookShotHit.ToString());

        //エフェクト生成
        m_HitEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.FookShotHit, myTransform);
    }

    #endregion

    #region Bullet Function

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="weaponData"></param>
    /// <param name="startTransform"></param>
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        // Both flags below are set only when the base setup produced an attack collision.
        base.Setup(weaponData, startTransform);

        if (attackCollision != null)
        {
            attackCollision.isForcedCutSpAdd = true;
            attackCollision.attack.IsIgnoreDamage = true;
        }
    }

   /// <summary>
    /// 引き寄せターゲットへワープ
    /// </summary>
    /// <param name="target"></param>
    private void WarpToTarget(StageObject target)
    {
        //Playerを取得
        var player = Shooter as Character;
        if (player == null)
        {
            // RemoveBullet(0f) removes the hook at once when the shooter is not a Character,
            // because there is nobody to move.
            RemoveBullet(0f);
            return;
        }

        //プレイヤーが死亡中
        if (player.IsDead())
        {
            RemoveBullet(0f);
            return;
        }

        //引き寄せターゲットへワープ
        gameObject.collider.enabled = false;
        // The hook is frozen in place with its collider off, so no further OnHit runs during the
        // warp.
        Speed = 0f;
        rigidbody.velocity = Vector3.zero;
        m_IsWarp = true;

        // The singleton's existence is checked first, so solo play works without a coop manager.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        // In two-player coop, the originating side also moves the first living standalone friend;
        // the break keeps this to one friend.
        if (isCoop && Singleton<CoopManager>.I.IsCoop2p && player.IsOriginal)
        {
            // パートナーはStandaloneで操作
            var friends = Singleton<CharacterManager>.I.GetActiveFriends();
            foreach (var friend in friends)
            {
                if (friend != player && friend.IsStandalone && friend.IsAlive())
                {
                    // The friend is snapped to the shooter's position and facing before its move
                    // state starts, so both travel from the same point.
                    friend.myTransform.position = player.myTransform.position;
                    friend.myTransform.rotation = friend.TargetRotate = player.myTransform.rotation;
                    var f_State = new CharacterStateFookShotMove(friend, target, null);
                    friend.StateContext.SetState(f_State, true);
                    break;
                }
            }
        }
        else if (isCoop && player.IsPuppet)
        { 
            // パートナープリビューは即座に表示しない
            return;
        }

        // A coop puppet has already returned before this point with the hook frozen, so only a
        // non-puppet shooter gets the move state here.
        var state = new CharacterStateFookShotMove(player, target, null);
        player.StateContext.SetState(state, true);

        // Every living helper is likewise snapped to the shooter and sent to the same target, and
        // null entries are skipped.
        foreach(Character helper in Singleton<CharacterManager>.I.helpers)
        {
            if (helper != null && helper.IsAlive())
            {
                helper.myTransform.position = player.myTransform.position;
                helper.myTransform.rotation = helper.TargetRotate = player.myTransform.rotation;
                var h_State = new CharacterStateFookShotMove(helper, target, null);
                helper.StateContext.SetState(h_State, true);
            }
        }
    }

    /// <summary>
    /// 引き寄せの対象にする
    /// </summary>
    /// <param name="enemy"></param>
    private void SetAttractEnemy(Character enemy)
    {
        // Stopping forward travel makes the hook return. Because IsAttracting is now true,
        // GetSpeedFact lowers the return speed factor to 1.2.
        m_AttractedEnemy = enemy;
        m_IsGoAhead = false;

        //引き寄せ中は別の操作を受け付けないようにする
        gameObject.collider.enabled = false;
    }

    /// <summary>
    /// 敵の場所へワープできるか
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    private bool IsEnableWarpToEnemy(Character enemy)
    {
        if (!IsValidEnemy(enemy))
        {
            return false;
        }

        // 引き寄せ属性がついているか
        if (enemy.IsAttractEnabled)
        {
            // This is the opposite test from IsEnableAttractEnemy, so characters that can be
            // pulled are never warped to.
            return false;
        }

        //モンスター以外はワープさせない
        var monster = enemy as Monster;
        if (monster == null)
        {
            return false;
        }

        //射撃者がプレイヤーでない場合、ワープしない
        var player = Shooter as Character;
        // Without a Character shooter there is nobody to move, so the warp is refused here rather
        // than inside WarpToTarget.
        if (player == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 魔王のティアラ属性か
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    private bool IsValidAshuraman(Character enemy)
    {
        if (!IsValidEnemy(enemy))
        {
            return false;
        }

        // Only Monster_2007 instances pass, and every other valid enemy falls through to the pull
        // and warp checks.
        var monster = enemy as Monster_2007;
        if (monster == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 引き寄せ処理
    /// </summary>
    protected override void UpdateAttractedEnemy()
    {
        // The checks are re-run every frame, so the pull stops as soon as the held enemy fails any
        // of them.
        if (!IsEnableAttractEnemy(m_AttractedEnemy))
        {
            return;
        }

        Vector3 dir = shooter.myTransform.position - m_AttractedEnemy.myTransform.position;
        dir.y = 0f;

        // The direction is flattened, so the pull is horizontal only. For example, Speed 10 with
        // the return factor 1.2 moves the enemy at 12 units per second toward the shooter.
        // SimpleMove ignores the y component and applies gravity itself.
        Vector3 prefectVelocity = dir.normalized * Speed * m_SpeedFact;

        m_AttractedEnemy.characterController.SimpleMove(prefectVelocity);
    }

    #endregion

    #region Mono

    /// <summary>
    /// 破棄
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // ロープを弾く操作も解除して操作可能状態にする
        var player = Shooter as Character;
        // Resetting the shooter's state needs a Character shooter.
        if (player == null)
        {
            return;
        }

        // The shooter is touched only if it is in a PlayerStateAction and is not rolling, dead or
        // in predation.
        if (!player.IsRolling() 
            && !player.IsDead() 
            && !player.IsPredation()
            && player.StateContext.CurrentState != null 
            && player.StateContext.CurrentState is PlayerStateAction)
        {
            var Action = player.StateContext.CurrentState as PlayerStateAction;
            // Skill ids 18 and 19 are the only actions ended here; any other action keeps running.
            if (Action.SkillId == 18 
                || Action.SkillId == 19)
            {
                player.Idle();
            }
        }

        if(m_HitEffect != null)
        {
            // The hit effect exists only if a hook target was struck, so this step is skipped for
            // every other outcome.
            Singleton<EffectManager>.I.Destroy(m_HitEffect, true);
        }
    }

    #endregion
}
