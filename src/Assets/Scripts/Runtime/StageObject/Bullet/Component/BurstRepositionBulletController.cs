/*
 * Records the bullet's horizontal offset from the start transform at setup. When the burst is
 * created, it moves the bullet back to that offset from wherever the start transform is now.
 */
using UnityEngine;

/// <summary>
/// 突き刺しバーストのオフセットを作成でに固定してる
/// 墨壺Ver40対応独自
/// </summary>
public class BurstRepositionBulletController : ThroughBulletController
{

    Transform m_startTransform;
    Vector3   m_startposition = new Vector3();

    //--------------------------------  Main  --------------------------------
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        if ( startTransform != null )
        {
            m_startTransform = startTransform;
            // Example: a bullet at (3,1,5) and a start at (1,0,1) give offset (2,0,4); if the
            // start later moves to (4,2,1), the burst sits at (6,2,5).
            m_startposition  = myTransform.position - startTransform.position;
            m_startposition.y = 0.0f;
        }

        base.Setup(weaponData, startTransform);
    }


    protected override bool CreateBurst(AttackTable.Data atkData, GlobalDataManager.ProjectileWeapon.Burst burst, BoxCollider boxCollider, Quaternion rotation)
    {
        if ( m_startTransform != null )
        {
            Vector3 burstPos = m_startTransform.position + m_startposition;
            myTransform.position = burstPos;
        }

        return base.CreateBurst(atkData, burst, boxCollider, rotation);
    }
}
