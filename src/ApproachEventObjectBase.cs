/*
 * Base for placement objects that react to an approaching player: Start caches the Animator, and
 * FinishAnimation later stops it by disabling that Animator.
 */
using UnityEngine;

public abstract class ApproachEventObjectBase : PlacementObject
{
	protected Animator animator;
	protected override void Start()
	{
		base.Start ();
		animator = GetComponent<Animator>();
	}
	
	/// <summary>
	/// Returns true only when the collider is on the Player layer and has a Player whose controller
	/// is a UserController; a failure at any step returns false.
	/// </summary>
	protected bool IsPlayerControlledByUser(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return false;
		}
		Player player = collider.gameObject.GetComponent<Player>();
		if (player == null)
		{
			return false;
		}
		if (player.controller == null)
		{
			return false;
		}
		UserController userController = player.controller as UserController;
		if (userController == null)
		{
			return false;
		}
		return true;
	}

	public virtual void FinishAnimation()
	{
		animator.enabled = false;
	}
}
