/*
 * Boss that guards against instant death until it transforms, grabs targets and throws them, and
 * picks stuck characters as targets. Start sets the avoid-instant-death threshold from the barrier
 * life. When that guard triggers, OnAvoidInstantDeath raises the graph's "InvokeTransformation"
 * flag, and when the transformation skill ends, OnActionEnd removes the behaviour. Catching the
 * current target skips the running action ahead to its last action object, and releasing pushes
 * grabbed characters away. Several private methods here share names with entries of
 * execActionObjectName.
 */
using UnityEngine;

public class Monster_2095 : BossMonster {

	#region Define
	/// <summary>
	/// Enemy skill slot whose end removes the avoid-instant-death behaviour; GetEnemySkillId maps
	/// it to the actual skill id.
	/// </summary>
	private const int SKILL_ID_TRANSFORMATION = 7;
	#endregion Define

	#region MemberVariables
	private static readonly string[] execActionObjectName = {	
		"SetHitMode"
		,"SetTargetable"
		,"SetupDefenceDataParamOrdering"
		,"SetDefenceDataParamCurrentKey"
		,"SetSpeedRate"
		,"SetMoveSpeedRate"
		,"SetupAttackSpeedUp"
		,"SetNodeActive"
		,"SetCameraMoveActive"
		,"PlayRunOutOfControlEffect"
	};

	/// <summary>
	/// Held so that the run-out-of-control effect starts at most once while the reference stays
	/// non-null.
	/// </summary>
	private EffectController m_RunOutOfControlEffect = null;
	#endregion MemberVariables

	#region BehaviorMethod
	protected override void Start ()
	{
		this.controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		base.Start ();

		// The HP level used by avoid-instant-death is set to the barrier life.
		SetAvoidInstantDeathTargetHp(GetMonsterBarrierLife());
	}
	public override void SetupBehaviour()
	{
		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		behaviourMoveSpeed = CreateBehaviour( MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
		behaviourAvoidInstantDeath = CreateBehaviour (MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
	}

	public override string[] GetSpeedUpMotionNameList()
	{
		return new string[] {
			GetMotionNameWithMotionList((int)eMotionListName.TriggerAIWalkStun),
			GetMotionNameWithMotionList((int)eMotionListName.TriggerTargetLost),
			GetMotionNameWithMotionList((int)eMotionListName.TriggerTargetFound)
			,GetMotionNameWithMotionList((int)eMotionListName.TriggerCombat)
			,GetMotionNameWithMotionList((int)eMotionListName.TriggerAbilityUp)
			,GetMotionNameWithMotionList((int)eMotionListName.TriggerHit)
			,GetMotionNameWithMotionList((int)eMotionListName.TriggerHit2)
		};
	}

	public override void PlayMotionRun()
	{
		// Running plays the base walk motion.
		base.PlayMotionWalk();
	}
	
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// プレイヤーへの被弾を可能に戻す
		SetHitMode(true);

		// カメラの遮断を解除する.
		SetCameraMoveActive(true);
		// Only the end of the transformation skill removes the behaviour and clears the field, so
		// the guard stays in place until that skill ends.
		if (behaviourAvoidInstantDeath != null && skill != null && skill.skillId == GetEnemySkillId(SKILL_ID_TRANSFORMATION))
		{
			RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
			behaviourAvoidInstantDeath = null;
		}
		base.OnActionEnd(skill);
	}
	
	public override void OnAvoidInstantDeath()
	{
		var aiRuntimeController = MyEnemyAIRuntimeController;
		if (aiRuntimeController != null)
		{
			// Does nothing if the runtime controller or the flag parameter is missing.
			var param = aiRuntimeController.controller.GetParameter("InvokeTransformation") as AISystem.BoolParameter;
			if (param != null)
			{
				param.Value = true;
			}
		}
	}

	public override void OnStartCatchTarget(Character target)
	{
		// Only catching the current target shortens the action.
		if (target != TargetObject)
		{
			return;
		}
		var stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction == null)
		{
			return;
		}
		// An action id past the end of the list means there is no running action to skip.
		if (stateAction.actions.Count <= stateAction.nowPlayingActionId)
		{	//skipactionできるタイミング違いにより、死んでいたらでない.
			return;
		}
		var actionObjs = stateAction.actions[stateAction.nowPlayingActionId].aot.ActionObjects;
		// For example, action objects lasting 0.5, 1.0 and 2.0 give an actionIndex of 2 and a
		// skipped total of 1.5. With Timer at 1.2 the action jumps to the last object; with Timer
		// at 1.6 nothing happens.
		int actionIndex = actionObjs.Count - 1;//一番最後のいらないアクション
		float skippedAtionSumTime = 0.0f;
		for (int index = 0; index < actionIndex; ++index)
		{
			skippedAtionSumTime += actionObjs[index].time;
		}
		if (skippedAtionSumTime <= stateAction.Timer)
		{	//スキップしてよいタイミングでのオブジェクトないので何もしない、setstate2回回避可能
			return;
		}
		//掴んだ時は不要なアクションをスキップして、最後のアクションへ進める.
		stateAction.SkipCurrentActionObject(stateAction.nowPlayingActionId, actionIndex);
	}

	/// <summary>
	/// 壁への叩きつけ処理のスタン対象を吹き飛ばしの効果に変更する.
	/// </summary>
	/// <param name="skill"></param>
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		base.OnActionEndRelease (skill);

		// Without a character manager nothing is pushed.
		if ( ! Singleton<CharacterManager>.IsValid() ) return;

