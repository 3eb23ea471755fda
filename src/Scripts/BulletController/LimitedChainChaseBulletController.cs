/*
 * A chain chase bullet whose reach is limited to the weapon's burstRange. Start copies that range
 * into choiceRadius. IsReturnPlayer sends the bullet back when the target is farther than that
 * range from the shooter. UpdateMove either steers toward the shooter at a fixed speed, or toward
 * the target's weak point with a speed and turn rate that depend on distance. Virtual getters let
 * subclasses change speeds and stopping.
 */
using UnityEngine;

public class LimitedChainChaseBulletController : ChainChaseBulletController
{
    private float defaultMoveSpeed = 9.5f;

    protected float limitedRange   = 3.0f;

    protected override void Start()
    {
        base.Start();

        if ( weaponData != null )
        {
            // The weapon's burst range replaces the default of 3 and also limits target choice
            // below.
            this.limitedRange = weaponData.burstRange;
        }

        this.choiceRadius = this.limitedRange;
    }

    protected override void UpdateMove()
    {
        // IsStop always returns false here, so only subclasses can freeze the bullet.
        if ( IsStop() )
        {
            rigidbody.velocity = Vector3.zero;
            Speed = 0.0f;
            return;
        }

        float dt = Singleton<TimeManager>.I.DeltaTime3D;

        if ( !IsTargetExist() || IsReturnPlayer() )
        {
            Speed = GetDefaultSpeed();
            Vector3 shooterPosition = shooter.myTransform.position;
            // Heights are levelled so the bullet only turns about the vertical axis.
            shooterPosition.y = myTransform.position.y;

            Vector3 dir = shooterPosition - myTransform.position;
            dir.y = 0.0f;
            Quaternion newRot = Util.LookRotation( dir );
            float rad = Mathf.Abs( Vector3.Angle( myTransform.forward, dir ) );
            // The bullet turns only when it is off by more than shooterChaseAngleLimit degrees, so
            // small misalignments are not corrected.
            if ( shooterChaseAngleLimit < rad )
            {
                myTransform.rotation = Quaternion.Lerp( myTransform.rotation, newRot,
                                               dt * GetDefaultRotateSpeed() );
            }

            return;
        }

        Vector3 targetPosition = GetTargetWeakPointPosition();
        targetPosition.y = myTransform.position.y;

        Vector3 targetDir     = targetPosition - myTransform.position;
        targetDir.y           = 0.0f;
        Quaternion targetRot  = Util.LookRotation( targetDir );
        float distance        = targetDir.magnitude;

        // Example: with initSpeed 5 and a distance of 3, speed is 5 and turn rate is 10*5/9.5,
        // about 5.3. Within 1 unit, speed becomes 20 and turn rate 0, so the bullet goes straight
        // in.
        Speed                 = GetTargetingSpeed( distance );
        float rotSpeed        = GetTargetingRotateSpeed( distance );
        myTransform.rotation  = Quaternion.Lerp( myTransform.rotation, targetRot,
                                          rotSpeed * dt );
    }
    
    protected override bool IsReturnPlayer()
    {
        if ( !IsTargetExist() )
        {
            return true;
        }

        // The range is measured from the shooter to the target, not from the bullet: a target 4
        // units from the shooter with range 3 gives 16 > 9, so the bullet returns.
        Vector3 direction = shooter.myTransform.position - GetTargetPosition();
        direction.y = 0.0f;

        if ( direction.sqrMagnitude > ( limitedRange * limitedRange ) )
        {
            return true;
        }

        return false;
    }

    protected virtual float GetDefaultSpeed()
    {
        return defaultMoveSpeed;
    }

    protected virtual float GetDefaultRotateSpeed()
    {
        return shooterChaseAngleSpeed;
    }

    protected virtual float GetTargetingSpeed( float distance )
    {
        if ( 1.0f < distance )
        {
            return initSpeed;
        }

        return initSpeed * 4.0f;
    }

    protected virtual float GetTargetingRotateSpeed( float distance )
    {
        if ( 1.0f < distance )
        {
            // The turn rate scales with the ratio of targeting speed to default speed, so faster
            // bullets turn harder.
            return 10.0f * GetTargetingSpeed( distance ) / GetDefaultSpeed();
        }

        return 0.0f;
    }

    protected virtual bool IsStop()
    {
        return false;
    }
}
