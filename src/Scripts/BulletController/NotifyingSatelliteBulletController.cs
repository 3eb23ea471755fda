/*
 * A satellite bullet that calls an assignable callback after the base OnDestroy runs. It sends
 * every hit straight to OnHitImpl and ignores stage hits.
 */
using System;
using UnityEngine;

public class NotifyingSatelliteBulletController : SatelliteBulletController
{
    protected Action m_OnDestroyEvent = null;

    public Action OnDestroyEvent
    {
        get { return m_OnDestroyEvent; }
        set { m_OnDestroyEvent = value; }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // A null callback is skipped, so assigning one is optional.
        if( m_OnDestroyEvent != null ) {
            Util.SafeInvoke(m_OnDestroyEvent);
        }
    }

    protected override void OnHit( Collider colliHitOther )
    {
        OnHitImpl( colliHitOther );
    }

    protected override void OnHitStage( Collider colliHitOther )
    {
    }
}
