/*
 * Controls a dragon boss that takes off, flies, breathes fire over an angular area and lands.
 * Damage spheres on the hands, toes and head double as weak points, and the one nearest the
 * attacker is chosen. Incoming damage is not applied at once: DamageProcess queues it, and Update
 * applies only the first queued entry every sixth frame and discards the rest. Flying switches
 * idle, walk and run to one animation and triples movement speed, and action events pass object[]
 * arguments to the fire-breath handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_2003 : BossMonster
{
	public enum StateID : int
	{
		FlyTurning = 45,
		StartFlying,		//	46
		StartLanding,		//	47
		FlyingFire,			//	48
		Max,				//	49
	}

	private AngleArea fireBreathArea = null;

	/// <summary>
	/// Set when take-off reports its end and cleared when landing starts. The motion and speed
	/// overrides read it.
	/// </summary>
	public bool m_isFlying = false;
	/// <summary>
	/// Holds one DamageProcess call's arguments until Update applies them.
	/// </summary>
	protected class DamageInfo
	{
		public GameObject hitObj;
		public StageObject attacker;
		public AttackTable.HitData hit;
		public StatusData status;
		public DamageData damage;

		public DamageInfo(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}
	/// <summary>
	/// Frame counter for deferred damage, reset each time it passes 5.
	/// </summary>
	protected int damageProcessCount = 0;
	protected List<DamageInfo> damageInfos = new List<DamageInfo>();

	/// <summary>
	/// Transforms registered through AddDamageSphere and searched by GetWeakPointTransform.
	/// </summary>
	private List<Transform> damageColliders = new List<Transform>();

	public static int FryingSkillId = 12003203;

	public Vector3 BasePosition { get; set; }

	protected override void Awake()
	{
		base.Awake();
		AddDamageSphere(SearchTransform("Hand_L", false), 0.7f, Vector3.zero);
		AddDamageSphere(SearchTransform("Hand_R", false), 0.7f, Vector3.zero);
		AddDamageSphere(SearchTransform("Toe_R", false), 0.5f, Vector3.zero);
		AddDamageSphere(SearchTransform("Toe_L", false), 0.5f, Vector3.zero);
		AddDamageSphere(SearchTransform("Head", false), 0.7f, new Vector3(-0.5f, 0.25f, 0f));
		BasePosition = myTransform.position;
		m_isFlying = false;
	}

	public override void AddDamageSphere(Transform damageTransform, float radius, Vector3 center)
	{
		base.AddDamageSphere(damageTransform, radius, center);
		damageColliders.Add(damageTransform);
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// Returns the registered transform closest to the attacker by squared distance. The root
		// is returned when there is no attacker or nothing is registered.
		if (attacker == null)
		{
			return myTransform;
		}
		Transform weakPoint = null;
		float distance = float.PositiveInfinity;
		foreach (Transform t in damageColliders)
		{
			Vector3 attackerDir = (t.position - attacker.myTransform.position);
			float sqrMagnitude = attackerDir.sqrMagnitude;
			if (sqrMagnitude < distance)
			{
				weakPoint = t;
				distance = sqrMagnitude;
			}
		}

		if (weakPoint != null)
		{
			return weakPoint;
		}

		return myTransform;

	}


	protected override void SetupShadow()
	{
		// Shadow bones are searched only while the list is empty.
		if (shadows.Count == 0)
		{
			string[] shadowNames = new string[] {
				"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R",
				"Wing3_R", "Wing3_L", "Tail3", "Head",
			};

			SearchShadows(shadowNames, myTransform, ref shadows);
		}

		base.SetupShadow(3.0f, false, false);
	}

	protected override void Update()
	{
		base.Update();
		// On the sixth frame the oldest queued hit is applied and the rest of the queue is
		// dropped, so at most one hit lands per six frames.
		damageProcessCount++;
		if (5 < damageProcessCount)
		{
			// ダメージ処理
			damageProcessCount = 0;
			if (0 < damageInfos.Count)
			{
				DamageInfo info = damageInfos[0];
				base.DamageProcess(info.hitObj, info.attacker, info.hit, info.status, info.damage);
				damageInfos.Clear();
			}
		}
	}

	private void StartFlying()
	{
		// Gravity is turned off so the state can lift the body 2 units over 2.67 s; StartFlyingEnd
		// later sets the flying flag.
		IsGravity = false;
		DragonStateStartFlying state = new DragonStateStartFlying(this);
		state.startPosition = this.myTransform.position.y;
		state.endPosition = state.startPosition + 2.0f;
		state.flyingTime = 2.67f;
		StateContext.SetState(state, true);
	}

	private void StartLanding()
	{
		// Movement stops and gravity returns while the state brings y to 0 over 2.43 s. The flying
		// flag clears at once.
		MoveSpeed = 0f;
		IsGravity = true;
		DragonStateStartLanding state = new DragonStateStartLanding(this);
		state.startPosition = this.myTransform.position.y;
		state.endPosition = 0.0f;
		state.flyingTime = 2.43f;
		StateContext.SetState(state, true);

		m_isFlying = false;
	}

	public void StartFlyingEnd()
	{
		m_isFlying = true;
	}

	public void StartLandingEnd()
	{
		IsGravity = true;
	}

	public void FlyingFire()
	{
		StateContext.SetState(new DragonStateFlyingFire(this), true);
	}

	private void CreateFireBreath(object[] args)
	{
		// args[0] chooses create or erase. args[1] to args[3] go to CreateAngleArea, and erasing
		// uses args[3] alone.
		bool create = (bool)args[0];
		if (create)
		{
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
		}
		else
		{
			if (fireBreathArea != null)
			{
				EraseAngleArea(fireBreathArea, (float)args[3]);
				fireBreathArea = null;
			}
		}
	}

	private void FireDamage(object[] args)
	{
		int attackID = (int)args[0];
		float spaceTime = (float)args[1];
		// args are an index into currentAttack.hitDatas and the period in seconds.
		StartCoroutine(FireDamageImp(attackID, spaceTime));
	}

	IEnumerator FireDamageImp(int attackID, float spaceTime)
	{
		// Hits land at the middle of each period and the coroutine restarts itself until the area
		// is gone. With spaceTime 1, hits land at 0.5, 1.5 and 2.5 s.
		yield return new WaitForSeconds(spaceTime * 0.5f);
		if (fireBreathArea != null)
		{
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1, AttackValue, Hit);
			// Hit data is replaced from hitDatas only while an attack is active.
			if (currentAttack != null)
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}
			foreach (Character chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}
			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine(FireDamageImp(attackID, spaceTime));
		}
	}


	public override void PlayMotionIdle()
	{
		if (m_isFlying)
		{
			animation.Play("anm_12003006");
		}
		else
		{
			base.PlayMotionIdle();
		}
	}

	public override void PlayMotionWalk()
	{
		if (m_isFlying)
		{
			animation.Play("anm_12003006");
		}
		else
		{
			base.PlayMotionWalk();
		}
	}

	public override void PlayMotionRun()
	{
		if (m_isFlying)
		{
			animation.Play("anm_12003006");
		}
		else
		{
			base.PlayMotionRun();
		}
	}

	public override float GetWalkSpeed()
	{
		if(m_isFlying)
		{
			return 3f * MoveSpeedCoefficient;
		}
		else
		{
			return 1f * MoveSpeedCoefficient;
		}
	}

	public override float GetRunSpeed()
	{
		if(m_isFlying)
		{
			return 3f * MoveSpeedCoefficient;
		}
		else
		{
			return 1f * MoveSpeedCoefficient;
		}
	}

	public override void PlayMotionStartFlying()
	{
		Motion.CrossFade(animation, "anm_12003203", -1.0f);
	}

	public override void PlayMotionStartLanding()
	{
		Motion.CrossFade(animation, "anm_12003204", -1.0f);
	}

	private void SetIdle()
	{
		// Stops the animation and forces a fresh idle state.
		animation.Stop();
		CharacterStateIdle state = new CharacterStateIdle(this);
		state.Setup(false);
		StateContext.SetState(state, true);
	}

	/**
	* ダメージ処理
	*/
	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		// Only queues the damage; Update applies it later.
		damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Erasing the area also ends FireDamageImp at its next check.
		if (fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, 0f);
			fireBreathArea = null;
		}
	}
}
