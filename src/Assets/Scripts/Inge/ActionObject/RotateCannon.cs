/*
 * A breakable cannon that picks a random living, targetable friend within a 4-unit AngleArea and
 * fires four flat shots toward it. It has no step field: the animator's current state drives it,
 * with Idle for choosing and turning and Shoot for firing, while the isTargeting bool asks the
 * animator to switch. The target is a Character that is followed while it stays inside the area
 * and dropped when it leaves. Any damage, or the stage leaving its playing state, clears the
 * target and the shot counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateCannon : BreakableObjectBase {

	Transform rotateTransform;
	Transform steamTransform;
	Transform shotTransform;

	float shotTimer;
	int shotCount = 0;

	AngleArea angleArea;


	protected override void Start ()
	{
		base.Start ();
		
		rotateTransform = this.transform.FindChild("rotate");
		steamTransform = SearchTransform("steam",false);

		angleArea = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
		angleArea.transform.parent = transform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		angleArea.transform.localScale = Vector3.one;
		angleArea.owner = this;
		angleArea.renderer.enabled = false;
		angleArea.radius = 4.0f;
		angleArea.degree = 360.0f;

		shotTransform = SearchTransform("locator1",false);

		this.Height = 1.0f;
	}

	/// <summary>
	/// Makes the steam effect spawn only once per aim. It is cleared when the aim drifts, the
	/// target is lost, shooting starts or damage is taken.
	/// </summary>
	bool isSteam;
	protected override void Update ()
	{
		base.Update ();

		if(Singleton<CharacterManager>.IsValid()==false)return;

		if((Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying) == null){
			isSteam = false;
			shotTimer = 0;
			shotCount = 0;
			this.targetObject = null;
			animator.SetBool("isTargeting",false);
			return;
		}

		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

		if(state.IsName("Idle"))
		{
			if(targetObject ==null){
				//ターゲット検索
				List<Character> charas = new List<Character>();
				List<Character> friends = Singleton<CharacterManager>.I.GetActiveFriends();

				foreach(var c in friends)
				{
					if(c.IsDead())continue;
					if(c.IsTargetable==false)continue;
					if(angleArea.IsInside(c)){
						charas.Add(c);
					}
				}

				if(charas.Count>0){
					//乱数的に1体ランダムで狙う
					if( charas.Count == 1 ){
						this.targetObject =  charas[0];
					}else{
						this.targetObject =  charas[Random.Range(0,charas.Count)];
					}
				}
			}else{
				if(angleArea.IsInside(targetObject))
				{
					Vector3 v;
					v = targetObject.transform.position - rotateTransform.position;
					v.Normalize();
					// The angle is measured from the muzzle to the target, including any height
					// difference. Within 5 degrees the cannon snaps to face the target on the
					// horizontal plane and asks to shoot. Otherwise it turns 20% of the way each
					// frame.
					if(Vector3.Angle(shotTransform.forward,v)<5f){
						rotateTransform.LookAt(new Vector3(targetObject.transform.position.x,rotateTransform.position.y,targetObject.transform.position.z));
						animator.SetBool("isTargeting",true);
						shotTimer = 0;
						shotCount = 0;
						if(isSteam==false){
							EffectController ec = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanonShot,steamTransform);
							ec.Parent = steamTransform;
							ec.LocalPosition = Vector3.zero;
							ec.LocalRotation = Quaternion.identity;
							ec.LocalScale = Vector3.one;
							isSteam = true;
						}
					}else{
						rotateTransform.rotation = Quaternion.Lerp(rotateTransform.rotation,Quaternion.LookRotation(v),0.2f);
						animator.SetBool("isTargeting",false);
						isSteam = false;
					}
				}else{
					animator.SetBool("isTargeting",false);
					targetObject = null;
					isSteam = false;
				}
			}
		}else if(state.IsName("Shoot")){
			isSteam = false;
			// Four shots are fired, 0.1 seconds apart. shotTimer and shotCount were reset when the
			// aim was confirmed.
			if(shotCount<4){
				shotTimer+=Singleton<TimeManager>.I.DeltaTime3D;
				if(shotTimer>0.1f){
					shotTimer = 0;
					//弾発射
					var b = this.Shoot(AttackTable.Datas[20007000].hitDatas[0],
						34, 
						30f,
						shotTransform.position,
						shotTransform.rotation, 
						this.GetAttackValueFromGenerateData(100),
						100,
						shotTransform,
						false,
						0f,
						10.0f,
						false,
						false);

					//角度補正
					Vector3 ttt = b.transform.forward;
					// Flattening the bullet's facing keeps the shots horizontal, whatever the
					// muzzle's tilt.
					ttt.y = 0;
					b.transform.rotation = Quaternion.LookRotation(ttt);
					shotCount++;
				}
			}else{
				// Clearing isTargeting lets the animator leave Shoot; the counters are reset on
				// the next aim.
				animator.SetBool("isTargeting",false);
				targetObject = null;
			}
		}
	}


	protected override void HitReaction (Collider collider)
	{
		base.HitReaction (collider);

		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();

		HitReaction_Impl(ac);
	}

	protected override void HitReaction (AttackCollision ac)
	{
		base.HitReaction(ac);

		HitReaction_Impl(ac);
	}

	void HitReaction_Impl(AttackCollision ac)
	{
		if(ac == null)return;

		Player p = ac.Attacker as Player;
		if(p!=null)
		{
			p.EndStealth();
		}
	}

	public override int Damage (DamageData damage)
	{
		// Unlike the critical-only check in the rocket launcher, any hit here interrupts aiming
		// and firing.
		if(IsDead())return 0;
		
		isSteam = false;
		shotTimer = 0;
		shotCount = 0;
		targetObject = null;
		animator.SetBool("isTargeting",false);
		animator.SetTrigger("onDamage");
		return base.Damage (damage);
	}

	public override void Death ()
	{
		base.Death ();

		animator.SetTrigger("onDeath");
	}

	public override void PlayBreakEffect ()
	{
		//none
	}
	public override void PlayBreakSE ()
	{
		//none
	}


	protected override int GetDefaultHP ()
	{
		return 200;
	}
}
