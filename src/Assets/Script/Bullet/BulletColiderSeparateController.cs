/*
 * Bullet whose valid stage contacts go straight to OnHitImpl, while other hits replace the base
 * handling and only burst when IsBurst allows it.
 */
using UnityEngine;
/// <summary>
/// コライダー毎の挙動の弾コントローラ
/// </summary>
public class BulletColiderSeparateController : BulletController
{
    /// <summary>
    /// ステージ接触時の処理
    /// </summary>
    protected override void OnHitStage(Collider collider)
    {
        if (IsValidCollision(collider))
        {
            OnHitImpl(collider);
        }
    }

    /// <summary>
    /// 命中（着弾）時の処理
    /// </summary>
    protected override void OnHit(Collider colliHitOther)
    {
        if (IsBurst())
        {
            // When IsBurst is false, a hit does nothing here.
            Burst(colliHitOther);
        }

    }
}
