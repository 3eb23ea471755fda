/*
 * Attaches a permanent sure-hit attack collision to the "joint1" child, sized to that child's
 * sphere collider. Touching that sphere damages with power from generate data, defaulting to 100.
 */
using UnityEngine;

public class BigFish : PlacementObject
{
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;

	protected override void Start()
	{
		base.Start();
		Transform t = SearchTransform("joint1", false);
		attackSphere = t.GetComponent<SphereCollider>();
		attackCollision = t.gameObject.AddComponent<AttackCollision>();//毎回追加する必要もないかも
		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(100), 100);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20018000].hitDatas[0];
	}

	protected override void Update()
	{
		base.Update();
	}
}
