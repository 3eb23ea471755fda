/*
 * A rock that plays its rising animation, then waits Wait seconds and breaks with an effect. Start
 * attaches a sure-hit attack collider sized to the child BoxCollider, using Owner as attacker and
 * HitData as its hit, so both must be set before Start runs. Update moves from Rising to Break
 * once the animation stops.
 */
using UnityEngine;

public class RisingRock : PlacementObject {

	public enum State
	{
		Rising,

		Break,
	}
	State state;

	public Character Owner { get; set; }

	public float Wait { get; set; }

	public AttackTable.HitData HitData { get; set; }

	BoxCollider boxCollider;
	AttackCollision attackCollision;


	protected override void Start ()
	{
		base.Start ();

		this.boxCollider = this.myTransform.GetComponentInChildren<BoxCollider>();

		this.attackCollision = this.boxCollider.gameObject.AddComponent<AttackCollision>();
		this.attackCollision.SetCollisionData(
			float.PositiveInfinity,
			this.boxCollider.center,
			this.boxCollider.size,
			this.GetAttackValueFromGenerateData(100),
			100);

		this.attackCollision.SetupAttacker(this.Owner);
		this.attackCollision.attack.IsSurehit = true;
		this.attackCollision.hit = this.HitData;  

		this.animation.Play("obj_00030013");
		Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnAgaveVine,this.myTransform);

		this.state = State.Rising;
	}

	protected override void Update ()
	{
		base.Update ();

		switch(this.state){
		case State.Rising:
			if(!animation.isPlaying){
				timer = 0;
				state = State.Break;
			}
			break;

		case State.Break:
			// timer counts DeltaTime3D from the switch to Break, and the rock is destroyed on the
			// first frame after timer passes Wait.
			if(Wait<timer){
				Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakRock,this.myTransform);
				Singleton<StageManager>.I.DestroyObject(this);
			}else{
				timer+=Singleton<TimeManager>.I.DeltaTime3D;
			}
			break;
		}
	}
	float timer;
}
