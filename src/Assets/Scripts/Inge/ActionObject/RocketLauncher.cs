/*
 * A breakable turret that picks a random living, targetable friend within a 10-unit, 360-degree
 * AngleArea. It turns its Yrotate node toward where that friend stood and fires four curving
 * rockets at that spot. Update runs a step machine: Idle locks a position and shows a lock-on
 * effect, Targetting turns until within 3 degrees, Shoot fires on staggered timers and returns to
 * Idle 5 seconds after the fourth shot, and Damage waits for the animator's Idle state. Outside
 * the stage's playing state, everything resets to Idle. A critical hit or death cancels the volley
 * and removes the lock-on effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class RocketLauncher : BreakableObjectBase {

	enum Step
	{
		Idle,

		Targetting,

		Shoot,

		Damage,

		Dead,

		Max
	}

	AngleArea angleArea;

	/// <summary>
	/// The four muzzles shoot1 to shoot4, indexed by shotCount, so each rocket of a volley leaves
	/// from a different one.
	/// </summary>
	Transform[] shotTransform = new Transform[4];
	float shotTimer;
	int shotCount = 0;

	/// <summary>
	/// A world position captured at lock time; the turret does not follow the character afterwards.
	/// Null means nothing is locked.
	/// </summary>
	Vector3? targetPosition;
	Transform rotateNode;

	EffectController lockOnEffect;

	Step step;
	
	protected override void HitReaction (Collider collider)
	{
		base.HitReaction (collider);

		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();

		this.HitReaction_impl(ac);
	}

	/// <summary>
	/// A hit from a player ends that player's stealth. A hit without an AttackCollision, or from
	/// anyone else, does nothing here.
	/// </summary>
	void HitReaction_impl(AttackCollision ac)
	{
		if(ac == null)return;

		Player p = ac.Attacker as Player;
		if(p!=null)
		{
			p.EndStealth();
		}
	}

	protected override void HitReaction (AttackCollision ac)
	{
		base.HitReaction(ac);

		this.HitReaction_impl(ac);
	}


	public override void PlayBreakEffect ()
	{
		//none
	}
	public override void PlayBreakSE ()
	{
		//none
	}

	protected override void Start ()
	{
		base.Start ();

		this.isPlayScaleDestroyEffect = false;
		this.isColliderBreak = false;

		angleArea = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
		angleArea.transform.parent = transform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		angleArea.transform.localScale = Vector3.one;
		angleArea.owner = this;
		angleArea.renderer.enabled = false;
		angleArea.radius = 10.0f;
		angleArea.degree = 360.0f;

		shotTransform[0] = SearchTransform("shoot1",false);
		shotTransform[1] = SearchTransform("shoot2",false);
		shotTransform[2] = SearchTransform("shoot3",false);
		shotTransform[3] = SearchTransform("shoot4",false);

		rotateNode = transform.FindChild("Yrotate");
		animator = GetComponent<Animator>();
		this.Height = 1.5f;
		this.step = Step.Idle;
	}


	protected override void Update ()
	{
		base.Update ();

		if(step!=Step.Dead){
			if(this.IsDead()){
				this.step = Step.Dead;
			}
		}

		if(Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying == null){
			this.DestroyLockOnEffect();
			this.step = Step.Idle;
			this.targetPosition = null;
			animator.SetBool("isShoot",false);
			shotTimer = 0;
			return;
		}
		switch(step)
		{
		case Step.Idle:

			// After a target is locked, the step moves to Targetting only on the next frame,
			// through the else branch.
			if(this.targetPosition ==null){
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
						this.targetPosition =  charas[0].transform.position;
					}else{
						this.targetPosition =  charas[Random.Range(0,charas.Count)].transform.position;
					}
					
					// The lock-on effect is created once per lock and then just moved to the
					// locked position.
					if(lockOnEffect == null){
						lockOnEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RockOn, this.targetPosition.Value);
					}

					//ロックオン開始音
					Singleton<SoundManager>.I.PlaySE("rocket_LockOn");
					lockOnEffect.Position = targetPosition.Value;
				}
			}else{
				step = Step.Targetting;
			}
			break;
		case Step.Targetting:
			Vector3 vec = targetPosition.Value - transform.position;
			vec.y=0;

			// The Lerp factor is the frame time, so the turn slows as the node closes in, and
			// aiming ends within 3 degrees.
			if(Vector3.Angle(rotateNode.forward.normalized,vec.normalized)>3.0f){
				rotateNode.rotation = Quaternion.Lerp(rotateNode.rotation, Quaternion.LookRotation(vec),1.0f* Singleton<TimeManager>.I.DeltaTime3D);
			}else{
				step = Step.Shoot;
				animator.SetBool("isShoot",true);
				shotTimer = 0;
			}
			break;
		case Step.Shoot:
			shotTimer+=Singleton<TimeManager>.I.DeltaTime3D;
			if(shotCount<4){
				// Each delay runs from the previous shot. For example, the rockets leave at 0.75,
				// 1.0, 1.28 and 1.56 seconds after aiming ends.
				float[] wait = new float[]{0.75f,0.25f,0.28f,0.28f};
				if(shotTimer>wait[shotCount]){
					shotTimer = 0;
					var b = this.Shoot(AttackTable.Datas[20007000].hitDatas[0],
						35, 
						0f, 
						shotTransform[shotCount].position,
						shotTransform[shotCount].rotation, 
						this.GetAttackValueFromGenerateData(150),
						100,
						shotTransform[shotCount],
						false,
						0f,
						10.0f,
						false,
						false);

					//ロケット弾は曲射
					CurveBulletController ccc = b as CurveBulletController;
					if(ccc!=null){
						Vector3 dp;
						dp = targetPosition.Value ;
						// The first rocket lands exactly on the locked point; the others land up
						// to 0.2 units off in x and z.
						if(shotCount!=0)
							dp=dp+new Vector3(Random.Range(-0.2f,0.2f),0,Random.Range(-0.2f,0.2f));
						ccc.SetupEndPosition(dp,iTween.EaseType.easeInSine,1.0f,1.0f);
					}



					shotCount++;
				}
			}else{
				//全弾発射完了
				if(shotCount==4 && shotTimer>5.0f)
				{
					DestroyLockOnEffect();

					shotCount = 0;
					targetPosition = null;
					animator.SetBool("isShoot",false);
					step = Step.Idle;
				}
				// Once the inherited bullets list is empty, the lock-on marker is removed, even
				// before the 5-second wait ends.
				if(bullets.Count==0)
				{
					DestroyLockOnEffect();
				}
			}
			break;
		case Step.Damage:
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				step = Step.Idle;
			}
			break;
		case Step.Dead:
			break;
		}
	}

	void DestroyLockOnEffect()
	{
		if(lockOnEffect!=null){
			Singleton<EffectManager>.I.Destroy(lockOnEffect,true);
			lockOnEffect = null;
		}
	}

	public override int Damage (DamageData damage)
	{
		// A dead turret takes no further damage. Only critical hits interrupt a volley; other hits
		// just pass to the base damage.
		if(IsDead())return 0;

		if(damage.IsCritical){
			DestroyLockOnEffect();
			
			shotCount = 0;
			targetPosition = null;
			animator.SetBool("isShoot",false);
			animator.SetTrigger("onDamage");
			step = Step.Damage;
		}
		return base.Damage (damage);
	}

	public override void Death ()
	{
		DestroyLockOnEffect();
		
		shotCount = 0;
		targetPosition = null;
		animator.SetBool("isShoot",false);
		animator.SetTrigger("onDead");
		this.step = Step.Dead;
		base.Death ();
	}

	protected override int GetDefaultHP ()
	{
		return 1000;
	}

	protected override void OnDestroy ()
	{
		DestroyLockOnEffect();

		base.OnDestroy ();
	}

	protected override void UpdatePlayerSp (DamageData damage, int damageValue)
	{
		// Hits from a player attacker give that player SP; hits from other attackers give none.
		Player p = damage.Attacker as Player;
		if(p!=null){
			p.AddSpByHitDamage(damage,damageValue);
		}
	}
}
