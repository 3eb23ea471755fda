/*
 * Drives a boss that switches between a Normal and a KnockDown mode around a barrier that can be
 * broken. It copies its own state into AI parameters (ModeType, IsWaitAngry, IsKnockDown,
 * IsKnockDownRecover, IsBarrier, IsWaitBarrier) for the AI graph. Action events pass object[]
 * arguments to handlers that raise the barrier, spawn orbiting satellite bullets, restrain nearby
 * friendly characters and damage them. Each frame, Update advances the restraint, barrier and
 * knock-down timers. EvaluateDamageData counts qualifying hits until the barrier breaks, while a
 * barrier that times out raises the recover flag instead. While co-op is synchronised, the room
 * owner writes the barrier flag and its skill id so that another copy can replay the barrier
 * skill.
 */
using UnityEngine;
using System.Collections.Generic;

using AISystem;

public class Monster_2002 : BossMonster
{
	/// <summary>
	/// Seconds that IsWaitAngry stays true after an angry phase cools down, before UpdateAngry
	/// clears it.
	/// </summary>
	private const float WAIT_ANGRY_TIME = 19.0f;

	/// <summary>
	/// Per-monster parameter keys. The room owner writes them in CreateBarrier and DestroyBarrier;
	/// Update and CreateSatelliteBulletSnake read them back.
	/// </summary>
	private static readonly string ParameterKey_HasBarrier = "ParameterKey_HasBarrier";
	private static readonly string ParameterKey_BarrierSkillId = "ParameterKey_BarrierSkillId";

	/// <summary>
	/// Stays null until the EnemyAIController exposes its runtime controller. Update retries the
	/// lookup every frame while it is null, and UpdateBarrier does nothing without it.
	/// </summary>
	private AIRuntimeController aiRuntimeController;
	/// <summary>
	/// Cached AI parameters. Each can be null if the graph lacks it, so every write below is
	/// null-checked.
	/// </summary>
	private IntParameter modeTypeParameter;
	private BoolParameter isWaitAngryParameter;
	private BoolParameter isKnockDownParameter;
	private BoolParameter isKnockDownRecoverParameter;
	private BoolParameter isBarrierParameter;
	private BoolParameter isWaitBarrierParameter;

	public override int AngryEffectId
	{
		get
		{
			return 4985;
		}
	}

	public override Transform AngryEffectParent
	{
		get
		{
			return myTransform;
		}
	}

	private float angryTimer = 0.0f;

	/// <summary>
	/// Built in Start from stageEnemyData.param. It decides which attacks count against the
	/// barrier, and it is locked while the barrier stands.
	/// </summary>
	private ConditionalChecker conditionalChecker = null;

	/// <summary>
	/// Set by the first Death call so that later calls return early; OnActionEnd uses it to finish
	/// dying once skill 0 ends.
	/// </summary>
	private bool isLastSkill = false;

	/// <summary>
	/// Last non-null currentAttack seen in Update. CreateSatelliteBulletSnake falls back to it when
	/// the event fires with no current attack.
	/// </summary>
	private AttackTable.Data cacheAttack = null;

	//	拘束攻撃の範囲
	private float catcherRadius = 0;

//	バリアNo
	private int barrierCountMax = 1;

//	バリア
	private bool isBarrier = false;
	/// <summary>
	/// Seconds left before an unbroken barrier times out; clamped to 0 once expired.
	/// </summary>
	private float barrierTime = 0;
	/// <summary>
	/// Cooldown after a barrier is raised. UpdateBarrier holds IsWaitBarrier true while this is
	/// positive and no barrier is up.
	/// </summary>
	private float barrierIntervalTime = 0;
	private InGameManager.Enemy barrierMonsterData = null;

	/// <summary>
	/// Qualifying hits taken by the current barrier, compared against barrierCountMax.
	/// </summary>
	private int barrierCount = 0;
	private EffectController barrierEffect = null;

