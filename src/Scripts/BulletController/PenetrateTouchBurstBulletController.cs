/*
 * A penetrating bullet that bursts each time it touches a new Monster-layer collider, stepping
 * through weaponData.Bursts in order. After a burst with a positive interval, waitTimer blocks
 * further bursts until it counts down. Once all bursts are used, or burstLimitTime passes,
 * RemoveBullet is called with the remaining wait. hitColliderList lets each collider set off at
 * most one burst.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヒット回数依存バレットコントローラー.
/// </summary>
public class PenetrateTouchBurstBulletController : PenetrateBulletController
{
    /// <summary>
    /// The layer index is looked up once for the class; subclasses can change which layers burst by
    /// overriding BurstableTarget.
    /// </summary>
    protected static readonly int hitLayerMonster = LayerMask.NameToLayer("Monster");

    protected virtual bool BurstableTarget(int hitObjLayerId)
    {
        return hitObjLayerId == hitLayerMonster;
    }

    private int burstCount;
    private int maxBurstCount;
    private float waitTimer;
    
    private List<Collider> hitColliderList = new List<Collider>();

    protected override void Start()
    {
        if( weaponData!=null && weaponData.Bullets != null )
        {
            // Each burst entry allows one contact burst, so this count is the number of bursts
            // before removal.
            maxBurstCount = weaponData.Bursts.Count;
            RemoveBulletCounter<PenetrateTouchBurstBulletController>( weaponData.hitCount );
        }
        base.Start();
    }

    /// <summary>
    /// 対象にヒットしたら破裂させる.
    /// </summary>
    /// <param name="colliHitOther"></param>
    protected override void OnHit( Collider colliHitOther )
    {
        if( colliHitOther == null ||
            colliHitOther.gameObject == null )
        {
            return;
        }

        int hitObjLayerId = colliHitOther.gameObject.layer;
        if( BurstableTarget( hitObjLayerId ) )
        {
            // Contacts during the wait are dropped, not queued, so the same collider can still set
            // off a burst on a later contact.
            if( waitTimer <= 0.0f )
            {
                if( !hitColliderList.Contains( colliHitOther ) )
                {
                    PlayBurst();
                    // The last burst removes the bullet at once, so its collider is not recorded.
                    if( IsFinishBurst() )
                    {
                        RemoveBullet( waitTimer );
                    }
                    else
                    {
                        hitColliderList.Add( colliHitOther );
                    }
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        if( waitTimer > 0.0f )
        {
            // The wait counts down on the 3D delta time after the base update.
            waitTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        }
    }

    protected override void CalcTime()
    {
        timer += Singleton<TimeManager>.I.DeltaTime3D;

        // This replaces the base timing: a burstLimitTime of 0 or less never removes the bullet by
        // time.
        if( burstLimitTime > 0.0f && burstLimitTime < timer )
        {
            RemoveBullet( waitTimer );
        }
    }

    private void PlayBurst()
    {
        if( IsFinishBurst() )
        {
            return;
        }

        if( weaponData == null ||
            weaponData.Bursts == null )
        {
            return;
        }

        boxCollider = this.GetComponent<BoxCollider>();

        // Fires the sub bullet whose BurstNo matches the current burst entry, if there is one.
        var find = subBulletInfos.Find( ( obj ) =>
                                        {
                                            return obj.bullet.BurstNo == weaponData.Bursts[burstCount].i;
                                        } );
        if( find != null )
        {
            ShootSubBullet( find );
        }

        AttackTable.Data attackData = AttackTable.Datas[AttackId];
        if( CreateBurst( attackData, weaponData.Bursts[burstCount], boxCollider, Quaternion.identity ) )
        {
            if( weaponData.Bursts[burstCount].Interval > 0.0f && burstSpeed > 0.0f )
            {
                // Example: an interval of 0.6 with burstSpeed 2 blocks new bursts for 0.3 seconds.
                waitTimer = weaponData.Bursts[burstCount].Interval / burstSpeed;
            }
        }

        // The counter advances even when CreateBurst fails, so a failed burst still uses up its
        // entry.
        ++burstCount;
    }

    private bool IsFinishBurst()
    {
        return maxBurstCount <= burstCount;
    }
}
