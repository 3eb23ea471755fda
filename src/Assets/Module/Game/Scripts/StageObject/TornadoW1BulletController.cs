/*
 * Flies the bullet in a zigzag that ignores hits. It measures horizontal distance from the spawn
 * point, yaws -45 degrees after 2 units and +45 degrees after 6 units, and each frame sets the
 * rigidbody velocity along its current forward.
 */
using UnityEngine;

public class TornadoW1BulletController : BulletController
{
    enum State
    {
      state1,
      state2,
      state3,
    };

    private Vector3 startPos;
    State state;

    protected void Start() {
        this.state = State.state1;

        this.startPos = this.myTransform.position;
    }

	protected override void Update()
	{
      Vector3 v = this.myTransform.position - startPos;
      // Height is dropped, so rising or falling does not count toward the 2 and 6 unit thresholds.
      v.y = 0f;

		  // State3 has no case, so once both turns are done the heading stays fixed.
		  switch(this.state) {
		    case State.state1:
          if( 2f < v.magnitude ) {
            this.myTransform.rotation = this.myTransform.rotation * Quaternion.Euler(0f,-45f,0f);
            this.state = State.state2;
          }
          break;
		    case State.state2:
          if( 6f < v.magnitude ) {
            this.myTransform.rotation = this.myTransform.rotation * Quaternion.Euler(0f, 45f, 0f);
            this.state = State.state3;
          }
          break;
      }

		  // Velocity is rewritten only for a non-kinematic body with positive speed. Otherwise the
		  // rigidbody keeps whatever it has.
		  if (this.rigidbody.isKinematic == false &&  0 < speed)	// プロペラントタンク系
      {
        this.rigidbody.velocity = this.myTransform.forward * speed;
      }

    }

    protected override void OnHit(Collider colliHitOther)
    {
        // ヒットしても消さない
    }
}
