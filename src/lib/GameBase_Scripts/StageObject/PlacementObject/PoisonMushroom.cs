/*
 * Placement object that turns its own sphere collider into a poison attack on anything inside it,
 * with strength taken from the generate data.
 */
using UnityEngine;

public class PoisonMushroom : PlacementObject
{
    public AttackCollision attackCollision;
    public SphereCollider attackSphere;

    protected override void Start()
    {
        base.Start();
        attackSphere = GetComponent<SphereCollider>();
        attackCollision = gameObject.AddComponent<AttackCollision>();
        // The infinite duration keeps the attack from expiring, and it uses the same centre and
        // radius as the sphere collider.
        attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius,
                                         GetAttackValueFromGenerateData((int)AttackValueType.POISON), 100);
        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[20009000].hitDatas[0];
    }
    protected override void Update()
    {
        base.Update();
    }
}
