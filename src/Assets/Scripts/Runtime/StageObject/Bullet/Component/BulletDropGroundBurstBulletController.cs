/*
 * A fixed-burst drop bullet that, on any hit, first drops its position to y = 0 so the burst
 * always starts at ground level.
 */
using UnityEngine;

/// <summary>
/// drop->ground->burstTypeのbullet
/// </summary>
public class BulletDropGroundBurstBulletController : BulletDropFixedBurstController
{
    protected override void OnHit(Collider collider)
    {
        // 位置を補正
        this.myTransform.position = new Vector3(this.myTransform.position.x, 0, this.myTransform.position.z);

        // 足に当たった場合でもBurstさせる
        base.OnHit(collider);
    }
}
