/*
 * Works like the fixed-burst drop bullet: triggers are ignored, falling below y = 0 snaps the
 * bullet to 0 and hits, and the burst box moves back 25 while its z size grows by 50. Unlike that
 * variant, it grows the base burst size instead of replacing it and does not flatten rotation for
 * sub-bullets.
 */
using UnityEngine;

/// <summary>
/// Dropに位置補正を追加
/// </summary>
public class BulletDropController : MagicBulletController
{
    // 段差の考慮
    private const float INFLATE = 50.0f;
    
    protected override void OnTriggerEnter(Collider collider) { }

    protected override void Update() {

        base.Update();

        Vector3 boxPos = this.myTransform.position;
        if( boxPos.y < 0 )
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
        return new Vector3(center.x, box.center.y, box.center.z - INFLATE / 2.0f);
    }

    protected override Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst) {
        Vector3 size = base.GetBurstMultiSize(burst);
        size.z += INFLATE;
        return size;
    }
}
