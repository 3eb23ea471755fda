/*
 * Moves the bullet along a heading that spins about the up axis at 70 degrees per second of scaled
 * time, turned by the shooter's facing plus 90 degrees of yaw. Speed follows a sine of elapsed
 * life, and hits are ignored. Start reads Shooter, so Shooter must already be set.
 */
using UnityEngine;

public class TornadoRoundBulletController : BulletController
{
	float m_timer = 0f;
    Quaternion bulletRotate;

    protected void Start() {
      bulletRotate = this.Shooter.myTransform.rotation * Quaternion.Euler(0,90f,0);
    }

	protected override void Update()
	{
		m_timer += Singleton<TimeManager>.I.DeltaTime3D;

		if (0 < speed)
        {
            Vector3 axis = Vector3.up;
            Vector3 axisDir = Vector3.forward;
            axisDir = Quaternion.AngleAxis(m_timer * 70 , axis) * axisDir;

            // The angle is (timer / lifeTime) * 36 degrees, changed to radians. At timer 0 the
            // sine is 0 and is raised to the 0.1 floor. At timer = lifeTime the angle is 36
            // degrees and the sine is about 0.59.
            float lifeRate =  Mathf.Max( 0.1f , Mathf.Sin( 0.017453292f * ((m_timer) / attackCollision.lifeTime) * 36 )) ;
            float cSpeed = lifeRate *  speed * 1.4f ;
            this.rigidbody.velocity = (bulletRotate * axisDir ) * cSpeed;
        }
	}

    protected override void OnHit(Collider colliHitOther)
    {
        // ヒットしても消さない
    }
}
