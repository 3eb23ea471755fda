/*
 * Drives a boss with a timed, damage-absorbing barrier and summoned minions. Start finds its stage
 * and two sibling enemy entries in the same group. The entry whose val1 is one higher supplies the
 * barrier's life and defence table. Entries whose val1 is two higher are the ones PopEnemy clones.
 * Each frame Update reports the live minion count and barrier flags to the AI graph, enforces the
 * capture window, and ticks the barrier and cool-down timers. Damage drains the barrier instead of
 * the body. When the barrier times out it is destroyed through mode 0; when its life runs out it
 * breaks through mode 2.
 */
using AISystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2009 : BossMonster
{
	public enum AiType
	{
		Normal = 0,
	}

	/// <summary>
	/// Seconds of game time, used both as the barrier's lifetime and as the cool-down after it
	/// ends.
	/// </summary>
	private const float LimitBarrierTime = 30.0f;

	/// <summary>
	/// Enemy skill slot that supplies the barrier action name for non-Normal AIs.
	/// </summary>
	private const int BARRIER_SKILLID = 6;

	private const int BARRIER_BREAK_SKILLID = 7;

	private float catcherRadius;

	/// <summary>
	/// Stage entry in the same group with val1 one higher than this boss. Its hp becomes
	/// barrierLife, and its monster table row sets the barrier's defence.
	/// </summary>
	private InGameManager.Enemy barrierMonsterData;

	private IntParameter spawnCountParameter;
	private BoolParameter isBarrierParameter;
	private BoolParameter isWaitBarrierTimeParameter;

	private bool isBarrier;
	private int barrierLife;
	private float barrierTime;
	private float waitBarrierTime;

	/// <summary>
	/// Under Normal AI this holds exactly one entry, which may be null; other AIs collect every
	/// matching stage enemy.
	/// </summary>
	private List<InGameManager.Enemy> popMonsterDatas = new List<InGameManager.Enemy>();

	// Normal AI
	private string barrierActionName = "act_12009204";
	private string barrierBreakActionName = "act_12009205";
	private bool IsNormalAI { get { return this.MonsterAi == (int)AiType.Normal; } }

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// setup boss data
		InGameManager.Stage stage = null;
		// The first stage whose enemy list holds this boss's data wins. With no match, there is no
		// barrier data and no pop data, so PopEnemy returns early and barrierLife becomes 0.
		foreach (KeyValuePair<int/*stageId*/, InGameManager.Stage> item in Singleton<InGameManager>.I.stages)
		{
			if (!item.Value.enemies.Contains(this.stageEnemyData))
				continue;
			stage = item.Value;
			break;
		}
		if (null != stage)
		{
			barrierMonsterData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group
			                        && o.data.val1 == stageEnemyData.data.val1 + 1
			                        && o.data.appear == (int)Refer.SpawnTrigger.SpawnFromEnemy);
			if (IsNormalAI)
			{
				InGameManager.Enemy popMonster = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group
		                                                        && o.data.val1 == stageEnemyData.data.val1 + 2
		                                                        && o.data.appear == (int)Refer.SpawnTrigger.SpawnFromEnemy);
				// Find yields null when nothing matches, and that null is still added; PopEnemy
				// skips null entries.
				popMonsterDatas.Add(popMonster);
			}
			else
			{
				for (int i = 0; i < stage.enemies.Count; i++)
				{
					InGameManager.Enemy e = stage.enemies[i];
					if (IsPopMonster(e))
					{
						popMonsterDatas.Add(e);
					}
				}

				// barrier action
				barrierActionName = GetActionName(barrierActionName, GetEnemySkillId(BARRIER_SKILLID));
				barrierBreakActionName = GetActionName(barrierBreakActionName, GetEnemySkillId(BARRIER_BREAK_SKILLID));
			}
		}

		EnemyAIController ec = (this.controller as EnemyAIController);
		if (null != ec && null != ec.aiRuntimeController)
		{
			this.spawnCountParameter = (ec.aiRuntimeController.controller.GetParameter("SpawnCount") as IntParameter);
			if (null != this.spawnCountParameter)
			{
				this.spawnCountParameter.Value = 0;
			}

			this.isBarrierParameter = (ec.aiRuntimeController.controller.GetParameter("IsBarrier") as BoolParameter);
			if (null != this.isBarrierParameter)
			{
				this.isBarrierParameter.Value = this.isBarrier;
			}

			this.isWaitBarrierTimeParameter = (ec.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as BoolParameter);
			if (null != this.isWaitBarrierTimeParameter)
			{
				this.isWaitBarrierTimeParameter.Value = false;
			}
		}
	}

	/// <summary>
	/// Same group, val1 two above this boss, and spawned by an enemy; false when this boss has no
	/// stage data.
	/// </summary>
	private bool IsPopMonster(InGameManager.Enemy enemy)
	{
		if (null == stageEnemyData)
			return false;

		return enemy.data.group == stageEnemyData.data.group
			&& enemy.data.val1 == stageEnemyData.data.val1 + 2
				&& enemy.data.appear == (int)Refer.SpawnTrigger.SpawnFromEnemy;
	}

	/// <summary>
	/// Keeps the given name unless the skill exists and its first attack id is in the attack table,
	/// in which case that attack's actionId is used.
	/// </summary>
	private string GetActionName(string actionName, int skillId)
	{
		if (ActionSkillTable.Datas.ContainsKey(skillId))
		{
			ActionSkillTable.Data skill = ActionSkillTable.Datas[skillId];
			int atkId = skill.attackIds[0];
			if (AttackTable.Datas.ContainsKey(atkId))
			{
				AttackTable.Data atk = AttackTable.Datas[atkId];
				actionName = atk.actionId;
			}
		}
		return actionName;
	}

	protected override void OnDestroy()
	{
		this.StopEffect(Effect.QueenBeeBarrier);

		base.OnDestroy();
	}

	protected override void SetupShadow()
	{
		// The bone search runs only while the shadow list is empty, so later calls reuse what it
		// found.
		if (0 == shadows.Count)
		{
			string[] findNames = new string[]{
				"Head",
				"UpperArm_Back_L", "ForeArm_Back_L", "Hand_Back_L",
				"UpperArm_Back_R", "ForeArm_Back_R", "Hand_Back_R",
				"UpperArm_Side_L", "ForeArm_Side_L", "Hand_Side_L",
				"UpperArm_Side_R", "ForeArm_Side_R", "Hand_Side_R",
				"Tail1", "Tail2",
			};
			SearchShadows(findNames, this.myTransform, ref shadows);
		}
		base.SetupShadow(0.75f, false, false);
	}

	protected override void Update()
	{
		base.Update();

		// Retries the lookup while the parameter is missing and, once found, resets the barrier
		// and capture state.
		if (null == this.spawnCountParameter)
		{
			EnemyAIController ec = (this.controller as EnemyAIController);
			if (null != ec && null != ec.aiRuntimeController)
			{
				this.spawnCountParameter = (ec.aiRuntimeController.controller.GetParameter("SpawnCount") as IntParameter);
				if (null != this.spawnCountParameter)
				{
					this.spawnCountParameter.Value = 0;
				}

				this.isBarrierParameter = (ec.aiRuntimeController.controller.GetParameter("IsBarrier") as BoolParameter);
				if (null != this.isBarrierParameter)
				{
					this.isBarrierParameter.Value = this.isBarrier;
				}

				this.isWaitBarrierTimeParameter = (ec.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as BoolParameter);
				if (null != this.isWaitBarrierTimeParameter)
				{
					this.isWaitBarrierTimeParameter.Value = false;
				}

				// set hit mode
				this.SetHitMode(true);
				this.ReleaseAllCatchCharacter(false);

				// destroy barrier
				this.DestroyBarrier();

				Idle(false);
			}
		}

		// pop count 
		if (null != this.spawnCountParameter && 0 < popMonsterDatas.Count)
		{
			// E.g. two living pop monsters set SpawnCount to 2, so the AI can limit further
			// summoning.
			List<Character> enemyList = Singleton<CharacterManager>.I.GetEnemies(false);
			int count = 0;
			for (int i = 0; i < enemyList.Count; i++)
			{
				Character enemy = enemyList[i];
				if (IsPopMonster(enemy.stageEnemyData))
				{
					count++;
				}
			}
			spawnCountParameter.Value = count;
		}

		// catch
		if (0f < this.catcherRadius && null != CatchTransform)
		{
			Vector3 center = (myTransform.position + CatchTransform.position) * 0.5f;

			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (Character friend in friends)
			{
				if (!friend.IsOriginal && !friend.IsStandalone)
					continue;

				if (friend.IsPredation())
					continue;

				float squaredDistance = (friend.GetCenterPosition() - center).sqrMagnitude;
				if (squaredDistance < this.catcherRadius * this.catcherRadius)
				{
					CatchCharacter(friend);
				}
			}
		}

		// Timers tick only on the instance that owns the simulation, so peers do not fire their
		// own mode changes.
		if (IsOriginal || IsStandalone)
		{
			// Once barrierTime reaches zero this branch stops matching, so ModeChange(0) is
			// requested only once.
			if (this.isBarrier && 0 < this.barrierLife && 0f < this.barrierTime)
			{
				this.barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= this.barrierTime)
				{
					ModeChange(0);
				}
			}
			else
			{
				// The cool-down does not tick while the barrier is up, so after it ends
				// IsWaitBarrier stays true for the full 30 seconds.
				if (0f < this.waitBarrierTime)
				{
					this.waitBarrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
					if (0f > this.waitBarrierTime)
					{
						this.waitBarrierTime = 0f;
					}
				}
				if (null != this.isWaitBarrierTimeParameter)
				{
					this.isWaitBarrierTimeParameter.Value = 0f < this.waitBarrierTime;
				}
			}
		}
	}

	void SetStateCautionIdle()
	{
		PlayEffect(Monster.Effect.QueenBeeCaution, "Root", Vector3.zero);
		Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_12009000_1);
		// Both speed values passed are three times the run speed.
		float runSpeed = this.GetRunSpeed() * 3f;
		this.StateContext.SetState(new MonsterStateCautionIdle(this, 0.1f, 0.3f, runSpeed, runSpeed));
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// set show
		this.SetShowRender(true);
		this.SetHitMode(true);
		// Every finished action makes the boss visible and hittable again and lets go of held
		// characters.
		this.ReleaseChara();
	}

	public override void Death(int skillId, StageObject attacker)
	{
		// set show
		this.SetShowRender(true);
		this.SetHitMode(true);
		// Releases held characters before base death processing.
		this.ReleaseChara();

		base.Death(skillId, attacker);
	}

	void	StartCatch(object[] args)
	{
		string searchBoneName = (string)args[0];
		float radius = (float)args[1];

		this.ReleaseAllCatchCharacter(false);

		Transform catchTransform = SearchTransform(searchBoneName, false);
		if (null == catchTransform)
			return;

		this.SetCatchTransform(catchTransform);

		// Falls back to scale 1 when there is no stage data, e.g. radius 2 stays 2.
		float scale = 1f;
		if (null != this.stageEnemyData)
		{
			scale = this.stageEnemyData.param.scale;
		}

		this.catcherRadius = scale * radius;
	}

	void	EndCatch()
	{
		this.catcherRadius = 0f;
	}

	void	ReleaseChara()
	{
		this.EndCatch();
		this.ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// Unlike a radius check, only characters already caught are hurt; the captures are released
	/// afterwards.
	/// </summary>
	public void	CatchDamage(int attackId)
	{
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, this.currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
		Character[] catched = this.GetCatchCharacters();
		if (null != catched)
		{
			foreach (Character chara in catched)
			{
				chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
			}
		}

		this.ReleaseChara();
	}

	/// <summary>
	/// Spawns `count` clones of each pop entry. In a synchronized co-op session, only the room
	/// owner spawns. The boss must have stage enemy data with a spawn point.
	/// </summary>
	void PopEnemy(int count)
	{
		if (popMonsterDatas.Count == 0)
		{
			return;
		}

		bool isSynchroCOOP = CoopManager.IsSynchronize;
		bool isRoomOwner = isSynchroCOOP && Singleton<CoopManager>.I.IsRoomOwner();
		if (isSynchroCOOP && !isRoomOwner)
		{
			return;
		}

		InGameManager.Enemy parent = baseData as InGameManager.Enemy;
		if (null == parent)
		{
			return;
		}

		QuestGenerateModel.Stage.Enemy parentData = parent.data;
		if (null == parentData)
		{
			return;
		}

		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(parentData.spawnId);
		if (null == spawnPoint)
		{
			return;
		}

		// クローン作成
		Dictionary<int, List<InGameManager.Enemy>> spawnGroups = new Dictionary<int, List<InGameManager.Enemy>>();

		// spawn group 作成
		for (int i = 0; i < popMonsterDatas.Count; i++)
		{
			InGameManager.Enemy e = popMonsterDatas[i];
			if (null == e)
			{
				continue;
			}
			if (!spawnGroups.ContainsKey(e.data.spawnId))
			{
				// Clones are grouped by spawn id so each group spawns in one call.
				spawnGroups.Add(e.data.spawnId, new List<InGameManager.Enemy>(count));
			}
			for (int j = 0; j < count; ++j)
			{
				InGameManager.Enemy clone = new InGameManager.Enemy(e.param, e.data);
				// Marks each clone as having already dropped its item.
				clone.isItemDroped = true;
				spawnGroups[clone.data.spawnId].Add(clone);
			}
		}

		// 出現！
		foreach (var kv in spawnGroups)
		{
			int[] spawnedIds = Singleton<StageManager>.I.SpawnEnemies(kv, false, false);
			if (null == spawnedIds)
			{
				continue;
			}
			for (int i = 0; i < spawnedIds.Length; ++i)
			{
				int spawnedId = spawnedIds[i];
				Character chara = Singleton<StageManager>.I.GetStageObject(spawnedId) as Character;
				if (null == chara)
				{
					continue;
				}
				// Without a character controller, both placement and the position broadcast are
				// skipped for that spawn.
				if (null == this.characterController)
				{
					continue;
				}
				if (IsNormalAI)
				{
					// Spreads the spawns evenly, e.g. 4 spawns sit at 0, 90, 180 and 270 degrees.
					// Each is placed at controller radius times scale in front of the boss and
					// faces the boss's direction.
					float degree = 360f / spawnedIds.Count();
					Vector3 position =
						myTransform.position + myTransform.rotation * Quaternion.Euler(0.0f, degree * i, 0.0f) * Vector3.forward * (this.characterController.radius * this.stageEnemyData.param.scale);
					chara.myTransform.position = position;
					chara.myTransform.rotation = this.myTransform.rotation;
				}
				if (isSynchroCOOP)
				{
					Coop_Model_Position sendPosition = new Coop_Model_Position();
					sendPosition.position = chara.myTransform.position;
					sendPosition.direction = chara.myTransform.rotation.eulerAngles.y;
					sendPosition.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(chara);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(sendPosition);
				}
			}
		}
	}

	public override int Damage(DamageData damage)
	{
		// Only hits from a Character reach the barrier; other sources fall through to normal body
		// damage.
		if (isBarrier)
		{
			Character attacker = damage.Attacker as Character;
			if (null != attacker)
			{
				// バリア状態は弾無効
				if (damage.IsProjectileWeapon)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.guard);
					return 0;
				}

				// 打撃は強制一撃で割る
				if (IsNormalAI && damage.AttackerWeaponAttribute == Refer.WeaponAttribute.Beat)
				{
					// With no element damage, this makes the subtraction below land exactly on
					// zero.
					damage.DamageValue = this.barrierLife;
				}

				// ダメージ算出
				this.barrierLife -= damage.DamageValue + damage.ElementDamageValue;

				// SE, ダメージ表記
				this.PlayDamageEffect(this, damage, damage.DamageValue, damage.ElementDamageValue, damage.AttackerPosition);

				// わったんと音
				if (0 >= this.barrierLife)
				{
					ModeChange(2);
				}
				else
				{
					// エフェクト
					PlayEffect(Monster.Effect.QueenBeeBarrierDamage, "Root", Vector3.zero);
				}

				// While the barrier absorbs the hit, the body takes no damage.
				return 0;
			}
		}
		return base.Damage(damage);
	}

	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		MonsterTable.Data barrierMonsterParam = null;
		// The substitute defence applies only while the barrier is up and the barrier entry
		// exists.
		if (this.isBarrier && barrierMonsterData != null)
		{
			barrierMonsterParam = MonsterTable.Datas[(int)barrierMonsterData.param.monsterId];
		}

		StageObject.Defence modifiedFence = defence;
		if (null != barrierMonsterParam)
		{
			// モンスターの防御パラメータをコピーして属性魔法を無効にする
			modifiedFence = new Defence();
			modifiedFence.defencer = defence.defencer;
			// Defence value and element-invalid flags are kept from the boss itself, while
			// criticals are turned off.
			modifiedFence.IsInvalidCritical = true;
			modifiedFence.DefenseValue = defence.DefenseValue;
			modifiedFence.WeaponAttributeBlock.SlashBlock = barrierMonsterParam.slashBlock;
			modifiedFence.WeaponAttributeBlock.BeatBlock = barrierMonsterParam.beatBlock;
			modifiedFence.WeaponAttributeBlock.StabBlock = barrierMonsterParam.stabBlock;
			modifiedFence.WeaponAttributeBlock.MagicBlock = barrierMonsterParam.magicBlock;
			modifiedFence.WeaponAttributeBlock.MonsterBlock = barrierMonsterParam.monsterBlock;
			modifiedFence.AttributeBlock.FireBlock = barrierMonsterParam.fireBlock;
			modifiedFence.AttributeBlock.WaterBlock = barrierMonsterParam.waterBlock;
			modifiedFence.AttributeBlock.ThunderBlock = barrierMonsterParam.thunderBlock;
			modifiedFence.AttributeBlock.DarkBlock = barrierMonsterParam.darkBlock;
			modifiedFence.AttributeBlock.LightBlock = barrierMonsterParam.lightBlock;
			modifiedFence.ElementInvalid.IsFireInvalid = this.defence.ElementInvalid.IsFireInvalid;
			modifiedFence.ElementInvalid.IsWaterInvalid = this.defence.ElementInvalid.IsWaterInvalid;
			modifiedFence.ElementInvalid.IsThunderInvalid = this.defence.ElementInvalid.IsThunderInvalid;
			modifiedFence.StatusAilmentsBlock.Copy(barrierMonsterParam);
			modifiedFence.StatusDebuffBlock.atkDown = barrierMonsterParam.atkDown;
			modifiedFence.StatusDebuffBlock.defDown = barrierMonsterParam.defDown;
			modifiedFence.StatusDebuffBlock.allElementDown = barrierMonsterParam.elementDown;
			modifiedFence.StatusDebuffBlock.sprDown = barrierMonsterParam.sprDown;
			modifiedFence.StatusDebuffBlock.allStatusDown = barrierMonsterParam.statusDown;
			modifiedFence.StatusDebuffBlock.paramDown = barrierMonsterParam.paramDown;
			modifiedFence.StatusDebuffBlock.weakBlockDown = barrierMonsterParam.weakDown;
		}

		DamageData result = ac.CreateDamageData(modifiedFence, isBackAttack);
		// レジスト表記
		result.HitObjName = hitObj.name;
		return result;
	}

	/// <summary>
	/// Only mode 1 plays an action. Unlike a no-op on the same mode, this always enters the
	/// mode-change state.
	/// </summary>
	public void	ModeChange(int mode)
	{
		string actionName = string.Empty;
		if (mode == 1)
		{
			actionName = barrierActionName;
		}

		MonsterStateModeChange modeChange = new MonsterStateModeChange(this);
		modeChange.Setup(mode, actionName, 0f);
		this.StateContext.SetState(modeChange);
	}

	public override void OnModeChange(int id)
	{
		// Mode 1 changes nothing here; barrier setup happens in CreateBarrier.
		if (id == 0)
		{
			DestroyBarrier();
		}
		else if (id == 2)
		{
			BrakBarrier();
		}
	}

	public void	CreateBarrier()
	{
		// Without barrier data, life is 0, so the first hit from a character breaks the barrier.
		// Update's timer branch never runs.
		this.barrierLife = (null == barrierMonsterData) ? 0 : barrierMonsterData.param.hp.value;
		this.barrierTime = LimitBarrierTime;
		this.waitBarrierTime = LimitBarrierTime;

		this.isBarrier = true;
		if (null != this.isBarrierParameter)
		{
			this.isBarrierParameter.Value = this.isBarrier;
		}

		PlayEffect(Monster.Effect.QueenBeeBarrier, "Root", Vector3.zero);
	}

	/// <summary>
	/// Unlike DestroyBarrier, this plays the barrier-break action instead of idling; neither method
	/// resets the cool-down.
	/// </summary>
	public void	BrakBarrier()
	{
		this.barrierLife = 0;
		this.barrierTime = 0f;

		// stop effect
		this.StopEffect(Monster.Effect.QueenBeeBarrier);

		this.isBarrier = false;
		if (null != this.isBarrierParameter)
		{
			this.isBarrierParameter.Value = this.isBarrier;
		}

		// goto break state
		CharacterStateAction state = new CharacterStateAction(this);
		state.SetupSkillPath(this.barrierBreakActionName, Character.ActingActionMode.Normal);
		this.StateContext.SetState(state);
	}

	public void	DestroyBarrier()
	{
		this.barrierLife = 0;
		this.barrierTime = 0f;

		// stop effect
		this.StopEffect(Monster.Effect.QueenBeeBarrier);

		// action state clear
		this.isBarrier = false;
		if (null != this.isBarrierParameter)
		{
			this.isBarrierParameter.Value = this.isBarrier;
		}

		this.Idle(false);
	}
}
