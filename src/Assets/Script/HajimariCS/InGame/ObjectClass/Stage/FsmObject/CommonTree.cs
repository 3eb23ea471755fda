/*
 * Makes a tree that, when hit, shakes its rotation on x by 1.5 for 0.3s without calling the base
 * reaction.
 */
using UnityEngine;

public class CommonTree : PlacementObject
{
	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
	
	protected override void HitReaction(Collider collider)
	{
		iTween.ShakeRotation(gameObject, iTween.Hash("x", 1.5f, "time", 0.3f));
	}
}
