/*
 * A bullet that turns toward a target on the horizontal plane at a capped rate. Start takes the
 * shooter's target but drops placement objects that are not targetable, are defence targets, or
 * sit below y 0. Each frame after base.Update, a dead target is dropped, and ChoiceTarget picks a
 * replacement: the nearest live, targetable character of another team within range and inside a
 * 90-degree cone ahead. Turning starts only after rotateDelay.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicHomingBulletController : BulletController
{
    /// <summary>
    /// A yaw difference below this many degrees is closed in one step instead of at rotateSpeed.
    /// </summary>
    private const float ROTATE_THRESHOLD = 1.0f;    
    private StageObject target = null;

    private float m_choiceRadius = 5.0f;
    /// <summary>
    /// At a dt of 0.02 this turns 1.8 degrees per frame.
    /// </summary>
    private float rotateSpeed = 90.0f;   // 90度/sec
    private float rotateDelay = 0.2f;

    protected void Start()
    {
        if( null != shooter )
        {
            this.target = shooter.TargetObject;
            if( null != target )
            {
                PlacementObject placementObject = target as PlacementObject;
                if( null != placementObject )
                {
                    if( !placementObject.IsTargetable || placementObject.IsDefenceTarget || placementObject.myTransform.position.y < 0.0f )
                    {
                        target = null;
                    }
                }
            }
        }
    }
    protected override void Update()
    {        
        base.Update();

        if ( null != this.target && this.target.IsDead() )
        {
            this.target = null;
        }


        if ( null == this.target )
        {
            this.target = this.ChoiceTarget();
        }

        if ( null == this.target ) 
        {
            return;
        }

        // Until timer reaches rotateDelay the bullet flies straight, even with a target.
        if( timer < rotateDelay )
        {
            return;
        }

        float dt = Singleton<TimeManager>.I.DeltaTime3D;
        Vector3 targetPos = target.GetWeakPointTransform(null).position;

        Vector3 toTarget = targetPos - myTransform.position;
        toTarget.y = 0.0f;
        // Atan2(x, z) gives a yaw with 0 along +z; a direction of (1,0,1) gives 45 degrees.
        float toTargetAngle = Mathf.Atan2( toTarget.x, toTarget.z) * Mathf.Rad2Deg;
        float currentRot = Mathf.Atan2( this.myTransform.forward.x, myTransform.forward.z ) * Mathf.Rad2Deg;
        
        // DeltaAngle wraps around: a current yaw of 170 and a target of -170 give +20, so the
        // bullet turns the short way.
        float deltaAngle  = Mathf.DeltaAngle( currentRot, toTargetAngle );
        Quaternion rot = Quaternion.identity;

        // Example: a delta of 0.5 snaps straight on target, while -30 turns 1.8 degrees left at a
        // dt of 0.02.
        if( Mathf.Abs( deltaAngle ) < ROTATE_THRESHOLD )
        {
            rot = Quaternion.Euler( new Vector3( 0, deltaAngle, 0 ) );
        }
        else if( deltaAngle < 0.0f )
        {
            rot = Quaternion.Euler( new Vector3( 0, - rotateSpeed * dt, 0 ) );
        }
        else
        {
            rot = Quaternion.Euler( new Vector3( 0, rotateSpeed * dt, 0 ) );
        }

        // Multiplying on the right applies the yaw about the bullet's own up axis.
        myTransform.rotation = myTransform.rotation * rot;
            
    }

    private StageObject ChoiceTarget()
    {
        if ( !Singleton<CharacterManager>.IsValid() )
        {
            return null;
        }

        if ( null == shooter )
        {
            return null;
        }

        List<StageObject> characters = new List<StageObject>();
        // Characters are skipped if they are null, the shooter itself, on the shooter's team,
        // inactive, dead, or untargetable.
        foreach ( var chara in Singleton<CharacterManager>.I.GetValidCharas() )
        {
            if ( null == chara )
            {
                continue;
            }

            if ( this.shooter.gameObject == chara.gameObject )
            {
                continue;
            }

            if ( this.shooter.TeamID == chara.TeamID )
            {
                continue;
            }

            if ( !chara.gameObject.activeInHierarchy )
            {
                continue;
            }

            if ( chara.IsDead() )
            {
                continue;
            }

            if( !chara.IsTargetable )
            {
                continue;
            }
            
            Vector3 direction = chara.GetWeakPointTransform(null).position - transform.position;
            direction.y = 0;

            // The weak point's radius widens the range: a choice radius of 5 and a weak radius of
            // 1 accept weak points within 6 units horizontally.
            var radius = this.m_choiceRadius + chara.GetWeakPointRadius();
            if (direction.sqrMagnitude >= radius * radius)
            {
                continue;
            }

            // Cos 45 degrees is about 0.707, so only characters within 45 degrees either side of
            // the bullet's forward pass.
            if (Vector3.Dot(myTransform.forward, direction.normalized) > Mathf.Cos(Mathf.Deg2Rad * 45))
            {
                characters.Add(chara);
            }
        }

        if ( characters.Count == 0 )
        {
            return null;
        }

        if( characters.Count == 1 )
        {
            return characters[0];
        }

        // The sort uses the flattened distance to each character's transform, not to its weak
        // point, and puts the nearest first.
        characters.Sort( ( a, b ) =>
                         {
                             Vector3 aDirection = a.myTransform.position - myTransform.position;
                             aDirection.y = 0.0f;
                             Vector3 bDirection = b.myTransform.position - myTransform.position;
                             bDirection.y = 0.0f;

                             float alength = aDirection.magnitude;
                             float blength = bDirection.magnitude;
                             if( alength < blength )
                             {
                                 return -1;
                             }
                             else if( alength > blength )
                             {
                                 return 1;
                             }

                             return 0;
                         } );

        return characters[0];
    }
}
