/*
 * Overrides OnHit with an empty body, so the base hit handling never runs.
 */
using UnityEngine;

public class TornadoBulletController : BulletController
{
    protected override void OnHit(Collider colliHitOther)
    {
        // ヒットしても消さない
    }
}
