/*
 * A monster bullet placed on the ground at Start without running the base Start. It is destroyed
 * when it touches a layer on the opposite side from its own, or a collider that IsDeleteCollider
 * accepts.
 */
using UnityEngine;

public class MonsterOnGroundBulletController : BulletController
{
    protected override void Start()
    {
        myTransform.position = new Vector3( myTransform.position.x, 0.0f, myTransform.position.z );
    }

    protected override void OnTriggerEnter( Collider collider )
    {
		bool isRemoveBullet = false;
		// A MonsterAction bullet is removed by Player or Friend colliders, and a PlayerAction
		// bullet by Monster colliders.
		if( this.gameObject.layer == LayerMask.NameToLayer( "MonsterAction" ) )
		{
			if( collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) ||
			    collider.gameObject.layer == LayerMask.NameToLayer( "Friend" ) )
			{
				isRemoveBullet = true;
			}
		}
		else if( this.gameObject.layer == LayerMask.NameToLayer( "PlayerAction" ) )
		{
			if( collider.gameObject.layer == LayerMask.NameToLayer( "Monster" ) )
			{
				isRemoveBullet = true;
			}
		}
		
		if( isRemoveBullet || IsDeleteCollider( collider ) )
		{
			Destroy( this.gameObject );
		}
    }

	public override bool IsIgnorableFieldBullet()
	{
		return true;
	}
}
