/*
 * Breakable object that sways and spins its "wobbling" child when hit. A hit calls Punching,
 * which, after a 0.5 s cooldown, sets tilt velocities away from the hitter, a queued rebound in
 * the opposite direction and a random spin. Update then runs Wobbling every frame to integrate,
 * damp, recover and clamp those angles into the child's local rotation. On Death the object
 * switches to its own crush state, which IsDead checks, and while dead Wobbling feeds no new
 * motion.
 */
using UnityEngine;

//叩くとグルングルンと揺れるオブジェクト
public class WobblingObject : BreakableObjectBase {

	#region 揺れ用のパラメータ

	private GameObject 	transformObject;
	private bool		moveFlag;	//動いてるフラグ
	private float 		zero;		//Zero
	private float		maxAngleX = 50f;
	private float 		maxAngleZ = 50f;

	private float		angleX;
	private float 		angleZ;
	private float 		baseSpeed = 60f;

	public float		angleAXdownRate = 6f;

	private float		angleAX;
	private float 		angleAZ;

	private float 		exAngleAX;
	private float 		exAngleAZ;
	private float 		exSpeed = 60f;
	public float		angleRecoverRate = 6f;

	private float 		rotationAY;
	public float 		rotationYdownRate = 50f; //回転の減衰比
	public float		rotationYrange = 30f;	//回転量の振れ幅
	public float 		rotationYmax = 30f;		//回転の最大値

	private float 		angleY;

	private float 		hitTimer;

	private float		restHitTime = 0.5f;

	#endregion
	#region Unityメソッド群

	protected override void Start () {
		base.Start();

		transformObject = transform.FindChild ("wobbling").gameObject;
	}

	/// <summary>
	/// Crush state that replaces the base start-up. It disables targeting and, when configured, the
	/// collider, plays the break animations and sound, and shrinks the object to zero scale over
	/// 0.5 s after a 1.5 s delay.
	/// </summary>
	public class BreakableObjectStateCrushWobbling : BreakableObjectBase.BreakableObjectStateCrush {
		public BreakableObjectStateCrushWobbling(PlacementObject p):base(p){ }

		public override void OnEnter(IState prev_state) {
			base.OnEnter(prev_state);
		}

		public override void Start() {
			owner.IsTargetable = false;
			var breakableObject = owner as BreakableObjectBase;
			if( breakableObject == null ) {
				return;
			}
			
			if(breakableObject.isColliderBreak)
			{
				if(breakableObject.dgo)
				{
					breakableObject.dgo.UpdateBounds();
				}
				breakableObject.collider.enabled = false;
			}
			if( breakableObject.animation != null ) {
				breakableObject.animation.Play("BREAK");
				breakableObject.animation.PlayQueued("BREAK_IDLE");
			}
			if( breakableObject.animator != null ) {
				breakableObject.animator.SetBool("isDead", true);
				breakableObject.animator.SetTrigger("onDead");
			}
			breakableObject.PlayBreakSE();
			
			if(breakableObject.isColliderBreak && breakableObject.dgo)
			{
				breakableObject.dgo.DoUpdateGraphs();
			}
			
			// 縮小演出開始
			if( breakableObject.isPlayScaleDestroyEffect ) {
				iTween.ScaleTo(breakableObject.gameObject, iTween.Hash(
					"scale", Vector3.zero
					, "delay", 1.5f
					, "time", 0.5f
					, "islocal", true
					, "oncomplete", "OnCompleteScale"
					, "easetype", iTween.EaseType.easeInBack
					)
				);
				this.isIgnoreScaleDestroyEffect = true;
			}
		}

