/*
 * Runs the body part of a three-part enemy group: this body, a head (Monster_1012) and a core
 * (Monster_1013). Start finds the head and core stage entries by their offset val1 or val2.
 * UpdateMonster then looks up their live instances every frame and kills this body through
 * base.Death when the core is missing or dead. In mode 0 the body is targetable with full HP. The
 * Death override turns a death in mode 0 into a switch to mode 1. That switch is forwarded to head
 * and core, and the body becomes untargetable. modeType is mirrored into the AI's "ModeType"
 * parameter.
 */
using UnityEngine;

/// \~japanese
/// \brief 伏魔伝.実子&翅.
public class Monster_1011 : MiddleMonster
{
	//------------------------------------------------------------
	//! @name	変数群.
	//@{
	//------------------------------------------------------------

	private InGameManager.Enemy coreMonsterData;	///< コアモンスターのデータ.
	private InGameManager.Enemy headMonsterData;	///< 頭モンスターのデータ.
	private Monster_1013	coreMonster;	///< 実子モード.
	private Monster_1012	headMonster;	///< 翅モード.

	private AISystem.IntParameter actionTypeParameter;
	private int modeType;

	/// <summary>
	/// Reported through IsMainBody. OnModeChange sets it true in mode 0 and false otherwise.
	/// </summary>
	public bool isMainBody = true;

	//@}

	////////////////////////////////////////////////////////////////////////////////
	//! @name   アクセス関数群.
	//@{

	public override bool IsMainBody
	{
		get{ return isMainBody; }
	}

	//@}

	////////////////////////////////////////////////////////////////////////////////
	//! @name   impliment StageObject
	//@{

	protected override void Awake()
	{
		base.Awake();

	}

