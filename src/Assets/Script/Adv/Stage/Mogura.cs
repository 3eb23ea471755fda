/*
 * A mole that damages whatever its child sphere touches. Start finds the obj_00040011_mogura child
 * and adds an AttackCollision sized from its SphereCollider. The collision gets a sure-hit attack
 * whose value comes from the generate data, and this object becomes the attacker.
 */
using UnityEngine;

/// <summary>
/// モグラ
/// </summary>
public class Mogura : PlacementObject
{
    /// <summary>
    /// 攻撃データのインデックス値
    /// </summary>
    private const int ATTACK_DATA_INDEX_KEY = 20013000;

    /// <summary>
    /// SphereCollider
    /// </summary>
    public SphereCollider sphereCollider;

    /// <summary>
    /// Collider データ
    /// </summary>
    public AttackCollision attackCollision;

    protected override void Start()
    {
        base.Start();

        // SphereCollider
        Transform child = myTransform.FindChild("obj_00040011_mogura");
        this.sphereCollider = child.GetComponent<SphereCollider>();

        // AttackData
        this.attackCollision = child.gameObject.AddComponent<AttackCollision>();
        this.attackCollision.SetCollisionData(float.PositiveInfinity, sphereCollider.center, sphereCollider.radius, this.GetAttackValueFromGenerateData(50), 100);
        this.attackCollision.SetupAttacker(this);
        this.attackCollision.attack.IsSurehit = true;

        // If the table lacks this entry, the hit data stays unassigned and no error is raised.
        if (AttackTable.Datas.ContainsKey(ATTACK_DATA_INDEX_KEY) == true)
        {
            this.attackCollision.hit = AttackTable.Datas[ATTACK_DATA_INDEX_KEY].hitDatas[0];
        }
    }

    protected override void Update()
    {
        base.Update();
    }
}
