/*
 * Runs a boss monster with three modes (normal, knock-down, lightning rod), a timed barrier, catch
 * attacks and minion spawning, and mirrors its state into AI runtime parameters that the AI graph
 * reads. Start reads companion stage-enemy entries for barrier and weak-point defence values and
 * for spawn templates. Update then ticks the knock-down, rod, barrier and spawn timers each frame,
 * and it checks for grabs. Damage, CreateDamageData and EvaluateDamageData decide which defence
 * applies and which hits count in each mode. The object[] methods take their arguments from action
 * events, and the mode hooks switch state through MonsterStateModeChange.
 */
using System.Linq;


public class Monster_2801 : BossMonster
{
	public const string BarrierBreakActionName = "act_12801007";
	public const string BarrierRemoveActionName = "act_12801008";

	public const string KnockDownStartName = "act_12801005";
	public const string KnockDownEndName = "act_12801006";

	protected const string LightningRodTransformName = "rod";

	protected const string WeakPointTransformName = "Weak_pos";

	private UnityEngine.Transform lightninhRodBaseTransform;
	private UnityEngine.Transform weakPointTransform;

	/// <summary>
	/// Radius for grabbing players around CatchTransform, already scaled. A value of zero turns
	/// grabbing off in UpdateCatchChara.
	/// </summary>
	private float catcherRadius;
	/// <summary>
	/// Holds a ModeType value as an int so it can be copied straight into the "ModeType" AI
	/// parameter. The default of 0 is Normal.
	/// </summary>
	private int modeType;

	/// <summary>
	/// Water element damage taken in lightning-rod mode is subtracted from this. Going below zero
	/// asks the AI to return to normal.
	/// </summary>
	private int lightningRodLife = 3000;
	private float lightningRodTime = 30f;

	private bool isBarrier;
	/// <summary>
	/// Set from the barrier companion's hp in CreateBarrier, or 5000 when that entry is missing.
	/// </summary>
	private int barrierLife;
	private float barrierTime;
	/// <summary>
	/// Cooldown after CreateBarrier. While it is above zero the "IsWaitBarrier" AI parameter stays
	/// true.
	/// </summary>
	private float barrierIntervalTime;

	private InGameManager.Enemy barrierMonsterData;
	private InGameManager.Enemy weakpointMonsterData;
	private InGameManager.Enemy popMonster1Data;
	private InGameManager.Enemy popMonster2Data;
	private StageObject.Defence barrierDefence;
	private StageObject.Defence weakPointDefence;

	/// <summary>
	/// Water element damage taken in normal mode counts down this threshold for knock-down. The
	/// weak-point companion's hp replaces the default.
	/// </summary>
	private int knockDownLife = 3000;
	private float knockDownTIme = 30f;

	/// <summary>
	/// Damage to the weak point during knock-down counts this down. At zero or below, early
	/// recovery is requested.
	/// </summary>
	private int wakeupLife = 3000;

	private float popIntervalTime;
	/// <summary>
	/// Cooldown set by PopEnemy. Neither spawn flag can become true until it reaches zero.
	/// </summary>
	private float popWaitTimer;

	private AIRuntimeController aiRuntimeController;

	private AISystem.IntParameter modeTypeParameter;
	private AISystem.BoolParameter isValidKnockDownParameter;
	private AISystem.BoolParameter isBarrierParameter;
	private AISystem.BoolParameter isWaitBarrierParameter;
	private AISystem.BoolParameter isValidPopMonster1Parameter;
	private AISystem.BoolParameter isValidPopMonster2Parameter;
	private AISystem.BoolParameter isKnockDownParameter;
	private AISystem.BoolParameter isKnockDownRecoverParameter;
	private AISystem.BoolParameter isChangeNormalParameter;

	/// <summary>
	/// Integer values 0, 1 and 2 are shared with the "ModeType" AI parameter and with the ids
	/// passed to the mode-change hooks.
	/// </summary>
	private enum ModeType : int
	{
		Normal,
		KnockDown,
		LightningRodMode,
	}

	protected override void Awake()
	{
		base.Awake();

		// The rod object starts hidden. Only the lightning-rod mode hooks show it, and entering
		// normal mode hides it again.
		this.lightninhRodBaseTransform = this.SearchTransform(LightningRodTransformName);
		if(null != this.lightninhRodBaseTransform)
		{
			this.lightninhRodBaseTransform.gameObject.SetActive(false);
		}

		this.weakPointTransform = this.SearchTransform(WeakPointTransformName);
		if(null != this.weakPointTransform)
		{
			// The listener passes hits to this monster, so hitObj.name in CreateDamageData can
			// equal WeakPointTransformName.
			var hitListener = this.weakPointTransform.gameObject.AddComponent<HitListener>();
			hitListener.SetSendCharacter(this);
		}
	}

