using UnityEngine;

public class PushableCarryableObjectBase : CarryableObjectBase
{
	protected virtual void OnTriggerStay(Collider collider)
	{
		bool flag = false;
		CharacterPushListener component = collider.gameObject.GetComponent<CharacterPushListener>();
		if (component != null)
		{
			Character component2 = component.parentChara.gameObject.GetComponent<Character>();
			if (component2 != null)
			{
				flag = true;
			}
		}
		if (!flag)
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
		float num = ((!(base.collider.bounds.size.x < base.collider.bounds.size.z)) ? base.collider.bounds.size.x : base.collider.bounds.size.z);
		float num2 = getCenterDistance(base.collider, playerCollider);
		if (num2 < num / 2f)
		{
			return true;
		}
		return false;
	}

	private bool IsPenetrateColliderSize(Collider placementCollider, Collider playerCollider)
	{
		float num = ((!(playerCollider.bounds.size.x < playerCollider.bounds.size.z)) ? playerCollider.bounds.size.x : playerCollider.bounds.size.z);
		if (num < base.collider.bounds.size.x)
		{
			if (num < base.collider.bounds.size.z)
			{
				return true;
			}
		}
		return false;
	}

	private float getCenterDistance(Collider placementCollider, Collider playerCollider)
	{
		Vector3 zero = Vector3.zero;
		CharacterPushListener component = playerCollider.gameObject.GetComponent<CharacterPushListener>();
		if (component != null)
		{
			Player component2 = component.parentChara.gameObject.GetComponent<Player>();
			if (component2 != null)
			{
				zero = component2.transform.position;
			}
		}
		zero.y = 0f;
		Vector3 center = base.collider.bounds.center;
		center.y = 0f;
		return Vector3.Distance(zero, center);
	}

	private void OnTriggerExit(Collider collider)
	{
		CharacterPushListener component = collider.gameObject.GetComponent<CharacterPushListener>();
		if (component != null)
		{
			Player component2 = component.parentChara.gameObject.GetComponent<Player>();
			if (component2 != null)
			{
				base.collider.enabled = true;
			}
		}
	}

	public override void OnLoseObjectAnimation()
	{
		OnLoseAnimationEnd();
	}

	public override void OnLoseAnimationEnd()
	{
		base.OnLoseAnimationEnd();
		ChangeState(StateID.Idle);
	}
}