	protected override void Start()
	{
		base.Start();

		InGameManager.Stage stage = null;
		foreach (var kv in Singleton<InGameManager>.I.stages)
		{
			if (kv.Value.enemies.Contains(this.stageEnemyData))
			{
				stage = kv.Value;
				break;
			}
		}

		// Siblings in the same group are matched on val1 when appear is 0 and on val2 otherwise,
		// with the head at +1 and the core at +2. For example, val1 5 gives head 6 and core 7.
		// Both stay null if no stage is found.
		if (stage != null)
		{
			if (stageEnemyData.data.appear == 0)
			{
				headMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1; });
				coreMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 2; });
			}
			else
			{
				headMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 + 1; });
				coreMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 + 2; });
			}
		}

		var ai = controller as EnemyAIController;
		if ((null != ai) && (null != ai.aiRuntimeController))
		{
			actionTypeParameter = (AISystem.IntParameter)ai.aiRuntimeController.controller.GetParameter("ModeType");

			if (null != actionTypeParameter)
			{
				actionTypeParameter.Value = this.modeType;
			}
		}

		// The sibling instances are resolved before the starting mode is applied.
		UpdateMonster();
		OnModeChange(modeType);
	}

	protected override void Update()
	{
		base.Update();

		UpdateMonster();

		var ai = controller as EnemyAIController;
		// If the AI was not ready in Start, this binds ModeType late, pushes the current mode and
		// goes idle.
		if ((null != ai) && (null != ai.aiRuntimeController) && (null == actionTypeParameter))
		{
			actionTypeParameter = (AISystem.IntParameter)ai.aiRuntimeController.controller.GetParameter("ModeType");

			if (null != actionTypeParameter)
			{
				actionTypeParameter.Value = modeType;
			}

			Idle();
			ModeChange(modeType);
		}
	}

	protected override void OnDestroy()
	{
		// If the object is destroyed while still alive, its HP is refilled before base teardown
		// runs.
		if (!IsDead())
		{
			Hp	= MaxHp;
		}

		base.OnDestroy();
	}

	/// \~japanese
	/// \brief 更新処理.
	protected void UpdateMonster()
	{
		if (coreMonster == null)
		{
			// The sibling lookup repeats each frame until an instance is found. An original or
			// standalone body with no live core dies through base.Death, which skips this class's
			// Death override.
			coreMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => { return o.stageEnemyData == coreMonsterData; }) as Monster_1013;

			
			if (null == coreMonster && !IsDead())
			{
				if (IsOriginal || IsStandalone)
				{
					base.Death();
				}
			}
		}
		else if (coreMonster.IsDead())
		{
			if (!IsDead())
			{
				if (IsOriginal || IsStandalone)
				{
					base.Death();
				}
			}
		}

		if (headMonster == null)
		{
			headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => { return o.stageEnemyData == headMonsterData; }) as Monster_1012  ;
		}

	}

	//@}

	/// \brief
	/// 影の設定.
	protected override void SetupShadow()
	{
		if (this.shadows.Count <= 0)
		{
			string[] terms =
			{
				"body",
			};

			SearchShadows(terms, myTransform, ref shadows);
		}

		base.SetupShadow(0.75f, false, false);
	}

	public override void Status(StatusData status)
	{
		// Statuses are ignored during a mode change and in any mode other than 0.
		var state = this.StateContext.CurrentState as MonsterStateModeChange;
		if (state != null)
		{
			return;
		}

		if (modeType != 0)
		{
			return;
		}
		
		base.Status(status);
	}

	/// <summary>
	/// In mode 0 this override switches to mode 1 instead of dying. It does nothing during a mode
	/// change or outside mode 0. The real death comes from UpdateMonster through base.Death.
	/// </summary>
	public override void Death()
	{
		var state = this.StateContext.CurrentState as MonsterStateModeChange;
		if (state != null)
		{
			return;
		}

		if (modeType != 0)
		{
			return;
		}

		ModeChange(1);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
	}


	public override void PlayMotionIdle()
	{
		if (modeType == 0)
		{
			base.PlayMotionIdle();
		}
		else
		{
			// Outside mode 0 the idle motion is Attack4 in both branches.
			if (0 != GetCurrentSkillId())
			{
				currentAnimationName	= GetMotionName((int)CharacterMotion.Attack4);
			}
			else
			{
				currentAnimationName	= GetMotionName((int)CharacterMotion.Attack4);
			}
			Motion.CrossFade(animation, currentAnimationName);
		}
	}


	public override void PlayMotionIdleStun()
	{
		if (modeType == 0)
		{
			base.PlayMotionIdleStun();
		}
		else
		{
			if (0 != GetCurrentSkillId())
			{
				currentAnimationName	= GetMotionName((int)CharacterMotion.Attack4);
			}
			else
			{
				currentAnimationName	= GetMotionName((int)CharacterMotion.Attack4);
			}
			Motion.CrossFade(animation, currentAnimationName);
		}
	}


	public override void PlayMotionDie()
	{
		if (0 != GetCurrentSkillId())
		{
			currentAnimationName	= GetMotionName((int)CharacterMotion.Attack4);
		}
		else
		{
			currentAnimationName	= GetMotionName((int)CharacterMotion.Attack4);
		}
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// \~japanese
	/// \brief ウィークポイントとなるトランスフォーム.
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// Outside mode 0 the weak point is the "chest" transform when one is found.
		if (modeType != 0)
		{
			Transform	transform	= SearchTransform("chest", false);
			if (null != transform)
			{
				return transform;
			}
		}


		return base.GetWeakPointTransform(attacker);
	}

	/// \~japanese
	/// \brief モードチェンジ.
	public void ModeChange(int mode)
	{
		if (!IsOriginal && !IsStandalone)
		{
			return;
		}

		if (modeType == mode)
		{
			return;
		}

		this.Idle();

		string actionId = string.Empty;

		if (mode == 0)
		{
			actionId = "act_11011005";
		}
		else
		{
			actionId = "act_11011004";

			if (headMonster != null)
			{
				headMonster.ModeChange(mode);
			}
			if (coreMonster != null)
			{
				coreMonster.ModeChange(mode);
			}

			var    status = this.GetStatus(Refer.Status.DefenceChangeDamageBarrier) as CharacterStatusDefenceChangeDamageBarrier;

			if (status != null)
			{
				status.End();
			}
		}

		var state = new MonsterStateModeChange(this);
		state.Setup(mode, actionId);
		this.StateContext.SetState(state);
	}

	/// <summary>
	/// Mode 0 makes the body hittable and targetable and refills HP. Any other mode hides the HP
	/// bar and turns both hit and targeting off.
	/// </summary>
	public override void OnModeChange(int id)
	{
		modeType	= id ;

		if (actionTypeParameter != null)
		{
			actionTypeParameter.Value = modeType;
		}

		if (id == 0)
		{
			SetHitMode(true);
			IsTargetable = true;
			Hp	= MaxHp;
			isMainBody	= true;
		}
		else
		{
			this.HideHpBar();
			SetHitMode(false);
			IsTargetable = false;
			isMainBody	= false;
		}
	}

	/// <summary>
	/// In mode 1 this is passed on to the head, and only an original or standalone instance acts on
	/// it.
	/// </summary>
	public void BreakAttack()
	{
		if (!IsOriginal && !IsStandalone)
		{
			return;
		}

		if (modeType == 1 &&
			headMonster != null)
		{
			headMonster.BreakAttack();
		}
	}


} //end class Monster_1011