		// 右手に掴んでいるプレイヤーを取得.
		foreach (var charObj in Singleton<CharacterManager>.I.GetValidCharas())
		{
			if (charObj == null) continue;

			// 右手に掴んだプレイヤーで無ければ何もしない.
			if (charObj.myTransform.parent != this.SearchTransform("Hand_R")) continue;

			// 捕らわれプレイヤーの確認と衝撃を加える.
			if (charObj.IsOriginal) continue;
			// Only characters that are not original, are parented to the right hand and are being
			// preyed on get pushed.
			if ( ! charObj.IsPredation()) continue;

			// 敵の方向に吹き飛ばす.
			Vector3 charPos = charObj.myTransform.position - myTransform.position;
			charPos.y = 0.0f;
			charPos.Normalize();

			charObj.DamageBlast(charPos * 4f);
		}
	}

	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// While the monster is not targetable it takes no damage, whatever the base check says.
		if (!this.IsTargetable)
		{
			return false;
		}
		return base.IsDamageableState(hitObj, ac);
	}

	/// <summary>
	/// Applies one rate to both move speed and attack speed.
	/// </summary>
	void SetSpeedRate(float rate)
	{
		SetMoveSpeedRate(rate);
		behaviourAtkSpeed.SpeedUp(rate, 0f);
	}

	void SetMoveSpeedRate(float rate)
	{
		behaviourMoveSpeed.SetSpeedRate(rate);
	}

	/// <summary>
	/// 攻撃スキル対象の確認処理
	/// </summary>
	void CheckTargets()
	{
		if (this.controller == null)
		{
			return;
		}

		var nearTarget = default(Character);
		// Distances are squared on the ground plane, so they can be compared without a square
		// root.
		var nearDistance = float.MaxValue;

		var characters = GetCharactersInsideSensorArea();
		for (int i = 0; i < characters.Count; ++i)
		{
			// A candidate must be on another team, must not be stealthed or mimicking for this
			// monster, and must carry the stickiness status.
			var chara = characters[i];

			// 同陣営、ステルス状態、擬態状態、拘束状態でない場合は対象外
			if (chara.TeamID == this.TeamID ||
				chara.IsStealth() ||
				chara.IsMimicry(this) ||
				chara.GetStatus(Refer.Status.Stickiness) == null)
			{
				continue;
			}

			var between = chara.myTransform.position - this.myTransform.position;
			between.y = 0f;
			var distance = between.sqrMagnitude;
			// On a tie the earlier character is kept, since an equal distance is skipped.
			if (nearDistance <= distance)
			{
				continue;
			}
			nearTarget = chara;
			nearDistance = distance;
		}

		// A stuck character becomes the owner-handled target; with none, targeting falls back to
		// the nearest enemy.
		if (nearTarget != null)
		{
			controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
			OwnerHandlingTargetObject = nearTarget;
		}
		else
		{
			controller.targetMode = ControllerBase.TargetMode.NearEnemy;
			OwnerHandlingTargetObject = null;
		}
	}

	void SetCameraMoveActive(bool isActive)
	{
		if ( ! Singleton<CameraManager>.IsValid()
			|| ! Singleton<CharacterManager>.IsValid())
		{
			return;
		}
		// 無効にする場合は、プレデーション中でなければ何もしない.
		if(isActive == false)
		{
			// Disabling the field camera applies only when the local character is being preyed on;
			// enabling always applies.
			var myChara = Singleton<CharacterManager>.I.myChara;
			if(myChara == null || myChara.IsPredation() == false)
			{
				return;
			}
		}

		Singleton<CameraManager>.I.root3DFieldCamera.enabled = isActive;
	}

	void CheckCatchStatus(object[] args)
	{
		// Only the original or standalone instance redirects the skill.
		if (IsOriginal == false && IsStandalone == false)
		{
			return;
		}

		// args holds the caught character id first, then the skill id to jump to.
		int catchedCharId = (int)args[0];
		int resultSkillId = (int)args[1];

		// If IsCatchTarget is true for that id, the current skill continues.
		if (IsCatchTarget(catchedCharId))
		{
			return;
		}

		var runtime = MyEnemyAIRuntimeController;
		if (runtime == null)
		{
			return;
		}
		var skillIdParam = runtime.controller.GetParameter("skillNo") as AISystem.IntParameter;
		if (skillIdParam == null)
		{
			return;
		}
		// The skill number is written before the trigger, so the jump sees the new value.
		skillIdParam.Value = resultSkillId;
		OnMessageTrriger("JumpOtherSkill");
	}

	void PlayRunOutOfControlEffect(string node)
	{
		if (m_RunOutOfControlEffect != null)
		{
			return;
		}
		m_RunOutOfControlEffect = PlayEffect(12586, node, Vector3.zero);

		if (m_RunOutOfControlEffect != null)
		{
			m_RunOutOfControlEffect.LocalPosition = Vector3.zero;
			// The effect copies the monster's current local scale so that it matches the monster's
			// size.
			m_RunOutOfControlEffect.LocalScale = myTransform.localScale;
			m_RunOutOfControlEffect.PlayDefault();
		}
	}

	/// <summary>
	/// ActionオブジェクトのOBJECT名取得用関数.
	/// </summary>
	/// <returns>ActionオブジェクトのOBJECT名格納用配列.</returns>
	public override string[] ForceExecActionObjectName()
	{
		// A static array, so every call on every instance returns the same instance.
		return execActionObjectName;
	}
	#endregion BehaviorMethod
}
