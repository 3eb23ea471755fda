/*
 * The empty OnHit override skips the base hit handling, so contacts reported to OnHit have no
 * effect here.
 */
using UnityEngine;

public class PenetrateBulletController : BulletController
{
    protected override void OnHit(Collider colliHitOther)
    {
        //BulletController.OnHitの処理をやらない実装.
    }
}
