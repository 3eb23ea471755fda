/*
 * Extends the battle character with query methods that read MoveState or the state in
 * StateContext, virtual hooks that return neutral defaults (false, null, true or nothing) for
 * subclasses to override, and small setters for flags and speeds. Damage hooks hand damage to an
 * active TimeStop status and add raid-boss damage to the quest result. AnyDamageProcess queues
 * damage events during a time stop, and AnyRollOverDamageProcess replays them later. The enemy
 * resistance icon is created lazily under hpBarParentPanel, and the other icon methods do nothing
 * while it is absent. SkipCurrentAction turns an args array into a skip index through
 * SatisfyActionSkipCondition and applies it one frame later in a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class Character : StageObject
{
	/// <summary>
	/// Restores each material's stored shader from materialShaderMap and resets its _Color to
	/// white, then empties the map so the next stealth activation starts a fresh record; with an
	/// empty map only the Clear runs.
	/// </summary>
	public void ResetStealthShader()
	{
		Material mat;
		foreach (Material key in materialShaderMap.Keys)
		{
			mat = key;
			mat.SetColor("_Color", Color.white);
			Shader source = materialShaderMap[key];
			mat.shader = source;
			IsActiveStealthShader = false;
		}
		// Clearing after the loop matters: changing the dictionary while its Keys are being
		// enumerated would throw.
		materialShaderMap.Clear();
	}

	public virtual void ShowExplamationMark()
	{
		// The mark needs statusTransform as its anchor, so nothing is requested without it.
		if (null != statusTransform)
		{
			InGameManager i = Singleton<InGameManager>.I;
			i.InGameUI.RequestExplamationMark(statusTransform);
		}
	}

	public virtual bool IsWalking()
	{
		return MoveState == MoveStateType.Walk;
	}

	public virtual bool IsRunning()
	{
		return MoveState == MoveStateType.Run;
	}

	public virtual bool IsDash()
	{
		return MoveState == MoveStateType.Dash;
	}

	public virtual bool CanRunning()
	{
		// Running is refused only while a berserker weapon is held; subclasses may add more rules.
		return !IsHoldingWeaponBerserker();
	}

	public virtual bool IsRolling()
	{
		// Only a CharacterStateAction flagged as rolling counts; any other state type yields
		// false.
		CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
		if (characterStateAction != null && characterStateAction.IsRolling)
		{
			return true;
		}
		return false;
	}

	public virtual bool IsPredation()
	{
		// The predation-unable-act condition counts as predation before the state is checked, so
		// it wins even when StateContext is missing; otherwise the current state's ID must equal
		// StateID.Predation.
		if (IsPredactionUnableAct())
		{
			return true;
		}
		if (StateContext == null || StateContext.CurrentState == null)
		{
			return false;
		}
		int iD = StateContext.CurrentState.GetID();
		if (iD == (int)StateID.Predation)
		{
			return true;
		}
		return false;
	}

	public virtual Vector3 GetNextPlayerAppearPosition()
	{
		return myTransform.position;
	}

	public virtual bool IsFlying()
	{
		return false;
	}

	public virtual bool IsUseDirectRotatePathfinding()
	{
		return true;
	}

	public bool IsInsideRadius(StageObject obj, float radius, float degree = 360f)
	{
		// The default degree of 360 gives a cosine threshold of cos(180°) = -1, so only a target
		// exactly behind (dot of -1) fails the angle test.
		return IsInsideRadius(obj, Vector3.zero, radius, degree);
	}

	protected bool IsInsideRadius(StageObject obj, Vector3 offset, float radius, float degree = 360f)
	{
		// Measured from the target's weak point to this transform's position plus offset,
		// flattened so height differences do not count.
		Vector3 vector = obj.GetWeakPointTransform(null).position - (base.transform.position + offset);
		vector.y = 0f;
		// The target's weak-point radius widens the reach, and squared lengths are compared to
		// avoid a square root. Example: radius 2 plus weak-point radius 1 gives reach 3, so a
		// horizontal distance of 2.9 is inside.
		float reach = radius + obj.GetWeakPointRadius();
		if (vector.sqrMagnitude < reach * reach)
		{
			// The target must lie within half of degree from forward. For degree 90 the threshold
			// is cos(45°) ≈ 0.707.
			float dot = Vector3.Dot(myTransform.forward, vector.normalized);
			return dot > Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f);
		}
		return false;
	}

	public virtual void OnHitFookShot()
	{
	}

	public void CanTouchAndLookTarget(bool isCanTouchAndLookTarget)
	{
		// The look-target setting for actions is updated before the flag is stored.
		SetLookTargetForAction(isCanTouchAndLookTarget);
		IsCanTouchAndLookTarget = isCanTouchAndLookTarget;
	}

	public void BlockOverrideSpeed(bool isBlock)
	{
		IsBlockOverrideSpeed = isBlock;
	}

	public virtual void PickUpCarryableObject(CarryableObjectBase co)
	{
	}

	public virtual void LoseCarryableObject(int carryableObjectId, bool foceIdleMotion, bool foceDamage)
	{
	}

	public virtual bool isCarrying()
	{
		return false;
	}

	public virtual bool IsCarryingStyleChange()
	{
		return false;
	}

	public virtual bool IsCarryingStyleChangeSkill(int skillId)
	{
		return false;
	}

	public virtual void setCarryingLoseFoceIdele(bool foceIdle)
	{
	}

	public virtual void setCarryingLoseFoceDamage(bool foceDamage)
	{
	}

	public virtual bool IsValidCarrying()
	{
		return false;
	}

	public virtual void RemoveCarrying()
	{
	}

	public virtual void RemoveCarryingImpl(Vector3 carryableObjectTransformPos, CharacterStatusCarrying.EndMotionMode endMotionMode)
	{
	}

	public virtual void RemoveCarryingStyleChange()
	{
	}

	public virtual void RemoveCarryingStyleChangeImpl(Vector3 carryableObjectTransformPos, CharacterStatusCarrying.EndMotionMode endMotionMode)
	{
	}

	public virtual void CarryingOrLeave(object[] args)
	{
	}

	public virtual void GetNearestCarryableObject(object[] args)
	{
	}

	public virtual void LeaveCarryableObject()
	{
	}

	public virtual bool IsSpeedUpEnableMotion(string name)
	{
		return false;
	}

	public virtual string[] GetSpeedUpMotionNameList()
	{
		return null;
	}

	public virtual bool IsSpeedUpActionEffect()
	{
		return false;
	}

	/// <summary>
	/// Applies the current attack without a physical hit: builds a box collision at the target's
	/// position and calls BeHurt at once. Returns silently with no target, no current attack, or a
	/// target that is not a Character.
	/// </summary>
	public void DirectAttackForTarget(int hitId)
	{
		if (null == TargetObject)
		{
			return;
		}
		if (currentAttack == null)
		{
			return;
		}
		Character character = TargetObject as Character;
		if (null == character)
		{
			return;
		}
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, currentAttack, hitId, character.myTransform.position, Vector3.zero, string.Empty, 0.1f);
		if (null != attackCollision)
		{
			character.BeHurt(character.gameObject, attackCollision);
		}
	}

	public virtual bool ChaingeSubWeaponType(int no)
	{
		// The one-argument overloads pass isSync as true; the base full overloads refuse every
		// change by returning false.
		return ChaingeSubWeaponType(no, true);
	}

	public virtual bool ChaingeSubWeaponType(int no, bool isSync, int level = 0)
	{
		return false;
	}

	public virtual bool ChaingeSubWeaponTypePlayEffect(int no)
	{
		return ChaingeSubWeaponTypePlayEffect(no, true);
	}

	public virtual bool ChaingeSubWeaponTypePlayEffect(int no, bool isSync, int level = 0)
	{
		return false;
	}

	public void CreateEnemyRegistIcon()
	{
		// Helpers get no icon, and in synchronized co-op only the original object creates it; the
		// UI manager and hpBarParentPanel must also exist, and an existing icon is kept.
		if (Singleton<CharacterManager>.I.IsHelper(this))
		{
			return;
		}
		if (CoopManager.IsSynchronize && !IsOriginal)
		{
			return;
		}
		if (enemyRegistIcon == null && Singleton<UIManager>.IsValid() && hpBarParentPanel != null)
		{
			// The prefab is parented under the HP bar panel with local position and scale reset,
			// so it follows the panel's layout.
			enemyRegistIcon = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_EnemyRegistIcon"))).GetComponent<UI_EnemyRegistIcon>();
			enemyRegistIcon.transform.parent = hpBarParentPanel.transform;
			enemyRegistIcon.transform.localPosition = Vector3.zero;
			enemyRegistIcon.transform.localScale = Vector3.one;
		}
	}

	public void SetVisibleRegistIcon(bool visible)
	{
		if (enemyRegistIcon != null)
		{
			enemyRegistIcon.gameObject.SetActive(visible);
		}
	}

	public void SetEnemyRegist(Character chara, Defence defence)
	{
		if (enemyRegistIcon != null)
		{
			enemyRegistIcon.SetRegistIcon(chara, defence);
		}
	}

	public void SetEnemyRegistIconPosAndScale(Vector3 pos, Vector3 scale)
	{
		if (enemyRegistIcon != null)
		{
			enemyRegistIcon.transform.localPosition = pos;
			enemyRegistIcon.transform.localScale = scale;
		}
	}

	public bool IsCreateEnemyRegistIcon()
	{
		return enemyRegistIcon != null;
	}

	private void DestroyRegistIcon()
	{
		if (enemyRegistIcon != null)
		{
			UnityEngine.Object.Destroy(enemyRegistIcon.gameObject);
		}
		// The reference is cleared even when already null, so IsCreateEnemyRegistIcon reports
		// false afterwards and CreateEnemyRegistIcon can build a new icon.
		enemyRegistIcon = null;
	}

	protected CharacterStatusDefenceChangeDamageBarrier GetDefenceChangeDamageBarrier()
	{
		// Returns the first status, in defenceChangeBarrierStatuses order, that exists as a
		// CharacterStatusDefenceChangeDamageBarrier, or null when none does.
		for (int i = 0; i < defenceChangeBarrierStatuses.Length; i++)
		{
			CharacterStatusDefenceChangeDamageBarrier characterStatusDefenceChangeDamageBarrier = GetStatus(defenceChangeBarrierStatuses[i]) as CharacterStatusDefenceChangeDamageBarrier;
			if (characterStatusDefenceChangeDamageBarrier != null)
			{
				return characterStatusDefenceChangeDamageBarrier;
			}
		}
		return null;
	}

	public virtual string[] ForceExecActionObjectName()
	{
		return null;
	}

	public void ChangeLeader(Character newLeader)
	{
		// Only a FriendAIController can change leader; with any other controller the call does
		// nothing.
		FriendAIController friendAIController = controller as FriendAIController;
		if (friendAIController == null)
		{
			return;
		}
		friendAIController.SetLeaderCharacter(newLeader);
	}

	public virtual bool OnPlayerControlCharaChangeWithIconPush(Player player)
	{
		return true;
	}

	public virtual void ForceRollingToLeader()
	{
	}

	public virtual void ForceRolling(Vector3 direction)
	{
	}

	public virtual bool IsChangeSkill(int actionSkillId)
	{
		return false;
	}

	public virtual bool IsBindStatus()
	{
		// True as soon as any status listed in bindStatuses is active.
		for (int i = 0; i < bindStatuses.Length; i++)
		{
			if (IsStatusActive(bindStatuses[i]))
			{
				return true;
			}
		}
		return false;
	}

	public virtual int GetKeyConditionInt(string key)
	{
		return 0;
	}

	public virtual bool GetKeyConditionBool(string key)
	{
		return false;
	}

	public float DeltaTime3DScale
	{
		get
		{
			return deltaTime3DScale;
		}
		set
		{
			deltaTime3DScale = value;
		}
	}

	public float DeltaTime3D
	{
		get
		{
			// The shared 3D frame time from TimeManager scaled per character. Example: 0.016 with
			// DeltaTime3DScale 0.5 gives 0.008.
			return Singleton<TimeManager>.I.DeltaTime3D * DeltaTime3DScale;
		}
	}

	protected override void RollOverDamageData(ref int damageValue, ref int elementDamageValue, DamageData damageData)
	{
		CharacterStatusTimeStop characterStatusTimeStop = GetStatus(Refer.Status.TimeStop) as CharacterStatusTimeStop;
		// While a valid TimeStop status exists, the damage is handed to it and both values are
		// zeroed, so nothing lands now and the status holds the amounts.
		if (characterStatusTimeStop != null && characterStatusTimeStop.IsValidState())
		{
			characterStatusTimeStop.AddRollOverDamage(damageValue, elementDamageValue, damageData);
			damageValue = 0;
			elementDamageValue = 0;
		}
	}

	public void SetNotChatch(float time)
	{
		// The guard-catch time and the no-damage time are set to the same duration.
		m_GuardCatchTime = time;
		SetNoDamage(time);
	}

	protected override void OnCalcActualDamage(DamageData damage, int realVal)
	{
		base.OnCalcActualDamage(damage, realVal);
		// Only positive actual damage with both managers present and an attacker set is counted.
		if (!Singleton<InGameManager>.IsValid() || !Singleton<CharacterManager>.IsValid() || realVal <= 0)
		{
			return;
		}
		if (damage == null || !damage.Attacker)
		{
			return;
		}
		StageObject stageObject = damage.Attacker;
		// Walks the SummonsOwner chain to its root so damage from summons credits the owning
		// character.
		for (; stageObject != null && stageObject.SummonsOwner != null; stageObject = stageObject.SummonsOwner)
		{
		}
		if (!Singleton<CharacterManager>.I.IsRaidBoss(this))
		{
			return;
		}
		InGameManager instance = Singleton<InGameManager>.I;
		// Counts only in raid, monthly boss or monthly series boss quests, and only when the root
		// attacker is a Player.
		if ((!instance.IsRaid && !instance.IsMonthlyBoss && !instance.IsMonthlySeriesBoss) || stageObject.stageObjectType != StageObject.StageObjectType.Player)
		{
			return;
		}
		if (stageObject.IsMyChara())
		{
			InGameManager.Result result = Singleton<InGameManager>.I.result;
			// The player's own share grows only when the root attacker is this client's character,
			// while the total grows for every player. Each XorInt is cast to int, increased by
			// realVal and wrapped again.
			result.MyDamageAmountToRaidBoss = (XorInt)((int)result.MyDamageAmountToRaidBoss + realVal);
		}
		InGameManager.Result totalResult = Singleton<InGameManager>.I.result;
		totalResult.TotalDamageAmountToRaidBoss = (XorInt)((int)totalResult.TotalDamageAmountToRaidBoss + realVal);
	}

	protected override void OnPostSetTargetObject(StageObject prevTarget)
	{
		CheckOnTargetChanged();
	}

	protected void CheckOnTargetChanged()
	{
		// For enemies, every target change is reported to the quest-type event controller; a new
		// target on the user team that is a Player or Enemy also triggers a caught check.
		if (IsEnemy() && Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
		{
			Singleton<InGameManager>.I.QuestTypeEventController.OnEnemyTargetChanged(this, TargetObject);
		}
		if (IsEnemy() && Singleton<InGameManager>.IsValid() && TargetObject != null && InGameDefines.IsUserTeam(TargetObject.TeamID))
		{
			switch (TargetObject.stageObjectType)
			{
			case StageObject.StageObjectType.Player:
			case StageObject.StageObjectType.Enemy:
				Singleton<InGameManager>.I.CheckGettingCaught(this);
				break;
			}
		}
	}

	public virtual void ForceChange(float recastTime)
	{
	}

	public virtual void PredactionAndAllDeath(int effectId, Character predator)
	{
	}

	public virtual void SetInvalidChangeTime(float time)
	{
	}

	public virtual void PopEnemyFromAttack(int key, Transform t)
	{
	}

	public virtual bool IsInvalidChaseBullet()
	{
		return false;
	}

	protected void SetVisibleSensorArea(bool enable)
	{
		if (SensorArea != null)
		{
			SensorArea.renderer.enabled = enable;
		}
	}

	protected void SetActiveSensorArea(bool active)
	{
		if (SensorArea != null)
		{
			SensorArea.gameObject.SetActive(active);
		}
	}

	protected void OnSensorUpValueForSneakChanged(float value)
	{
		if (SensorArea != null)
		{
			// Uses the value passed in directly, while UpdateSensorAreaForSneak reads the stored
			// SensorUpValueForSneak.
			SensorArea.radius = GetSensorRadius() + value;
		}
	}

	protected void UpdateSensorAreaForSneak()
	{
		if (SensorArea != null)
		{
			SensorArea.radius = GetSensorRadius() + SensorUpValueForSneak;
		}
	}

	protected void SetSensorAreaColor(Color color)
	{
		if (SensorArea != null)
		{
			SensorArea.renderer.material.color = color;
		}
	}

	public void SetNoDeadlyWaponAtb(int atb)
	{
		// One bit per attribute, masked to 0–31 so the shift stays inside an int. Example: atb 3
		// sets the bit of value 8, and atb 35 maps to the same bit.
		deadlyWeaponAtb |= 1 << (atb & 0x1F);
	}

	public void ResetDeadlyWeaponAtb()
	{
		deadlyWeaponAtb = 0;
	}

	public void SetNoDamageWeaponAtb(int atb)
	{
		noDamageWeaponAtb |= 1 << (atb & 0x1F);
	}

	public void ResetNoDamageWeaponAtb()
	{
		noDamageWeaponAtb = 0;
	}

	public virtual bool IsDisableThinking()
	{
		// Thinking stops when dead, disabled by a bad status, unable to act after predation, while
		// an auto support skill runs, or in a state that does not allow thinking, checked in that
		// order.
		if (IsDead())
		{
			return true;
		}
		if (IsDisableThinkingByBadStatus())
		{
			return true;
		}
		if (IsPredactionUnableAct())
		{
			return true;
		}
		if (IsAutoSupportSkillActive)
		{
			return true;
		}
		return IsDisableThinkingState();
	}

	protected bool IsDisableThinkingState()
	{
		CharacterState characterState = StateContext.CurrentState as CharacterState;
		// A current state that is not a CharacterState, including null, counts as disabling
		// thinking.
		return characterState == null || !characterState.IsThinkingValid();
	}

	protected void ClearHateMap()
	{
		HateMap.Clear();
	}

	public virtual void OnStartGetObjectNear()
	{
	}

	public float GetQuestHeight()
	{
		if (IsEnemy())
		{
			// Example: Height 3 with a stage enemy scale of 1.5 gives 4.5; non-enemies return
			// Height unchanged.
			return Height * stageEnemyData.param.scale;
		}
		return Height;
	}

	/// <summary>
	/// Builds a standalone attack box around the target rather than dealing damage now. Falls back
	/// to currentAttack when no attack entry is given, and returns null for a null target or when
	/// no collision could be made.
	/// </summary>
	public AttackCollision AttackToTarget(StageObject target, string hitId, AttackTable.Data attack = null)
	{
		if (target == null)
		{
			return null;
		}
		Character character = this;
		if (attack == null)
		{
			attack = character.currentAttack;
		}
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, attack, hitId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
		if (attackCollision == null)
		{
			return null;
		}
		CharacterStateAction characterStateAction = character.StateContext.CurrentState as CharacterStateAction;
		if (characterStateAction != null)
		{
			// The skill ID of the current action state is copied so hits are credited to that
			// skill.
			attackCollision.skillId = characterStateAction.SkillId;
		}
		// Detaching from the parent lets the box be placed in world coordinates at the computed
		// point.
		attackCollision.transform.SetParent(null, false);
		Vector3 position = CharacterUtility.CalcAttackCollisionPoint(target, character);
		// The centre is pinned at y 2.5 while the box is 5 high.
		position.y = 2.5f;
		attackCollision.transform.position = position;
		float width = 0.5f;
		// Width is half the target radius when that radius is positive, else 0.5. Example: radius
		// 4 gives a 2 × 5 × 2 box.
		float targetRadius = CharacterUtility.CalcAttackTargetRadius(target, character);
		if (targetRadius > 0f)
		{
			width = targetRadius * 0.5f;
		}
		Vector3 localScale = new Vector3(width, 5f, width);
		attackCollision.transform.localScale = localScale;
		return attackCollision;
	}

	protected void ChangeAmbientColorFlagOrdering(bool flag)
	{
		isChangeAmbientColor = flag;
	}

	public void SetupDefaultEffect()
	{
		// Plays the default effect on statusTransform only when the stage enemy data has a
		// positive defEffectId, and keeps its controller in defaultEffectController.
		if (stageEnemyData != null && stageEnemyData.param != null)
		{
			int effectId = (int)stageEnemyData.param.defEffectId;
			if (effectId > 0)
			{
				defaultEffectController = PlayEffect(effectId, statusTransform, Vector3.zero);
			}
		}
	}

	public virtual void SetupBlockTypeEffect()
	{
	}

	public virtual void StopBlockTypeEffect()
	{
	}

	public void SetMoveSpeed(float speed)
	{
		MoveSpeed = speed;
	}

	public void SetGravity(bool gravity)
	{
		IsGravity = gravity;
	}

	public virtual bool PlaySplitSE(string se)
	{
		return false;
	}

	protected bool IsDamagePlayingSkill()
	{
		if (m_revengeAttack != null && m_revengeAttack.isDamageable)
		{
			return true;
		}
		return false;
	}

	public bool IsBlockDangerousAttack()
	{
		if (m_blockParams.IsBlockDangerousAttack())
		{
			return true;
		}
		return false;
	}

	protected void StartActionTimer(ActionTimer actionTimer, float time)
	{
		// The timer gets its duration before it joins m_actionTimerList.
		actionTimer.Setup(time);
		m_actionTimerList.Add(actionTimer);
	}

	protected void TelepotationMove(object[] args)
	{
		// args[0] and args[1] must be boxed floats; a boxed int would make the unboxing cast
		// throw.
		float moveDistanceScale = (float)args[0];
		float jumpTime = (float)args[1];
		LongWarpStartTime = Time.time;
		LongWarpJumpTime = jumpTime;
		SetTeleportationMoveAction(moveDistanceScale, jumpTime);
	}

	public void UpdateMonsterAdvice(MonsterAdvice.ConditionCategory _conditionCategory, string _target = null)
	{
		// A frequency level of -1 disables advice entirely.
		int showFrequencyLevel = Singleton<InGameManager>.I.monsterAdvice.GetShowFrequencyLevel();
		if (showFrequencyLevel != -1)
		{
			MonsterTable.Data data = GetMonsterData();
			if (data != null && data.adviceInfo != null)
			{
				// The first advice entry for this condition category is used. Its satisfied count
				// goes up on every matching call, and it is reset only after CanShow passes and
				// SetMonsterAdvice accepts it.
				QuestGenerateModel.MonsterAdviceParam monsterAdviceParam = data.adviceInfo.Find((QuestGenerateModel.MonsterAdviceParam i) => i.condition == (int)_conditionCategory);
				if (monsterAdviceParam != null && monsterAdviceParam.IsSatisfyTarget(_target))
				{
					monsterAdviceParam.SatisfiedCountUp();
					if (monsterAdviceParam.CanShow(showFrequencyLevel) && Singleton<InGameManager>.I.monsterAdvice.SetMonsterAdvice(monsterAdviceParam))
					{
						monsterAdviceParam.ResetStatus();
					}
				}
			}
		}
	}

	public void UpdateMonsterAdviceFromAI(int _conditionCategory)
	{
		UpdateMonsterAdvice((MonsterAdvice.ConditionCategory)_conditionCategory);
	}

	protected override void SetHpBarColor()
	{
		if (InGameDefines.IsEnemyTeam(TeamID))
		{
			hpBar.color = Singleton<GlobalDataManager>.I.GetDefaultColor(GlobalDataManager.ColorType.EnemyHp);
		}
		else
		{
			base.SetHpBarColor();
		}
	}

	/// <summary>
	/// Reports a damage event through AnyDamage with the given values written into DamageData for
	/// the call and restored afterwards, so the shared object keeps its own values.
	/// </summary>
	private void AnyDamageProcess(DamageData damage, int damageValue, int elementDamageValue, StageObject owner)
	{
		if (damage == null)
		{
			return;
		}
		CharacterStatusTimeStop characterStatusTimeStop = GetStatus(Refer.Status.TimeStop) as CharacterStatusTimeStop;
		// During a valid time stop that has already taken damage, the event is queued in
		// anyDamageArgsList instead; AnyRollOverDamageProcess replays it later.
		if ((bool)characterStatusTimeStop && characterStatusTimeStop.IsValidState() && characterStatusTimeStop.IsDamaged())
		{
			anyDamageArgsList.Add(new AnyDamageArgs(this, damage, damageValue, elementDamageValue));
			return;
		}
		int savedDamageValue = damage.DamageValue;
		int savedElementDamageValue = damage.ElementDamageValue;
		damage.DamageValue = damageValue;
		damage.ElementDamageValue = elementDamageValue;
		StageObject attacker = damage.Attacker;
		// Credit goes to the bad-status attacker when set, then one step up to a summon's owner or
		// a friendship ghost's owner.
		if ((bool)damage.BadStatusDamageAttacker)
		{
			attacker = damage.BadStatusDamageAttacker;
		}
		if ((bool)attacker)
		{
			if ((bool)attacker.SummonsOwner)
			{
				attacker = attacker.SummonsOwner;
			}
			else if (attacker is FriendshipGhostPlayer)
			{
				attacker = attacker.FriendshipOwner;
			}
		}
		AnyDamage(this, attacker, damage);
		damage.DamageValue = savedDamageValue;
		damage.ElementDamageValue = savedElementDamageValue;
	}

	private void AnyRollOverDamageProcess()
	{
		// Replays each queued event through AnyDamageProcess, then empties the queue.
		for (int i = 0; i < Util.Size(anyDamageArgsList); i++)
		{
			AnyDamageArgs anyDamageArgs = anyDamageArgsList[i];
			AnyDamageProcess(anyDamageArgs.DamageData, anyDamageArgs.DamageValue, anyDamageArgs.ElementDamageValue, anyDamageArgs.Owner);
		}
		anyDamageArgsList.Clear();
	}

	public void ShootDelay(object[] args)
	{
		// Both bounds must be boxed floats; GetShootDelay draws from this range.
		shootRandomDelayStartTime = (float)args[0];
		shootRandomDelayEndTime = (float)args[1];
	}

	private float GetShootDelay()
	{
		// Float Random.Range includes both ends, so equal bounds give a fixed delay.
		return UnityEngine.Random.Range(shootRandomDelayStartTime, shootRandomDelayEndTime);
	}

	private void SetBarrier(CharacterStatusDamageBarrierBase damageBarrier, DamageData damage, ref bool cancelDamage, ref float elementDamageCutRate)
	{
		// The barrier decides the outcome. Guard results cancel damage and mark it guarded, the
		// silent variant also mutes the hit sound, and DamageCut scales the value.
		CharacterStatusDamageBarrierBase.DamageState damageState = (CharacterStatusDamageBarrierBase.DamageState)damageBarrier.OnDamage(damage);
		switch (damageState)
		{
		case CharacterStatusDamageBarrierBase.DamageState.CancelDamageAndGurd:
			damage.IsGuard = true;
			cancelDamage = true;
			break;
		case CharacterStatusDamageBarrierBase.DamageState.CancelDamageAndGurdSilent:
			damage.IsMuteHitSE = true;
			damage.IsGuard = true;
			cancelDamage = true;
			break;
		case CharacterStatusDamageBarrierBase.DamageState.CancelDamage:
			cancelDamage = true;
			break;
		case CharacterStatusDamageBarrierBase.DamageState.DamageOnePoint:
			damage.SetPerfect(this);
			break;
		case CharacterStatusDamageBarrierBase.DamageState.DamageCut:
			if (InGameUtility.IsActionSkill(damage.SkillId))
			{
				// Example: damage 1000 at a skill rate of 0.6 becomes 600, and an element rate of
				// 0.7 adds 0.3 to the cut rate; each DamageCut call adds to it.
				damage.DamageValue = Util.Ftoi((float)damage.DamageValue * damageBarrier.SkillDamageRate());
				elementDamageCutRate += 1f - damageBarrier.SkillElementDamageRate();
			}
			else
			{
				damage.DamageValue = Util.Ftoi((float)damage.DamageValue * damageBarrier.NormalDamageRate());
				elementDamageCutRate += 1f - damageBarrier.NormalElementDamageRate();
			}
			break;
		case CharacterStatusDamageBarrierBase.DamageState.FixDamage:
			damage.IsFixDamageBarrier = true;
			break;
		}
	}

	/// <summary>
	/// True from the start of the SkipCurrentAction coroutine until its one-frame wait ends and the
	/// skip is applied.
	/// </summary>
	public bool IsSkipCurrentAction { get; private set; }

	/// <summary>
	/// args[0] is the condition type, args[1] == 1 sets flag, args[2] is the main parameter and
	/// args[3]–args[5] are optional, defaulting to -1. Returns the action index to skip to, or -1
	/// for none. In most cases a met condition returns skipIndex when flag is true and -1 when
	/// false.
	/// </summary>
	protected int SatisfyActionSkipCondition(object[] args, CharacterStateAction stateAction)
	{
		int conditionType = (int)args[0];
		bool flag = (int)args[1] == 1;
		int num2 = (int)args[2];
		int num3 = ((args.Length > 3) ? ((int)args[3]) : (-1));
		int num4 = ((args.Length > 4) ? ((int)args[4]) : (-1));
		int num5 = ((args.Length > 5) ? ((int)args[5]) : (-1));
		int skipIndex = 0;
		switch (conditionType)
		{
		case 0:
		{
			// Only a positive args[2] is compared with the player state's previous action skill
			// ID.
			int prevSkillId = num2;
			if (prevSkillId > 0)
			{
				PlayerStateAction playerStateAction = stateAction as PlayerStateAction;
				if (prevSkillId == playerStateAction.PrevActionSkillId)
				{
					return (!flag) ? (-1) : skipIndex;
				}
			}
			break;
		}
		case 1:
		{
			// args[3] must be present here; the condition holds when the quest's adventure skill 9
			// parameter is below args[2].
			skipIndex = (int)args[3];
			QuestGenerateModel.AdventureSkill adventureSkill = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.GetAdventureSkill(9);
			if (adventureSkill != null && adventureSkill.adParam < num2)
			{
				return (!flag) ? (-1) : skipIndex;
			}
			break;
		}
		case 2:
		{
			// The HP rate is compared with args[2] using the comparer from args[3]; args[4] gives
			// the skip index.
			AISystem.FloatComparer floatComparer = (AISystem.FloatComparer)(int)args[3];
			skipIndex = (int)args[4];
			if (CheckHpCondition(num2, AISystem.ValueType.Rate, floatComparer))
			{
				return (!flag) ? (-1) : skipIndex;
			}
			break;
		}
		case 3:
		{
			Player player = this as Player;
			// Snipe mode must equal flag; non-players get -1 and the final rule is not reached.
			return (!(player != null) || flag != player.IsSnipeMode()) ? (-1) : skipIndex;
		}
		case 4:
		{
			// Non-players and puppets in synchronized co-op get -1. When touch state equals flag
			// the index is args[2], and the original broadcasts an ActionSkip packet so other
			// clients follow.
			bool isSynchronize = CoopManager.IsSynchronize;
			if (isSynchronize && IsPuppet)
			{
				return -1;
			}
			Player player = this as Player;
			if (player == null)
			{
				return -1;
			}
			int num9 = -1;
			if (flag == player.IsNowUserTouching)
			{
				num9 = num2;
				if (isSynchronize && IsOriginal)
				{
					Coop_Model_ActionSkip coop_Model_ActionSkip = new Coop_Model_ActionSkip(num9, 4, true);
					coop_Model_ActionSkip.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coop_Model_ActionSkip, false, null);
				}
			}
			return num9;
		}
		case 5:
			if (num2 < num3)
			{
				// Integer Range excludes the upper bound: args 2 and 5 yield 2, 3 or 4, and the
				// action already playing gives -1. With args[2] ≥ args[3] it falls through.
				int randomIndex = UnityEngine.Random.Range(num2, num3);
				if (stateAction.nowPlayingActionId == randomIndex)
				{
					randomIndex = -1;
				}
				return randomIndex;
			}
			break;
		case 6:
			// Always skips to index 0.
			return 0;
		case 7:
			// Example: args[2] = 3 returns -1, -1, then 0 on the third call, resetting the
			// counter.
			m_LoopCount++;
			if (m_LoopCount < num2)
			{
				return -1;
			}
			m_LoopCount = 0;
			return skipIndex;
		case 8:
		{
			Player player = this as Player;
			// SP must be greater than args[2], with the value type from args[3]; non-players fall
			// through.
			if (player != null && player.CheckSpCondition(num2, (AISystem.ValueType)num3, AISystem.FloatComparer.Greater))
			{
				return (!flag) ? (-1) : skipIndex;
			}
			break;
		}
		case 9:
		{
			// Non-original, non-standalone objects in synchronized co-op get -1. args[2] is a
			// bitmask of stage object types: mask 5 matches types 0 and 2.
			bool isOriginalOrStandalone = IsOriginal || IsStandalone;
			if (CoopManager.IsSynchronize && !isOriginalOrStandalone)
			{
				return -1;
			}
			if (targetObject != null && (1 << (int)targetObject.stageObjectType & num2) != 0)
			{
				return (!flag) ? (-1) : skipIndex;
			}
			break;
		}
		case 10:
		{
			// With captured characters in the catch parameter the index is args[3]; a missing
			// parameter gives -1 and non-monsters fall through.
			Monster monster = this as Monster;
			if (monster == null)
			{
				break;
			}
			CatchParam catchParam = monster.GetCatchParam(num2);
			if (catchParam == null)
			{
				return -1;
			}
			if (catchParam.Characters != null && catchParam.Characters.Count > 0)
			{
				return (!flag) ? (-1) : num3;
			}
			break;
		}
		case 11:
			// args[2] is a status ID and a positive args[3] replaces skipIndex; both outcomes
			// return here with flag choosing which one skips.
			skipIndex = ((num3 <= 0) ? skipIndex : num3);
			if ((bool)GetStatus((Refer.Status)num2))
			{
				return (!flag) ? (-1) : skipIndex;
			}
			return (!flag) ? skipIndex : (-1);
		case 12:
		{
			// Shield level must equal args[2]; both outcomes return here and non-players fall
			// through.
			Player player = this as Player;
			if (player == null)
			{
				break;
			}
			if (player.GetShieldLevel() == num2)
			{
				return (!flag) ? (-1) : skipIndex;
			}
			return (!flag) ? skipIndex : (-1);
		}
		case 13:
			// Starts a tap loop: OnTapLoopSkill is subscribed to short taps only once, guarded by
			// m_tapLoopRegistered, and the cost, index, max and cancel index come from
			// args[2]–args[5]. Always returns -1.
			if (!m_tapLoopRegistered)
			{
				UserController userController = controller as UserController;
				if (userController != null)
				{
					userController.OnShortTapDelegate = (Action<Vector2>)Delegate.Combine(userController.OnShortTapDelegate, new Action<Vector2>(OnTapLoopSkill));
				}
			}
			m_tapLoopNeedSp = num2;
			m_tapLoopIndex = num3;
			m_tapLoopMax = num4;
			m_tapLoopCancelIndex = num5;
			m_tapLoopRegistered = true;
			m_tapLoopTapped = false;
			m_tapLoopCount++;
			return -1;
		case 14:
		{
			// Ends the tap loop by unsubscribing. Only a registered loop whose stored index is
			// negative compares the tapped flag with flag; the count resets when no tap came, and
			// the index is a positive args[3] or 0.
			if (m_tapLoopRegistered)
			{
				UserController userController = controller as UserController;
				if (userController != null)
				{
					userController.OnShortTapDelegate = (Action<Vector2>)Delegate.Remove(userController.OnShortTapDelegate, new Action<Vector2>(OnTapLoopSkill));
				}
			}
			bool isTapMatched = false;
			if (m_tapLoopRegistered && m_tapLoopIndex < 0)
			{
				isTapMatched = flag == m_tapLoopTapped;
			}
			m_tapLoopRegistered = false;
			if (!m_tapLoopTapped)
			{
				m_tapLoopCount = 0;
			}
			m_tapLoopTapped = false;
			skipIndex = ((num3 <= 0) ? 0 : num3);
			return (!isTapMatched) ? (-1) : skipIndex;
		}
		case 15:
		{
			// The changer must be changing for a met condition; both outcomes return here and
			// non-players fall through.
			Player player = this as Player;
			if (player == null)
			{
				break;
			}
			if (player.IsChangingChanger())
			{
				return (!flag) ? (-1) : skipIndex;
			}
			return (!flag) ? skipIndex : (-1);
		}
		case 16:
		{
			// Rolls in [0, args[2]) with the character's own System.Random if present, else
			// Unity's. Example: args[2] 100 and args[3] 30 give a 30% chance of args[4] with flag
			// true; flag false swaps args[4] and args[5].
			System.Random random = GetRandom();
			int roll = ((random == null) ? UnityEngine.Random.Range(0, num2) : random.Next(num2));
			if (roll < num3)
			{
				return (!flag) ? num5 : num4;
			}
			return (!flag) ? num4 : num5;
		}
		}
		// Unmet conditions and unknown types skip only when flag is false.
		return (!flag) ? skipIndex : (-1);
	}

	public void SkipCurrentAction(object[] args)
	{
		if (StateContext == null)
		{
			return;
		}
		CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
		// The skip is evaluated only in an action state, and only a non-negative index starts the
		// coroutine.
		if (characterStateAction != null)
		{
			int skipIndex = SatisfyActionSkipCondition(args, characterStateAction);
			if (skipIndex >= 0)
			{
				StartCoroutine(SkipCurrentAction(characterStateAction, skipIndex));
			}
		}
	}

	public void UseSkillUpTimesStatus()
	{
		// Each skill-up-times status present spends one use and, if that succeeds, is told that an
		// action skill started.
		foreach (Refer.Status skillupTimesId in CharacterStatusSkillUpTimes.SkillUpTimesEffectIds)
		{
			CharacterStatusSkillUpTimes characterStatusSkillUpTimes = GetStatus(skillupTimesId) as CharacterStatusSkillUpTimes;
			if (characterStatusSkillUpTimes != null && characterStatusSkillUpTimes.UseOnce())
			{
				characterStatusSkillUpTimes.OnActionSkillStart();
			}
		}
	}

	public void SkipCurrentActionTuck(CharacterStateAction stateAction, int index)
	{
		StartCoroutine(SkipCurrentAction(stateAction, index));
	}

	public IEnumerator SkipCurrentAction(CharacterStateAction stateAction, int index)
	{
		// Waits one frame, then applies the index only if the stored action state is still given
		// and the current state's ID is 1.
		IsSkipCurrentAction = true;
		yield return null;
		IState nowState = StateContext.CurrentState;
		if (stateAction != null && nowState != null && nowState.GetID() == 1)
		{
			stateAction.SkipCurrentAction(index);
		}
		IsSkipCurrentAction = false;
	}

	public void SkipCurrentActionAnimationReset(int actionIndex)
	{
		// The reset coroutine starts only while an action state is current.
		CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
		if (characterStateAction != null)
		{
			StartCoroutine(SkipCurrentActionAnimationReset(characterStateAction, actionIndex));
		}
	}
}
