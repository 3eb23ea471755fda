/*
 * A rigidbody ball pushed every frame along its starting facing, flattened to horizontal, which
 * returns to its starting pose after falling below y = -5. Start records that pose, then freezes
 * the body when no InGameManager exists, or otherwise resets it. It also attaches a sure-hit
 * attack collider slightly larger than the ball. A shadow follows the ball just above y = 0; it is
 * hidden once the ball drops below 0.5, and Reset turns it back on.
 */
using UnityEngine;

public class RockBall : PlacementObject {

	protected GameObject hitCollision;
	public AttackCollision attackCollision;
	public SphereCollider sphereCollider;
	public Vector3 defaultPosition;
	public Quaternion defaultRotation;
	protected GameObject shadow;


	protected override void Awake ()
	{
		base.Awake ();

		this.hitCollision = myTransform.Find("HitCollision").gameObject;

		this.sphereCollider = this.GetComponent<SphereCollider>();
	}

	protected override void Start ()
	{
		base.Start ();

		this.defaultPosition = this.myTransform.position;
		this.defaultRotation = this.myTransform.rotation;

		this.rigidbody.mass = 100;

		this.shadow = SetupShadow(1f,false);

		if(!Singleton<InGameManager>.IsValid()){
			this.rigidbody.isKinematic = true;
		}else{
			this.Reset();
		}

		//attackCollision
		this.attackCollision = this.hitCollision.AddComponent<AttackCollision>();
		this.attackCollision.SetCollisionData(
			float.PositiveInfinity,
			this.sphereCollider.center,
			this.sphereCollider.radius*1.1f,
			this.GetAttackValueFromGenerateData(100),
			100);

		this.attackCollision.SetupAttacker(this);
		this.attackCollision.attack.IsSurehit = true;
		this.attackCollision.hit = AttackTable.Datas[20012000].hitDatas[0];
	}

	protected override void Update ()
	{
		base.Update ();

		if(Singleton<InGameManager>.IsValid() == false)return;

		this.Roll();

		if(this.myTransform.position.y<0.5f){
			if(this.shadow.activeSelf){
				this.shadow.SetActive(false);
			}
			if(this.myTransform.position.y<-5){
				this.Reset();
			}
		}
	}

	protected virtual void Roll(){
		Vector3 z = this.defaultRotation*Vector3.forward;
		z.y=0;
		z = z.normalized;
		// The force scales with the frame time. For example, DeltaTime3D 0.02 gives 600 force
		// units on a body of mass 100.
		this.rigidbody.AddForce( z*30000.0f*Singleton<TimeManager>.I.DeltaTime3D);
	}

	protected override void LateUpdate ()
	{
		base.LateUpdate ();

		if(Singleton<InGameManager>.IsValid() == false)return;

		if(shadow.activeSelf){
			this.shadow.transform.position = new Vector3(this.transform.position.x,0.005f,this.transform.position.z);
		}
	}


	protected virtual void Reset()
	{
		myTransform.position = this.defaultPosition;
		myTransform.rotation = this.defaultRotation;
		this.rigidbody.velocity = Vector3.zero;
		this.rigidbody.angularVelocity = Vector3.zero;
		this.shadow.SetActive(true);
	}

	protected override void OnDrawGizmos ()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawRay(myTransform.position, myTransform.forward*2.0f);
	}
}