	/// <summary>
	/// Bullets from the last CreateSatelliteBulletSnake. They are released before a new set spawns,
	/// and on barrier destruction, death and destroy.
	/// </summary>
	private List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();

	// ノックダウン時間
	private float knockDownTime = 30.0f;

	// モード
	private int modeType = (int)ModeType.Normal;

	/// <summary>
	/// Returned as-is by ForceExecActionObjectName.
	/// </summary>
	private string[] execActionObjectName =
	{
		"SetTargetable",
		"SetHitMode",
		"Visible",
		"SetupRotateSpeed",
		"バリア生成",
		"鬼火バレット生成",
	};

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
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
				// Values pushed here give the AI a known starting state: the current mode, the
				// barrier flag, and false for every wait and knock-down flag.
				modeTypeParameter = (IntParameter)aiRuntimeController.GetParameter("ModeType");
				if (null != modeTypeParameter)
				{
					modeTypeParameter.Value = modeType;
				}

				isWaitAngryParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsWaitAngry");
				if (null != isWaitAngryParameter)
				{
					isWaitAngryParameter.Value = false;
				}

				isKnockDownParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsKnockDown");
				if (null != isKnockDownParameter)
				{
					isKnockDownParameter.Value = false;
				}

				isKnockDownRecoverParameter = (BoolParameter)aiRuntimeController.GetParameter("IsKnockDownRecover");
				if (null != isKnockDownRecoverParameter)
				{
					isKnockDownRecoverParameter.Value = false;
				}

				isBarrierParameter = (BoolParameter)aiRuntimeController.GetParameter("IsBarrier");
				if (null != isBarrierParameter)
				{
					isBarrierParameter.Value = isBarrier;
				}

