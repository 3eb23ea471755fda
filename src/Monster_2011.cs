/*
 * A boss that pairs with up to two Monster_2014 companions, a right and a left mirror, taken from
 * its own stage group. It parents them to its Mirror_Pos bones and feeds AI parameters that gate
 * mirror spawning, mirror actions, the puppet action and an enemy count. Start finds the mirrors'
 * stage data and binds the AI parameters; Update rebinds them if the AI controller appears late,
 * runs the puppet cooldown and calls UpdateMirrorMonster every frame. Warp callbacks make the boss
 * and its mirrors untouchable during a random-direction warp and restore them afterwards. When
 * MonsterAi is 2, a barrier status from the appear skill and separate barrier effect ids are used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2011 : BossMonster
{
	protected override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		this.RotateSpeed = 0.7f;

		// Takes the first stage whose enemy list holds this boss's own data; if none does, stage
		// stays null and both mirror data fields remain null.
		InGameManager.Stage stage = null;
		foreach (var pair in Singleton<InGameManager>.I.stages)
		{
			if (pair.Value.enemies.Contains(stageEnemyData))
			{
				stage = pair.Value;
				break;
			}
		}

		if (stage != null)
		{
			// Mirrors are group siblings with appear 6: right has this boss's val1 plus 1, left
			// plus 3. For example, boss val1 10 gives right 11 and left 13. Find returns null when
			// nothing matches.
			this.mirrorRMonsterData = stage.enemies.Find((InGameManager.Enemy o) => 
				o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1 && o.data.appear == 6);
			
			this.mirrorLMonsterData = stage.enemies.Find((InGameManager.Enemy o) => 
				o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 3 && o.data.appear == 6);
		}

		// Each AI parameter found is reset to false or 0, so the AI starts with mirror, spawn and
		// puppet actions off. A parameter that is missing stays null and is skipped everywhere
		// else.
		EnemyAIController enemyAI = controller as EnemyAIController;
		if (null != enemyAI)
		{
			airController = enemyAI.aiRuntimeController;
			if (null != airController)
			{
				isValidSpwnMirrorParameter = airController.controller.GetParameter("IsValidSpwnMirror") as AISystem.BoolParameter;
				if (null != isValidSpwnMirrorParameter)
				{
					isValidSpwnMirrorParameter.Value = false;
				}
				isValidMirrorParameter = airController.controller.GetParameter("IsValidMirror") as AISystem.BoolParameter;
				if (null != isValidMirrorParameter)
				{
					isValidMirrorParameter.Value = false;
				}
				isValidPuppetParameter = airController.controller.GetParameter("IsValidPuppet") as AISystem.BoolParameter;
				if (null != isValidPuppetParameter)
				{
					isValidPuppetParameter.Value = false;
				}
				enemyCount = airController.controller.GetParameter("EnemyCount") as AISystem.IntParameter;
				if (null != enemyCount)
				{
					enemyCount.Value = 0;
				}
			}
		}

		if (IsPtBoss())
		{
			ApplyBarrier();
		}
	}

	protected override void SetupShadow()
	{
		// Bones are searched only while the list is empty, so later calls reuse the shadows
		// already found.
		if (shadows.Count == 0)
		{
			string[] shadow_parts = {
				"Root"
			};

			SearchShadows(shadow_parts, myTransform, ref shadows);
		}

		base.SetupShadow(1.75f, false, false);
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		// Spawn 중에 ai가 초기화 될 경우가 있음.
		if (null == airController)
		{
			// Repeats the binding from Start each frame until airController is set. After binding,
			// the boss is also reset to hit-enabled, visible, holding no one and idle.
			EnemyAIController enemyAI = controller as EnemyAIController;
			if (null != enemyAI)
			{
				airController = enemyAI.aiRuntimeController;
				if (null != airController)
				{
					isValidSpwnMirrorParameter = airController.controller.GetParameter("IsValidSpwnMirror") as AISystem.BoolParameter;
					if (null != isValidSpwnMirrorParameter)
					{
						isValidSpwnMirrorParameter.Value = false;
					}
					isValidMirrorParameter = airController.controller.GetParameter("IsValidMirror") as AISystem.BoolParameter;
					if (null != isValidMirrorParameter)
					{
						isValidMirrorParameter.Value = false;
					}
					isValidPuppetParameter = airController.controller.GetParameter("IsValidPuppet") as AISystem.BoolParameter;
					if (null != isValidPuppetParameter)
					{
						isValidPuppetParameter.Value = false;
					}
					enemyCount = airController.controller.GetParameter("EnemyCount") as AISystem.IntParameter;
					if (null != enemyCount)
					{
						enemyCount.Value = 0;
					}

					SetHitMode(true);
					SetShowRender(true);
					ReleaseAllCatchCharacter(false);
					Idle(false);
				}
			}
		}

		// While the puppet flag is false, the timer runs down by 3D delta time; at or below zero
		// the flag turns true and the timer clamps to 0. The timer starts at 0, so the first frame
		// after binding enables the puppet. PuppetTarget later sets it to 20.
		if (null != isValidPuppetParameter && !isValidPuppetParameter.Value)
		{
			pupperWaitTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (0 >= pupperWaitTimer)
			{
				isValidPuppetParameter.Value = true;
				pupperWaitTimer = 0;
			}
		}

		UpdateMirrorMonster();
	}

	/// <summary>
	/// Refreshes both mirror references from the live enemy list, then writes the mirror and spawn
	/// flags for the AI.
	/// </summary>
	protected void UpdateMirrorMonster()
	{
		if (null == mirrorRMonster)
		{
			// Searches this boss's group for an enemy whose val1 matches the right mirror data. No
			// enemy matches while that data is null, and the cast yields null for any other type.
			// The next line's bone attachment uses zero local offset, so the mirror follows the
			// boss.
			mirrorRMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((Character o) => null != mirrorRMonsterData && o.stageEnemyData.data.val1 == mirrorRMonsterData.data.val1) as Monster_2014;
			if (null != mirrorRMonster)
			{
				Transform mirrorR = SearchTransform("Mirror_Pos_R", false);
				if (null != mirrorR)
				{
					mirrorRMonster.myTransform.parent = mirrorR;
					mirrorRMonster.myTransform.localPosition = Vector3.zero;
					mirrorRMonster.myTransform.localRotation = Quaternion.identity;
				}
			}
		}
		else if (!Singleton<CharacterManager>.I.GetEnemies(false).Contains(mirrorRMonster))
		{
			// Clears the reference once the enemy leaves the manager's enemy list, so the next
			// frame searches again.
			mirrorRMonster = null;
		}

		if (null == mirrorLMonster)
		{
			mirrorLMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((Character o) => null != mirrorLMonsterData && o.stageEnemyData.data.val1 == mirrorLMonsterData.data.val1) as Monster_2014;
			if (null != mirrorLMonster)
			{
				Transform mirrorL = SearchTransform("Mirror_Pos_L", false);
				if (null != mirrorL)
				{
					mirrorLMonster.myTransform.parent = mirrorL;
					mirrorLMonster.myTransform.localPosition = Vector3.zero;
					mirrorLMonster.myTransform.localRotation = Quaternion.identity;
				}
			}
		}
		else if (!Singleton<CharacterManager>.I.GetEnemies(false).Contains(mirrorLMonster))
		{
			mirrorLMonster = null;
		}

		if (null != isValidMirrorParameter)
		{
			// True while at least one mirror is tracked.
			isValidMirrorParameter.Value = mirrorLMonster != null || mirrorRMonster != null;
		}

		if (null != isValidSpwnMirrorParameter)
		{
			// With no mirrors and the spawn flag false, the timer runs down until the flag turns
			// true. While any mirror exists, a true flag is cleared and the timer set to 20. So
			// after the last mirror disappears, the AI waits 20 seconds of 3D time before spawning
			// again.
			if (null == mirrorLMonster && null == mirrorRMonster)
			{
				if (!isValidSpwnMirrorParameter.Value)
				{
					mirrorSpawnWaitTimer -= Singleton<TimeManager>.I.DeltaTime3D;
					if (0 >= mirrorSpawnWaitTimer)
					{
						isValidSpwnMirrorParameter.Value = true;
						mirrorSpawnWaitTimer = 0;
					}
				}
			}
			else if (isValidSpwnMirrorParameter.Value)
			{
				isValidSpwnMirrorParameter.Value = false;
				mirrorSpawnWaitTimer = Monster_2011.MirrorSpwnWaitTime;
			}
		}
	}

	/// <summary>
	/// Undoes the warp's invulnerability and hit-off state on the boss and both mirrors. It also
	/// clears the puppet slot, so PuppetTarget does nothing until SelectPuppetTarget runs again.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		IsNoDamage = false;
		SetHitMode(true);
		puppetTargetSlot = -1;
		if (null != mirrorRMonster)
		{
			mirrorRMonster.IsNoDamage = false;
			mirrorRMonster.SetHitMode(true);
			mirrorRMonster.IsTargetable = true;
		}
		if (null != mirrorLMonster)
		{
			mirrorLMonster.IsNoDamage = false;
			mirrorLMonster.SetHitMode(true);
			mirrorLMonster.IsTargetable = true;
		}
	}
    
	public override void Death(int skillId, StageObject attacker)
	{
		base.Death(skillId, attacker);
		// Leaves the dead boss visible and hit-enabled whatever hidden or no-hit state it died in.
		SetShowRender(true);
		SetHitMode(true);
	}

	public override void PlayMotionWalk()
	{
		// Walk and run both play the idle motion.
		base.PlayMotionIdle();
	}
	
	public override void PlayMotionRun()
	{
		base.PlayMotionIdle();
	}

	public void Turning( float time )
	{
		// Starts the base turning state, then replaces its timer with the given duration; Back
		// does the same for the back-step state.
		CharacterStateMoveTurning state = base.MoveTurning();
		state.timer = time;
	}
	
	public void Back( float time )
	{
		CharacterStateMoveBack state = base.MoveBack();
		state.timer = time;
	}

	public override CharacterStateMoveToTarget MoveToTarget()
	{
		return MoveToTarget(false, false);
	}
	
	public override CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
	{
		// With path finding requested and MoveToTarget already running, the current state is
		// returned unchanged, so its run flag is not updated. Otherwise a new state replaces the
		// current one and is synced, always with IsDizzy set.
		if (StateContext.CurrentState.GetID() == (int)Character.StateID.MoveToTarget)
		{
			if(use_path_find)
			{
				return (CharacterStateMoveToTarget)StateContext.CurrentState;
			}
		}
		
		
		var state = new CharacterStateMoveToTarget(this);
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		state.IsDizzy = true;
		
		StateContext.SetState(state, isRequiredSync: true);
		return state;
	}

	public void Warp()
	{
		var state = new MonsterStateWarp(this);
		state.startAnimationName = "anm_12011005_s";
		state.endAnimationName = "anm_12011005_e";
		state.moveTime = 2;
		// moveTime 2 gives moveSpeed 6. The direction is forward rotated by a random yaw, kept
		// flat on the ground plane.
		state.moveSpeed = state.moveTime * 3;
		state.stepMove = true;
		state.moveDirection = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
		state.moveDirection.y = 0;
        StateContext.SetState(state, isRequiredSync: true);
	}

	public override void OnWarpStartAnimationBegin()
	{
		// The boss becomes invulnerable. Mirrors are idled, hidden from the HP bar, made
		// untargetable and made invulnerable, but only when this is not the MonsterAi 2 boss.
		IsNoDamage = true;
		if (!IsPtBoss())
		{
			if (null != mirrorRMonster)
			{
				mirrorRMonster.IsNoDamage = true;
				mirrorRMonster.Idle(false);
				mirrorRMonster.HideHpBar();
				mirrorRMonster.IsTargetable = false;
			}
			if (null != mirrorLMonster)
			{
				mirrorLMonster.IsNoDamage = true;
				mirrorLMonster.Idle(false);
				mirrorLMonster.HideHpBar();
				mirrorLMonster.IsTargetable = false;
			}
		}
    }

	public override void OnWarpStartAnimationFinish()
	{
		Vector3 pos = myTransform.localPosition;
		// Height is pinned to 0.2 here and again when the end animation begins.
		pos.y = 0.2f;
		myTransform.localPosition = pos;

		if (IsPtBoss())
		{
			// The barrier is reapplied only if its parameter flag is set; ApplyBarrier clears that
			// flag. Otherwise mirrors stop taking hits for the rest of the warp.
			if (this.GetParameter<bool>(ParameterKey_HasBarrier))
			{
				ApplyBarrier();
			}
		}
		else
		{
			if (null != mirrorRMonster)
			{
				mirrorRMonster.SetHitMode(false);
			}
			if (null != mirrorLMonster)
			{
				mirrorLMonster.SetHitMode(false);
			}
		}
    }

	public override void OnWarpEndAnimationBegin()
	{
		Vector3 pos = myTransform.localPosition;
		pos.y = 0.2f;
		myTransform.localPosition = pos;

		// Resets rotation before facing the target, so the turn starts from identity.
		myTransform.localRotation = Quaternion.identity;
		FoceLookupTarget();

		if (null != mirrorRMonster)
		{
			mirrorRMonster.SetHitMode(true);
		}

		if (null != mirrorLMonster)
		{
			mirrorLMonster.SetHitMode(true);
		}
	}

	public override void OnWarpEndAnimationFinish()
	{
		// Restores damage, hits and targeting on the boss and both mirrors, ending the warp's
		// protection.
		IsNoDamage = false;

		if (null != mirrorRMonster)
		{
			mirrorRMonster.IsNoDamage = false;
			mirrorRMonster.SetHitMode(true);
			mirrorRMonster.IsTargetable = true;
		}

		if (null != mirrorLMonster)
		{
			mirrorLMonster.IsNoDamage = false;
			mirrorLMonster.SetHitMode(true);
			mirrorLMonster.IsTargetable = true;
		}
	}

	private void PopMirrorEnemy()
	{
		// Spawns only when neither mirror is tracked and both data entries exist. In co-op, only
		// the room owner spawns; guests get the mirrors through other paths.
		if (null != mirrorRMonster || null != mirrorLMonster)
			return;

		if (null == mirrorRMonsterData || null == mirrorLMonsterData)
			return;

		bool isValidCoop	= Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner	= isValidCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if (isValidCoop && !isRoomOwner)
			return;

		QuestGenerateModel.Stage.Enemy enemy = ((InGameManager.Enemy)baseData).data;
		if (null == enemy)
			return;
		
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint( enemy.spawnId );
		if ( null == spawnPoint )
			return;

		// Groups the new copies by spawnId, so mirrors that share a spawn point go out in one
		// SpawnEnemies call.
		Dictionary<int, List<InGameManager.Enemy>> enemies = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!enemies.ContainsKey(mirrorRMonsterData.data.spawnId))
			enemies.Add(mirrorRMonsterData.data.spawnId, new List<InGameManager.Enemy>());

		InGameManager.Enemy new_enemyR = new InGameManager.Enemy(mirrorRMonsterData.param, mirrorRMonsterData.data);

		new_enemyR.isItemDroped = true;	// 아이템 드랍 방지
		enemies[new_enemyR.data.spawnId].Add(new_enemyR);

		if (!enemies.ContainsKey(mirrorLMonsterData.data.spawnId))
			enemies.Add(mirrorLMonsterData.data.spawnId, new List<InGameManager.Enemy>());

		InGameManager.Enemy new_enemyL = new InGameManager.Enemy(mirrorLMonsterData.param, mirrorLMonsterData.data);

		new_enemyL.isItemDroped = true;	// 아이템 드랍 방지
		enemies[new_enemyL.data.spawnId].Add(new_enemyL);

		foreach (var pair in enemies)
		{
			Singleton<StageManager>.I.SpawnEnemies(pair, false, false);
		}

		// Attaches the new mirrors at once instead of waiting for the next Update.
		UpdateMirrorMonster();
	}

	private void PopMonsterFromMirror()
	{
		// Range gives 0–99. A value of 20 or less (21 values) pops from the right mirror, 80 or
		// more (20 values) from the left; 21–79 pops nothing, and both never fire together.
		int rnd = UnityEngine.Random.Range(0, 100);
		if (null != mirrorRMonster && rnd <= 20)
		{
			mirrorRMonster.PopMonsterFromMirror();
		}
		

		if (null != mirrorLMonster && rnd >= 80)
		{
			mirrorLMonster.PopMonsterFromMirror();
		}
	}

	private void MirrorSkill(int num)
	{
		if (null != mirrorRMonster)
		{
			// Forwards the skill number to each mirror that is tracked.
			mirrorRMonster.MirrorSkill(num);
		}
		if (null != mirrorLMonster)
		{
			mirrorLMonster.MirrorSkill(num);
		}
	}

	private void CharaCatch(object[] args)
	{
		// Expects args[0] as a string bone name and args[1] as a float scale; other types make the
		// casts throw.
		string boneName	= (string)args[0];
		float effectScale = (float)args[1];

		// Any earlier catch is released before a new catch point is set.
		ReleaseAllCatchCharacter( false );
		Transform catch_transform = SearchTransform( boneName, false );
		if ( null == catch_transform )
			return;

		SetCatchTransform( catch_transform );
		Vector3	center_pos = catch_transform.position;
		// The radius is stage scale times effectScale, compared as a squared distance. For
		// example, scale 1.5 and effectScale 2 give radius 3, so a squared distance under 9 is
		// caught.
		float validR = stageEnemyData.param.scale * effectScale;

		List<Character>	friends = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach ( Character character in friends )
		{
			// Only locally controlled characters are caught, and characters that are preying are
			// skipped.
			if ( false == character.IsOriginal && false == character.IsStandalone )
				continue;
            if (character.IsPredation())
                continue;

            if ( (character.GetCenterPosition() - center_pos ).sqrMagnitude < validR * validR)	// 포식중인 것까지는 캐치 불가
			{
				CatchCharacter( character );
			}
		}

		// The warning area is erased after the catch and the field is nulled.
		EraseAngleArea( effectArea, 0.5f );
		effectArea = null;
	}

	private void ReleaseChara()
	{
		ReleaseAllCatchCharacter( true );
	}

	public void CatchDamage( int attackId )
	{
		// Builds one box collision from currentAttack and attackId, applies it to each caught
		// character at its weak point, then releases them.
		AttackCollision	attackCollision = AttackCollision.CreateAttackBoxCollision( this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f );

		Character[]		catchCharacters = GetCatchCharacters();	
		if ( null != catchCharacters )
		{
			foreach ( Character catchCharacter in catchCharacters )
			{
				catchCharacter.BeHurt( catchCharacter.GetWeakPointTransform( this ).gameObject, attackCollision );			
			}
		}

		ReleaseChara();
	}

    public void SelectPuppetTarget()
    {
        // Runs only on the original or standalone copy. A slot of -1 means no target was found,
        // and the effect id depends on the boss type.
        if (false == IsOriginal && false == IsStandalone)
            return;

        puppetTargetSlot = MonsterUtility.Puppet.GetTargetSlotNo();
        if (-1 == puppetTargetSlot)
            return;

        int effectId = IsPtBoss() ? 15561 : 1248;
        Singleton<StageManager>.I.PrePuppetPlayer(slotNo: puppetTargetSlot,
                                                  effectId: effectId, isSync: true);
    }

    public void PuppetTarget()
    {
        if (false == IsOriginal && false == IsStandalone)
            return;

        if (-1 == puppetTargetSlot)
            return;

        int effectId = IsPtBoss() ? 15560 : 1247;
        Player player = Singleton<StageManager>.I.PuppetPlayer(slotNo: puppetTargetSlot,
                                                               ringleaderObjectId: Singleton<StageManager>.I.GetStageObjectId(this),
                                                               effectId: effectId, isSync: true);
        // The cooldown restarts only when a player was actually puppeted; the slot is cleared
        // either way.
        if (null != player && null != isValidPuppetParameter)
        {
            isValidPuppetParameter.Value = false;
            pupperWaitTimer = Monster_2011.PupperWaitTime;
        }

        puppetTargetSlot = -1;
    }

	private void ApplyBarrier()
	{
		if (null == m_barrierHitData)
		{
			// Hit data comes from the appear skill and is cached after the first lookup; without
			// it no barrier is added.
			m_barrierHitData = CharacterUtility.GetHitData(GetEnemySkillId_Appear(), 0);
		}
		if (null == m_barrierHitData)
			return;

		// Clears the flag that OnWarpStartAnimationFinish checks before reapplying the barrier.
		this.SetParameter(ParameterKey_HasBarrier, false);

		CharacterStatus status = SetupStatusImpl(this, m_barrierHitData);
		if (null != status)
		{
			AddStatus(status);
		}
	}

	private void GetEnemyCount()
	{
		if (null != enemyCount)
		{
			// Counts enemies, excluding this boss's script number and both mirrors' script
			// numbers, and writes the total to the AI's EnemyCount.
			var list = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(this.GetEnemyFilter);
			enemyCount.Value = list.Count();
		}
	}

	private bool GetEnemyFilter(Character enemy)
	{
		var script_no = Monster.GetScriptNo((int)enemy.stageEnemyData.param.monsterId);
		if (script_no == Monster.GetScriptNo(MonsterId))
			return false;

		if (mirrorRMonsterData != null && script_no == Monster.GetScriptNo((int)mirrorRMonsterData.param.monsterId))
			return false;

		if (mirrorLMonsterData != null && script_no == Monster.GetScriptNo((int)mirrorLMonsterData.param.monsterId))
			return false;

		return true;
	}

	private bool IsPtBoss()
	{
		// The MonsterAi 2 variant gets the barrier, different puppet effects and no mirror
		// handling at warp start.
		return MonsterAi == MonsterAIValue;
	}

	public override int[] GetBarrierEffectIds()
	{
		if (IsPtBoss())
		{
			return new int[] { 1950, 1951, 1952 };
		}
		else
		{
			return base.GetBarrierEffectIds();
		}
	}

	/// <summary>
	/// Cooldowns in seconds of 3D delta time, loaded into the timers when a mirror exists or a
	/// puppet succeeds.
	/// </summary>
	private const float MirrorSpwnWaitTime = 20;
	private const float PupperWaitTime = 20;

	private const int MonsterAIValue = 2;

	private InGameManager.Enemy mirrorRMonsterData;
	private InGameManager.Enemy mirrorLMonsterData;

	private Monster_2014 mirrorRMonster;
	private Monster_2014 mirrorLMonster;

	private AIRuntimeController airController;
	private AISystem.BoolParameter isValidSpwnMirrorParameter;
	private AISystem.BoolParameter isValidMirrorParameter;
	private AISystem.BoolParameter isValidPuppetParameter;
	/// <summary>
	/// Both timers start at 0, so each flag turns true on the first frame it is counted down.
	/// </summary>
	private float mirrorSpawnWaitTimer = 0;
	private float pupperWaitTimer = 0;
	private AISystem.IntParameter enemyCount;

	/// <summary>
	/// -1 means no puppet target is selected.
	/// </summary>
	private int puppetTargetSlot = -1;

	const string ParameterKey_HasBarrier = "ParameterKey_HasBarrier";
	AttackTable.HitData m_barrierHitData;
}
