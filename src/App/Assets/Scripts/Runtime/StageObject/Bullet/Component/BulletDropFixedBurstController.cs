/*
 * Drops a bullet that ignores trigger contacts and bursts once it falls below ground height 0,
 * after snapping back to 0. Its burst box is lengthened along z by INFLATE, and its rotation is
 * flattened for burst sizing and for firing sub-bullets.
 */
using UnityEngine;

/// <summary>
/// Dropに位置補正とバーストの向き考慮を追加
/// </summary>
public class BulletDropFixedBurstController : MagicBulletController
{
    // 段差の考慮
    private const float INFLATE = 50.0f;

    /// <summary>
    /// Left empty so touching colliders never ends the drop; only the ground check in Update does.
    /// </summary>
    protected override void OnTriggerEnter(Collider collider) { }

    protected override void Update() {

        base.Update();

        Vector3 boxPos = this.myTransform.position;
        if (boxPos.y < 0)
        {
            this.myTransform.position = new Vector3(this.myTransform.position.x, 0, this.myTransform.position.z);
            this.OnHit(null);
        }
    }
    protected override Vector3 GetBurstSize() {
        // バーストサイズ算出に筐体の向き
        this.myTransform.rotation = Quaternion.identity;
        return base.GetBurstSize();
    }

    protected override Vector3 GetBoxColliderCenter(BoxCollider box) {
        Vector3 center = box.center;
        // This works with the INFLATE added to the z size: the center moves back 25 while the size
        // grows by 50, so the front face stays put and only the back face extends by 50.
        return new Vector3(center.x, box.center.y, box.center.z - INFLATE/2.0f);
    }

    protected override Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst) {
        if (burst.Height > 0)
        {
            return new Vector3(burst.Range, burst.Height, burst.Range + INFLATE);
        }

        return new Vector3(burst.Range, burst.Range, this.boxCollider.size.z + INFLATE);
    }

    protected override void ShootSubBullet(SubBulletInfo bulletInfo) {
        if (bulletInfo == null) { return; }
        if (this.Shooter == null) { return; }
        if( !Singleton<InGameManager>.IsValid()) { return; }

        // ShootSubBullet中だけ回転を上書きで無視する
        Quaternion tmpQuarternion = this.myTransform.rotation;
        // Only yaw is kept while sub-bullets spawn, and the earlier rotation is restored
        // afterwards.
        this.myTransform.rotation = Quaternion.Euler(0, this.myTransform.eulerAngles.y, 0);

        base.ShootSubBullet(bulletInfo);

        this.myTransform.rotation = tmpQuarternion;
    }
}
