/*
 * Turns a placed mace into a permanent damage source: after base setup it finds the child named
 * polySurface2, copies that child's box collider center and size into a newly added
 * AttackCollision, and makes each hit a sure hit using the first hit entry of attack record
 * 20001000.
 */
using UnityEngine;

public class RotateMace : PlacementObject
{
    public BoxCollider boxCollider;
    public AttackCollision attackCollision;

    protected override void Start()
    {
        base.Start();
        Transform childCollider = SearchTransform("polySurface2");
        if ( childCollider != null)
        {
            boxCollider = childCollider.GetComponent<BoxCollider>();
            attackCollision = childCollider.gameObject.AddComponent<AttackCollision>();
        }
        
        attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);

        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[20001000].hitDatas[0];
    }

    protected override void Update() {
        base.Update();
    }
}
