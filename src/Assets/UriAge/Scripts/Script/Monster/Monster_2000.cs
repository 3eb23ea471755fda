/*
 * Drives a boss monster whose behaviour is steered through named parameters of an AI runtime
 * controller. Update looks those parameters up and runs the timed tackle phases only while the
 * boss is idle, and damage reactions feed hit counts and angry-mode damage back into them.
 * KnockDown enters a KingCrabStateKnockDown state, and SetupKnockDown and ClearKnockDown raise and
 * reset the shared flags around it; incoming damage is doubled while knocked down. A bubble breath
 * event creates an angle area plus a coroutine that keeps hurting the characters inside it until
 * the area is erased. In co-op sync, the original instance broadcasts its position while tackling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Monster_2000 : BossMonster
{
	protected virtual int GetScissorAttackSkillId
	{
		get { return GetEnemySkillId(6); }
	}
	
	protected virtual string GetAngrySkillName
	{
		get { return "act_12000011"; }
	}
	
	protected virtual string GetKnockDownAnimationName
	{
		get { return GetMotionNameWithMotionList(10); }
	}

	/// <summary>
	/// Area of the active bubble breath. Clearing it to null is what stops the repeating damage
	/// coroutine at its next check.
	/// </summary>
	private AngleArea	bubbleBreathArea;

	private AISystem.IntParameter 	damageCountParameter;
	private AISystem.BoolParameter isNormalTackledParameter;
	private AISystem.BoolParameter isAngryTackledParameter;

	private AISystem.BoolParameter isOverDamageParameter;
	private AISystem.BoolParameter isKnockDownParameter;
	
	private const float TackleTime = 2.5f;
	private const int IdleStateID = 1;
	/// <summary>
	/// Time spent in the current tackle, shared by normal and angry tackles. It is reset when a
	/// tackle finishes and in SetupKnockDown.
	/// </summary>
	private float tackleTimer;
	/// <summary>
	/// Counts frames of the current tackle so that only every third frame sends a position packet.
	/// </summary>
	private int syncTacklePosCount;

	[HideInInspector] public Material baseMaterial;
	/// <summary>
	/// Damage summed while angry, compared against 5% of MaxHp in OnDamageReaction.
	/// </summary>
	private int	angryDamage;

	///--------------------------------------------------------
	/// CALLBACK
	///--------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// Keeps the material of the child named "body", which is public for other code to use.
		baseMaterial = myTransform.FindChild("body").renderer.material;
		// movespeed
		RunSpeed			= 3.0f * MoveSpeedCoefficient;

		angryDamage = 0;
	}

	protected override void Start()
	{
		base.Start();
		
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller && null != controller.aiRuntimeController)
		{
			isNormalTackledParameter = controller.aiRuntimeController.controller.GetParameter("IsNormalTackle") as AISystem.BoolParameter;
			isAngryTackledParameter = controller.aiRuntimeController.controller.GetParameter("IsAngryTackle") as AISystem.BoolParameter;
			
			isOverDamageParameter = controller.aiRuntimeController.controller.GetParameter("IsOverDamage") as AISystem.BoolParameter;
			isKnockDownParameter = controller.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;

			damageCountParameter = controller.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
		}
	}

	protected override void Update()
	{
		base.Update();

		EnemyAIController controller = this.controller as EnemyAIController;
		// The lookup is retried every frame until IsNormalTackle is found. On that frame all flags
		// and DamageCount are reset, and the boss is put into hit mode and idle, so this setup
		// runs once.
		if (null != controller && null != controller.aiRuntimeController && null == isNormalTackledParameter)
		{
			isNormalTackledParameter = controller.aiRuntimeController.controller.GetParameter("IsNormalTackle") as AISystem.BoolParameter;
			if (null != isNormalTackledParameter)
			{
				isNormalTackledParameter.Value = false;
			}
			
			isAngryTackledParameter = controller.aiRuntimeController.controller.GetParameter("IsAngryTackle") as AISystem.BoolParameter;
			if (null != isAngryTackledParameter)
			{
				isAngryTackledParameter.Value = false;
			}
			
			isOverDamageParameter = controller.aiRuntimeController.controller.GetParameter("IsOverDamage") as AISystem.BoolParameter;
			if (null != isOverDamageParameter)
			{
				isOverDamageParameter.Value = false;
			}
			
			isKnockDownParameter = controller.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
			if (null != isKnockDownParameter)
			{
				isKnockDownParameter.Value = false;
			}

			damageCountParameter = controller.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
			if (null != damageCountParameter)
			{
				damageCountParameter.Value = 0;
			}
			// Setup state.
			SetHitMode(true);
			Idle(false);
		}

		// Outside the idle state, pending tackle flags are dropped and the tackle logic is
		// skipped, so tackles advance only while idle. tackleTimer is kept as it is here.
		if (StateContext != null && StateContext.CurrentState != null && StateContext.CurrentState.GetID() != IdleStateID)
		{
			if (null != isNormalTackledParameter && isNormalTackledParameter.Value)
			{
				isNormalTackledParameter.Value = false;
			}

			if (null != isAngryTackledParameter && isAngryTackledParameter.Value)
			{
				isAngryTackledParameter.Value = false;
			}

			return;
		}

		bool isSynchronize = CoopManager.IsSynchronize;

		if (null != isNormalTackledParameter && isNormalTackledParameter.Value)
		{
			if (tackleTimer < TackleTime)
			{
				// Only the original instance sends, on counts 0, 3, 6 and so on, so peers get the
				// position every third frame.
				if (isSynchronize && IsOriginal && syncTacklePosCount % 3 == 0)
				{
					Coop_Model_Position packet = new Coop_Model_Position();
					packet.position = myTransform.position;
					packet.direction = myTransform.rotation.eulerAngles.y;
					packet.dest_object_id = StageManager.I.GetStageObjectId(this);
					CoopManager.I.SendInGameEventPacketBroadcast(packet);
				}
				++syncTacklePosCount;

				tackleTimer += TimeManager.I.DeltaTime3D;
				// With TackleTime 2.5 this is 1.5. From 1.5 s the scissor skill fires as soon as
				// the target is within 2 units (sqrMagnitude below 4); at 2.5 s it fires
				// regardless of distance.
				float triggerTime = Mathf.Min(TackleTime, 1.5f);
				if (triggerTime <= tackleTimer)
				{
					if (tackleTimer >= TackleTime)
					{
						tackleTimer = 0f;
						syncTacklePosCount = 0;
						isNormalTackledParameter.Value = false;

						Skill(GetScissorAttackSkillId);
					}
					else if (null != TargetObject)
					{
						Vector3 dist = TargetObject.myTransform.position - myTransform.position;
						if (dist.sqrMagnitude < 4.0f)
						{
							tackleTimer = 0f;
							syncTacklePosCount = 0;
							isNormalTackledParameter.Value = false;

							Skill(GetScissorAttackSkillId);
						}
					}
				}
			}
		}
		else if (null != isAngryTackledParameter && isAngryTackledParameter.Value && tackleTimer < TackleTime)
		{
			if (isSynchronize && IsOriginal && syncTacklePosCount % 3 == 0)
			{
				Coop_Model_Position packet = new Coop_Model_Position();
				packet.position = myTransform.position;
				packet.direction = myTransform.rotation.eulerAngles.y;
				packet.dest_object_id = StageManager.I.GetStageObjectId(this);
				CoopManager.I.SendInGameEventPacketBroadcast(packet);
			}
			++syncTacklePosCount;

			tackleTimer += TimeManager.I.DeltaTime3D;
			if (TackleTime <= tackleTimer)
			{
				tackleTimer = 0f;
				syncTacklePosCount = 0;
				isAngryTackledParameter.Value = false;
				
				SetHitMode(true);
				if (IsAlive())
				{
					Idle(false);
				}
			}
		}
	}

	/// <summary>
	/// The boss cannot be knocked back while angry.
	/// </summary>
	protected override bool CanKnockBack()
	{
		if(IsAngry == true)
			return false;
		
		return base.CanKnockBack();
	}

	public override float ReceiveDamageUpRate()
	{
		float rate = 1.0f;
		// The rate doubles if either the knock-down flag is raised or the current state id is
		// KnockDown (48). Example: a hit during knock-down deals twice its damage.
		if ((null != isKnockDownParameter && isKnockDownParameter.Value) ||
			StateContext.CurrentState.GetID() == (int)StateID.KnockDown)
		{
			rate *= 2.0f;
		}

		return rate;
	}

	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		if (IsDead())
			return;

		// While angry, physical and element damage build up until they exceed 5% of MaxHp. With
		// MaxHp 10000, the total passing 500 raises IsOverDamage. Once the flag is raised, damage
		// stops adding up until ClearKnockDown lowers it.
		if(IsAngry == true)
		{
			if (null != isOverDamageParameter && !isOverDamageParameter.Value)
			{
				angryDamage += damage.DamageValue + damage.ElementDamageValue;
				if (angryDamage > MaxHp * 0.05)
				{
					isOverDamageParameter.Value = true;
				}
			}
		}
		else
		{
			// When not angry, every damage reaction adds one to DamageCount.
			if (null != damageCountParameter)
			{
				++damageCountParameter.Value;
			}
		}
	}

	public override void PlayMotionWalk()
	{
		// Motion 1 is used when angry and motion 8 otherwise. PlayMotionRun makes the same choice,
		// so walking and running look alike.
		if (IsAngry == true)
		{ 
			currentAnimationName = GetMotionName (1);
		}
		else
		{
			currentAnimationName = GetMotionName (8);
		}
		
		Motion.CrossFade(this.animation, currentAnimationName);
	}
	
	public override void PlayMotionRun()
	{
		if (IsAngry == true)
		{ 
			currentAnimationName = GetMotionName (1);
		}
		else
		{
			currentAnimationName = GetMotionName (8);
		}
		
		Motion.CrossFade(this.animation, currentAnimationName);
	}
	
	/// <summary>
	/// Both speed getters return the base run speed when angry and the base walk speed otherwise,
	/// so the walk and run modes share one speed.
	/// </summary>
	public override float GetWalkSpeed()
	{
		if(IsAngry == true)
			return base.GetRunSpeed();
		
		return base.GetWalkSpeed();
	}
	
	public override float GetRunSpeed()
	{
		if(IsAngry == true)
			return base.GetRunSpeed();
		
		return base.GetWalkSpeed();
	}
	
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		// Each turn lasts a random 1 to 2 seconds at speed 1.
		state.timer = Random.Range(1.0f, 2.0f);
		state.speed = 1.0f;
		StateContext.SetState(state);
		return state;
	}

	/// <summary>
	/// Before knock-down, clears tackle progress, DamageCount and angry damage, and erases the
	/// breath area at once. It then raises IsKnockDown, which doubles damage in
	/// ReceiveDamageUpRate, and calls OnCoolDownAngry.
	/// </summary>
	public void SetupKnockDown()
	{
		tackleTimer = 0f;
		syncTacklePosCount = 0;

		if (null != isAngryTackledParameter)
		{
			isAngryTackledParameter.Value = false;
		}

		if (null != isNormalTackledParameter)
		{
			isNormalTackledParameter.Value = false;
		}

		if (null != damageCountParameter)
		{
			damageCountParameter.Value = 0;
		}
		angryDamage = 0;

		if(null != bubbleBreathArea)
		{
			EraseAngleArea(bubbleBreathArea, 0.0f);
			bubbleBreathArea = null;
		}

		if (null != isKnockDownParameter)
		{
			isKnockDownParameter.Value = true;
		}

		OnCoolDownAngry();
	}

	/// <summary>
	/// Lowers IsOverDamage and IsKnockDown and zeroes angry damage, so the next angry phase builds
	/// up damage from scratch.
	/// </summary>
	public void ClearKnockDown()
	{
		angryDamage = 0;

		if (null != isOverDamageParameter)
		{
			isOverDamageParameter.Value = false;
		}

		if (null != isKnockDownParameter)
		{
			isKnockDownParameter.Value = false;
		}
	}

	public virtual void KnockDown()
	{
		KingCrabStateKnockDown	state	= new KingCrabStateKnockDown(this);
		StateContext.SetState(state);
	}

	public virtual void PlayKnockDownAnim()
	{
		MoveSpeed = 0f;
		animation.Stop();
		animation.Play(GetKnockDownAnimationName);
	}

	/// <summary>
	/// State ids used by this boss. KnockDown is compared against the current state id in
	/// ReceiveDamageUpRate.
	/// </summary>
	public enum StateID
	{
		Jump = 45,
		IdleWaterDive = 46,
		Angry = 47,
		KnockDown = 48,

		Max = 49,
	}

	///--------------------------------------------------------
	/// EVENT
	///--------------------------------------------------------
	/// Bubble breath.
	public void CreateBubbleBreath(object[] args)
	{
		// args[0] turns the breath on or off. When on, args[1] to args[3] shape the area, args[4]
		// is the hit-data index and args[5] the interval. When off, args[3] is passed to
		// EraseAngleArea. Casting to a wrongly boxed type throws.
		bool isEnable			= (bool)args[0];
		if(isEnable == true)
		{
			bubbleBreathArea			= CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
			StartCoroutine(BubbleBreathDamage((int)args[4], (float)args[5]));
		}
		else
		{
			if(bubbleBreathArea != null)
			{
				EraseAngleArea(bubbleBreathArea, (float)args[3]);
				bubbleBreathArea = null;
			}
		}
	}

	public void BubbleBreathDamage(object[] args)
	{
		int		attackID			= (int)args[0];
		float 	spaceTime			= (float)args[1];
		StartCoroutine(BubbleBreathDamage(attackID, spaceTime));
	}

	/// <summary>
	/// Waits half the interval, hurts every character inside the area, waits the other half and
	/// then starts itself again. With spaceTime 1.0, hits land at 0.5 s, 1.5 s, 2.5 s and so on.
	/// The chain ends at the first check that finds the area null.
	/// </summary>
	IEnumerator BubbleBreathDamage(int attackID, float spaceTime)
	{
		yield return new WaitForSeconds(spaceTime * 0.5f);
		if(bubbleBreathArea != null)
		{
			List<Character> charas	= bubbleBreathArea.GetCharactersInside(bubbleBreathArea.FilterOwner);
			// Each tick adds a new AttackCollision component to the area's object.
			AttackCollision ac		= bubbleBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying	= true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			// The hit data comes from the current attack only when one exists.
			if( currentAttack != null )
				ac.hit	= currentAttack.hitDatas[attackID];
			foreach(Character chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}
			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine(BubbleBreathDamage(attackID, spaceTime));
		}
	}

	/// <summary>
	/// Replaces the base angry handling with a KingCrabStateAngry state, passing it the duration
	/// and the angry skill name.
	/// </summary>
	protected override void Angry(float time)
	{
		KingCrabStateAngry state = new KingCrabStateAngry(this);
		state.Setup(time, GetAngrySkillName);
		StateContext.SetState(state);
	}

	/// <summary>
	/// Runs the base angry handling that the override bypasses, then clears the normal tackle flag,
	/// DamageCount and angry damage.
	/// </summary>
	protected void BaseAngry(float time)
	{
		base.Angry(time);

		if (null != isNormalTackledParameter)
		{
			isNormalTackledParameter.Value = false;
		}
		if (null != damageCountParameter)
		{
			damageCountParameter.Value = 0;
		}
		angryDamage = 0;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// After any action, hit mode is restored and the breath area is erased at once, which also
		// stops the damage coroutine.
		base.OnActionEnd(skill);
		
		SetHitMode(true);
		
		if(bubbleBreathArea != null)
		{
			EraseAngleArea(bubbleBreathArea, 0.0f);
			bubbleBreathArea = null;
		}
	}
}