				isWaitBarrierParameter = (BoolParameter)aiRuntimeController.GetParameter("IsWaitBarrier");
				if (null != isWaitBarrierParameter)
				{
					isWaitBarrierParameter.Value = false;
				}
			}
		}

		// Hits needed to break the barrier. With val2 = 3, the third qualifying hit breaks it.
		barrierCountMax = stageEnemyData.data.val2;

		conditionalChecker = new ConditionalChecker(stageEnemyData.param);
	}

	protected override void Update()
	{
		base.Update();

		// Repeats Start's lookup while the runtime controller is missing. Once it is found,
		// restraints are released, the body is made visible and hittable, and the monster either
		// finishes dying or idles.
		if (null == aiRuntimeController)
		{
			EnemyAIController enemyAIController = controller as EnemyAIController;
			if (null != enemyAIController)
			{
				aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					modeTypeParameter = (IntParameter)aiRuntimeController.GetParameter("ModeType");
					if (null != modeTypeParameter)
					{
						modeTypeParameter.Value = modeType;
					}

					isWaitAngryParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsWaitAngry");
					if (null != isWaitAngryParameter)
					{
						isWaitAngryParameter.Value = false;
					}

					isKnockDownParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsKnockDown");
					if (null != isKnockDownParameter)
					{
						isKnockDownParameter.Value = false;
					}

					isKnockDownRecoverParameter = (BoolParameter)aiRuntimeController.GetParameter("IsKnockDownRecover");
					if (null != isKnockDownRecoverParameter)
					{
						isKnockDownRecoverParameter.Value = false;
					}

					isBarrierParameter = (BoolParameter)aiRuntimeController.GetParameter("IsBarrier");
					if (null != isBarrierParameter)
					{
						isBarrierParameter.Value = isBarrier;
					}

					isWaitBarrierParameter = (BoolParameter)aiRuntimeController.GetParameter("IsWaitBarrier");
					if (null != isWaitBarrierParameter)
					{
						isWaitBarrierParameter.Value = false;
					}

					ReleaseAllCatchCharacter();

					SetShowRender( true );
					SetHitMode( true );

					if ( IsDead() || ( Hp <= 0 ) )
					{
						base.Death();
					}
					else
					{
						Idle();
					}
				}
			}
			else if ((StateContext.CurrentState.GetID() == 0) && !isBarrier)
			{
				// 再接続対応
				bool parameter = this.GetParameter<bool>(ParameterKey_HasBarrier);
				if (parameter)
				{
					int barrierSkillId = this.GetParameter<int>(ParameterKey_BarrierSkillId);
					if (barrierSkillId > 0)
					{
						Skill(barrierSkillId);
						this.SetParameter(ParameterKey_HasBarrier, false);
					}
				}
			}
		}

		// Restraint, barrier and knock-down timers all advance after base.Update on every frame.
		UpdateCatchChara();
		UpdateBarrier();
		UpdateKnockDown();

		if (null != currentAttack)
		{
			if (cacheAttack != currentAttack)
			{
				cacheAttack = currentAttack;
			}
		}
	}

	public override void UpdateAngry()
	{
		base.UpdateAngry();

		// IsWaitAngry is only set after a cool-down, so without the parameter there is nothing to
		// time.
		if (null == isWaitAngryParameter)
		{
			return;
		}

		if (!IsAngry)
		{
			if (isWaitAngryParameter.Value)
			{
				// Time accumulates only while not angry. The timer resets only after exceeding 19
				// s, so an interrupted wait keeps its partial value.
				angryTimer += Singleton<TimeManager>.I.DeltaTime3D;
				
				if (angryTimer > WAIT_ANGRY_TIME)
				{
					isWaitAngryParameter.Value = false;

					angryTimer = 0.0f;
				}
			}
		}
	}

	protected override void OnStartAngry()
	{
		base.OnStartAngry();

		// Forced attack mode and a 1.5x attack speed last for the angry phase; OnCoolDownAngry
		// undoes both.
		IsForceAttackMode = true;

		SetupAttackSpeedRate(1.5f);
	}

	public override void OnCoolDownAngry()
	{
		base.OnCoolDownAngry();

		IsForceAttackMode = false;

		ResetAttackSpeedRate();

		// Cool-down also strips the AtkUp, DefUp and SpeedUp statuses, then starts the wait that
		// UpdateAngry times.
		StatusEnd(Refer.Status.AtkUp);
		StatusEnd(Refer.Status.DefUp);
		StatusEnd(Refer.Status.SpeedUp);

		if (isWaitAngryParameter != null)
			isWaitAngryParameter.Value = true;
	}

	// 拘束攻撃範囲処理
	protected void UpdateCatchChara()
	{
		// A catcherRadius of 0, from EndCatch or before any StartCatch, disables restraint.
		if (0 == catcherRadius || null == CatchTransform)
		{
			return;
		}

		Vector3 pos = CatchTransform.position;
		List< Character > list = Singleton< CharacterManager >.I.SearchValidFriends();
		foreach( Character c in list ) 
		{ 
			// Only locally owned characters (IsOriginal or IsStandalone) not in predation can be
			// caught. Squared distances are compared, so radius 3 catches anyone within
			// sqrMagnitude 9.
			if (!c.IsOriginal && !c.IsStandalone)
				continue;

			if (c.IsPredation())
			{
				continue;
			}

			Vector3 dist = c.GetCenterPosition() - pos;
			if (dist.sqrMagnitude < (catcherRadius*catcherRadius))
			{
				CatchCharacter(c);
			}
		}
	}

	// 拘束開始
	private void StartCatch( object[] args )
	{
		// args[0] is the name of the transform to restrain at and args[1] the unscaled radius.
		// With fewer than two args nothing happens.
		if (2 > args.Length) return;

		string parent = (string)args[0];
		float range = (float)args[1];

		// Earlier catches are released first. If the transform is not found, the method returns
		// and catcherRadius keeps its previous value.
		ReleaseAllCatchCharacter();

		Transform t = SearchTransform(parent, false);
		if (null == t)
		{
			return;
		}

		SetCatchTransform(t);

		float scale = 1.0f;
		if (stageEnemyData != null)
		{
			scale = stageEnemyData.param.scale;
		}
		// Example: scale 1.5 and range 2 give a radius of 3.
		catcherRadius = scale * range;
	}

	// 拘束処理終了
	private void EndCatch()
	{
		catcherRadius = 0;
	}

	// 拘束確認
	public void IsCatchChara()
	{
		// Only the locally owned copy decides. If nothing is caught it idles, ending the restraint
		// action.
		if (!IsOriginal && !IsStandalone)
			return;

		Character[] c = GetCatchCharacters();
		if ( null == c || 0 >= c.Length )
		{
			Idle();
		}
	}

	// 拘束終了
	private void ReleaseChara()
	{
		// Further catches are stopped before everyone already held is released.
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}

	public void CatchDamage(object[] args)
	{
		if (null == currentAttack)
		{
			return;
		}

		if (null == CatchTransform)
		{
			return;
		}

		// args are the skill id and an extra radius. Caught characters are always hit; a positive
		// range adds other local friends within scale*range of the catch point.
		if (2 > args.Length) return;

		int skillid = (int)args[0];
		float range = (float)args[1];

		List< Character > characters = new List<Character>(GetCatchCharacters());
		// 当たり判定範囲が0の場合は本体のみ

		if (0.0f < range)
		{
			Vector3 pos = CatchTransform.position;
			float radius = stageEnemyData.param.scale * range;
			List< Character > list = Singleton< CharacterManager >.I.SearchValidFriends();
			foreach (Character c in list)
			{
				if (!c.IsOriginal && !c.IsStandalone)
					continue;

				// Skipping characters already listed keeps anyone from being hit twice.
				if (characters.Contains(c))
				{
					continue;
				}

				Vector3 dist = c.GetCenterPosition() - pos;
				if (dist.sqrMagnitude < (radius * radius))
				{
					characters.Add(c);
				}
			}
		}

		// One collision built from currentAttack is shared by all targets, and each target is hurt
		// at its own weak point.
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, skillid); // 本体

		foreach (Character c in characters)
		{
			c.BeHurt(c.GetWeakPointTransform(this).gameObject, ac);
		}
	}

	// 衛星生成
	private void CreateSatelliteBulletSnake( object[] args )
	{
		// args are the collision skill id, the attack id and the bullet count. A count of 0 or
		// less returns before clearing, so existing bullets stay.
		if (3 > args.Length) return;

		int collisionSkillId = (int)args[0];
		int attackId = (int)args[1];
		int count = (int)args[2];

		if (0 >= count)
		{
			return;
		}

		ClearSatelliteBullet();
		
		if( null == currentAttack )
		{
			currentAttack = cacheAttack;
		}

		// Bullets are spaced evenly around the body: count 4 gives 90 degrees, so the angles are
		// 0, 90, 180 and 270.
		float offsetAngle = 360.0f/count;

		for ( int i = 0; i < count; ++i )
		{
			BulletController bc = Shoot(
				collisionSkillId,
				attackId,
				2.0f,
				0.0f,
				string.Empty,
				Vector3.zero,
				false,
				0.0f,
				10.0f,
				false);

			SatelliteBulletController satelliteBullet = bc as SatelliteBulletController;
			if (null != satelliteBullet)
			{
				// モードチェンジ中じゃない
				if (StateContext != null && !(StateContext.CurrentState is CharacterStateAction))
				{
					CharacterStateAction modeChangeState = StateContext.CurrentStateForOnExit as CharacterStateAction;
					if (modeChangeState != null)
					{
						satelliteBullet.SkillId = modeChangeState.SkillId;
					}
				}

				int barrierSkillId = this.GetParameter<int>(ParameterKey_BarrierSkillId);
				if (barrierSkillId > 0)
				{
					satelliteBullet.SkillId = barrierSkillId;
					satelliteBullet.attackCollision.skillId = barrierSkillId;
				}

				satelliteBullet.DefaultAngle = offsetAngle * i;
				// Only results that are SatelliteBulletController get these orbit settings (4 to 5
				// units out, 0.8 up) and are tracked.
				satelliteBullet.MinDistance = 4.0f;
				satelliteBullet.MaxDistance = 5.0f;
				satelliteBullet.Offset = Vector3.up * 0.8f;

				sateliteBullets.Add(satelliteBullet);
			}
		}
	}

	private void ClearSatelliteBullet()
	{
		foreach (SatelliteBulletController sateliteBullet in sateliteBullets)
		{
			// Null entries are skipped; the list is emptied either way.
			if (null != sateliteBullet)
			{
				sateliteBullet.Release();
			}
		}
		sateliteBullets.Clear();
	}

	// バリア状態
	protected void UpdateBarrier()
	{
		// Nothing happens until the AI runtime controller exists and is enabled.
		if ((aiRuntimeController == null) || (!aiRuntimeController.enabled))
		{
			return;
		}

		if (isBarrier)
		{
			if (0 < barrierTime)
			{
				barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0 >= barrierTime)
				{
					barrierTime = 0;
				}
			}
			else
			{
				// An expired barrier times out only when no action is playing, so a running skill
				// finishes first.
				if (!(StateContext.CurrentState is CharacterStateAction))
				{
					RemoveBarrier(false);	// バリア破壊
				}
			}
		}
		else
		{
			if (0 < barrierIntervalTime)
			{
				barrierIntervalTime -= Singleton<TimeManager>.I.DeltaTime3D;
			}

			if (null != isWaitBarrierParameter)
			{
				// Without a barrier, IsWaitBarrier simply mirrors whether the cooldown is still
				// positive.
				isWaitBarrierParameter.Value = (0f < barrierIntervalTime);
			}
		}
	}

	// バリア生成
	protected void CreateBarrier( object[] args )
	{
		// args[0] is the barrier duration and args[1] the cooldown, both in seconds. The hit count
		// restarts at 0.
		if (2 > args.Length) return;

		barrierTime = (float)args[0];
		barrierIntervalTime = (float)args[1];
		barrierCount = 0;
		isBarrier = true;

		if (CoopManager.IsSynchronize && CoopManager.I.IsRoomOwner())
		{
			SetParameterBool(ParameterKey_HasBarrier, true);
		}

		// 開始状態のステートを保持しておく
		if (StateContext != null)
		{
			// Prefers the running action, then the one being exited, to record which skill raised
			// the barrier so it can be replayed.
			CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
			if (state == null)
			{
				state = StateContext.CurrentStateForOnExit as CharacterStateAction;
			}

			if (state != null)
			{
				SetParameterInt(ParameterKey_BarrierSkillId, state.SkillId);
			}
		}

		// Locks the checker until EvaluateDamageData unlocks it on break.
		conditionalChecker.SetUpLock();

		// The effect is created only if none exists, so repeated barriers reuse one effect until
		// DestroyBarrierEffect.
		if( null == barrierEffect )
		{
			barrierEffect = Singleton<EffectManager>.I.Create(4988, myTransform);
			if (null != barrierEffect)
			{
				barrierEffect.Parent = myTransform;
			}
		}

		if (null != isBarrierParameter)
		{
			isBarrierParameter.Value = isBarrier;
		}

		if (null != isWaitBarrierParameter)
		{
			// Stays true for the whole barrier, because UpdateBarrier rewrites it only after the
			// barrier is gone.
			isWaitBarrierParameter.Value = true;
		}
	}

	// バリア消去
	protected void RemoveBarrier(bool isBreak)
	{
		// Only the local owner acts. It idles, then raises IsKnockDown when the barrier is broken
		// by hits and IsKnockDownRecover when it times out; isBarrier stays true until
		// DestroyBarrier.
		if (!IsOriginal && !IsStandalone)
			return;

		Idle();

		if (isBreak)
		{
			if (null != isKnockDownParameter)
			{
				isKnockDownParameter.Value = true;
			}
		}
		else
		{
			if (null != isKnockDownRecoverParameter)
			{
				isKnockDownRecoverParameter.Value = true;
			}
		}
	}

	// バリア破棄
	protected void DestroyBarrier()
	{
		// Clears the barrier state, the room owner's shared parameters, the bullets, any angry
		// phase and the effect, then tells the AI the barrier is gone.
		barrierTime = 0;
		barrierCount = 0;
		isBarrier = false;

		if (CoopManager.IsSynchronize && CoopManager.I.IsRoomOwner())
		{
			SetParameterBool(ParameterKey_HasBarrier, false);
			SetParameterInt(ParameterKey_BarrierSkillId, 0);
		}

		ClearSatelliteBullet();

		if (IsAngry)
		{
			OnCoolDownAngry();
		}

		DestroyBarrierEffect();

		if (null != isBarrierParameter)
		{
			isBarrierParameter.Value = isBarrier;
		}
	}

	// バリアエフェクト破棄
	private void DestroyBarrierEffect()
	{
		if( null != barrierEffect )
		{
			Singleton<EffectManager>.I.Destroy(barrierEffect);
			barrierEffect = null;
		}
	}

	// ノックダウン
	protected void UpdateKnockDown()
	{
		// ノックダウン状態ではない
		if (modeType != (int)ModeType.KnockDown)
		{
			return;
		}

		// リミット無し
		if (0 == knockDownTime)
		{
			return;
		}

		// Once below zero, the recover flag is set again every frame until OnPreModeChange or
		// SetKnockDownTime resets the timer.
		knockDownTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (0 > knockDownTime)
		{
			// ノックダウン解除
			if (null != isKnockDownRecoverParameter)
			{
				isKnockDownRecoverParameter.Value = true;
			}
		}

	}

	// ノックダウン時間
	private void SetKnockDownTime( object[] args )
	{
		// Requires two args but reads only the first, the limit in seconds; 0 means no limit.
		if (2 > args.Length) return;

		knockDownTime = (float)args[0];
	}

	protected override bool CanKnockBack()
	{
		// ノックダウン状態ではケツ吹っ飛ばし無効
		if (modeType == (int)ModeType.KnockDown)
		{
			return false;
		}

		return base.CanKnockBack();
	}

	// モード変更
	private void ChangeMode(ModeType type)
	{
		// Only the local owner switches. It idles, picks enemy skill index 8 for Normal or 7 for
		// KnockDown (0 otherwise), and forces a MonsterStateModeChange.
		if (!IsOriginal && !IsStandalone)
			return;

		Idle();
		int modeChangeSkillId = 0;
		switch (type)
		{
		case ModeType.Normal:
			modeChangeSkillId = GetEnemySkillId(8);
			break;

		case ModeType.KnockDown:
			modeChangeSkillId = GetEnemySkillId(7);
			break;
		}

		MonsterStateModeChange changeState = new MonsterStateModeChange(this);
		changeState.Setup((int)type, modeChangeSkillId);
		StateContext.SetState(changeState, true);
	}

	public override void OnPreModeChange(int id)
	{
		// Runs before the change. Normal clears IsKnockDown; KnockDown plays effect 4989, tears
		// down the barrier and sets knockDownTime to 0, which means no limit until
		// SetKnockDownTime supplies one.
		SetModeType(id);

		switch ((ModeType)id)
		{
			case ModeType.Normal:
			{
				if (null != isKnockDownParameter)
				{
					isKnockDownParameter.Value = false;
				}
			}
			break;

			case ModeType.KnockDown:
			{
				Singleton<EffectManager>.I.Create(4989, myTransform);

				DestroyBarrier();	// 破棄

				knockDownTime = 0.0f;	// 終了
			}
			break;
		}
	}

	public override void OnModeChange(int id)
	{
		SetModeType(id);
	}

	/// <summary>
	/// Keeps modeType, which UpdateKnockDown and CanKnockBack read, in step with the AI ModeType
	/// parameter.
	/// </summary>
	protected void SetModeType(int type)
	{
		modeType = type;

		if (null != modeTypeParameter)
		{
			modeTypeParameter.Value = modeType;
		}
	}

	// 振動
	public void Shake()
	{
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(0, 0.1f, 0), 0.5f, true, false);
	}

	public override void SetupRotateSpeed(float speed)
	{
		// Negative speeds fall back to 10; zero is accepted.
		if (0.0f <= speed)
		{
			RotateSpeed = (float)speed;
		}
		else
		{
			RotateSpeed = 10f;
		}
	}

	public override void Death()
	{
		// The first call drops items, records the kill and removes bullets. The local owner then
		// stops AI thinking, becomes unhittable and untargetable, and plays enemy skill 0.
		// base.Death is deferred to OnActionEnd.
		if ( isLastSkill )
		{
			return;
		}

		DropItems(items.ToArray());
		DeathEnemyRecode();

		ClearSatelliteBullet();

		if (IsOriginal || IsStandalone)
		{
			if (controller is EnemyAIController)
				controller.isStopThinking = true;

			SetHitMode(false);
			IsTargetable = false;
			Idle();
			Skill(GetEnemySkillId(0));
		}

		isLastSkill = true;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		if (isLastSkill && skill.skillId == GetEnemySkillId(0))
		{
			base.Death();
		}
	}

	protected override void OnDestroy()
	{
		// Removes the effect and bullets this monster created before base teardown.
		DestroyBarrierEffect();
		ClearSatelliteBullet();

		base.OnDestroy();
	}

	public override void PlayMotionIdle()
	{
		currentAnimationName = GetMotionName(0);
		Motion.CrossFade(animation, currentAnimationName, -1.0f);
	}

	private void StatusEnd(Refer.Status stId)
	{
		CharacterStatus status = GetStatus(stId);
		// Ends and removes the status only if it is present.
		if (null != status)
		{
			status.End();
			RemoveStatus(stId);
		}
	}

	public void RemoveBuff()
	{
		if (IsAngry)
		{
			OnCoolDownAngry();
		}
	}

	// ダメージ
	public override int Damage(DamageData damage)
	{
		// On the local owner, an attack that conditionalChecker rejects during a barrier is marked
		// guarded with zero damage before base processing.
		if (IsOriginal || IsStandalone)
		{
			if ((isBarrier)&&(!conditionalChecker.IsValidAttackableConditional(damage.SkillId, damage.Attacker as Character)))	// バリア状態は別判定
			{
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}

		return base.Damage(damage);
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		Character chara = damage.Attacker as Character;
		// Non-character attackers bypass the barrier rules here.
		if ((null == chara))
		{
			return base.EvaluateDamageData(damage);
		}

		// バリア状態
		if (isBarrier)
		{
			// ダメージ反映
			if (conditionalChecker.IsValidAttackableConditional(damage.SkillId, chara))
			{
				// Example: with barrierCountMax 3, the third qualifying hit unlocks the checker
				// and calls RemoveBarrier(true). Non-qualifying hits are guarded and zeroed.
				barrierCount++;
				if (barrierCount >= barrierCountMax)
				{
					conditionalChecker.UnLock();

					RemoveBarrier(true);	// バリア破壊
				}
			}
			else
			{
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}

		return base.EvaluateDamageData(damage);
	}

	/**
	* ステータス更新
	*/
	public override void Status(StatusData status)
	{
		if ( StateContext.CurrentState is MonsterStateModeChange ) 
		{
			// モード変更中は解除しない
			return;
		}

		base.Status(status);
	}

	/// <summary>
	/// Stored as int in modeType and the ModeType parameter.
	/// </summary>
	private enum ModeType
	{
		Normal	= 0,	// 通常
		KnockDown,		// ノックダウン
	}
}
