/*
 * On the first hit of the tree, the hive detaches onto the stage manager and is launched
 * horizontally away from the trunk. It is then infested and registered as a stage object.
 */
using UnityEngine;

public class BeehiveTree : CommonTree
{
	public Beehive beehive;
	bool isBeehiveHit;
	protected override void Awake()
	{
		base.Awake();
		beehive = myTransform.FindChild("Beehive").gameObject.AddComponent<Beehive>();
		beehive.parentTree = this;
		isBeehiveHit = false;
	}
	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);
		if(beehive != null && !isBeehiveHit)
		{
			beehive.myTransform.parent = Singleton<StageManager>.I.transform;
			beehive.rigidbody.isKinematic = false;
			Vector3 vel = beehive.myTransform.position - myTransform.position;
			vel.y = 0;
			// The direction is normalized with y zeroed, so the hive starts at speed 1 across the
			// ground.
			beehive.rigidbody.velocity = vel.normalized * 1;
			beehive.SetupInfest();
			Singleton<StageManager>.I.stageObjects.Add(beehive);
			isBeehiveHit = true;
		}
	}
}