	protected override void Start()
	{
		base.Start();
		SetupDefaultShader();

		// 뱀파이어바 소환 몬스터 데이터
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			var stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if(null != stage)
			{
				// Companion entries are found by sharing the boss's group and having a clusterId
				// at a fixed offset with appear 6. For example, a boss with cluster 10 uses 11 for
				// the barrier, 12 for the weak point, and 13 and 14 for the two spawn templates.
				this.barrierMonsterData = stage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 1 && o.data.appear == 6);
				if(null != this.barrierMonsterData)
				{
					var monster = MonsterTable.Datas[this.barrierMonsterData.param.monsterId];
					this.barrierDefence = new StageObject.Defence();
					this.barrierDefence.DefenseValue = (int)this.barrierMonsterData.param.def;
					this.barrierDefence.AttributeBlock.FireBlock = monster.fireBlock;
					this.barrierDefence.AttributeBlock.WaterBlock = monster.waterBlock;
					this.barrierDefence.AttributeBlock.ThunderBlock = monster.thunderBlock;
					this.barrierDefence.AttributeBlock.DarkBlock = monster.darkBlock;
					this.barrierDefence.AttributeBlock.LightBlock = monster.lightBlock;
					this.barrierDefence.WeaponAttributeBlock.SlashBlock = monster.slashBlock;
					this.barrierDefence.WeaponAttributeBlock.BeatBlock = monster.beatBlock;
					this.barrierDefence.WeaponAttributeBlock.StabBlock = monster.stabBlock;
					this.barrierDefence.WeaponAttributeBlock.MagicBlock = monster.magicBlock;
					this.barrierDefence.WeaponAttributeBlock.MonsterBlock = monster.monsterBlock;
					this.barrierDefence.StatusAilmentsBlock.Copy(monster);
					this.barrierDefence.StatusDebuffBlock.atkDown = monster.atkDown;
					this.barrierDefence.StatusDebuffBlock.defDown = monster.defDown;
					this.barrierDefence.StatusDebuffBlock.allElementDown = monster.elementDown;
					this.barrierDefence.StatusDebuffBlock.allStatusDown = monster.statusDown;
					this.barrierDefence.StatusDebuffBlock.sprDown = monster.sprDown;
					this.barrierDefence.StatusDebuffBlock.paramDown = monster.paramDown;
					this.barrierDefence.StatusDebuffBlock.weakBlockDown = monster.weakDown;
					this.barrierDefence.defencer = this;
					// Critical hits are turned off, so every hit against the barrier uses plain
					// defence values.
					this.barrierDefence.IsInvalidCritical = true;
				}

				this.weakpointMonsterData = stage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 2 && o.data.appear == 6);
				if(null != this.weakpointMonsterData)
				{
					var monster = MonsterTable.Datas[this.weakpointMonsterData.param.monsterId];
					this.weakPointDefence = new StageObject.Defence();
					this.weakPointDefence.DefenseValue = (int)this.weakpointMonsterData.param.def;
					this.weakPointDefence.AttributeBlock.FireBlock = monster.fireBlock;
					this.weakPointDefence.AttributeBlock.WaterBlock = monster.waterBlock;
					this.weakPointDefence.AttributeBlock.ThunderBlock = monster.thunderBlock;
					this.weakPointDefence.AttributeBlock.DarkBlock = monster.darkBlock;
					this.weakPointDefence.AttributeBlock.LightBlock = monster.lightBlock;
					this.weakPointDefence.WeaponAttributeBlock.SlashBlock = monster.slashBlock;
					this.weakPointDefence.WeaponAttributeBlock.BeatBlock = monster.beatBlock;
					this.weakPointDefence.WeaponAttributeBlock.StabBlock = monster.stabBlock;
					this.weakPointDefence.WeaponAttributeBlock.MagicBlock = monster.magicBlock;
					this.weakPointDefence.WeaponAttributeBlock.MonsterBlock = monster.monsterBlock;
					this.weakPointDefence.StatusAilmentsBlock.Copy(monster);
					this.weakPointDefence.StatusDebuffBlock.atkDown = monster.atkDown;
					this.weakPointDefence.StatusDebuffBlock.defDown = monster.defDown;
					this.weakPointDefence.defencer = this;
					this.weakPointDefence.IsInvalidCritical = true;

					// The weak-point companion's hp becomes the water damage needed to knock the
					// boss down.
					this.knockDownLife = (int)this.weakpointMonsterData.param.hp;
				}

