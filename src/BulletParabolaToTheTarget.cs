/*
 * Moves a bullet from its start point to the shooter's target, or to a point ahead when there is
 * none, along a vertical sine arc driven by progress from 0 to 1. Reaching 1 counts as a hit with
 * no collider.
 */
using UnityEngine;

/// <summary>
/// 放物線で目的地に向かう
/// </summary>
public class BulletParabolaToTheTarget : BulletController
{

    protected Vector3 fromPos;
    protected Vector3 targetPos ;

    private float height;
    protected float progress = 0.0f;

    protected AttackTable.HitData hitData;

    protected virtual Vector3 FreeThrowTarget(StageObject shooter, float distance)
    {
        // ターゲット不在の場合は前方distance先に仮置き
        return shooter.myTransform.position + shooter.myTransform.forward * distance;
    }

    public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10){
        // Stored before base setup so that Setup and subclasses can read num0 and num1.
        this.hitData = hitData;
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);

        //  ターゲットの方向へ目指す
        // num0を高さ
        height = this.hitData.num0 * 0.01f;
        float distance = this.hitData.num1 * 0.01f;

        // startTransform is dereferenced here, so it must be non-null.
        fromPos = startTransform.position;

        StageObject target = this.shooter.TargetObject;

        if( target )
        {
            targetPos = target.myTransform.position;
        }
        else
        {
            targetPos = this.FreeThrowTarget(this.shooter, distance);
        }
    }

    protected override void Update()
    {
        // Once progress reaches 1, the bullet no longer moves.
        if( progress >= 1.0f )
        {
            // 何かに当たるor到着したら無効
            return;
        }

        this.myTransform.position = CalcParabolaPos();

        // speed is the fraction of the path covered per second: 0.5 takes two seconds.
        progress += speed * Singleton<TimeManager>.I.DeltaTime3D;
        progress = Mathf.Min(1, progress);

        if (progress >= 1.0f)
        {
            //地面に落ちたらヒットしたことにする
            OnHit(null);
        }
    }

    /// <summary>
    /// 経過割合から位置取得
    /// </summary>
    /// <returns></returns>
    private Vector3 CalcParabolaPos()
    {
        //たてに落とす
        Vector3 pos = fromPos + (targetPos - fromPos) * progress;
        // The sine of π·progress lifts the point by 0 at both ends and by the full height at
        // progress 0.5.
        pos += Vector3.up * Mathf.Sin(ProgressToRadAngle() / 2) * height;
        return pos;
    }
    /// <summary>
    /// 経過割合から角度取得
    /// </summary>
    /// <returns></returns>
    public float ProgressToRadAngle()
    {
        return Mathf.PI * 2 * progress;
    }
}
