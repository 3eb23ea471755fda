/*
 * A dead tree that falls on its first hit and becomes first a damaging and then a solid obstacle.
 * The first hit adds a gravity-free Rigidbody and a trigger collider to the tree part, plays the
 * fall animation and makes the tree untargetable. OnCrush then shows the particle effect and
 * briefly attaches a sure-hit attack collision to the fallen trunk. Finally it makes the trunk a
 * kinematic solid collider and refreshes the pathfinding graph around it.
 */
using UnityEngine;
using System.Collections;

public class DeadTree : CommonTree
{
	public GameObject part = null;
	public GameObject effect = null;
	public AttackCollision attackCollison = null;

	private bool isAlive = true;

	protected override void Awake ()
	{
		base.Awake ();
		part = myTransform.FindChild ("group1").FindChild ("tree").gameObject;
		part.collider.enabled = false;
		effect = myTransform.FindChild ("group1").FindChild ("Particle System").gameObject;
		this.IsTargetable = true;
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	protected override void HitReaction (AttackCollision ac)
	{
		this.HitReaction_Impl();
	}

	protected override void HitReaction (Collider collider)
	{
		this.HitReaction_Impl();
		base.HitReaction(collider);
	}
	
		/// <summary>
	/// ダメージ処理実装
	/// </summary>
	private void HitReaction_Impl()
	{
		// isAlive turns later hits into no-ops, so the components are added and the coroutine
		// started only once.
		if (isAlive) {
			Rigidbody rb = this.part.AddComponent<Rigidbody> ();
			rb.useGravity = false;
			CapsuleCollider cpc = this.part.GetComponent<CapsuleCollider> ();
			cpc.isTrigger = true;
			DynamicGridObstacle dgo = part.AddComponent<DynamicGridObstacle> ();
			dgo.updateError = 0.1f;
			this.animation.Play ();
			this.isAlive = false;
			this.IsTargetable = false;
			base.StartCoroutine ("OnCrush");
		}
	}
	
	private IEnumerator OnCrush()
	{
		yield return new WaitForSeconds (0.12f);
		this.effect.SetActive (true);
		yield return new WaitForSeconds (0.8f);
		this.attackCollison = this.part.AddComponent<AttackCollision> ();
		this.attackCollison.SetupAttacker (this);
		this.attackCollison.SetCollisionData (float.PositiveInfinity, this.GetAttackValueFromGenerateData (100), 100);
		this.attackCollison.attack.IsSurehit = true;
		this.attackCollison.hit = AttackTable.Datas[20010000].hitDatas[0];
		this.part.collider.enabled = true;
		// The attack collision lasts 0.2 seconds; after that the trunk stops being a trigger, so
		// it blocks movement instead of hurting.
		yield return new WaitForSeconds (0.2f);
		Destroy (this.attackCollison);
		CapsuleCollider cpc = this.part.GetComponent<CapsuleCollider> ();
		cpc.isTrigger = false;
		this.part.GetComponent<Rigidbody> ().isKinematic = true;
		DynamicGridObstacle dgo = this.part.GetComponent<DynamicGridObstacle> ();
		dgo.DoUpdateGraphs ();
		Destroy (dgo);
	}
}
