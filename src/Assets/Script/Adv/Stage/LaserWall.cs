/*
 * A laser wall whose Hit child deals damage only while the animator is in its on state. Start adds
 * an AttackCollision to the Hit child, sized from that child's BoxCollider, with a sure-hit attack
 * and hit data from a fixed table entry, then hides the child. Update shows or hides the child
 * every frame from the current animator state.
 */
using UnityEngine;

/// <summary>
/// レーザーの壁(そのまま)
/// UMA用
/// </summary>
public class LaserWall : PlacementObject
{
    private GameObject hit;

    private AttackCollision attackCollision;

    private BoxCollider attackCollider;

    private Animator animator;

	protected override void Start()
    {
		base.Start();

        this.hit = transform.FindChild("Hit").gameObject;
        this.attackCollider = this.hit.GetComponent<BoxCollider>();
        this.attackCollision = hit.AddComponent<AttackCollision>();
        this.attackCollision.SetCollisionData(float.PositiveInfinity, this.attackCollider.center, this.attackCollider.size, this.GetAttackValueFromGenerateData(100), 100);
        this.attackCollision.SetupAttacker(this);
        this.attackCollision.attack.IsSurehit = true;
        this.attackCollision.hit = AttackTable.Datas[20005000].hitDatas[0];
        this.hit.SetActive(false);
        this.animator = this.GetComponent<Animator>();
	}

	protected override void Update()
    {
        base.Update();
        // The check runs every frame, so damage stops on the first frame the state is no longer
        // obj_00050011on.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("obj_00050011on"))
        {
            hit.SetActive(true);
        }
        else
        {
            hit.SetActive(false);
        }
	}
}
