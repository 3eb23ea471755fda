/*
 * Drives a boomerang-style chasing bullet that strikes each enemy once per sweep and starts a new
 * sweep only when it is back within limitedRange of the shooter. Start reads the hit row after the
 * current one to override turn rate, scale, speed and the required hit count, then applies scale
 * and speed. SetLevel picks the level model and caches its clip names: index 1 is the throw clip
 * and index 0 the normal loop. Shoot starts the throw clip and raises a flag that IsStop returns,
 * and UpdateMove clears the flag when the clip ends. OnHit records monsters in attackTargets so
 * that ChoiceTarget skips them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ブーメランバレット用のチェイスバレットコントローラ
/// </summary>
public class BoomerangChainChaseBulletController : LimitedChainChaseBulletController
{
    /// <summary>
    /// Hit count at which IsLevelup turns true; zero or less disables level-up. A positive statVal1
    /// in SetHitData replaces it.
    /// </summary>
    [SerializeField]
    private int needHitNum = 0;

    /// <summary>
    /// Base move speed, also returned as the targeting speed, so chasing a target does not change
    /// speed.
    /// </summary>
    [SerializeField]
    private float defaultSpeed = 4f;

    /// <summary>
    /// Start replaces the serialized value with shooterChaseAngleSpeed, and GetDefaultRotateSpeed
    /// returns it.
    /// </summary>
    [SerializeField]
    private float defaultRotateSpeed = 1.5f;

    /// <summary>
    /// Turn rate used while the target is farther than 1 unit away; data num0 of 150 becomes 1.5.
    /// </summary>
    [SerializeField]
    private float targetingRotateSpeed = 5f;

    /// <summary>
    /// Uniform scale applied in Start and applied again each time the normal animation starts.
    /// </summary>
    [SerializeField]
    private float settingScale = 1f;

    /// <summary>
    /// Optional EF_Hit child, hidden in Start and shown for one second after each monster hit.
    /// </summary>
    private GameObject hitEffectObject = null;
    private Animation modelAnimation = null;

    /// <summary>
    /// Monsters already struck in the current sweep. OnHit checks before adding, so each one
    /// appears at most once, and ChoiceTarget clears the list when the bullet is back near the
    /// shooter.
    /// </summary>
    private List<StageObject> attackTargets = new List<StageObject>(); // 攻撃対象
    /// <summary>
    /// Clip names of the current level model in enumeration order; the play helpers need at least
    /// two entries.
    /// </summary>
    private List<string> animationNames = new List<string>();

    /// <summary>
    /// Set only when the throw clip actually starts, and cleared in UpdateMove once it has stopped.
    /// </summary>
    private bool isPlayingShootBulletAnimation = false;

    protected override void Start()
    {
        base.Start();

        //攻撃データ取得
        AttackTable.HitData oldNextHitData = attackCollision.hit;
        // The next row of the same attack holds this bullet's tuning. For example, orderId 0 reads
        // row 1. If the current row is the last one, the serialized defaults are kept.
        int orderId = oldNextHitData.orderId + 1;
        if (orderId < AttackTable.Datas[oldNextHitData.attackId].hitDatas.Count)
        {
            //次の設定番号が存在すれば、設定する
            AttackTable.HitData nextHitData = AttackTable.Datas[oldNextHitData.attackId].hitDatas[orderId];

            //設定データセット
            SetHitData(nextHitData);
        }
        

        //現在のローカル回転速度を取得しておく
        defaultRotateSpeed = shooterChaseAngleSpeed;

        //サイズを設定
        myTransform.localScale = new Vector3(settingScale, settingScale, settingScale);
        //速度の設定
        Speed = GetDefaultSpeed();

        // Without an EF_Hit child, hitEffectObject stays null and OnHit never starts the effect
        // coroutine.
        Transform hittTransform = myTransform.FindChild("EF_Hit");
        if(hittTransform != null)
        {
            //ヒット時のエフェクトの取得と非表示設定
            hitEffectObject = hittTransform.gameObject;
            hitEffectObject.SetActive(false);
        }
    }

    /// <summary>
    /// バレット数を減らさないようにする
    /// </summary>
    protected override void RemoveBulletCount()
    {
        // The empty override skips whatever count removal the base class performs for this bullet.
        return;
    }

    /// <summary>
    /// データを設定
    /// </summary>
    public virtual void SetHitData(AttackTable.HitData data)
    {
        //追尾時の回転速度
        if (0 < data.num0) targetingRotateSpeed = ((float)data.num0) / 100f;
        //モデルのサイズ
        if (0 < data.num1) settingScale = ((float)data.num1) / 100f;
        //移動速度
        if (0 < data.num2) defaultSpeed = ((float)data.num2) / 100f;

        //必要な弾の命中数
        if (0 < data.statVal1) this.needHitNum = data.statVal1;
    }

    /// <summary>
    /// 弾のレベル設定
    /// </summary>
    public override void SetLevel(int lv)
    {
        // Resetting first means that a missing child at any later step leaves no animation, so all
        // three play helpers return false.
        modelAnimation = null;
        animationNames.Clear();

        //適切なモデルを探す
        Transform model = myTransform.FindChild("level_change");
        if (model == null) return;
        // The level is zero-based but the child names are one-based: lv 0 looks up level1.
        Transform currentLevelModel = model.FindChild("level" + (lv + 1).ToString());
        if (currentLevelModel == null) return;
        Transform currentModelAnimation = currentLevelModel.FindChild("model_anim");
        if (currentModelAnimation == null) return;
        modelAnimation = currentModelAnimation.animation;
        if(modelAnimation != null)
        {
            // Enumerating the Animation yields one AnimationState per clip, and that order fixes
            // the indices the play helpers use.
            foreach (AnimationState animelate in modelAnimation.animation)
            {
                animationNames.Add(animelate.name);
            }
        }
    }

    /// <summary>
    /// 移動の更新
    /// </summary>
    protected override void UpdateMove()
    {
        // After the base movement, the code checks whether the throw clip flagged in Shoot has
        // finished.
        base.UpdateMove();

        //投げる時のアニメーション再生中で、再生が終了していたら通常アニメーションを開始する
        if (isPlayingShootBulletAnimation && !IsPlayingShootBulletAnimation())
        {
            // The flag clears even if PlayNormalAnimation returns false, so IsStop cannot stay
            // true after the clip ends.
            PlayNormalAnimation();
            isPlayingShootBulletAnimation = false;
        }
    }

    /// <summary>
    /// プレイヤーに戻ってくる
    /// </summary>
    protected override bool IsReturnPlayer() { return false; }

    /// <summary>
    /// 弾が発射者側にあるか
    /// </summary>
    private bool IsPlayerSide()
    {
        // Only horizontal distance counts because y is zeroed. For example, with limitedRange 3
        // and an offset of (2,5,2), sqrMagnitude is 8, which is at most 9, so the result is true.
        Vector3 horizonDistance = shooter.myTransform.position - myTransform.position;
        horizonDistance.y = 0;
        //発射者から判定範囲内
        if (horizonDistance.sqrMagnitude <= limitedRange * limitedRange)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ターゲットを選択
    /// </summary>
    protected override StageObject ChoiceTarget()
    {
        // Candidates are taken in the order ChoiceTargets returns them. A null or empty result
        // gives no target.
        List<StageObject> targets = ChoiceTargets();
        if (targets == null) return null;
        if (targets.Count <= 0) return null;

        //まだ攻撃していないものから対象を選択
        foreach (StageObject target in targets)
        {
            // List.Find compares by reference and returns null when the target has not been hit in
            // this sweep.
            if (null == attackTargets.Find(obj => obj == target))
            {
                return target;
            }
        }

        //全部攻撃していた場合はプレイヤー側に戻ってきているか
        //戻ってきているならリセット
        if (IsPlayerSide())
        {
            // Every candidate has already been hit, so a new sweep begins only once the bullet is
            // back near the shooter; otherwise null is returned.
            attackTargets.Clear();
            // The list has just been cleared, so the first candidate is free again.
            return targets[0];
        }

        return null;
    }

    /// <summary>
    /// 衝突させる(ダメージを与える処理などはAttackCollisionが設定している)
    /// </summary>
    protected override void OnHit(Collider colliHitOther)
    {
        // The base runs before the null check, so it also receives null or destroyed colliders.
        base.OnHit(colliHitOther);
        if (colliHitOther == null || colliHitOther.gameObject == null) return;

        // Only Monster-layer contacts update attackTargets, clear the current target and show the
        // hit effect.
        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Monster"))
        {
            StageObject target = colliHitOther.gameObject.GetComponent<StageObject>();
            if (target != null)
            {
                if (null == attackTargets.Find(obj => obj == target))
                {
                    attackTargets.Add(target);
                }
            }
            //ターゲットの削除
            ClearTarget();

            //相手に当たったときのみ
            if(hitEffectObject != null)
            {
                // The coroutine is started by its method name, so this string must match
                // HitEffectCoroutine.
                StartCoroutine("HitEffectCoroutine");
            }
        }
    }

    /// <summary>
    /// ヒットコールチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator HitEffectCoroutine()
    {
        if (hitEffectObject == null) yield break;

        hitEffectObject.SetActive(true);
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(1f);
        hitEffectObject.SetActive(false);
    }

    /// <summary>
    /// 基準となる速度を取得する
    /// </summary>
    protected override float GetDefaultSpeed() { return defaultSpeed; }

    /// <summary>
    /// 基準となる回転速度を取得する
    /// </summary>
    protected override float GetDefaultRotateSpeed() { return defaultRotateSpeed; }

    /// <summary>
    /// 対象に合わせた場合の速度を取得する
    /// </summary>
    protected override float GetTargetingSpeed(float distance) { return defaultSpeed; }

    /// <summary>
    /// 対象に合わせた場合の回転速度
    /// </summary>
    protected override float GetTargetingRotateSpeed(float distance)
    {
        //距離が一定以下なら回転速度は0にする(基準回転速度を使用)
        if(1f < distance)
        {
            return targetingRotateSpeed;
        }
        // For example, a distance of 0.8 returns 0 and a distance of 2 returns
        // targetingRotateSpeed.
        return 0f;
    }

    /// <summary>
    /// 最後の着弾したかどうか
    /// </summary>
    public override bool IsHitEnd() { return false; }

    /// <summary>
    /// レベルアップのための
    /// </summary>
    public override bool IsLevelup()
    {
        //指定なしの場合はレベルアップしない
        if (needHitNum <= 0)
        {
            // For example, with needHitNum 5 the result is false at hitCount 4 and true from 5 on.
            return false;
        }

        //ヒット数によるレベルアップ
        return (needHitNum <= hitCount);
    }

    /// <summary>
    /// レベルアップ用の情報を加算処理
    /// </summary>
    public override void AddLevelupParameter(StageObject other, DamageData damage)
    {
        // Each reported damage adds exactly one hit, whatever the damage amount.
        hitCount++;
    }

    /// <summary>
    /// レベルアップ用の情報を取得する
    /// 通信などに使用する用
    /// </summary>
    /// <returns></returns>
    public override int GetLevelupParameter()
    {
        return hitCount;
    }

    /// <summary>
    /// レベルアップ用の情報を設定する
    /// 通信などに使用する用
    /// </summary>
    public override void SetLevelupParameter(int n)
    {
        // The value is overwritten, not added, so a received count replaces the local one.
        hitCount = n;
    }

    /// <summary>
    /// 通常のアニメーションを再生するようにする
    /// </summary>
    private bool PlayNormalAnimation()
    {
        if (modelAnimation == null) return false;
        // Returns false when there are fewer than two clips, even though only index 0 is played.
        if (animationNames.Count < 2) return false;

        modelAnimation.Play(animationNames[0]);

        //わざわざサイズを戻してあげる
        myTransform.localScale = new Vector3(settingScale, settingScale, settingScale);
        return true;
    }

    /// <summary>
    /// 弾を投げる時のアニメーションを再生する
    /// </summary>
    private bool PlayShootBulletAnimation()
    {
        if (modelAnimation == null) return false;
        if (animationNames.Count < 2) return false;

        modelAnimation.Play(animationNames[1]);
        // The flag is raised only here, after Play has been called on the throw clip.
        isPlayingShootBulletAnimation = true;
        return true;
    }

    private bool IsPlayingShootBulletAnimation()
    {
        if (modelAnimation == null) return false;
        if (animationNames.Count < 2) return false;

        // Returns false when there are too few clips, so UpdateMove then ends the throw phase at
        // once.
        return modelAnimation.IsPlaying(animationNames[1]);
    }

    /// <summary>
    /// 再生中は止める
    /// </summary>
    protected override bool IsStop()
    {
        return isPlayingShootBulletAnimation;
    }

    /// <summary>
    /// 発射
    /// </summary>
    /// <param name="type">弾の種類.0:正面 / 1:上 / 2:左 / 3:右 / 4:下 / 5:左斜め上 / 6:右斜め上/ 7:左斜め下 / 8:右斜め下.</param>
    /// <param name="speed">弾の速度.</param>
    /// <param name="rotateY">Y軸回転.</param>
    /// <param name="chaseFlag">対象を追跡するかどうか.</param>
    /// <param name="distanceDamageRate">距離減衰率.</param>
    /// <param name="choiceRadius">対象を選択する時の半径.</param>
    public override BulletController Shoot(int hitId, int type, float speed, float rotateY, string name, Vector3 offset, bool chaseFlag = false, float distanceDamageRate = 0, float choiceRadius = 10, bool insideFlag = false,bool normalAttackFlag=false)
    {
        //攻撃者が存在するなら
        if (shooter != null)
        {
            // With a child named Otomo1_pos, the bullet starts at the shooter's position plus that
            // child's local position, which is not rotated by the shooter, and with identity
            // rotation. Without that child, the position is left as it is.
            Transform posTransform = shooter.myTransform.Find("Otomo1_pos");
            if(posTransform != null)
            {
                myTransform.position = shooter.myTransform.position;
                myTransform.position += posTransform.localPosition;
                myTransform.rotation = Quaternion.identity;
            }
        }
        //表示が消えないためにアニメーションを設定しておく
        PlayShootBulletAnimation();
        // The base Shoot runs after the positioning and the throw clip, with every argument passed
        // through unchanged.
        return base.Shoot(hitId, type, speed, rotateY, name, offset, chaseFlag, distanceDamageRate, choiceRadius, insideFlag,normalAttackFlag);
    }
}