		public override bool IsEnd() {
			return (owner as BreakableObjectBase).isBreaked;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update () {
		base.Update ();
		// hitTimer only climbs until it reaches restHitTime, so it acts as a cooldown gate rather
		// than a running clock.
		if (hitTimer < restHitTime) {
			hitTimer += Singleton<TimeManager>.I.DeltaTime3D;
		}

		if (moveFlag) {
			Wobbling ();		
		}
	}

	/// <summary>
	/// Wobbling this instance.
	/// </summary>
	protected virtual void Wobbling () {

		//角度か0になるまで減衰
		float time = Singleton<TimeManager>.I.DeltaTime3D * 30f;

		// time is 1 per frame at 30 fps. While dead, the velocities are zeroed, so the existing
		// angles only recover toward rest.
		if (IsDead ()) {
			angleAX = 0;
			angleAZ = 0;
			rotationAY = 0;
		}
		angleX += angleAX * time;
		angleZ += angleAZ * time;
		// Each velocity loses 1/angleAXdownRate of itself per 30 fps frame: with the default 6,
		// -60 falls to -50, then to about -41.7. Z uses the same rate.
		angleAX -= angleAX / angleAXdownRate * time;
		angleAZ -= angleAZ / angleAXdownRate * time;

		// Once the first swing has nearly died out (below 3), the queued opposite velocity is
		// added once, which gives one rebound swing.
		if (Mathf.Abs (angleAX) < 3f &&
			exAngleAX != zero) {
			angleAX += exAngleAX * time;
			exAngleAX = zero;
		}
		if (Mathf.Abs (angleAZ) < 3f &&
			exAngleAZ != zero) {
			angleAZ += exAngleAZ * time;
			exAngleAZ = zero;
		}

		//だんだん元に戻る
		angleX -= angleX / angleRecoverRate * time;
		angleZ -= angleZ / angleRecoverRate * time;

		// Spin accumulates into angleY without any recovery, so the child keeps whatever yaw it
		// reaches while rotationAY decays.
		angleY += rotationAY * time;
		rotationAY -= rotationAY / rotationYdownRate * time;

		// ここで角度に制限かけておく

		if (maxAngleX < angleX && angleX < 180) {
			// Clamping treats angles both as wrapped 0-360 values and as negative values: with
			// maxAngleX 50, 70 becomes 50, 250 becomes 310 and -70 becomes -50.
			angleX = maxAngleX;
		}else if (360-maxAngleX > angleX && angleX > 180) {
			angleX = 360-maxAngleX;
		}else if (angleX < -maxAngleX) {
			angleX = -maxAngleX;
		}
		if (maxAngleZ < angleZ && angleZ < 180) {
			angleZ = maxAngleZ;
		}else if (360-maxAngleZ > angleZ && angleZ > 180) {
			angleZ = 360-maxAngleZ;
		}else if (angleZ < -maxAngleZ) {
			angleZ = -maxAngleZ;
		}
		transformObject.transform.localRotation = Quaternion.Euler(angleX,angleY,angleZ);
	}

	private void WobblingOnTrigger(){
	}

	#endregion


	#region 通信周りメソッド

	protected override void HitReaction (AttackCollision ac)
	{
		base.HitReaction (ac);

		var a = ac.Attacker;
		if (a != null) {
			Punching(a.gameObject.transform.position);
		}
	}

	protected override void HitReaction (Collider collider)
	{
		base.HitReaction (collider);

		Punching (collider.transform.position);
	}

	protected void Punching (Vector3 hitPos)
	{
		//叩かれたら揺れを起こす
		if (hitTimer > restHitTime) {
			// The direction includes height, so a hit from above shrinks the x and z parts. A hit
			// from +x gives angleAX -60 and a queued exAngleAX of +60.
			Vector3 vector = (hitPos - transform.position).normalized;
			angleAX = -vector.x * baseSpeed;
			angleAZ = -vector.z * baseSpeed;

			exAngleAX = vector.x * exSpeed;
			exAngleAZ = vector.z * exSpeed;


			// The random spin adds to any existing spin and is then clamped to ±rotationYmax.
			rotationAY += Random.Range(-rotationYrange,rotationYrange);
			if (rotationAY > rotationYmax) {
				rotationAY = rotationYmax;
			}
			if (rotationAY < -rotationYmax) {
				rotationAY = -rotationYmax;
			}
			moveFlag = true;
			hitTimer = 0;
		}
	}
	#endregion 


	#region 破壊周り

	// -------------------------------------------------------
	public override void PlayBreakEffect() {
	}

	// -------------------------------------------------------
	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.statue, false, 0f);
	}

	//消滅時の処理
	public override bool IsDead () {
		// Dead means the crush state set by Death is the current state.
		return StateContext.CurrentState is WobblingObject.BreakableObjectStateCrushWobbling;
	}

	// -------------------------------------------------------
	public override void Death() {
		PlayBreakEffect();
		
		// The target id passed to base.Death is -1 unless the config renders everything.
		int targetId = -1;
		
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			targetId = 111;
		}
		
		base.Death(targetId, new BreakableObjectStateCrushWobbling(this), true);
	}
	#endregion
}
