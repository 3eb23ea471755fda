/*
 * Arms a one-shot trap: the first touch plays the guard sound, sets the animator's hit flag and
 * adds a sure-hit attack collision matching its box collider. After 0.2 s the HitDestroy coroutine
 * disables the collider, refreshes the pathfinding obstacle when A* is valid, and removes the
 * attack. The coroutine is started by name so OnDestroy can stop it by name.
 */
using UnityEngine;
using System.Collections;

public class BearTrap : PlacementObject
{
	private Animator animator;
	public AttackCollision attackCollision;
	public BoxCollider attackCollider;
	private bool isHit;
	private DynamicGridObstacle dgo;

	protected override void Start()
	{
		base.Start();
		animator = GetComponent<Animator>();
		// Replaces any inspector value with this object's own BoxCollider, which CreateHit copies
		// for the attack's center and size.
		attackCollider = GetComponent<BoxCollider>();
		dgo = gameObject.AddComponent<DynamicGridObstacle>();
	}

	protected override void Update()
	{
		base.Update();
	}

	void CreateHit(){
		attackCollision = transform.gameObject.AddComponent<AttackCollision>();//毎回追加する必要もないかも
		// Infinite lifetime; the attack lasts until HitDestroy destroys the component.
		attackCollision.SetCollisionData(float.PositiveInfinity, attackCollider.center, attackCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20001000].hitDatas[0];
	}

	protected override void TouchReaction ()
	{
		// isHit is never cleared, so the trap fires once.
		if(isHit) return;
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
		isHit = true;
		animator.SetBool("isHit", true);
		CreateHit();
		StartCoroutine("HitDestroy");
	}

	protected override void OnDestroy()
	{
		StopCoroutine("HitDestroy");
		base.OnDestroy();
	}

	protected IEnumerator HitDestroy()
	{
		yield return new WaitForSeconds(0.2f);
		attackCollider.enabled = false;
		DoUpdateDynamicGridObstacle();
		if(attackCollision != null)
		{
			Destroy(attackCollision);
			attackCollision = null;
		}
	}

	public override bool IsDisableFlying()
	{
		return true;
	}
	
	private void DoUpdateDynamicGridObstacle()
	{
		if (dgo == null) {
			return;
		}
		if (!Singleton<PathFindingManager>.I.IsAstarValid) {
			return;
		}
		dgo.DoUpdateGraphs ();
	}
}
