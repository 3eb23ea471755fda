/*
 * A chase bullet whose burst box never adapts to direction: with a burst height it is Range by
 * Height by Range, otherwise it is the bullet's own box collider size.
 */
using UnityEngine;

/// <summary>
/// 当たり判定サイズの固定を追加
/// </summary>
public class ChaseFixedCollisionBulletController : ChaseBulletController
{
    // 当たり判定を方向に合わせて可変するのをやめる
    protected override Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst)
    {
        if (burst.Height > 0)
        {
            return new Vector3(burst.Range, burst.Height, burst.Range);
        }

        Vector3 size = this.boxCollider.size;
        return new Vector3(size.x, this.boxCollider.size.y, this.boxCollider.size.z);
    }
}
