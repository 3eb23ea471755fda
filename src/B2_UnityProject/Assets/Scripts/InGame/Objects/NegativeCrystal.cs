/*
 * Turns the child HitCollision's sphere into an attack area attributed to this object, using a
 * value from GetAttackValueFromGenerateData, sure-hit attacks and hit data from AttackTable.
 */
using UnityEngine;

public class NegativeCrystal : PlacementObject
{
	public AttackCollision attackCollision;// 攻撃判定
    public SphereCollider attackSphere;

	protected override void Start ()
	{
		base.Start();
		
		var attackObj = transform.FindChild("HitCollision").gameObject;
		attackSphere = attackObj.GetComponent<SphereCollider>();
        attackCollision = attackObj.AddComponent<AttackCollision>();
        // The duration is infinite, so the area never expires; its center and radius copy the
        // sphere.
        attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius,
                GetAttackValueFromGenerateData(50), 100);
        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[20015000].hitDatas[0];
	}

    protected override void Update()
    {
		base.Update();
	}
}
