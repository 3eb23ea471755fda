/*
 * Moves like a base bullet until it drifts more than defaultDistance horizontally from where it
 * stood at Start; it is then clamped to that radius and stopped. Hitting the Stage layer also
 * stops it, and once speed is 0 the base update no longer runs.
 */
using UnityEngine;

public class HoveringBulletController : BulletController
{
    public float defaultDistance = 4.0f;
    public Vector3 startPosition = Vector3.zero;

    protected void Start()
    {
        startPosition = transform.position;
        this.attackCollision.isBurstCenterAttacker = false;
        SetupPuppetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.25f));
    }

    protected override void Update()
    {
        if (0 < this.speed)
        {
            base.Update();

            Vector3 lengthVector = transform.position - startPosition;
            lengthVector.y = 0;
            // Only horizontal distance counts. Example: starting at (0,0,0) with defaultDistance
            // 4, a position of (5,2,0) is clamped to (4,0,0), which also restores the start
            // height.
            if (lengthVector.magnitude > this.defaultDistance)
            {
                transform.position = startPosition + lengthVector.normalized * this.defaultDistance;
                OnHit(null);
            }
        }
    }

    protected override bool IsValidCollision(Collider collider)
    {
        int layer = collider.gameObject.layer;

        if (layer == LayerMask.NameToLayer("Stage"))
        {
            return true;
        }

        return false;
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // Zeroing speed makes the Update check skip base.Update from then on, so the bullet stays
        // where it is.
        speed = 0.0f;
        this.rigidbody.velocity = Vector3.zero;
    }
}
