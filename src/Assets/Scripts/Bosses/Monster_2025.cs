/*
 * Runs a boss that follows three companion enemies from its own stage group, found at val1 offsets
 * of +1, +2 and +3 with appear 6, and writes whether each is present into the AI bool parameters
 * IsValidFire, IsValidIce and IsValidThunder. Start resolves the stage entries and the AI
 * parameters, and then Update finds the live companions again every frame through UpdateMonster.
 * While any companion is held, CreateDamageData uses elementDefence instead of the base defence.
 * When MonsterAi is 1, the boss also picks movement targets among placement objects and can use a
 * flying walk motion. Fire breath pairs an angle area from CreateFireBreath with repeating hits
 * from FireDamage.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2025 : BossMonster
{
	private enum eAiType
	{
		EarthDragon = 1
	}

	/// <summary>
	/// Stage entries for the three companions, resolved in Start. They stay null when no stage
	/// holds this enemy or no entry matches, which skips the live lookup in UpdateMonster and makes
	/// PopEnemy return early.
	/// </summary>
	private InGameManager.Enemy popFireEnemy;

	private InGameManager.Enemy popIceEnemy;

	private InGameManager.Enemy popThunderEnemy;

	/// <summary>
	/// Angle area of the current fire breath. While it is set, the FireDamageImp loop keeps going,
	/// so each path that erases it also sets it to null.
	/// </summary>
	private AngleArea fireBreathArea;

	private AIRuntimeController aiRuntimeController;

	/// <summary>
	/// AI graph parameters written every frame from the matching isValid flags. Any of them may be
	/// null when the graph lacks that parameter, so each write is guarded.
	/// </summary>
	private AISystem.BoolParameter isValidFireParameter;

	private AISystem.BoolParameter isValidIceParameter;

	private AISystem.BoolParameter isValidThunderParameter;

	/// <summary>
	/// Live companion monsters. Once one is found it is kept, and UpdateMonster stops searching the
	/// group for it while the reference is held.
	/// </summary>
	private Monster fireMonster;

	private Monster iceMonster;

	private Monster thunderMonster;

	/// <summary>
	/// True while the matching companion reference is held. Update also uses these flags to seed
	/// parameters that were fetched late, when the controller was not ready in Start.
	/// </summary>
	private bool isValidFire;

	private bool isValidIce;

	private bool isValidThunder;

	/// <summary>
	/// Holds every placement object whose EventID equals this enemy's clusterId.
	/// moveTargetObjectIds keeps their distinct objectIds, and several objects may share one id.
	/// </summary>
	private List<PlacementObject> moveTargetObjects;

	private List<int> moveTargetObjectIds;

	/// <summary>
	/// The current movement target, also returned by GetHandlingTargetObject. SetChoiceMoveTarget
	/// avoids picking the same objectId twice in a row when another id exists.
	/// </summary>
	private PlacementObject choiceTargetObject;

	private string ParameterKey_IsFlying = "IsFlying";

	/// <summary>
	/// Replaced in Start by a defence built from this monster's data. It is used instead of the
	/// base defence only while a companion is present.
	/// </summary>
	private StageObject.Defence elementDefence = new StageObject.Defence();

	/// <summary>
	/// Earth dragon mode needs MonsterAi to be exactly 1. Any other value takes the default branch
	/// in every override that checks this.
	/// </summary>
	private bool IsEarthDragon => MonsterAi == 1;

	protected override void Awake()
	{
		base.Awake();
		base.RotateSpeed = 0.5f;
		// Adds hit spheres on the hand and toe bones. AddSphereCollider skips any bone missing
		// from the rig without an error.
		AddSphereCollider("Hand_L", 0.7f, Vector3.zero);
		AddSphereCollider("Hand_R", 0.7f, Vector3.zero);
		AddSphereCollider("Toe_R", 0.5f, Vector3.zero);
		AddSphereCollider("Toe_L", 0.5f, Vector3.zero);
	}

	protected override bool IsNewAngleArea()
	{
		if (IsEarthDragon)
		{
			return true;
		}
		return base.IsNewAngleArea();
	}

	private void AddSphereCollider(string name, float radius, Vector3 center)
	{
		Transform bone = SearchTransform(name);
		if (null == bone)
		{
			return;
		}
		SphereCollider sphereCollider = bone.gameObject.AddComponent<SphereCollider>();
		sphereCollider.radius = radius;
		sphereCollider.center = center;
	}

	protected override void SetupShadow()
	{
		// The bone list is searched only when no shadows exist yet, so calling this again does not
		// add duplicates.
		if (shadows.Count == 0)
		{
			string[] names = new string[9]
			{
				"Foot_R",
				"Foot_L",
				"Spine",
				"Hand_L",
				"Hand_R",
				"Wing3_R",
				"Wing3_L",
				"Tail3",
				"Head"
			};
			SearchShadows(names, base.myTransform, ref shadows);
		}
		base.SetupShadow(3f);
	}

	protected override void Start()
	{
		base.Start();
		InGameManager.Stage stage = null;
		// If more than one stage holds this enemy entry, the last one enumerated is kept.
		foreach (KeyValuePair<int, InGameManager.Stage> stagePair in Singleton<InGameManager>.I.stages)
		{
			if (stagePair.Value.enemies.Contains(stageEnemyData))
			{
				stage = stagePair.Value;
			}
		}
		if (stage != null)
		{
			// Companions share this boss's group and have appear 6, and the val1 offset tells them
			// apart. For example, a boss with val1 10 gives fire 11, ice 12 and thunder 13. Find
			// returns the first match, or null.
			popFireEnemy = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1 && o.data.appear == 6);
			popIceEnemy = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 2 && o.data.appear == 6);
			popThunderEnemy = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 3 && o.data.appear == 6);
		}
		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (null != enemyAIController)
		{
			aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				// Each parameter starts false, so the AI graph treats every companion as absent
				// until UpdateMonster finds one.
				isValidFireParameter = (aiRuntimeController.controller.GetParameter("IsValidFire") as AISystem.BoolParameter);
				if (null != isValidFireParameter)
				{
					isValidFireParameter.Value = false;
				}
				isValidIceParameter = (aiRuntimeController.controller.GetParameter("IsValidIce") as AISystem.BoolParameter);
				if (null != isValidIceParameter)
				{
					isValidIceParameter.Value = false;
				}
				isValidThunderParameter = (aiRuntimeController.controller.GetParameter("IsValidThunder") as AISystem.BoolParameter);
				if (null != isValidThunderParameter)
				{
					isValidThunderParameter.Value = false;
				}
			}
		}
		elementDefence = Character.CreateDefenceParam(this, monsterData, stageEnemyData);
		if (IsEarthDragon)
		{
			// In earth dragon mode only normal damage is voided, and the created elemental values
			// stay as they are.
			elementDefence.IsInvalidNormalDamage = true;
		}
		else
		{
			// In the other mode every weapon and element block is set to 100 and each element is
			// flagged invalid. This applies only while a companion is held.
			elementDefence.WeaponAttributeBlock.SlashBlock = 100;
			elementDefence.WeaponAttributeBlock.BeatBlock = 100;
			elementDefence.WeaponAttributeBlock.StabBlock = 100;
			elementDefence.WeaponAttributeBlock.MagicBlock = 100;
			elementDefence.AttributeBlock.FireBlock = 100;
			elementDefence.AttributeBlock.WaterBlock = 100;
			elementDefence.AttributeBlock.ThunderBlock = 100;
			elementDefence.AttributeBlock.DarkBlock = 100;
			elementDefence.AttributeBlock.LightBlock = 100;
			elementDefence.ElementInvalid.IsFireInvalid = true;
			elementDefence.ElementInvalid.IsWaterInvalid = true;
			elementDefence.ElementInvalid.IsThunderInvalid = true;
			elementDefence.ElementInvalid.IsDarkInvalid = true;
			elementDefence.ElementInvalid.IsLightInvalid = true;
		}
		if (IsEarthDragon)
		{
			// Move targets are gathered only in earth dragon mode. In the other mode the lists
			// stay null and SetChoiceMoveTarget returns at once.
			SetupMoveTarget();
		}
	}

	private void SetupMoveTarget()
	{
		moveTargetObjects = new List<PlacementObject>();
		moveTargetObjectIds = new List<int>();
		List<StageObject> stageObjects = Singleton<StageManager>.I.stageObjects;
		for (int i = 0; i < stageObjects.Count; i++)
		{
			PlacementObject placementObject = stageObjects[i] as PlacementObject;
			// Stage objects that are not placement objects cast to null and are skipped. The id
			// list stays distinct, while the object list keeps every match.
			if (!(placementObject == null) && placementObject.EventID == stageEnemyData.data.clusterId)
			{
				moveTargetObjects.Add(placementObject);
				if (!moveTargetObjectIds.Contains(placementObject.objectId))
				{
					moveTargetObjectIds.Add(placementObject.objectId);
				}
			}
		}
	}

	private void SetChoiceMoveTarget()
	{
		if (moveTargetObjects == null || moveTargetObjectIds == null)
		{
			return;
		}
		if (moveTargetObjects.Count <= 0 || moveTargetObjectIds.Count <= 0)
		{
			return;
		}
		// -1 stands for no previous choice, so on the first call every id stays eligible.
		int preTargetObjectId = -1;
		if (choiceTargetObject != null)
		{
			preTargetObjectId = choiceTargetObject.objectId;
		}
		// Example: ids [3, 5] with a previous target whose objectId is 3 leave [5]. If the list is
		// only [3], the filter is empty and the full list is used again, so the same id can
		// repeat.
		List<int> ids = moveTargetObjectIds.FindAll((int id) => id != preTargetObjectId);
		if (ids.Count <= 0)
		{
			ids = moveTargetObjectIds;
		}
		// Random.Range with int bounds leaves out the maximum, so the index stays inside the list.
		// The chosen id then maps to one of the objects carrying it, also picked at random.
		int targetId = ids[Random.Range(0, ids.Count)];
		List<PlacementObject> source = moveTargetObjects.FindAll((PlacementObject po) => po.objectId == targetId);
		PlacementObject choice = source[Random.Range(0, source.Count)];
		this.choiceTargetObject = choice;
	}

	private void StartForceMove()
	{
		// No forced move starts until a target has been chosen.
		if (!(choiceTargetObject == null))
		{
			ForceMoveRun(choiceTargetObject.myTransform.position);
		}
	}

	public override StageObject GetHandlingTargetObject()
	{
		return choiceTargetObject;
	}

	public override void SetHitMode(bool bHit)
	{
		// Hit mode and targetable state are passed on to each companion that is held, so the
		// companions follow the boss.
		base.SetHitMode(bHit);
		if (fireMonster != null)
		{
			fireMonster.SetHitMode(bHit);
		}
		if (iceMonster != null)
		{
			iceMonster.SetHitMode(bHit);
		}
		if (thunderMonster != null)
		{
			thunderMonster.SetHitMode(bHit);
		}
	}

	public override void SetTargetable(bool enable)
	{
		base.SetTargetable(enable);
		if (fireMonster != null)
		{
			fireMonster.SetTargetable(enable);
		}
		if (iceMonster != null)
		{
			iceMonster.SetTargetable(enable);
		}
		if (thunderMonster != null)
		{
			thunderMonster.SetTargetable(enable);
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateMonster();
		// If the AI runtime controller was not ready in Start, each frame tries again to fetch it.
		// The parameters are then seeded from the flags that UpdateMonster has just computed.
		if (null == aiRuntimeController)
		{
			EnemyAIController enemyAIController = controller as EnemyAIController;
			if (null != enemyAIController)
			{
				aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					isValidFireParameter = (aiRuntimeController.controller.GetParameter("IsValidFire") as AISystem.BoolParameter);
					if (null != isValidFireParameter)
					{
						isValidFireParameter.Value = isValidFire;
					}
					isValidIceParameter = (aiRuntimeController.controller.GetParameter("IsValidIce") as AISystem.BoolParameter);
					if (null != isValidIceParameter)
					{
						isValidIceParameter.Value = isValidIce;
					}
					isValidThunderParameter = (aiRuntimeController.controller.GetParameter("IsValidThunder") as AISystem.BoolParameter);
					if (null != isValidThunderParameter)
					{
						isValidThunderParameter.Value = isValidThunder;
					}
				}
				// This reset runs in any frame where the controller is an EnemyAIController and no
				// runtime controller was held at the start of Update. It drops any fire breath
				// area, turns hit mode, targeting and rendering back on, and calls Idle(false).
				if (null != fireBreathArea)
				{
					EraseAngleArea(fireBreathArea, 0f);
					fireBreathArea = null;
				}
				SetHitMode(true);
				SetTargetable(true);
				SetShowRender(true);
				Idle(false);
			}
		}
	}

	protected void UpdateMonster()
	{
		// Each companion is matched in the current group by the val1 and appear of its stage
		// entry. The lookup is skipped once a reference is held, or when there is no entry.
		List<Character> enemiesFromGroup = Singleton<CharacterManager>.I.GetEnemiesFromGroup(base.GroupID);
		if (fireMonster == null && popFireEnemy != null)
		{
			fireMonster = (enemiesFromGroup.Find((Character o) => o.stageEnemyData.data.val1 == popFireEnemy.data.val1 && o.stageEnemyData.data.appear == popFireEnemy.data.appear) as Monster);
		}
		// The flags are recomputed every frame, so the AI parameters and the defence choice in
		// CreateDamageData track whether the companions are present.
		isValidFire = (null != fireMonster);
		if (null != isValidFireParameter)
		{
			isValidFireParameter.Value = isValidFire;
		}
		if (iceMonster == null && popIceEnemy != null)
		{
			iceMonster = (enemiesFromGroup.Find((Character o) => o.stageEnemyData.data.val1 == popIceEnemy.data.val1 && o.stageEnemyData.data.appear == popIceEnemy.data.appear) as Monster);
		}
		isValidIce = (null != iceMonster);
		if (null != isValidIceParameter)
		{
			isValidIceParameter.Value = isValidIce;
		}
		if (thunderMonster == null && popThunderEnemy != null)
		{
			thunderMonster = (enemiesFromGroup.Find((Character o) => o.stageEnemyData.data.val1 == popThunderEnemy.data.val1 && o.stageEnemyData.data.appear == popThunderEnemy.data.appear) as Monster);
		}
		isValidThunder = (null != thunderMonster);
		if (null != isValidThunderParameter)
		{
			isValidThunderParameter.Value = isValidThunder;
		}
	}

	public override void StartMonsterDown()
	{
		// When the boss goes down it becomes hittable and targetable, and it clears IsFlying so
		// walking goes back to the ground motion. With a controller present, it also switches to
		// targeting by the highest hate.
		base.StartMonsterDown();
		SetHitMode(true);
		SetTargetable(enable: true);
		this.SetParameter(ParameterKey_IsFlying, false);
		if (controller != null)
		{
			controller.targetMode = ControllerBase.TargetMode.MaxHate;
		}
	}

	private void CreateFireBreath(object[] args)
	{
		// Layout of args: [0] is the create flag, then angle, y offset and duration. When erasing,
		// only args[3] is read, as the fade time, so the array still needs four entries.
		bool isCreate = (bool)args[0];
		if (isCreate)
		{
			float angle = (float)args[1];
			float yOffset = (float)args[2];
			float duration = (float)args[3];
			fireBreathArea = CreateAngleArea(angle, yOffset, duration, Color.red);
		}
		else if (null != fireBreathArea)
		{
			float eraseDuration = (float)args[3];
			EraseAngleArea(fireBreathArea, eraseDuration);
			fireBreathArea = null;
		}
	}

	private void FireDamage(object[] args)
	{
		int hitId = (int)args[0];
		float spaceTime = (float)args[1];
		StartCoroutine(FireDamageImp(hitId, spaceTime));
	}

	private IEnumerator<WaitForSeconds> FireDamageImp(int attackID, float spaceTime)
	{
		// Example: spaceTime 2 waits 1 s, applies one round of hits, waits 1 s more and starts
		// again. That gives hits every 2 s, with the first coming after half the interval.
		yield return new WaitForSeconds(spaceTime * 0.5f);
		// The Unity bool conversion is false once the area is null or destroyed, which ends the
		// loop. Erasing the breath area is what stops the damage.
		if ((bool)fireBreathArea)
		{
			// Characters inside the area are collected with the area's owner filter before the
			// collision is attached.
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1f, AttackValue, Hit);
			// When an attack is active, the hit data comes from its entry at attackID. Every
			// collected character then takes damage from this collision.
			if (currentAttack != null)
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}
			foreach (Character item in charas)
			{
				Character chara = item;
				chara.BeHurt(chara.gameObject, ac);
			}
			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine(FireDamageImp(attackID, spaceTime));
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Any breath area still present when an action ends is erased at once, which also ends the
		// FireDamageImp loop.
		if (null != fireBreathArea)
		{
			EraseAngleArea(fireBreathArea, 0f);
			fireBreathArea = null;
		}
	}

	protected override bool CanKnockBack()
	{
		return false;
	}

	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		if (null != ac)
		{
			// For a player attacker, a back attack found by BackAttack is OR-ed into the flag that
			// was passed in.
			Player player = ac.Attacker as Player;
			if (null != player)
			{
				isBackAttack |= BackAttack(player, ac.hit);
			}
		}
		StageObject.Defence defence = base.defence;
		// While any companion is present, damage is worked out against elementDefence instead of
		// the normal defence.
		if (isValidFire || isValidIce || isValidThunder)
		{
			defence = elementDefence;
		}
		DamageData damageData = ac.CreateDamageData(defence, isBackAttack);
		damageData.HitObjName = hitObj.name;
		return damageData;
	}

	private void PopEnemy()
	{
		// All three companion entries are required. In co-op only the room owner goes on to spawn
		// them, and solo play always goes on.
		if (popFireEnemy == null || popIceEnemy == null || popThunderEnemy == null)
		{
			return;
		}
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if (isCoop && !isRoomOwner)
		{
			return;
		}
		QuestGenerateModel.Stage.Enemy data = ((InGameManager.Enemy)baseData).data;
		if (data == null)
		{
			return;
		}
		// This enemy's own spawn point must exist, even though the companions are spawned under
		// their own spawnIds.
		EnemySpawnPoint enemySpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if (null == enemySpawnPoint)
		{
			return;
		}
		// Companions are grouped by spawnId. For example, fire and ice on spawnId 4 with thunder
		// on 7 give two SpawnEnemies calls.
		Dictionary<int, List<InGameManager.Enemy>> dictionary = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!dictionary.ContainsKey(popFireEnemy.data.spawnId))
		{
			dictionary.Add(popFireEnemy.data.spawnId, new List<InGameManager.Enemy>());
		}
		// New Enemy entries are built from the stored param and data with isItemDroped set. This
		// code does not change the stored entries' own flag.
		InGameManager.Enemy fireEnemy = new InGameManager.Enemy(popFireEnemy.param, popFireEnemy.data);
		fireEnemy.isItemDroped = true;
		dictionary[fireEnemy.data.spawnId].Add(fireEnemy);
		if (!dictionary.ContainsKey(popIceEnemy.data.spawnId))
		{
			dictionary.Add(popIceEnemy.data.spawnId, new List<InGameManager.Enemy>());
		}
		InGameManager.Enemy iceEnemy = new InGameManager.Enemy(popIceEnemy.param, popIceEnemy.data);
		iceEnemy.isItemDroped = true;
		dictionary[iceEnemy.data.spawnId].Add(iceEnemy);
		if (!dictionary.ContainsKey(popThunderEnemy.data.spawnId))
		{
			dictionary.Add(popThunderEnemy.data.spawnId, new List<InGameManager.Enemy>());
		}
		InGameManager.Enemy thunderEnemy = new InGameManager.Enemy(popThunderEnemy.param, popThunderEnemy.data);
		thunderEnemy.isItemDroped = true;
		dictionary[thunderEnemy.data.spawnId].Add(thunderEnemy);
		foreach (KeyValuePair<int, List<InGameManager.Enemy>> item in dictionary)
		{
			Singleton<StageManager>.I.SpawnEnemies(item, false, false);
		}
	}

	public override void PlayMotionRun()
	{
		// Running reuses the walk motion, so the flying check applies to both.
		PlayMotionWalk();
	}

	public override void PlayMotionWalk()
	{
		// In earth dragon mode with IsFlying set, motion list index 21 is played. If that name is
		// empty, the base walk is used instead.
		if (IsEarthDragon && this.GetParameter<bool>(ParameterKey_IsFlying))
		{
			int motionIndex = 21;
			string motionNameWithMotionList = GetMotionNameWithMotionList(motionIndex);
			if (!string.IsNullOrEmpty(motionNameWithMotionList))
			{
				currentAnimationName = motionNameWithMotionList;
				Motion.CrossFade(animation, currentAnimationName, -1f);
				return;
			}
		}
		base.PlayMotionWalk();
	}

	public override void PlayMotionDownStart()
	{
		// Down start, down loop and down end play motion list indices 6, 7 and 8 directly, with no
		// fallback when a name is missing.
		currentAnimationName = GetMotionNameWithMotionList(6);
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}

	public override void PlayMotionDown()
	{
		currentAnimationName = GetMotionNameWithMotionList(7);
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}

	public override void PlayMotionDownEnd()
	{
		currentAnimationName = GetMotionNameWithMotionList(8);
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}

	public override bool IsUseDirectRotatePathfinding()
	{
		return false;
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// Weak-point lookups resolve to the boss's own transform, whatever the attacker.
		return base.myTransform;
	}
}
