/*
 * A lock-on bullet that flies a cubic Bezier curve from its spawn point to the shooter's target
 * over burstLimitTime, then bursts. The two control points are pushed along one random yaw of a
 * direction tilted 45 degrees downward. The end point follows the target each frame. The rigidbody
 * is kinematic and OnHit is empty, so contacts do not divert the bullet. OnBurst drops it to
 * ground height first.
 */
using System;
using UnityEngine;

public class LockonBulletController : BulletController
{
    public GameObject LockonTarget { get; set; }
    private Bezier bezier; 
    /// <summary>
    /// A unit vector pointing 45 degrees downward in the x-y plane; the random yaw below spins it
    /// around the vertical axis.
    /// </summary>
    static readonly Vector3 bezierDir = new Vector3(0.707106769f,-0.707106769f,0);

    public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10)
    {
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);

        var shooterPlayer = shooter as Player;
        if (shooterPlayer != null)
        {
            LockonTarget = shooterPlayer.GetTargetRoot();
        }

        var start = myTransform.position;
        var end = LockonTarget.transform.position;

        var rot = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f), Vector3.down);
        var randBezierDir = rot * bezierDir;
        // The control points sit at 30% and 80% of the straight line, offset 10 and 4 units, so
        // the curve bends most early and straightens near the target.
        var c1 = Vector3.Lerp(start, end, 0.3f) + randBezierDir*10;
        var c2 = Vector3.Lerp(start, end, 0.8f) + randBezierDir*4;
        bezier = new Bezier(start,c1,c2,end);

        rigidbody.isKinematic = true;
    }
    
    protected override void OnHit(Collider collider)
    {
    }

    protected override void Update()
    {   
        if (LockonTarget != null)
        {
            myTransform.LookAt(LockonTarget.transform.position);
        }

        base.Update();
        if (LockonTarget != null)
        {
            bezier.p3 = LockonTarget.transform.position;
        }
        // Progress along the curve is the elapsed fraction of the burst time: timer 0.5 with
        // burstLimitTime 2 gives t 0.25, and t reaches 1 and bursts at 2 seconds.
        var t = Mathf.Clamp01(timer / burstLimitTime);
        Vector3 point=bezier.GetPointAtTime(t);

        rigidbody.MovePosition(point);
        if (t >= 1.0f)
        {
            Burst(null);
        }
    }

    protected override void OnBurst() {
        // The burst happens at ground height regardless of the target's height.
        myTransform.position = new Vector3( myTransform.position.x, 0.0f, myTransform.position.z );
        base.OnBurst();
    }
}
