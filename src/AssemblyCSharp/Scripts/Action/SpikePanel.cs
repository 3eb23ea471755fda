/*
 * Turns the panel into a permanent hazard. Start adds an AttackCollision with infinite duration,
 * sized from the object's BoxCollider. Update then keeps the collider's center on the local
 * position of the child "needle8", so the hit box follows that child's movement.
 */
using UnityEngine;

public class SpikePanel : PlacementObject
{
	public Transform collisionBase;
	public BoxCollider boxCollider;
	public AttackCollision attackCollision;
	/// <summary>
	/// Attack table id whose first hit entry CreateAttackCollision assigns; the table must contain
	/// it.
	/// </summary>
	protected int atkId = 20000000;
	
	protected override void Start ()
	{
		base.Start();
		collisionBase = myTransform.FindChild("needle8");

		boxCollider = gameObject.GetComponent<BoxCollider>();
		attackCollision = gameObject.AddComponent<AttackCollision>();
		CreateAttackCollision();
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if(collisionBase == null)
		{
			return;
		}
		
		boxCollider.center = collisionBase.transform.localPosition;
	}

	//あたり判定を生成
	protected virtual void CreateAttackCollision()
	{
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(), 100);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[atkId].hitDatas[0];
	}
}
