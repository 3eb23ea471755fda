/*
 * Makes a physics-driven coconut that carries an attack collision matching its sphere collider.
 * While the rigidbody is not kinematic, touching the Player, Friend or Monster layer destroys the
 * coconut. Touching the Stage layer removes only the attack collision, so the coconut can still
 * move but no longer hits.
 */
using UnityEngine;

public class Coconut : PlacementObject
{
	private SphereCollider sphereCollider;
	private AttackCollision attackCollision;

	protected override void Awake()
	{
		base.Awake();

		// Requires a SphereCollider on the same object; its center and radius become the attack
		// shape.
		sphereCollider = GetComponent<SphereCollider>();
		attackCollision = gameObject.AddComponent<AttackCollision>();
		attackCollision.SetCollisionData(
			float.PositiveInfinity,
			sphereCollider.center,
			sphereCollider.radius,
			GetAttackValueFromGenerateData(100),
			100
		);
	}

	void OnCollisionEnter(Collision coll)
	{
		// Contacts are ignored while the rigidbody is kinematic.
		if (!rigidbody.isKinematic)
		{
			foreach (ContactPoint contact in coll.contacts)
			{
				if (contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Player")
				 || contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Friend")
				 || contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Monster"))
				{
					Destroy(gameObject);
				}
				if (contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Stage"))
				{
					// 投げられてる最中に何かとぶつかったらＡＣを消す
					Destroy(attackCollision);
				}
			}
		}
	}
}