				this.popMonster1Data = stage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 3 && o.data.appear == 6);
				this.popMonster2Data = stage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 4 && o.data.appear == 6);
			}
		}


		var monsterAIController = this.controller as EnemyAIController;
		if(null != monsterAIController)
		{
			this.aiRuntimeController = monsterAIController.aiRuntimeController;
			if(null != this.aiRuntimeController)
			{
				// Each parameter is fetched once and cached. All later writes go through these
				// references, and a parameter the AI graph lacks stays null and is skipped.
				this.modeTypeParameter = this.aiRuntimeController.GetParameter("ModeType") as AISystem.IntParameter;
				if(null != this.modeTypeParameter)
				{
					this.modeTypeParameter.Value = this.modeType;
				}

				this.isValidKnockDownParameter = this.aiRuntimeController.GetParameter("IsValidKnockDown") as AISystem.BoolParameter;
				if(null != this.isValidKnockDownParameter)
				{
					this.isValidKnockDownParameter.Value = (ModeType.KnockDown == (ModeType)this.modeType);
				}

				this.isBarrierParameter = this.aiRuntimeController.GetParameter("IsBarrier") as AISystem.BoolParameter;
				if(null != this.isBarrierParameter)
				{
					this.isBarrierParameter.Value = this.isBarrier;
				}

				this.isWaitBarrierParameter = this.aiRuntimeController.GetParameter("IsWaitBarrier") as AISystem.BoolParameter;
				if(null != this.isWaitBarrierParameter)
				{
					this.isWaitBarrierParameter.Value = false;
				}

				this.isValidPopMonster1Parameter = this.aiRuntimeController.GetParameter("IsValidPopMonster1") as AISystem.BoolParameter;
				if(null != this.isValidPopMonster1Parameter)
				{
					this.isValidPopMonster1Parameter.Value = false;
				}

				this.isValidPopMonster2Parameter = this.aiRuntimeController.GetParameter("IsValidPopMonster2") as AISystem.BoolParameter;
				if(null != this.isValidPopMonster2Parameter)
				{
					this.isValidPopMonster2Parameter.Value = false;
				}

				this.isKnockDownParameter = this.aiRuntimeController.GetParameter("IsKnockDown") as AISystem.BoolParameter;
				if(null != this.isKnockDownParameter)
				{
					this.isKnockDownParameter.Value = false;
				}

				this.isKnockDownRecoverParameter = this.aiRuntimeController.GetParameter("IsKnockDownRecover") as AISystem.BoolParameter;
				if(null != this.isKnockDownRecoverParameter)
				{
					this.isKnockDownRecoverParameter.Value = false;
				}

				this.isChangeNormalParameter = this.aiRuntimeController.GetParameter("IsChangeNormal") as AISystem.BoolParameter;
				if(null != this.isChangeNormalParameter)
				{
					this.isChangeNormalParameter.Value = false;
				}
			}
		}
	}

	protected override void SetupShadow()
	{
		// Shadow parts are searched only while the list is empty, so calling this again does not
		// add duplicates.
		if(0 == this.shadows.Count)
		{
			string[] shadowPartsNameTable = new string[] { "Arm_L", "Arm_R", "Wep_Shamisen", "Head", "Hair" };
			SearchShadows(shadowPartsNameTable, this.myTransform, ref this.shadows);
		}

		base.SetupShadow(1.75f, false);
	}

	protected override void Update()
	{
		base.Update();

		// If the AI controller was not ready in Start, it is picked up on the first frame it
		// exists. The parameters are then initialised, any grabs are dropped, and the boss goes
		// idle, so the AI starts from a known state.
		if(null == this.aiRuntimeController)
		{
			var monsterAIController = this.controller as EnemyAIController;
			if(null != monsterAIController)
			{
				this.aiRuntimeController = monsterAIController.aiRuntimeController;
				if(null != this.aiRuntimeController)
				{
					this.modeTypeParameter = this.aiRuntimeController.GetParameter("ModeType") as AISystem.IntParameter;
					if(null != this.modeTypeParameter)
					{
						this.modeTypeParameter.Value = this.modeType;
					}

					this.isValidKnockDownParameter = this.aiRuntimeController.GetParameter("IsValidKnockDown") as AISystem.BoolParameter;
					if(null != this.isValidKnockDownParameter)
					{
						this.isValidKnockDownParameter.Value = (ModeType.KnockDown == (ModeType)this.modeType);
					}

					this.isBarrierParameter = this.aiRuntimeController.GetParameter("IsBarrier") as AISystem.BoolParameter;
					if(null != this.isBarrierParameter)
					{
						this.isBarrierParameter.Value = this.isBarrier;
					}

					this.isWaitBarrierParameter = this.aiRuntimeController.GetParameter("IsWaitBarrier") as AISystem.BoolParameter;
					if(null != this.isWaitBarrierParameter)
					{
						this.isWaitBarrierParameter.Value = false;
					}

					this.isValidPopMonster1Parameter = this.aiRuntimeController.GetParameter("IsValidPopMonster1") as AISystem.BoolParameter;
					if(null != this.isValidPopMonster1Parameter)
					{
						this.isValidPopMonster1Parameter.Value = false;
					}

					this.isValidPopMonster2Parameter = this.aiRuntimeController.GetParameter("IsValidPopMonster2") as AISystem.BoolParameter;
					if(null != this.isValidPopMonster2Parameter)
					{
						this.isValidPopMonster2Parameter.Value = false;
					}

					this.isKnockDownParameter = this.aiRuntimeController.GetParameter("IsKnockDown") as AISystem.BoolParameter;
					if(null != this.isKnockDownParameter)
					{
						this.isKnockDownParameter.Value = false;
					}

					this.isKnockDownRecoverParameter = this.aiRuntimeController.GetParameter("IsKnockDownRecover") as AISystem.BoolParameter;
					if(null != this.isKnockDownRecoverParameter)
					{
						this.isKnockDownRecoverParameter.Value = false;
					}

					this.isChangeNormalParameter = this.aiRuntimeController.GetParameter("IsChangeNormal") as AISystem.BoolParameter;
					if(null != this.isChangeNormalParameter)
					{
						this.isChangeNormalParameter.Value = false;
					}

					this.ReleaseAllCatchCharacter(false);
					this.SetHitMode(true);
					this.Idle(false);
				}
			}
		}

		// The timers run before the catch check, so flags set here are already visible to the AI
		// on the same frame.
		this.UpdateKnockDown();
		this.UpdateLightningRod();
		this.UpdateBarrier();
		this.UpdatePopMonster();

		this.UpdateCatchChara();
	}

	protected void UpdateKnockDown()
	{
		if(ModeType.KnockDown != (ModeType)this.modeType)
		{
			return;
		}

		// OnPreModeChange sets this to zero when knock-down starts. The countdown waits until
		// SetKnockDownTime supplies a duration.
		if(0f == this.knockDownTIme)
		{
			return;
		}

		this.knockDownTIme -= Singleton<TimeManager>.I.DeltaTime3D;
		// The flag is set on every frame after time runs out, and nothing here clears it. The AI
		// is left to act on it.
		if(0f > this.knockDownTIme)
		{
			if(null != this.isKnockDownRecoverParameter)
			{
				this.isKnockDownRecoverParameter.Value = true;
			}
		}
	}

	protected void UpdateLightningRod()
	{
		if(ModeType.LightningRodMode != (ModeType)this.modeType)
		{
			return;
		}

		// The time keeps going down below zero, so "IsChangeNormal" is set again on each frame
		// until the mode changes.
		this.lightningRodTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if(0f > this.lightningRodTime)
		{
			if(null != this.isChangeNormalParameter)
			{
				this.isChangeNormalParameter.Value = true;
			}
		}
	}

	protected void UpdateBarrier()
	{
		// 배리어 타임
		if(this.isBarrier)
		{
			if(0f < this.barrierTime)
			{
				this.barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				// Clamping to exactly zero sends the next frame into the removal branch below.
				if(0f >= this.barrierTime)
				{
					this.barrierTime = 0f;
				}
			}
			else
			{
				// RemoveBarrier starts an action state, so this check stops it from being issued
				// again every frame while that action plays. It also waits for any running action
				// to end. isBarrier stays true until DestroyBarrier runs.
				if(!(this.StateContext.CurrentState is CharacterStateAction))
				{
					this.RemoveBarrier(false);
				}
			}
		}
		else
		{
			// 대기시간
			if(0f < this.barrierIntervalTime)
			{
				// This may go slightly below zero on the last tick. The comparison below only
				// cares whether it is still positive.
				this.barrierIntervalTime -= Singleton<TimeManager>.I.DeltaTime3D;
			}

			if(null != this.isWaitBarrierParameter)
			{
				this.isWaitBarrierParameter.Value = (0f < this.barrierIntervalTime);
			}
		}
	}

	protected void UpdatePopMonster()
	{
		// During the cooldown both spawn flags are held false, whatever minions are alive.
		if(0f < this.popWaitTimer)
		{
			this.popWaitTimer -= Singleton<TimeManager>.I.DeltaTime3D;

			if(null != this.isValidPopMonster1Parameter)
			{
				this.isValidPopMonster1Parameter.Value = false;
			}

			if(null != this.isValidPopMonster2Parameter)
			{
				this.isValidPopMonster2Parameter.Value = false;
			}
		}
		else
		{
			var characterList = Singleton<CharacterManager>.I.GetEnemies();

			if(null != this.isValidPopMonster1Parameter && null != this.popMonster1Data)
			{
				// A spawn type is allowed only when no live enemy matches its template's group,
				// cluster and appear. This keeps a type from being spawned again while one is
				// still alive.
				var list = characterList.FindAll(o => o.stageEnemyData.data.group == this.popMonster1Data.data.group && o.stageEnemyData.data.clusterId == this.popMonster1Data.data.clusterId && o.stageEnemyData.data.appear == this.popMonster1Data.data.appear);
				this.isValidPopMonster1Parameter.Value = 0 >= list.Count;
			}

			if(null != this.isValidPopMonster2Parameter && null != this.popMonster2Data)
			{
				var list = characterList.FindAll(o => o.stageEnemyData.data.group == this.popMonster2Data.data.group && o.stageEnemyData.data.clusterId == this.popMonster2Data.data.clusterId && o.stageEnemyData.data.appear == this.popMonster2Data.data.appear);
				this.isValidPopMonster2Parameter.Value = 0 >= list.Count;
			}
		}
	}

	protected void UpdateCatchChara()
	{
		// A radius of zero means no catch window is open. That is set by EndCatch, or by default
		// before StartCatch has run.
		if(0f == this.catcherRadius || null == this.CatchTransform)
		{
			return;
		}

		var position = this.CatchTransform.position;
		var friendCharacterList = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach(var character in friendCharacterList)
		{
			var player = character as Player;
			if(null == player)
			{
				continue;
			}

			// Only locally controlled or standalone players are grabbed. Remote copies are handled
			// on their own clients.
			if(!player.IsOriginal && !player.IsStandalone)
			{
				continue;
			}

			if(player.IsPredation())
			{
				continue;
			}

			if(player.IsAppearing)
			{
				continue;
			}

			if(player.IsDead())
			{
				continue;
			}

			// Squared distances avoid a square root. For example, a radius of 3 grabs players
			// whose centre is within 9 squared units.
			if((player.GetCenterPosition() - position).sqrMagnitude < (this.catcherRadius * this.catcherRadius))
			{
				this.CatchCharacter(player);
			}
		}
	}

	protected override DamageData CreateDamageData(UnityEngine.GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		StageObject.Defence def = this.defence;
		// The barrier defence overrides everything. Otherwise the weak-point defence applies only
		// in knock-down, and only for hits on the weak-point object.
		if(this.isBarrier && null != this.barrierDefence)
		{
			def = this.barrierDefence;
		}
		else
		{
			if(ModeType.KnockDown == (ModeType)this.modeType && WeakPointTransformName == hitObj.name)
			{
				def = this.weakPointDefence;
			}
		}

		var dmg = ac.CreateDamageData(def, isBackAttack);
		// The hit object's name is recorded so that Damage can later tell weak-point hits from
		// body hits.
		dmg.HitObjName = hitObj.name;
		return dmg;
	}

	public override void Status(StatusData status)
	{
		// 뱀파이어바는 넉다운 상태/모드체인지중에는 상태이상걸리지 않음
		if(this.StateContext.CurrentState is MonsterStateModeChange)
		{
			return;
		}

		if(ModeType.KnockDown == (ModeType)this.modeType)
		{
			return;
		}

		base.Status(status);
	}

	/// <summary>
	/// Only the original or standalone instance applies the mode and barrier rules. Other copies go
	/// straight to base handling.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if(!IsOriginal && !IsStandalone)
		{
			return base.Damage(damage);
		}

		if(ModeType.KnockDown == (ModeType)this.modeType)
		{
			// 넉다운 시, 넉다운 무릎만 데미지가 입력됨
			if(damage.HitObjName != WeakPointTransformName)
			{
				// In knock-down, a hit anywhere but the weak point deals nothing.
				return 0;
			}

			// 잠시 기절
			if(0 < this.wakeupLife)
			{
				// Physical and element damage both count. For example, with wakeupLife 1000, hits
				// of 600 and 500 reach -100 and request recovery. When wakeupLife is already zero
				// or below, nothing is subtracted.
				this.wakeupLife -= (damage.DamageValue + damage.ElementDamageValue);
				if(0 >= this.wakeupLife)
				{
					if(null != this.isKnockDownRecoverParameter)
					{
						this.isKnockDownRecoverParameter.Value = true;
					}
				}
			}
		}
		else
		{
			// 넉다운이 아닐 때, 넉다운 무릎에 데미지가 입력되지 않음
			if(damage.HitObjName == WeakPointTransformName)
			{
				return 0;
			}
		}

		if(this.isBarrier)
		{
			// 배리어 상태
			var attacker = damage.Attacker as Character;
			if(null != attacker)
			{
				// A sword hit sets the damage to the barrier's remaining life, so it breaks the
				// barrier in one blow as long as element damage is not negative.
				if(null != attacker.EquipWeapon && attacker.EquipWeapon.type == Refer.WeaponType.Sword)
				{
					damage.DamageValue = this.barrierLife;
				}

				// Marking the damage makes EvaluateDamageData show the hit effect but take no hp.
				damage.IsBarrier = true;
				this.barrierLife -= (damage.DamageValue + damage.ElementDamageValue);
				if(0 >= this.barrierLife)
				{
					this.RemoveBarrier(true);
				}
			}
		}
		else
		{
			if(Refer.ElementType.Water == damage.Element)
			{
				switch((ModeType)this.modeType)
				{
				case ModeType.LightningRodMode:
					{
						this.PlayEffect(Effect.LightninhDamage, "Rod_L_pos", UnityEngine.Vector3.zero);
						this.PlayEffect(Effect.LightninhDamage, "Rod_R_pos", UnityEngine.Vector3.zero);

						// Only the element part of water damage counts against the rod. It is then
						// zeroed, so the boss's own hp takes only the physical part.
						this.lightningRodLife -= damage.ElementDamageValue;
						if(0 > this.lightningRodLife)
						{
							if(null != this.isChangeNormalParameter)
							{
								this.isChangeNormalParameter.Value = true;
							}
						}

						damage.ElementDamageValue = 0;
					}
					break;

				case ModeType.Normal:
					{
						// Unlike rod mode, the element damage is not removed here, so it still
						// hurts the boss. For example, 3000 life and water hits of 1200 go 1800,
						// 600, -600, and the third hit sets "IsKnockDown".
						this.knockDownLife -= damage.ElementDamageValue;
						if(0 >= this.knockDownLife)
						{
							if(null != this.isKnockDownParameter)
							{
								this.isKnockDownParameter.Value = true;
							}
						}
					}
					break;
				}
			}
		}

		return base.Damage(damage);
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		if(damage.IsBarrier)
		{
			// Barrier hits show numbers and effects but return 0, so the boss's hp is left
			// unchanged.
			this.PlayDamageEffect(this, damage, damage.DamageValue, damage.ElementDamageValue, damage.AttackerPosition);
			return 0;
		}

		return base.EvaluateDamageData(damage);
	}

	protected void PopEnemy(object[] args)
	{
		// type, transformName, waitTimer
		if(3 > args.Length)
		{
			return;
		}

		var type = (int)args[0];
		var transformName = (string)args[1];
		// The cooldown is set before the transform and ownership checks, so it starts even when no
		// spawn happens.
		this.popWaitTimer = (float)args[2];

		var tm = this.SearchTransform(transformName);
		if(null == tm)
		{
			return;
		}

		bool isCoop = CoopManager.IsSynchronize;
		bool isOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		// In a synchronised co-op game only the room owner spawns. Positions are then broadcast to
		// the other clients.
		if(isCoop && !isOwner)
		{
			return;
		}

		InGameManager.Enemy enemy = null;
		if(0 != type)
		{
			// 벌집
			enemy = this.popMonster2Data;
		}
		else
		{
			// 망령
			enemy = this.popMonster1Data;
		}

		if(null == enemy)
		{
			return;
		}

		var formationDictionary = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<InGameManager.Enemy>>();
		if(!formationDictionary.ContainsKey(enemy.data.spawnId))
		{
			formationDictionary.Add(enemy.data.spawnId, new System.Collections.Generic.List<InGameManager.Enemy>());
		}

		// A copy of the template is spawned with isItemDroped set, and the stage's entry is left
		// unchanged.
		var appearParam = new InGameManager.Enemy(enemy.param, enemy.data);
		appearParam.isItemDroped = true;
		formationDictionary[appearParam.data.spawnId].Add(appearParam);

		foreach(var spawnData in formationDictionary)
		{
			var ids = Singleton<StageManager>.I.SpawnEnemies(spawnData, false, false);
			if(null == ids)
			{
				continue;
			}

			foreach(var data in ids.Select((v, i) => new { v, i }))
			{
				var o = Singleton<StageManager>.I.GetStageObject(data.v) as Character;
				if(null == o)
				{
					continue;
				}

				// 나에게 어그로
				if(null != this.TargetObject)
				{
					// Each new minion gets hate toward the boss's current target, so it attacks
					// that target at once.
					o.AddHate(this.TargetObject, 0f, 1f);
				}

				// 위치 조정
				var pos = tm.position;

				// 레이캐스트 => 히트 오브젝트 안쪽에 위치 했을 경우 Environment 레이어에 걸리는 거리를 잰다
				{
					int mask = 0;
					// Each layer index is masked to 0–31 before shifting, so the shift stays
					// inside a 32-bit mask.
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("Stage") & 0x1F);
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("StageAction") & 0x1F);
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("StageObject") & 0x1F);
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("BreakableStageObject") & 0x1F);
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("StageCharaHit") & 0x1F);
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("HitStageOnly") & 0x1F);

					var d = o.myTransform.position - this.myTransform.position;
					var ray = new UnityEngine.Ray(this.myTransform.position, d);
					var hit = new UnityEngine.RaycastHit();

					// This casts from the boss toward where the minion spawned. If scenery is in
					// between, the minion goes to the hit point, pulled back toward the boss by
					// four controller radii, with y clamped to at least 0. For example, a radius
					// of 0.5 pulls it back 2 units.
					if(UnityEngine.Physics.Raycast(ray, out hit, d.magnitude, mask))
					{
						var hitPos = hit.point + (d * -1f).normalized * (o.characterController.radius * 4f);
						if(0f > hitPos.y)
						{
							hitPos.y = 0f;
						}

						pos = hitPos;
					}
				}

				// 바닥 뚫림 방지
				{
					int mask = 0;
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("Stage") & 0x1F);
					mask |= 1 << (UnityEngine.LayerMask.NameToLayer("StageCharaHit") & 0x1F);
					// The spot is kept only if a downward ray hits the ground and rays in all four
					// horizontal directions hit Stage or StageCharaHit geometry. Otherwise the
					// minion falls back to the boss's own position.
					if(!UnityEngine.Physics.Raycast(new UnityEngine.Ray(pos, UnityEngine.Vector3.down), float.PositiveInfinity, mask))
					{
						pos = this.myTransform.position;
					}
					else if(!UnityEngine.Physics.Raycast(new UnityEngine.Ray(pos, UnityEngine.Vector3.forward), float.PositiveInfinity, mask) ||
							!UnityEngine.Physics.Raycast(new UnityEngine.Ray(pos, UnityEngine.Vector3.back), float.PositiveInfinity, mask) ||
							!UnityEngine.Physics.Raycast(new UnityEngine.Ray(pos, UnityEngine.Vector3.right), float.PositiveInfinity, mask) ||
							!UnityEngine.Physics.Raycast(new UnityEngine.Ray(pos, UnityEngine.Vector3.left), float.PositiveInfinity, mask))
					{
						pos = this.myTransform.position;
					}
				}

				o.myTransform.position = pos;
				o.myTransform.rotation = this.myTransform.rotation;

				// 위치 조정 후 패킷 전송
				if(isCoop)
				{
					var pck = new Coop_Model_Position();
					pck.position = o.myTransform.position;
					pck.direction = o.myTransform.rotation.eulerAngles.y;
					pck.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(o);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(pck, true, null);
				}
			}
		}
	}

	protected void RemoveBarrier(bool isBreak)
	{
		// Only the controlling instance starts the break or remove action.
		if(!IsOriginal && !IsStandalone)
		{
			return;
		}

		// The boss goes idle first so that the new action state replaces whatever it was doing.
		this.Idle();

		var state = new CharacterStateAction(this);

		if(isBreak)
		{
			state.SetupSkillPath(BarrierBreakActionName);
		}
		else
		{
			state.SetupSkillPath(BarrierRemoveActionName);
		}

		this.StateContext.SetState(state);
	}

	protected void CreateBarrier(object[] args)
	{
		// _time, _interval
		if(2 > args.Length)
		{
			return;
		}

		this.barrierTime = (float)args[0];
		this.barrierIntervalTime = (float)args[1];
		// Life comes from the barrier companion's hp, with 5000 as the fallback. "IsWaitBarrier"
		// is set at once, so the AI sees the cooldown before UpdateBarrier runs.
		this.barrierLife = (null == this.barrierMonsterData ? 5000 : (int)this.barrierMonsterData.param.hp);
		this.isBarrier = true;

		if(null != this.isBarrierParameter)
		{
			this.isBarrierParameter.Value = this.isBarrier;
		}

		if(null != this.isWaitBarrierParameter)
		{
			this.isWaitBarrierParameter.Value = true;
		}
	}

	protected void DestroyBarrier()
	{
		// The cooldown is left running, so a new barrier still waits for barrierIntervalTime after
		// this.
		this.barrierLife = 0;
		this.barrierTime = 0f;
		this.isBarrier = false;

		if(null != this.isBarrierParameter)
		{
			this.isBarrierParameter.Value = this.isBarrier;
		}
	}

	private void StartCatch(object[] args)
	{
		if(2 > args.Length)
		{
			return;
		}

		var tm_name = (string)args[0];
		var radius = (float)args[1];

		// 캐치 해제
		this.ReleaseAllCatchCharacter(false);

		// 캐치할 트랜스폼
		var catchTransform = this.SearchTransform((string)args[0]);
		if(null == catchTransform)
		{
			return;
		}

		this.SetCatchTransform(catchTransform);

		// 파라미터 반경에 스케일을 보정한 반경
		float scale = 1f;
		if(null != this.stageEnemyData)
		{
			scale = this.stageEnemyData.param.scale;
		}

		// The event radius is scaled by the monster's size. For example, scale 1.5 and radius 2
		// give 3.
		this.catcherRadius = scale * radius;
	}

	private void EndCatch()
	{
		this.catcherRadius = 0f;
	}

	/// <summary>
	/// The radius is cleared first, so UpdateCatchChara cannot re-grab players on the same frame
	/// they are released.
	/// </summary>
	private void ReleaseChara()
	{
		this.EndCatch();
		this.ReleaseAllCatchCharacter(true);
	}

	public void CatchDamage(object[] args)
	{
		if(null == this.currentAttack)
		{
			return;
		}

		if(null == this.CatchTransform)
		{
			return;
		}

		if(2 > args.Length)
		{
			return;
		}

		var category = (int)args[0];
		var additional = (float)args[1];

		// A copy is taken, so adding sphere-hit targets below does not change the caught list.
		var hitCharacters = new System.Collections.Generic.List<Character>(this.GetCatchCharacters());

		// 가벼운 스킬 공격 => 데미지주고 날림
		if(0f < additional)
		{
			// 추가 구체 판정 검사
			var boss = this;
			var d = boss.stageEnemyData.param.scale * additional;
			var position = this.CatchTransform.position;

			var friendCharacterList = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach(var character in friendCharacterList)
			{
				// 주인공인 경우
				if(!character.IsOriginal && !character.IsStandalone)
				{
					continue;
				}

				// 이미 포착한 경우
				if(hitCharacters.Contains(character))
				{
					continue;
				}

				// 구체 판정안
				if((character.GetCenterPosition() - position).sqrMagnitude < d * d)
				{
					hitCharacters.Add(character);
				}
			}
		}

		// One box collision is built from the current attack and used for every target. Each
		// target is hurt through its own weak-point transform.
		var ac = AttackCollision.CreateAttackBoxCollision(
								this, this.gameObject, this.currentAttack, category, UnityEngine.Vector3.zero,
								UnityEngine.Vector3.one, string.Empty, 0.1f
								);

		foreach(var character in hitCharacters)
		{
			character.BeHurt(character.GetWeakPointTransform(this).gameObject, ac);
		}
	}

	/// <summary>
	/// The field and the AI parameter are updated together, so mode checks in this class and in the
	/// AI graph always agree.
	/// </summary>
	protected void SetModeType(int type)
	{
		this.modeType = type;
		if(null != this.modeTypeParameter)
		{
			this.modeTypeParameter.Value = this.modeType;
		}
	}

	private void ChangeMode(int type)
	{
		if(!IsOriginal && !IsStandalone)
		{
			return;
		}

		this.Idle();

		var actionPath = string.Empty;
		// Knock-down plays the start action and lightning-rod mode plays the end action. Normal
		// has no entry here, so it uses an empty path.
		switch((ModeType)type)
		{
		case ModeType.KnockDown:
			{
				actionPath = KnockDownStartName;
			}
			break;

		case ModeType.LightningRodMode:
			{
				actionPath = KnockDownEndName;
			}
			break;
		}

		var state = new MonsterStateModeChange(this);
		// The new mode id is passed to the state, which reports it back through OnPreModeChange
		// and OnModeChange.
		state.Setup(type, actionPath, 0f);
		this.StateContext.SetState(state);
	}

	public override void OnPreModeChange(int id)
	{
		switch((ModeType)id)
		{
		case ModeType.Normal:
			{
				// Returning to normal resets the knock-down threshold to the weak-point
				// companion's hp, with 3000 as the fallback. It also clears the rod's life and
				// time.
				this.knockDownLife = (null == this.weakpointMonsterData ? 3000 : this.weakpointMonsterData.param.hp.value);

				// 포착번개 시간 해제
				this.lightningRodLife = 0;
				this.lightningRodTime = 0f;
			}
			break;

		case ModeType.KnockDown:
			{
				this.knockDownTIme = 0f;
				this.wakeupLife = 0;

				// Knock-down sets its mode here, before the transition, so weak-point and status
				// rules apply at once. Its timer and wake-up life are zeroed until
				// SetKnockDownTime fills them, and any barrier is dropped.
				this.SetModeType(id);
				this.DestroyBarrier();
			}
			break;

		case ModeType.LightningRodMode:
			{
				if(null != this.lightninhRodBaseTransform)
				{
					this.lightninhRodBaseTransform.gameObject.SetActive(true);
				}
			}
			break;
		}
	}

	public override void OnModeChange(int id)
	{
		// Normal and lightning-rod modes take effect here, after the transition. Only normal needs
		// the extra step of hiding the rod.
		this.SetModeType(id);
		switch((ModeType)id)
		{
		case ModeType.Normal:
			{
				if(null != this.lightninhRodBaseTransform)
				{
					this.lightninhRodBaseTransform.gameObject.SetActive(false);
				}
			}
			break;

		case ModeType.KnockDown:
			break;

		case ModeType.LightningRodMode:
			break;
		}
	}

	private void SetKnockDownTime(object[] args)
	{
		// time, life
		if(2 > args.Length)
		{
			return;
		}

		// The arguments must be a boxed float and a boxed int. Unboxing to any other type throws
		// InvalidCastException.
		this.knockDownTIme = (float)args[0];
		this.wakeupLife = (int)args[1];
	}

	private void SetLightningLodTime(object[] args)
	{
		// time, life
		if(2 > args.Length)
		{
			return;
		}

		var time = (float)args[0];
		var life = (int)args[1];

		this.lightningRodLife = life;
		this.lightningRodTime = time;
	}

	protected override bool CanKnockBack()
	{
		// During knock-down the boss cannot be knocked back.
		if(ModeType.KnockDown == (ModeType)this.modeType)
		{
			return false;
		}

		return base.CanKnockBack();
	}

	public override UnityEngine.Transform GetWeakPointTransform(StageObject attacker)
	{
		// During knock-down, weak-point lookups from attackers point at the weak-point transform,
		// which matches the hits that Damage accepts.
		if(ModeType.KnockDown == (ModeType)this.modeType)
		{
			return this.weakPointTransform;
		}

		return base.GetWeakPointTransform(attacker);
	}
}
