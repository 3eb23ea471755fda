/*
 * A boss that is shielded while its option-part enemies are alive and have not been fired. It
 * exchanges state with an AI runtime controller through named parameters and a "TimerPop" timer.
 * Each frame UpdatePopOptParts decides the guard, UpdateGuardBarrier shows or breaks the barrier
 * and restarts the timer, and UpdateAngry says whether anger is allowed. Damage asks
 * isValidDamage. PopOptParts spawns copies of the parts at child "EffectN_pos" points, and
 * ShootOptParts fires matching Monster_2036 parts, which ends the guard. Mode requests pass
 * through a MonsterStateModeChange state that calls back into OnModeChange.
 */
using UnityEngine;

public class Monster_2021 : BossMonster
{
	private enum eMode
	{
		FirstSetup = 0,
		AttackStart = 1,
		AttackEnd = 2
	}

	private const float STAMINA_MAX = 100f;

	private const int OPT_NUM_MAX = 6;

	/// <summary>
	/// Stage data for the option parts, collected in Start in val1 order 1 to 6. Entry i is paired
	/// with popPosTransformList entry i.
	/// </summary>
	private System.Collections.Generic.List<InGameManager.Enemy> popOptPartsDataList = new System.Collections.Generic.List<InGameManager.Enemy>();

	/// <summary>
	/// Spawn points found under the model, from Effect1_pos upward until the first name that is
	/// missing.
	/// </summary>
	private System.Collections.Generic.List<Transform> popPosTransformList = new System.Collections.Generic.List<Transform>();

	private AIRuntimeController aiRuntimeController;

	private AISystem.BoolParameter aiParamIsAngry;

	private AISystem.BoolParameter aiParamIsValidAngry;

	private AISystem.FloatParameter aiParamStamina;

	private AISystem.BoolParameter aiParamIsValidPopOptParts;

	private AISystem.IntParameter aiParamPopCountOptParts;

	/// <summary>
	/// True while at least one option part is alive and none has been fired; it blocks damage.
	/// </summary>
	private bool isOptGuard;

	/// <summary>
	/// Set by ShootOptParts and cleared by PopOptParts. While set, the guard stays down even if
	/// parts remain.
	/// </summary>
	private bool isOptShooted;

	private EffectController effectGuardBarrier;

	private EffectController effectDangerousAura;

	/// <summary>
	/// Base rotate speed, restored at the end of every action and captured from RotateSpeed in
	/// FirstSetup.
	/// </summary>
	private float paramRotateSpeed = 3f;

	/// <summary>
	/// Unscaled run speed, so that SetupMotionSpeed scales from it instead of compounding. For
	/// example, 4 at speed 1.5 gives a RunSpeed of 6.
	/// </summary>
	private float paramRunSpeed = 4f;

	private float paramAngryHpRate = 0.6f;

