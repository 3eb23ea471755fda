/*
 * A falling meteor that ignores trigger contacts. Once it drops below y 0, it is put back at
 * ground height and OnHit(null) runs. Its burst box uses burstRange for x and y and a fixed 5 for
 * z.
 */
using UnityEngine;

public class MeteorStrike : MagicBulletController
{
    protected override void OnTriggerEnter( Collider collider )
    {
    }

	protected override void Update()
	{
		base.Update();

        Vector3 position = myTransform.position;
        // The ground check here, not a collision, ends the fall.
        if( position.y < 0.0f )
        {
            myTransform.position = new Vector3( myTransform.position.x, 0.0f, myTransform.position.z );
            OnHit(null);
        }
	}

    protected override Vector3 GetBurstSize()
    {
		return new Vector3( weaponData.burstRange, weaponData.burstRange, 5.0f );
    }
}
