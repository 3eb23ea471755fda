/*
 * Drops one coconut on each of the first two hits: hit one frees 'palmtreeball', hit two
 * 'palmtreeball2', and later hits drop nothing. Each gets a Coconut that is moved under the stage,
 * made non-kinematic, pushed horizontally away from the trunk at 1 unit per second and added to
 * stageObjects.
 */
using UnityEngine;

/// <summary>
/// パームツリー（ヤシの木）
/// </summary>
public class PalmTree : CommonTree
{
	public Coconut coconut0;
	public Coconut coconut1;
	private int hitNum = 0;

	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);

		if (hitNum == 0)
		{
			Transform hook = base.transform.FindChild("palmtreeball");
			if(hook != null)
			{
				coconut0 = hook.gameObject.AddComponent<Coconut>();
				FallCoconut(ref coconut0);
			}
		}
		else if (hitNum == 1)
		{
			Transform hook = base.transform.FindChild("palmtreeball2");
			if(hook != null)
			{
				coconut1 = hook.gameObject.AddComponent<Coconut>();
				FallCoconut(ref coconut1);
			}
		}

		hitNum += 1;
	}

	/// <summary>
	/// Passed by ref so the tree's field is cleared once the stage takes the coconut.
	/// </summary>
	private void FallCoconut(ref Coconut coconut)
	{
		if (coconut != null)
		{
			coconut.myTransform.parent = Singleton<StageManager>.I.transform;
			coconut.rigidbody.isKinematic = false;
			Vector3 basePos = coconut.myTransform.position - myTransform.position;
			basePos.y = 0;
			coconut.rigidbody.velocity = basePos.normalized * 1.0f;
			
			Singleton<StageManager>.I.stageObjects.Add(coconut);
			coconut = null;
		}
	}
}
