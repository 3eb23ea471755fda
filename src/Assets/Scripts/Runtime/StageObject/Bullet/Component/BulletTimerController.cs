/*
 * Moves the bullet in a straight line from its spawn position to EndPos over speed seconds, then
 * hits with no collider; trigger and stage contacts are ignored. EndPos must be set before Start,
 * which turns the bullet to face it.
 */
using UnityEngine;

/// <summary>
/// スポ根Ixvivik新バレット用ベースクラス  ※仮名
/// </summary>
public class BulletTimerController : BulletController
{
    Vector3           startPos;
    Vector3           endPos;
    float             m_Timer;

    //--------------------------------  Accessor  --------------------------------
    public Vector3 EndPos { set { endPos = value; } }

    float MaxTime { get { return (speed); } }

    //--------------------------------  Main  --------------------------------
    protected override void Start()
    {
        base.Start();

        startPos = myTransform.position;
        myTransform.LookAt(endPos);
    }

    protected override void Update()
    {
        m_Timer    += Singleton<TimeManager>.I.DeltaTime3D;
        // Lerp clamps at the end point; with speed 2, one second in the bullet is halfway, and a
        // speed of 0 puts it at the end on the first frame.
        myTransform.position = Vector3.Lerp(startPos, endPos, m_Timer / MaxTime);

        if (MaxTime <= m_Timer) OnHit(null);
    }

    protected override void OnTriggerEnter(Collider collider){}
    protected override void OnHitStage(Collider collider)    {}
}
