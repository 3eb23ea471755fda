/*
 * A stationary bomb. Awake flattens its scale without running the base Awake, and the empty Update
 * keeps the base per-frame logic from running. The bomb is destroyed when it touches a layer on
 * the opposite side from its own, or a collider that IsDeleteCollider accepts.
 */
using UnityEngine;

public class IceBombController : BulletController
{
	private float moveTime = 0.0f;

	protected override void Awake()
	{
		transform.localScale = new Vector3( 0.4f, 1f, 0.4f );
	}

	protected override void Update()
	{
	}

	protected override void OnTriggerEnter( Collider collider )
	{
		// A MonsterAction bomb is removed by Player or Friend colliders, and a PlayerAction bomb
		// by Monster colliders.
		bool isRemoveBullet = false;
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

	/// <summary>
	/// Returning true marks this bullet as ignorable as a field bullet.
	/// </summary>
	public override bool IsIgnorableFieldBullet()
	{
		return true;
	}
}
