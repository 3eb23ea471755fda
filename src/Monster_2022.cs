/*
 * Boss with a hit-counting barrier, summoned adds, timed rules and a catch attack. Damage and
 * EvaluateDamageData spend barrierLife on each hit. While the barrier holds, damage is zeroed and
 * shown as guarded. Once a hit would empty it, the barrier breaks, stays down for
 * nonBarrierMaxTime seconds, and is then refilled by Update through ResetGurd. Update also lets
 * the AI pop adds when few enough are alive and the cooldown set by PopEnemy has run out, enables
 * a new rule 30 seconds after the last ApplyRule, and pulls friends toward catch points laid by
 * CreateCatchPos. AI parameters looked up in Start, or later in Update, carry these flags to the
 * AI controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2022 : BossMonster
{
	private const float barrierBreakIntervalTime = 2f;
	/// <summary>
	/// Seconds of pop cooldown after PopEnemy, also reused as the wait before a new rule becomes
	/// valid.
	/// </summary>
	private const float WaitPopMonsterTime = 30f;
	/// <summary>
	/// Adds spawned per PopEnemy, also counted against popLimit in UpdatePopMonster.
	/// </summary>
	private const int popNum = 2;

	private GurdStatus gurdStatus;

	/// <summary>
	/// Barrier hit count restored by ResetGurd; Start replaces it from stage data.
	/// </summary>
	private int barrierMaxLife = 5;

	/// <summary>
	/// Seconds the barrier stays down before Update refills it; Start replaces it with stage val2
	/// when that is positive.
	/// </summary>
	private float nonBarrierMaxTime = 3f;

	private AISystem.BoolParameter isBarrierParameter;

	/// <summary>
	/// Remaining barrier hits, lowered in EvaluateDamageData and clamped at 0.
	/// </summary>
	private int barrierLife;

	private bool isBarrier = true;

	private float nonBarrierTime;

	/// <summary>
	/// barrierLife thresholds for the yellow and red guard effects, set by ResetGurd to 60% and 20%
	/// of barrierMaxLife, floored.
	/// </summary>
	private int yellowGurdTime;

	private int redGurdTime;

	/// <summary>
	/// True while catch points exist; Update then pulls friends toward them.
	/// </summary>
	private bool isAttracted;

	/// <summary>
	/// One entry per friend recorded by CreateCatchPos, matched back to characters by name.
	/// </summary>
	private List<CatchPos> catchPosList = new List<CatchPos>();

	/// <summary>
	/// Stage entry cloned by PopEnemy; stays null when no matching entry exists, and then popping
	/// is skipped.
	/// </summary>
	private InGameManager.Enemy popMonsterData;

	/// <summary>
	/// Largest number of adds allowed alive after a pop; SetLimitPop changes it.
	/// </summary>
	private int popLimit = 2;

	/// <summary>
	/// Cooldown before the next pop; it counts down only while IsValidPop is false.
	/// </summary>
	private float popMonsterTimer;

	private EffectController gurdEffect;

	private Transform gurdTrans;

	/// <summary>
	/// Picks the key that matches live adds to popMonsterData: clusterId when true, val1 when
	/// false.
	/// </summary>
	private bool isTrigger;

	private AIRuntimeController aiRuntimeController;

	private AISystem.BoolParameter isValidPopParameter;

	private AISystem.BoolParameter isValidRuleParameter;

	private AISystem.IntParameter ruleNoSkillCountParameter;

	/// <summary>
	/// Seconds since the last ApplyRule, compared against WaitPopMonsterTime.
	/// </summary>
	private float timeFromPreviosRule;

	private int ruleNoSkillCount;

	/// <summary>
	/// Guard effect stage; UpdateGurdEffect moves it from Green to Yellow to Red as barrierLife
	/// falls.
	/// </summary>
	enum GurdStatus
	{
		Green,
		Yellow,
		Red,
		WaitForGurd
	}

	enum RuleType
	{
		NoRolling,
		NoSkill,
		NoCharaChange
	}

	/// <summary>
	/// Spot where a friend stood when CreateCatchPos ran, together with its marker effect.
	/// </summary>
	class CatchPos
	{
		public EffectController efc;

		public Vector3 pos = Vector3.zero;

		public string charaName = string.Empty;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// Guard effects attach here; PlayEffectGurd falls back to the boss transform if it is not
		// found.
		gurdTrans = SearchTransform("Root");

		// Both the barrier size and the add lookup depend on appear: entries with appear 0 read
		// val1, all others read clusterId.
		if (stageEnemyData.data.appear == 0)
		{
			barrierMaxLife = stageEnemyData.data.val1;
		}
		else
		{
			barrierMaxLife = stageEnemyData.data.clusterId;
		}
		if (0 < stageEnemyData.data.val2)
		{
			nonBarrierMaxTime = stageEnemyData.data.val2;
		}

		ResetGurd(barrierMaxLife);

		InGameManager.Stage stage = null;
		// Finds the stage whose enemy list holds this boss's entry; without one, popMonsterData
		// stays null.
		foreach (var s in Singleton<InGameManager>.I.stages)
		{
			if (s.Value.enemies.Contains(stageEnemyData))
			{
				stage = s.Value;
				break;
			}
		}
		if (null != stage)
		{
			if (stageEnemyData.data.appear == 0)
			{
				// The add is the appear-6 entry in the same group, keyed either by val1 999 or by
				// the next clusterId. isTrigger records which key was used, so UpdatePopMonster
				// counts live adds the same way.
				popMonsterData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group
				                                    && o.data.val1 == 999
				                                    && o.data.appear == 6);
				isTrigger = false;
			}
			else
			{
				popMonsterData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group
				                                    && o.data.clusterId == stageEnemyData.data.clusterId + 1
				                                    && o.data.appear == 6);
				isTrigger = true;
			}
		}

		// AI flags start false; if the controller is not ready yet, Update repeats this lookup
		// later.
		EnemyAIController m = controller as EnemyAIController;
		if (null != m)
		{
			aiRuntimeController = m.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
				if (null != isValidPopParameter)
				{
					isValidPopParameter.Value = false;
				}

				isValidRuleParameter = aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter;
				if (null != isValidRuleParameter)
				{
					isValidRuleParameter.Value = false;
				}

				ruleNoSkillCountParameter = aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
				if (null != ruleNoSkillCountParameter)
				{
					ruleNoSkillCountParameter.Value = ruleNoSkillCount;
				}
			}
		}
	}

	/// <summary>
	/// Refills the barrier and restarts the effect as Green. Thresholds come from barrierMaxLife,
	/// not from maxLife. With 5, yellow is floor(3.0)=3 and red is floor(1.0)=1.
	/// </summary>
	void ResetGurd(int maxLife)
	{
		barrierLife = maxLife;
		isBarrier = true;
		nonBarrierTime = 0f;
		gurdStatus = GurdStatus.Green;
		yellowGurdTime = Mathf.FloorToInt(barrierMaxLife * 0.6f);
		redGurdTime = Mathf.FloorToInt(barrierMaxLife * 0.2f);
		StopEffect(gurdEffect);
		gurdEffect = PlayEffectGurd(Effect.GreenGuard);
	}

	EffectController PlayEffectGurd(Effect effect)
	{
		return PlayEffectGurd((int)effect);
	}

	/// <summary>
	/// Returns null when no effect manager exists or creation fails; otherwise parents the effect
	/// to gurdTrans with an identity local transform.
	/// </summary>
	EffectController PlayEffectGurd(int id)
	{
		if (!Singleton<EffectManager>.IsValid())
		{
			return null;
		}

		if (gurdTrans == null)
		{
			gurdTrans = myTransform;
		}
		EffectController efc = Singleton<EffectManager>.I.Create(id, gurdTrans);
		if (efc == null)
		{
			return null;
		}

		efc.Parent = gurdTrans;
		efc.LocalPosition = Vector3.zero;
		efc.LocalRotation = Quaternion.identity;
		efc.LocalScale = Vector3.one;

		return efc;
	}

	protected override void Update()
	{
		base.Update();

		// Barrier downtime advances only while alive; once it passes nonBarrierMaxTime (3 s by
		// default), the barrier comes back full.
		if (!isBarrier)
		{
			if (!IsDead())
			{
				nonBarrierTime += Singleton<TimeManager>.I.DeltaTime3D;

				if (nonBarrierMaxTime < nonBarrierTime)
				{
					ResetGurd(barrierMaxLife);
				}
			}
		}

		// Runs only until the controller is found. The first success also sets the AI flags and
		// resets the boss to a visible, hittable idle state with nothing caught.
		if (aiRuntimeController == null)
		{
			EnemyAIController m = controller as EnemyAIController;
			if (null != m)
			{
				aiRuntimeController = m.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
					if (null != isValidPopParameter)
					{
						isValidPopParameter.Value = false;
					}

					isValidRuleParameter = aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter;
					if (null != isValidRuleParameter)
					{
						isValidRuleParameter.Value = false;
					}

					ruleNoSkillCountParameter = aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
					if (null != ruleNoSkillCountParameter)
					{
						ruleNoSkillCountParameter.Value = ruleNoSkillCount;
					}

					ReleaseAllCatchCharacter(false);
					SetShowRender(true);
					SetHitMode(true);
					Idle(false);
				}
			}
		}

		// The rule becomes valid once 30 seconds have passed since the last ApplyRule or since
		// spawn; ApplyRule clears it again.
		timeFromPreviosRule += Singleton<TimeManager>.I.DeltaTime3D;

		if (WaitPopMonsterTime < timeFromPreviosRule
		    && null != isValidRuleParameter
		    && !isValidRuleParameter.Value)
		{
			isValidRuleParameter.Value = true;
		}

		// Moves each active, living friend that has a catch point toward it at 2 units per second
		// on the horizontal plane. A friend standing on its point gets a zero vector from
		// Normalize and stays put.
		if (isAttracted)
		{
			foreach (var chara in Singleton<CharacterManager>.I.GetFriends())
			{
				if (!chara.gameObject.activeInHierarchy) continue;
				if (chara.IsDead()) continue;
				if (!chara.characterController.enabled) continue;

				var pos = catchPosList.Find(cp => cp.charaName == chara.name);
				if (pos == null)
				{
					continue;
				}

				var velocity = chara.myTransform.position - pos.pos;
				velocity.y = 0;
				velocity.Normalize();
				chara.characterController.SimpleMove(-velocity * 2f);
			}
		}

		UpdateGurdEffect();
		UpdatePopMonster();
	}

	/// <summary>
	/// The else-if chain takes at most one step per frame, so a drop from Green straight to low
	/// life passes through Yellow first. With max life 5 and life falling to 1, one frame turns
	/// Yellow and the next turns Red.
	/// </summary>
	void UpdateGurdEffect()
	{
		if (!isBarrier) return;
		if (IsDead()) return;

		// Reached only from WaitForGurd; it restores Green while life is above the yellow
		// threshold.
		if (yellowGurdTime < barrierLife && gurdStatus == GurdStatus.WaitForGurd)
		{
			gurdStatus = GurdStatus.Green;
			StopEffect(gurdEffect);
			gurdEffect = PlayEffectGurd(1950);
		}
		else if (barrierLife <= yellowGurdTime && gurdStatus == GurdStatus.Green)
		{
			gurdStatus = GurdStatus.Yellow;
			StopEffect(gurdEffect);
			gurdEffect = PlayEffectGurd(1951);
		}
		else if (barrierLife <= redGurdTime && gurdStatus == GurdStatus.Yellow)
		{
			gurdStatus = GurdStatus.Red;
			StopEffect(gurdEffect);
			gurdEffect = PlayEffectGurd(1952);
		}
	}

	void UpdatePopMonster()
	{
		// Live adds are counted by the same key that Start used to find popMonsterData.
		if (popMonsterData == null) return;

		var friends = new List<Character>();
		if (isTrigger)
		{
			friends = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(o => o.stageEnemyData.data.group == popMonsterData.data.group
			                                                                  && o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId
			                                                                  && o.stageEnemyData.data.appear == popMonsterData.data.appear);
		}
		else
		{
			friends = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(o => o.stageEnemyData.data.group == popMonsterData.data.group
			                                                                  && o.stageEnemyData.data.val1 == popMonsterData.data.val1
			                                                                  && o.stageEnemyData.data.appear == popMonsterData.data.appear);
		}

		// The AI may pop once the cooldown is over, but not while live adds plus a fresh pair
		// would exceed popLimit. With popLimit 2, no adds gives 0+2=2, which is allowed; one add
		// gives 3, which is blocked.
		if (null != isValidPopParameter)
		{
			// While the flag is false and time remains, the timer counts down and clamps at 0; on
			// the next frame the else branch sets the flag true.
			if (!isValidPopParameter.Value && 0f < popMonsterTimer)
			{
				popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= popMonsterTimer)
				{
					popMonsterTimer = 0f;
				}
			}
			else
			{
				isValidPopParameter.Value = true;
			}

			if (friends.Count + popNum > popLimit)
			{
				isValidPopParameter.Value = false;
			}
		}
		if (null != ruleNoSkillCountParameter)
		{
			ruleNoSkillCountParameter.Value = ruleNoSkillCount;
		}
	}

	/// <summary>
	/// Hits against a raised barrier deal nothing and show as guarded unless the hit would empty
	/// it. Only the original or standalone copy can break it; on other copies every such hit stays
	/// guarded. Damage without an attacker passes through untouched.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		var state = StateContext.CurrentState as CharacterStateAction;
		int dtBarrierAttackNum = GetDtBarrierAttackNum(damage);

		if (isBarrier && damage.Attacker != null)
		{
			// For example, barrierLife 2 and a hit counting 3 breaks the barrier. If the boss is
			// in enemy skill 6 at that moment, it switches to the act_12022008 action and returns
			// 0 before base.Damage runs.
			if (barrierLife <= dtBarrierAttackNum && (IsOriginal || IsStandalone))
			{
				if (state != null && state.SkillId == GetEnemySkillId(6))
				{
					CharacterStateAction next = new CharacterStateAction(this);
					next.SetupSkillPath("act_12022008");
					StateContext.SetState(next);
					return 0;
				}

				damage.IsShieldBreak = true;
			}
			else
			{
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
				damage.IsGuard = true;
			}
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// Spends barrier hits on every evaluated hit, clamped at 0, so barrierLife 2 minus 3 gives 0.
	/// A marked shield break lowers the barrier, starts its downtime and drops the guard effect.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		int dtBarrierAttackNum = GetDtBarrierAttackNum(damage);
		barrierLife = barrierLife - dtBarrierAttackNum > 0 ? barrierLife - dtBarrierAttackNum : 0;

		if (damage.IsShieldBreak)
		{
			damage.shieldBreakEffectId = 1869;
			isBarrier = false;
			nonBarrierTime = 0f;
			StopEffect(gurdEffect);
			gurdEffect = null;
		}

		return base.EvaluateDamageData(damage);
	}

	/// <summary>
	/// Lowers the barrier like a shield break but plays the given effect; the downtime restarts, so
	/// Update refills the barrier after nonBarrierMaxTime.
	/// </summary>
	public void BreakGuard(int efId)
	{
		isBarrier = false;
		nonBarrierTime = 0f;
		PlayEffect(efId, this.name, Vector3.zero);
		StopEffect(gurdEffect);
	}

	/// <summary>
	/// Catch points and the roulette effect last only until the current action ends.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		DeleteCatchPos();
		DeleteRouletteEffect();

		base.OnActionEnd(skill);
	}

	/// <summary>
	/// Refills the barrier to barrierMaxLife.
	/// </summary>
	public void SetPopMonsterDamageCount(int count)
	{
		ResetGurd(barrierMaxLife);
	}

	public void SetLimitPop(int limit)
	{
		popLimit = limit;
	}

	/// <summary>
	/// Restarts the 30-second rule wait and clears IsValidRule, so the AI must wait before the next
	/// rule.
	/// </summary>
	public void ApplyRule(object[] args)
	{
		ApplyRule();

		timeFromPreviosRule = 0f;
		if (null != isValidRuleParameter)
		{
			isValidRuleParameter.Value = false;
		}
		DeleteRouletteEffect();
	}

	public void DrowRoulette(int effId)
	{
		DrawRoulette(effId);
	}

	/// <summary>
	/// Looks the parameter up again on each call, so the AI sees the new count.
	/// </summary>
	public void NoSkillCountIncl()
	{
		ruleNoSkillCount++;
		if (aiRuntimeController != null)
		{
			ruleNoSkillCountParameter = aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
			if (ruleNoSkillCountParameter != null)
			{
				ruleNoSkillCountParameter.Value = ruleNoSkillCount;
			}
		}
	}

	/// <summary>
	/// Starts a stepped warp in a random horizontal direction, lasting 2 seconds at speed 4. Type 0
	/// picks the first start animation; any other value picks the second.
	/// </summary>
	public void Warp(int type)
	{
		var state = new MonsterStateWarp(this);
		state.startAnimationName = type == 0 ? "anm_12022005" : "anm_12022006";
		state.endAnimationName = "anm_12022007";
		state.moveTime = 2f;
		state.moveSpeed = state.moveTime * 2f;
		state.stepMove = true;
		state.moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
		state.moveDirection.y = 0;
		StateContext.SetState(state);
	}

	public override void OnWarpStartAnimationBegin()
	{
		PlayEffect(Effect.DarkTeacherWarpStart, this.name, Vector3.zero);

		base.OnWarpStartAnimationBegin();
	}

	/// <summary>
	/// Spawns popNum copies of popMonsterData at two named transforms given in args. If either
	/// transform or the add entry is missing, nothing spawns and the cooldown is unchanged. In
	/// synchronized co-op, only the room owner spawns and broadcasts the positions.
	/// </summary>
	void PopEnemy(object[] args)
	{
		var popPointNames = new string[] { (string)args[0], (string)args[1] };
		var popPointTrans = new Transform[2];
		for (int i = 0; i < popPointTrans.Length; i++)
		{
			popPointTrans[i] = SearchTransform(popPointNames[i]);
			if (null == popPointTrans[i])
			{
				return;
			}
		}

		if (popMonsterData == null) return;

		bool coopPlay = CoopManager.IsSynchronize;
		bool isOwner = coopPlay && Singleton<CoopManager>.I.IsRoomOwner();
		if (coopPlay && !isOwner) return;

		QuestGenerateModel.Stage.Enemy data = ((InGameManager.Enemy)baseData).data;
		if (data == null) return;

		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if (null == spawnPoint) return;

		// All copies share popMonsterData's spawnId, so the dictionary holds one list of two
		// entries.
		var enemyDic = new Dictionary<int, List<InGameManager.Enemy>>();
		if (enemyDic.ContainsKey(popMonsterData.data.spawnId) == false)
		{
			enemyDic.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}

		for (int i = 0; i < popNum; i++)
		{
			InGameManager.Enemy popData = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
			popData.isItemDroped = true;
			enemyDic[popData.data.spawnId].Add(popData);
		}

		foreach (KeyValuePair<int, List<InGameManager.Enemy>> kvp in enemyDic)
		{
			var ids = Singleton<StageManager>.I.SpawnEnemies(kvp, false, false);
			if (ids == null)
			{
				continue;
			}
			// Pairs each spawned id with its index, so the i-th add goes to the i-th pop point.
			foreach(var id in ids.Select((v, i) => new { v, i }))
			{
				Monster popEnemy = Singleton<StageManager>.I.GetStageObject(id.v) as Monster;
				if (null == popEnemy) continue;

				if (TargetObject != null)
				{
					popEnemy.AddHate(TargetObject, 0f, 1f);
				}

				if (popPointNames.Length <= id.i) continue;

				Vector3 correctPos = popPointTrans[id.i].position;
				correctPos = CharacterUtility.CorrectPosition(correctPos, myTransform.position, popEnemy);

				// A pop point must have stage ground below it and stage geometry in all four
				// horizontal directions; otherwise the add is placed at the boss.
				int layerMask = 0;
				layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
				layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
				if (!Physics.Raycast(new Ray(correctPos, Vector3.down), Mathf.Infinity, layerMask))
				{
					correctPos = myTransform.position;
				}
				else if (!Physics.Raycast(new Ray(correctPos, Vector3.forward), Mathf.Infinity, layerMask)
				         || !Physics.Raycast(new Ray(correctPos, Vector3.back), Mathf.Infinity, layerMask)
				         || !Physics.Raycast(new Ray(correctPos, Vector3.right), Mathf.Infinity, layerMask)
				         || !Physics.Raycast(new Ray(correctPos, Vector3.left), Mathf.Infinity, layerMask))
				{
					correctPos = myTransform.position;
				}

				popEnemy.myTransform.position = correctPos;
				popEnemy.myTransform.rotation = myTransform.rotation;
				if (coopPlay)
				{
					Coop_Model_Position args_send = new Coop_Model_Position();
					args_send.position = popEnemy.myTransform.position;
					args_send.direction = popEnemy.myTransform.rotation.eulerAngles.y;
					args_send.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(popEnemy);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(args_send);
				}
			}
		}

		// Starts the 30-second cooldown that UpdatePopMonster counts down.
		popMonsterTimer = WaitPopMonsterTime;
	}

	/// <summary>
	/// Records each valid friend's current position with a marker effect. Entries keep appending
	/// until DeleteCatchPos, and the pull in Update uses the first entry found by name.
	/// </summary>
	public void CreateCatchPos(int effectId)
	{
		var charas = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (var chara in charas)
		{
			var pos = new CatchPos();
			pos.pos = chara.myTransform.position;
			pos.efc = Singleton<EffectManager>.I.Create(effectId, pos.pos, Quaternion.identity);
			pos.charaName = chara.name;
			catchPosList.Add(pos);
		}

		if (0 < catchPosList.Count)
		{
			isAttracted = true;
		}
	}

	/// <summary>
	/// Destroys the markers, empties the list and stops the pull in Update.
	/// </summary>
	public void DeleteCatchPos()
	{
		foreach (var catchPos in catchPosList)
		{
			if (catchPos == null)
			{
				continue;
			}
			if (null != catchPos.efc)
			{
				Singleton<EffectManager>.I.Destroy(catchPos.efc);
			}
		}
		catchPosList.Clear();
		isAttracted = false;
	}

	/// <summary>
	/// Releases earlier catches, then grabs locally controlled, non-predation friends near any
	/// catch point. args holds the range and the name of the holding transform. With range 3, a
	/// friend is caught when the squared distance from its center is under 9. The inner loop stops
	/// at the friend's first successful catch.
	/// </summary>
	public void CatchChara(object[] args)
	{
		ReleaseAllCatchCharacter(false);

		if (0 >= catchPosList.Count)
		{
			return;
		}

		float range = (float)args[0];
		string name = (string)args[1];
		var catchTrans = SearchTransform(name);
		if (null == catchTrans)
		{
			return;
		}
		SetCatchTransform(catchTrans);

		var charas = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (var chara in charas)
		{
			if (!chara.IsOriginal && !chara.IsStandalone) continue;
			if (chara.IsPredation()) continue;

			foreach (var catchPos in catchPosList)
			{
				if ((chara.GetCenterPosition() - catchPos.pos).sqrMagnitude < (range * range)
					&& CatchCharacter(chara))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Hits every caught character with a box collision built from attackId.
	/// </summary>
	public void CatchDamage(int attackId)
	{
		if (GetCatchCharacters() == null)
		{
			return;
		}
		AttackCollision collision = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one);
		foreach (var t in GetCatchCharacters())
		{
			t.BeHurt(t.GetWeakPointTransform(this).gameObject, collision);
		}
	}

	public void ReleaseCatch()
	{
		DeleteCatchPos();
		ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// Skips the base release after enemy skill 8 when no action is running.
	/// </summary>
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		if (skill != null)
		{
			if (!IsActingAction() && GetEnemySkillId(8) == skill.skillId)
			{
				return;
			}
		}
		base.OnActionEndRelease(skill);
	}

	public override bool IsValidCatchCharacter(Character target)
	{
		if (!isValidCatchCharacterBase(target))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Stops the guard effect before the boss is destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		StopEffect(gurdEffect);

		base.OnDestroy();
	}
}