	private float paramPopWaitTime = 5f;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (null != enemyAIController)
		{
			aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				// Each AI parameter is looked up by name and reset only if it exists. A missing
				// one leaves its field null, and every later use checks for null.
				aiParamIsAngry = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("isAngry");
				if (null != aiParamIsAngry)
				{
					aiParamIsAngry.Value = false;
				}
				aiParamIsValidAngry = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("isValidAngry");
				if (null != aiParamIsValidAngry)
				{
					aiParamIsValidAngry.Value = false;
				}
				aiParamStamina = (AISystem.FloatParameter)aiRuntimeController.controller.GetParameter("Stamina");
				if (null != aiParamStamina)
				{
					aiParamStamina.Value = 100f;
				}
				aiParamPopCountOptParts = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("PopCount");
				if (null != aiParamPopCountOptParts)
				{
					aiParamPopCountOptParts.Value = 0;
				}
				aiParamIsValidPopOptParts = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPop");
				if (null != aiParamIsValidPopOptParts)
				{
					aiParamIsValidPopOptParts.Value = false;
				}
				aiRuntimeController.timers.Add("TimerPop", 0f);
			}
		}
		for (int i = 1; i <= 6; i++)
		{
			Transform item = StageObject.FindTransformInChildren(myTransform, "Effect" + i + "_pos");
			if (item == null)
			{
				break;
			}
			popPosTransformList.Add(item);
		}
		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (stage != null)
			{
				int idxVal;
				for (idxVal = 1; idxVal <= 6; idxVal++)
				{
					// A part entry matches the boss's group, has appear 6, uses the next clusterId
					// and has val1 equal to the slot. Missing slots are skipped, so the list can
					// be shorter than six.
					InGameManager.Enemy enemy = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == stageEnemyData.data.group && o.data.appear == 6 && o.data.clusterId == stageEnemyData.data.clusterId + 1 && o.data.val1 == idxVal);
					if (enemy != null)
					{
						popOptPartsDataList.Add(enemy);
					}
				}
			}
		}
		if (stageEnemyData.data.val2 > 0)
		{
			// val2 is a percentage anger threshold, so 60 gives 0.6. val1 is the pop wait in
			// seconds. Values of zero or less keep the defaults.
			paramAngryHpRate = (float)stageEnemyData.data.val2 * 0.01f;
		}
		if (stageEnemyData.data.val1 > 0)
		{
			paramPopWaitTime = (float)stageEnemyData.data.val1 * 1f;
		}
	}

	protected override void SetupShadow()
	{
		// Shadow bones are searched only when none are registered yet.
		if (shadows.Count == 0)
		{
			string[] parts = new string[2] { "spine02", "tail01" };
			SearchShadows(parts, myTransform, ref shadows);
		}
		base.SetupShadow(1f);
	}

	protected override bool CanKnockBack()
	{
		return false;
	}

	public override void PlayMotionWalk()
	{
		PlayMotionRun();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		RotateSpeed = paramRotateSpeed;
	}

	public override void SetupMotionSpeed(float speed)
	{
		base.SetupMotionSpeed(speed);
		// Always scales from paramRunSpeed, not from the current RunSpeed.
		RunSpeed = paramRunSpeed * speed;
	}

	public override bool IsSpeedUpEnableMotion(string name)
	{
		if (name == "anm_12021008" || name == "anm_12021100" || name == "anm_12021101" || name == "anm_12021113" || name == "anm_12021200" || name == "anm_12021201" || name == "anm_12021202" || name == "anm_12021203" || name == "anm_12021204")
		{
			return true;
		}
		return false;
	}

	protected override void Update()
	{
		base.Update();
		UpdatePopOptParts();
		UpdateGuardBarrier();
		UpdateAngry();
		// This block is a one-time late bind for when Start found no AI controller. Once
		// aiRuntimeController is set, the method returns here every frame. A late bind repeats the
		// Start resets, then also frees held characters, shows the model, enables hits and idles.
		if (null != aiRuntimeController)
		{
			return;
		}
		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (!(null != enemyAIController))
		{
			return;
		}
		aiRuntimeController = enemyAIController.aiRuntimeController;
		if (!(null != aiRuntimeController))
		{
			return;
		}
		aiParamIsAngry = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("isAngry");
		if (null != aiParamIsAngry)
		{
			aiParamIsAngry.Value = false;
		}
		aiParamIsValidAngry = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("isValidAngry");
		if (null != aiParamIsValidAngry)
		{
			aiParamIsValidAngry.Value = false;
		}
		aiParamStamina = (AISystem.FloatParameter)aiRuntimeController.controller.GetParameter("Stamina");
		if (null != aiParamStamina)
		{
			aiParamStamina.Value = 100f;
		}
		aiParamPopCountOptParts = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("PopCount");
		if (null != aiParamPopCountOptParts)
		{
			aiParamPopCountOptParts.Value = 0;
		}
		aiParamIsValidPopOptParts = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPop");
		if (null != aiParamIsValidPopOptParts)
		{
			aiParamIsValidPopOptParts.Value = false;
		}
		aiRuntimeController.timers.Add("TimerPop", 0f);
		ReleaseAllCatchCharacter(false);
		SetShowRender(true);
		SetHitMode(true);
		Idle(false);
	}

	private void ModeChange(eMode mode)
	{
		ModeChange((int)mode);
	}

	private void ModeChange(int mode)
	{
		// Only the original or standalone instance changes mode, and never while dead. The
		// resulting state later calls OnModeChange with the same mode.
		if (IsOriginal || IsStandalone)
		{
			if (!(base.StateContext.CurrentState is CharacterStateDead))
			{
				Idle(false);
				MonsterStateModeChange monsterStateModeChange = new MonsterStateModeChange(this);
				monsterStateModeChange.Setup(mode, 0, 0f);
				base.StateContext.SetState(monsterStateModeChange);
			}
		}
	}

	public override void OnModeChange(int mode)
	{
		switch (mode)
		{
		// Mode 0 records the current speeds as the base values. Modes 1 and 2 call empty handlers,
		// and other values do nothing.
		case 0:
			subAiMsgFirstSetup();
			break;
		case 1:
			subAiMsgAttackStart();
			break;
		case 2:
			subAiMsgAttackEnd();
			break;
		}
	}

	private void AiMsgPlayAction(int actionId)
	{
		// The action path is "act_" plus the id, so an id of 5 gives "act_5".
		string actionPath = "act_" + actionId;
		CharacterStateAction characterStateAction = new CharacterStateAction(this);
		characterStateAction.SetupSkillPath(actionPath, ActingActionMode.Normal);
		base.StateContext.SetState(characterStateAction);
	}

	private void AiMsgFirstSetup()
	{
		ModeChange(eMode.FirstSetup);
	}

	public void AiMsgAttackStart()
	{
		ModeChange(eMode.AttackStart);
	}

	public void AiMsgAttackEnd()
	{
		ModeChange(eMode.AttackEnd);
	}

	private void subAiMsgFirstSetup()
	{
		paramRotateSpeed = RotateSpeed;
		paramRunSpeed = RunSpeed;
	}

	public void subAiMsgAttackStart()
	{
	}

	public void subAiMsgAttackEnd()
	{
	}

	private void SetRotateSpeed(float spd)
	{
		RotateSpeed = spd;
	}

	/// <summary>
	/// A full refill also ends anger through OnCoolDownAngry.
	/// </summary>
	private void StaminaRecovery()
	{
		if (null != aiParamStamina)
		{
			aiParamStamina.Value = 100f;
		}
		OnCoolDownAngry();
	}

	private void StaminaSpend(float value)
	{
		if (null != aiParamStamina)
		{
			// There is no lower bound here: 100 minus 120 leaves -20.
			aiParamStamina.Value -= value;
		}
	}

	protected void UpdateAngry()
	{
		if (null != aiParamIsValidAngry)
		{
			// Anger becomes allowed once HpRate is at or below the threshold, for example 0.55
			// against 0.6.
			aiParamIsValidAngry.Value = paramAngryHpRate >= HpRate;
		}
	}

	protected override void OnStartAngry()
	{
		base.OnStartAngry();
		EffectController angryEffect = behaviourAngry.AngryEffect;
		if (angryEffect != null)
		{
			// The angry effect's lifetime is matched to the anger duration.
			angryEffect.SetLifeTime(behaviourAngry.AngryTime);
		}
		SetupAttackSpeedRate(1.5f);
		SetForceAttackMode(true);
		// The aura is created only if none exists, so repeated anger starts do not stack it.
		// OnCoolDownAngry stops it and clears the field.
		if (null == effectDangerousAura)
		{
			effectDangerousAura = PlayEffect(5750, "spine01", Vector3.zero);
			if (null != effectDangerousAura)
			{
				effectDangerousAura.LocalPosition = Vector3.zero;
				effectDangerousAura.LocalScale = myTransform.localScale;
				effectDangerousAura.PlayDefault();
			}
		}
	}

	public override void OnCoolDownAngry()
	{
		base.OnCoolDownAngry();
		ResetAttackSpeedRate();
		SetForceAttackMode(false);
		if (null != effectDangerousAura)
		{
			StopEffect(effectDangerousAura);
			effectDangerousAura = null;
		}
	}

	private bool isValidDamage()
	{
		// Damage gets through when IsValidPop reports that no parts are alive, or when the guard
		// is off. It is blocked only while parts guard and IsValidPop is false or missing.
		if (null != aiParamIsValidPopOptParts && aiParamIsValidPopOptParts.Value)
		{
			return true;
		}
		if (!isOptGuard)
		{
			return true;
		}
		return false;
	}

	public override int Damage(DamageData damage)
	{
		if (!isValidDamage())
		{
			// A blocked hit plays the guard sound and reaches base.Damage with zero damage and
			// IsGuard set.
			Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0f);
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
			damage.IsGuard = true;
		}
		return base.Damage(damage);
	}

	protected void UpdateGuardBarrier()
	{
		if (!isValidDamage())
		{
			// Only one barrier effect is kept while damage is blocked.
			if (null == effectGuardBarrier)
			{
				effectGuardBarrier = PlayEffect(5477, "spine01", Vector3.zero);
				if (null != effectGuardBarrier)
				{
					effectGuardBarrier.LocalPosition = Vector3.zero;
					effectGuardBarrier.LocalScale = myTransform.localScale;
					effectGuardBarrier.PlayDefault();
				}
			}
		}
		else if (null != effectGuardBarrier)
		{
			// When the guard drops, the barrier is stopped and a break effect plays. "TimerPop" is
			// removed and re-added so it restarts from paramPopWaitTime, then the break sound
			// plays.
			StopEffect(effectGuardBarrier);
			effectGuardBarrier = null;
			PlayEffect(5478, "spine01", Vector3.zero);
			if (null != effectGuardBarrier)
			{
				effectGuardBarrier.LocalPosition = Vector3.zero;
				effectGuardBarrier.LocalScale = myTransform.localScale;
				effectGuardBarrier.PlayDefault();
			}
			if (null != aiRuntimeController)
			{
				aiRuntimeController.timers.Remove("TimerPop");
				aiRuntimeController.timers.Add("TimerPop", paramPopWaitTime);
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.shield_break, false, 0f);
		}
	}

	protected void UpdatePopOptParts()
	{
		// With no part data the boss never guards.
		if (popOptPartsDataList.Count <= 0)
		{
			isOptGuard = false;
			return;
		}
		System.Collections.Generic.List<Character> list = new System.Collections.Generic.List<Character>();
		// Counts live enemies that share the first part entry's group, appear and cluster; val1 is
		// not compared, so all parts count together.
		list = Singleton<CharacterManager>.I.GetEnemies().FindAll((Character o) => o.stageEnemyData.data.group == popOptPartsDataList[0].data.group && o.stageEnemyData.data.appear == popOptPartsDataList[0].data.appear && o.stageEnemyData.data.clusterId == popOptPartsDataList[0].data.clusterId);
		if (0 < list.Count && !isOptShooted)
		{
			isOptGuard = true;
		}
		else
		{
			isOptGuard = false;
		}
		if (!(null == aiParamIsValidPopOptParts))
		{
			// The AI sees the live part count, and IsValidPop is true only when none are alive.
			aiParamPopCountOptParts.Value = list.Count;
			aiParamIsValidPopOptParts.Value = list.Count == 0;
		}
	}

	private void PopOptParts()
	{
		isOptShooted = false;
		// In a synchronized session only the room owner spawns; other clients return. The boss's
		// own enemy data and spawn point must exist before anything is spawned.
		bool isSynchronize = CoopManager.IsSynchronize;
		bool isRoomOwner = isSynchronize && Singleton<CoopManager>.I.IsRoomOwner();
		if (isSynchronize && !isRoomOwner)
		{
			return;
		}
		InGameManager.Enemy enemy = baseData as InGameManager.Enemy;
		if (enemy == null)
		{
			return;
		}
		QuestGenerateModel.Stage.Enemy param = enemy.data;
		if (param == null)
		{
			return;
		}
		EnemySpawnPoint enemySpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(param.spawnId);
		if (null == enemySpawnPoint)
		{
			return;
		}
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<InGameManager.Enemy>> dictionary = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<InGameManager.Enemy>>();
		// Copies are made only for the first min(position count, part count) entries. They are
		// grouped by spawnId because SpawnEnemies takes one spawnId group at a time. Each copy is
		// marked isItemDroped.
		for (int i = 0; i < popPosTransformList.Count && i < popOptPartsDataList.Count; i++)
		{
			if (!dictionary.ContainsKey(popOptPartsDataList[i].data.spawnId))
			{
				dictionary.Add(popOptPartsDataList[i].data.spawnId, new System.Collections.Generic.List<InGameManager.Enemy>());
			}
			InGameManager.Enemy optPartsEnemy = new InGameManager.Enemy(popOptPartsDataList[i].param, popOptPartsDataList[i].data);
			optPartsEnemy.isItemDroped = true;
			dictionary[optPartsEnemy.data.spawnId].Add(optPartsEnemy);
		}
		foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<InGameManager.Enemy>> item in dictionary)
		{
			int[] spawnedIds = Singleton<StageManager>.I.SpawnEnemies(item, false);
			if (spawnedIds == null)
			{
				continue;
			}
			foreach (var spawned in System.Linq.Enumerable.Select(spawnedIds, (v, i) => new { v, i }))
			{
				Character character = Singleton<StageManager>.I.GetStageObject(spawned.v) as Character;
				if (null == character)
				{
					continue;
				}
				if (null == characterController)
				{
					continue;
				}
				// The position comes from each id's index within this group's returned array. Ids
				// without a matching position are not moved.
				if (popPosTransformList.Count <= spawned.i)
				{
					continue;
				}
				Vector3 position = popPosTransformList[spawned.i].position;
				character.myTransform.position = position;
				character.myTransform.rotation = myTransform.rotation;
				if (null != TargetObject)
				{
					// Each part starts with hate toward the boss's current target.
					character.AddHate(TargetObject, 0f, 1f);
				}
				if (isSynchronize)
				{
					// The final position and Y rotation are broadcast so peers place the part in
					// the same spot.
					Coop_Model_Position data = new Coop_Model_Position();
					data.position = character.myTransform.position;
					data.direction = character.myTransform.rotation.eulerAngles.y;
					data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(character);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(data);
				}
			}
		}
	}

	private void ShootOptParts(int idx)
	{
		// The flag is set before any checks, so even an invalid idx drops the guard on the next
		// UpdatePopOptParts. That drop breaks the barrier and restarts "TimerPop".
		isOptShooted = true;
		if (idx >= popOptPartsDataList.Count)
		{
			return;
		}
		InGameManager.Enemy enemy = baseData as InGameManager.Enemy;
		if (enemy == null)
		{
			return;
		}
		QuestGenerateModel.Stage.Enemy param = enemy.data;
		if (param != null)
		{
			System.Collections.Generic.List<Character> list = new System.Collections.Generic.List<Character>();
			// Matches the same fields as UpdatePopOptParts plus val1, so only the parts for entry
			// idx are chosen. Those that are Monster_2036 are asked to shoot.
			list = Singleton<CharacterManager>.I.GetEnemies().FindAll((Character o) => o.stageEnemyData.data.group == popOptPartsDataList[idx].data.group && o.stageEnemyData.data.appear == popOptPartsDataList[idx].data.appear && o.stageEnemyData.data.clusterId == popOptPartsDataList[idx].data.clusterId && o.stageEnemyData.data.val1 == popOptPartsDataList[idx].data.val1);
			foreach (Character item in list)
			{
				Monster_2036 optPartsMonster = item as Monster_2036;
				if (null != optPartsMonster)
				{
					optPartsMonster.RequestShootAttack();
				}
			}
		}
	}
}
