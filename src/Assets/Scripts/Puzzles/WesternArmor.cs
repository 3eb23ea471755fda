/*
 * An armor gimmick that attacks targetable characters in front of it. Start attaches a 30°,
 * radius-2 AngleArea sensor to the "AngleArea" child. It also adds a sure-hit AttackCollision to
 * the "Hit" child, sized from that child's SphereCollider and starting disabled. Each Update turns
 * the isAttack animation and the collision on while the sensor finds a targetable character, and
 * off otherwise.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Schema;

/// <summary>
/// 鎧のような機構
/// </summary>
public class WesternArmor : PlacementObject
{
    #region Member

    public  AngleArea       sensor;

    private GameObject      attackHit;
    private SphereCollider  attackCollider;
    private AttackCollision ac;
    private Animator        animator;

    #endregion

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();

        this.sensor        = myTransform.FindChild("AngleArea").gameObject.AddComponent<AngleArea>();
        this.sensor.owner  = this;
        this.sensor.degree = 30f;
        this.sensor.radius = 2.0f;
        this.sensor.color  = Color.red;
        // The sensor's renderer is hidden, so the area is not drawn in game.
        this.sensor.renderer.enabled = false;

        this.animator = myTransform.FindChild("model").GetComponent<Animator>();

        Transform hitTransform = SearchTransform("Hit", false);
        this.attackHit     = hitTransform.gameObject;
        this.attackCollider = hitTransform.GetComponent<SphereCollider>();
        this.ac = attackHit.AddComponent<AttackCollision>();
        this.ac.SetCollisionData(float.PositiveInfinity, this.attackCollider.center, this.attackCollider.radius, GetAttackValueFromGenerateData(100), 100);
        this.ac.SetupAttacker(this);
        this.ac.attack.IsSurehit = true;
        this.ac.hit              = AttackTable.Datas[20025000].hitDatas[0];
        this.ac.enabled          = false;
    }

    protected override void Update()
    {
        base.Update();

        // Checked every frame. The sensor's FilterOwner decides, relative to this owner, which
        // characters inside the area count.
        if (this.sensor.GetCharactersInside((owner, c) => this.sensor.FilterOwner(owner, c)).Where(c => c.IsTargetable).Any())
        {
            this.animator.SetBool("isAttack", true);
            this.ac.enabled = true;
        }
        else
        {
            this.animator.SetBool("isAttack", false);
            this.ac.enabled = false;
        }
    }
}
