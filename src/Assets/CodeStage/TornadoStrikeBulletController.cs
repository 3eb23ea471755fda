/*
 * Keeps a projectile hidden and harmless until it has moved 2 units horizontally from where it
 * started. At that point it shows all child renderers, enables the attack box collider and yaws 45
 * degrees. At 6 units it yaws back by 45 degrees. Each frame Update measures that flat distance
 * from the start position, advances a three-step state machine, and then, for a non-kinematic body
 * with positive speed, re-applies velocity along the current forward. Because velocity is
 * re-applied, each turn changes the path at once.
 */
using UnityEngine;

// トルネードストライク
public class TornadoW2BulletController : BulletController
{
    /// <summary>
    /// Captured in Start; Update measures distance from here on the horizontal plane only.
    /// </summary>
    private Vector3 startPos;

    private enum State
    {
        state1,
        state2,
        state3
    }

    /// <summary>
    /// state1 waits for 2 units, state2 waits for 6 units, and state3 is final with no further
    /// changes.
    /// </summary>
    private State state;

    // Use this for initialization
    protected void Start()
    {
        this.state = State.state1;

        this.startPos = this.myTransform.position;

        foreach (var r in this.myTransform.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
        
        this.boxCollider = attackCollision.GetComponent<BoxCollider>();
        this.boxCollider.enabled = false;
    }

    protected override void Update()
    {
        // Height is dropped so climbing or falling does not count: an offset of (1.5, 3, 1.5)
        // gives about 2.12 and passes the 2-unit check.
        var sa = this.myTransform.position - this.startPos;
        sa.y = 0f;

        switch(this.state)
        {
        case State.state1:
	        {
	            if(2f < sa.magnitude)
	            {
                    foreach (var r in this.myTransform.GetComponentsInChildren<Renderer>())
                    {
                        r.enabled = true;
                    }
                    this.boxCollider.enabled = true;

	                // A relative yaw about the local up axis; state2 applies -45 so the heading
	                // returns to the launch direction after 6 units.
	                this.myTransform.rotation *= Quaternion.Euler(0f, 45f, 0f);
	                this.state = State.state2;
	            }
	        }
            break;

        case State.state2:
            {
                if (6f < sa.magnitude)
                {
                    this.myTransform.rotation *= Quaternion.Euler(0f, -45f, 0f);
                    this.state = State.state3;
                }
            }
            break;

        default:
            break;
        }
        
        // Velocity is rebuilt from forward every frame, so the rotations in the switch above steer
        // the body.
        if(rigidbody.isKinematic == false && 0f < speed){
            rigidbody.velocity = myTransform.forward * speed;
        }
    }

    protected override void OnHit(Collider colliHitOther)
    {

    }
}
