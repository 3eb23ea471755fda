/*
 * Runs the head part of the same three-part group. Its body is the stage entry at offset -1 and
 * its core at +1. The head is never a target: Awake disables its CharacterController, Damage
 * returns 0, and Status ignores everything. Each frame UpdateMonster resolves the body and core
 * instances, snaps the head to the body's "Head_Pos" transform, and kills the head when the core
 * is missing or dead. Mode switches choose an action id, with a separate id for MonsterDiff 4 when
 * returning to mode 0, and OnModeChange toggles hit mode.
 */
using UnityEngine;
using System.Linq;

/// \~japanese
/// \brief 伏魔伝.翅.
public class Monster_1012 : MiddleMonster
{
	//------------------------------------------------------------
	//! @name	変数群.
	//@{
	//------------------------------------------------------------

	private InGameManager.Enemy coreMonsterData;	///< コアモンスターのデータ.
	private InGameManager.Enemy bodyMonsterData;	///< 体モンスターのデータ.
	private Monster_1013	coreMonster;	///< 実子モード.
	private Monster_1011	bodyMonster;	///< 翅モード.

	private AISystem.IntParameter actionTypeParameter;
	protected int modeType;

	//@}


	////////////////////////////////////////////////////////////////////////////////
	//! @name   アクセス関数群.
	//@{

	public override bool IsMainBody
	{
		get{ return false; }
	}

	//@}


	////////////////////////////////////////////////////////////////////////////////
	//! @name   impliment StageObject
	//@{

	protected override void Awake()
	{
		base.Awake();

		// This runs before Start, so physics and targeting are off from the first frame.
		characterController.enabled	= false;
		IsNonTarget		= true;
	}

	protected override void Start()
	{
		base.Start();

		SetHitMode(false);
		IsTargetable = false;
		this.HideHpBar();
		InGameManager.Stage stage = null;
		foreach (var kv in Singleton<InGameManager>.I.stages)
		{
			if (kv.Value.enemies.Contains(this.stageEnemyData))
			{
				stage = kv.Value;
				break;
			}
		}

		// For example, val1 6 matches body 5 and core 7, the same offsets the body uses from its
		// own side.
		if (stage != null)
		{
			if (stageEnemyData.data.appear == 0)
			{
				bodyMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 1; });
				coreMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1; });
			}
			else
			{
				bodyMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 - 1; });
				coreMonsterData = stage.enemies.Find(o => { return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 + 1; });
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

		UpdateMonster();
		OnModeChange(this.modeType);

		// Sets isHpRateDamageHit on this enemy's stage entry once setup has finished.
		stageEnemyData.isHpRateDamageHit = true;
	}

	protected override void Update()
	{
		base.Update();

		UpdateMonster();

		var ai = controller as EnemyAIController;
		// The late AI binding works the same way as in the body class.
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

	/// \~japanese
	/// \brief 更新処理.
	protected void UpdateMonster()
	{
		if (coreMonster == null)
		{
			coreMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => { return o.stageEnemyData == coreMonsterData; }) as Monster_1013;

			// Death here is not overridden, so an original or standalone head dies outright when
			// it has no live core.
			if (null == coreMonster)
			{
				if (IsOriginal || IsStandalone)
				{
					this.Death();
				}
			}
		}
		else if (coreMonster.IsDead())
		{
			if (!IsDead())
			{
				if (IsOriginal || IsStandalone)
				{
					this.Death();
				}
			}
		}

		if (bodyMonster == null)
		{
			bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => { return o.stageEnemyData == bodyMonsterData; }) as Monster_1011;
		}
		else
		{
			// Once the body is found, the head is moved onto the body's "Head_Pos" point every
			// frame, if that point exists.
			Transform	transform	= bodyMonster.SearchTransform("Head_Pos", false);
			if (null != transform)
			{
				myTransform.position	= transform.position;
			}
		}
	}

	protected override bool CanKnockBack()
	{
		return (false);
	}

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

	/// <summary>
	/// Statuses are dropped entirely.
	/// </summary>
	public override void Status(StatusData status)
	{

	}

	public override int Damage(DamageData damage)
	{
		// Returns 0 without calling base, so hits never reduce this part's HP.
		return (0);
	}

	public override void PlayMotionIdle()
	{
		if (modeType == 0)
		{
			base.PlayMotionIdle();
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

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
	}

	/// \~japanese
	/// \brief モードチェンジ.
	public void ModeChange(int mode)
	{

		// Only an original or standalone instance switches. A repeated request for the current
		// mode does nothing.
		if (!IsOriginal && !IsStandalone)
		{
			return;
		}

		if (modeType == mode)
		{
			return;
		}


		Idle();

		string actionId = string.Empty;

		if (mode == 0)
		{
			// Returning to mode 0 uses a separate action id when MonsterDiff is 4.
			if (MonsterDiff == 4)
			{
				actionId = "act_11012015";
			}
			else
			{
				actionId = "act_11012005";
			}
		}
		else
		{
			actionId = "act_11012004";
		}

		var state = new MonsterStateModeChange(this);
		state.Setup(mode, actionId);
		this.StateContext.SetState(state);

	}

	public override void OnPreModeChange(int id)
	{
		// Resets local rotation before the switch animation runs.
		myTransform.localRotation = Quaternion.identity;
	}

	public override void OnModeChange(int id)
	{
		modeType	= id ;

		if (actionTypeParameter != null)
		{
			actionTypeParameter.Value = modeType;
		}


		// Only hit mode follows the mode. Targeting stays off as set in Start.
		if (id == 0)
		{
			SetHitMode(true);
		}
		else
		{
			SetHitMode(false);
		}


	}

	public override bool IsShowNameBossAppear()
	{
		return (false);
	}

	/// \~japanese
	/// \brief 攻撃破壊.
	public void BreakAttack()
	{
		if (!IsOriginal && !IsStandalone)
		{
			return;
		}

		// Acts only in mode 1 once the body is found, and then uses enemy skill number 2 if it is
		// valid.
		if (modeType == 1 &&
			bodyMonster != null)
		{
			int skillId = GetEnemySkillId(2);
			if (IsValidSkill(skillId))
			{
				Skill(skillId);
			}
		}
	}

} //end class Monster_1012
