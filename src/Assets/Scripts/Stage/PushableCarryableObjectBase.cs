/*
 * A carryable object that turns its collider off so a character can walk through it once that
 * character overlaps deeply enough. The collider turns back on when a player leaves the trigger.
 * The overlap test requires the character's collider to be narrower than the object on both
 * horizontal axes. It also requires the player's horizontal distance from the object's centre to
 * be under half the object's smaller horizontal size. For example, a 2×3 object gives a threshold
 * of 1, so a player 0.8 away disables it.
 */
using UnityEngine;

public class PushableCarryableObjectBase : CarryableObjectBase
{
	protected virtual void OnTriggerStay(Collider collider)
	{
		bool isCharacter = false;
		CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
		if (pushListener != null)
		{
			Character character = pushListener.parentChara.gameObject.GetComponent<Character>();
			if (character != null)
			{
				isCharacter = true;
			}
		}
		if (!isCharacter)
		{
			return;
		}
		if (!IsPenetrateCollider(base.collider, collider))
		{
			return;
		}
		base.collider.enabled = false;
	}

	private bool IsPenetrateCollider(Collider placementCollider, Collider playerCollider)
	{
		if (!IsPenetrateColliderSize(placementCollider, playerCollider))
		{
			return false;
		}
		// This is the smaller of the x and z sizes, with x used on a tie.
		float minSize = ((!(base.collider.bounds.size.x < base.collider.bounds.size.z)) ? base.collider.bounds.size.x : base.collider.bounds.size.z);
		float centerDistance = getCenterDistance(base.collider, playerCollider);
		if (centerDistance < minSize / 2f)
		{
			return true;
		}
		return false;
	}

	private bool IsPenetrateColliderSize(Collider placementCollider, Collider playerCollider)
	{
		float playerMinSize = ((!(playerCollider.bounds.size.x < playerCollider.bounds.size.z)) ? playerCollider.bounds.size.x : playerCollider.bounds.size.z);
		if (playerMinSize < base.collider.bounds.size.x)
		{
			if (playerMinSize < base.collider.bounds.size.z)
			{
				return true;
			}
		}
		return false;
	}

	private float getCenterDistance(Collider placementCollider, Collider playerCollider)
	{
		// Non-Player characters leave the position at the origin, and heights are flattened so
		// only horizontal distance counts.
		Vector3 playerPosition = Vector3.zero;
		CharacterPushListener pushListener = playerCollider.gameObject.GetComponent<CharacterPushListener>();
		if (pushListener != null)
		{
			Player player = pushListener.parentChara.gameObject.GetComponent<Player>();
			if (player != null)
			{
				playerPosition = player.transform.position;
			}
		}
		playerPosition.y = 0f;
		Vector3 center = base.collider.bounds.center;
		center.y = 0f;
		return Vector3.Distance(playerPosition, center);
	}

	private void OnTriggerExit(Collider collider)
	{
		CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
		if (pushListener != null)
		{
			Player player = pushListener.parentChara.gameObject.GetComponent<Player>();
			if (player != null)
			{
				// The collider turns back on only when a Player leaves.
				base.collider.enabled = true;
			}
		}
	}

	public override void OnLoseObjectAnimation()
	{
		// The lose animation ends at once and returns the object to Idle.
		OnLoseAnimationEnd();
	}

	public override void OnLoseAnimationEnd()
	{
		base.OnLoseAnimationEnd();
		ChangeState(StateID.Idle);
	}
}
