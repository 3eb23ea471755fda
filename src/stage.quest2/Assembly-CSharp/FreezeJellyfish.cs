/*
 * Turns the sphere collider into a lasting sure-hit attack. It uses the sphere's centre and
 * radius, an infinite time value, GetAttackValueFromGenerateData(50) and the first hit entry of
 * one fixed attack table record.
 */
using UnityEngine;

public class FreezeJellyfish : PlacementObject
{
	protected override void Start()
	{
		base.Start();
		SphereCollider component = GetComponent<SphereCollider>();
		AttackCollision attackCollision = base.gameObject.AddComponent<AttackCollision>();
		attackCollision.SetCollisionData(float.PositiveInfinity, component.center, component.radius, GetAttackValueFromGenerateData(50), 100);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20026000].hitDatas[0];
	}

	protected override void Update()
	{
		base.Update();
	}
}
