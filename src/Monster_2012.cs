/*
 * Drives a boss that grabs nearby players, breathes fire in a cone, jumps or dashes around its
 * target and summons a related monster type. Start and Update link it to its AI controller through
 * the PopCount and IsValidPop parameters: each frame UpdatePopMonster writes the live summon count
 * and re-opens summoning, and PopEnemy starts a cooldown after a spawn. Catching runs in three
 * steps: StartCatch sets a radius, UpdateCatch grabs one character within it each frame, and
 * EndCatch or ReleaseChara clears it. CreateFireBreath stores the cone in fireBreathArea, and the
 * FireDamage coroutine keeps hurting targets only while that same area stays stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2012
	: BossMonster
{
	/// <summary>
	/// Values go on from 45, so IdleTired is 46 and Max is 47.
	/// </summary>
	public enum StateID
	{
		SideJump = 45,
		IdleTired,

		Max,
	}

	// パラメータ
	private const float WaitPopMonsterTime = 30f; //! モンスターポップを待機する時間

	// ローカル変数
	private InGameManager.Enemy popMonsterData; //! ポップさせるモンスターのポップデータ
	/// <summary>
	/// Counts down from WaitPopMonsterTime after each PopEnemy call, and only while IsValidPop is
	/// false.
	/// </summary>
	private float popMonsterTimer; //! モンスターのポップ用のタイマー

	/**
	 * @brief モンスターのポップ位置
	 */
	private UnityEngine.Transform[] popPosTransform = new UnityEngine.Transform[2];
	/// <summary>
	/// Cone of the current fire breath, or null when none is shown; FireDamage stops once this no
	/// longer refers to the area it began with.
	/// </summary>
	private AngleArea fireBreathArea = null;
	/// <summary>
	/// Grab radius in world units; zero or below turns UpdateCatch off.
	/// </summary>
	private float catcherRadius = 0.0f;
	private AIRuntimeController aiRuntimeController = null;  //! AIランタイムコントローラ
	/// <summary>
	/// AI-side PopCount, overwritten every frame with the number of live summoned monsters.
	/// </summary>
	private AISystem.IntParameter popCountParameter = null;
	/// <summary>
	/// AI-side flag that UpdatePopMonster sets to true once summoning is allowed.
	/// </summary>
	private AISystem.BoolParameter isValidPopParameter = null;

	/**
	 * @brief 影の設定初期化用
	 */
	protected override void SetupShadow()
	{
		// Bone lookup runs only once, so shadows already set up are not searched for again.
		if (shadows.Count == 0)
		{
			string[] shadowTransformName = new string[] {
				"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head" };
			SearchShadows(shadowTransformName, myTransform, ref shadows);
		}

		base.SetupShadow(0.75f, false, false);
	}

	/**
	 * @brief 初期化.
	 */
	protected override void Awake()
	{
		base.Awake();
	}

	/**
	 * @brief 初期化.
	 */
	protected override void Start()
	{
		base.Start();

		// The two summon joints; PopEnemy places at most one spawned monster on each, in spawn
		// order.
		this.popPosTransform[0] = StageObject.FindTransformInChildren(this.myTransform, "Summon_L_pos");
		this.popPosTransform[1] = StageObject.FindTransformInChildren(this.myTransform, "Summon_R_pos");

		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			// The ContainsKey check above keeps this indexer from throwing when the current stage
			// id has no entry.
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (stage != null)
			{
				// ステージ中に居る「メギィベビー」のポップデータを取得する
				this.popMonsterData = stage.enemies.Find(o => (o.data.group == this.stageEnemyData.data.group)
									&& (o.data.val1 == this.stageEnemyData.data.val1 + 1)
									&& (o.data.appear == 6));
			}
		}

		// The AI runtime may not exist yet at this point; Update repeats this lookup until it
		// does.
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController)
		{
			this.aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != this.aiRuntimeController)
			{
				this.popCountParameter = this.aiRuntimeController.controller.GetParameter("PopCount") as AISystem.IntParameter;
				if (null != popCountParameter)
				{
					this.popCountParameter.Value = 0;
				}

				this.isValidPopParameter = this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
				if (null != isValidPopParameter)
				{
					this.isValidPopParameter.Value = false;
				}
			}
		}
	}

	/**
	 * @brief 更新
	 */
	protected override void Update()
	{
		// Runs the same parameter setup as Start once the runtime controller first shows up, and
		// also resets catch, rendering, hit mode and idle state; after that the null check fails
		// and this block never runs again.
		base.Update();

		if (null == this.aiRuntimeController)
		{
			EnemyAIController enemyAIController = this.controller as EnemyAIController;
			if (null != enemyAIController)
			{
				this.aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != this.aiRuntimeController)
				{
					this.popCountParameter = this.aiRuntimeController.controller.GetParameter("PopCount") as AISystem.IntParameter;
					if (null != this.popCountParameter)
					{
						this.popCountParameter.Value = 0;
					}

					this.isValidPopParameter = this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
					if (null != this.isValidPopParameter)
					{
						this.isValidPopParameter.Value = false;
					}

					ReleaseAllCatchCharacter(false);
					SetShowRender(true);
					SetHitMode(true);

					Idle(false);
				}
			}
		}

		UpdateCatch();
		UpdatePopMonster();
	}

	/**
	 * @brief キャッチ確認
	 */
	protected void UpdateCatch()
	{
		// The radius is set only between StartCatch and EndCatch, so grabbing happens just during
		// that window.
		if (0.0f >= catcherRadius
		|| null == this.CatchTransform)
		{
			return;
		}

		Character[] characters = GetCatchCharacters();

		if (characters == null)
		{
			return;
		}

		// A character is already held, so no one else is grabbed until release.
		if (0 < characters.Length)
		{
			return;
		}

		List<Character> characterList = Singleton<CharacterManager>.I.SearchValidFriends();

		foreach (Character character in characterList)
		{
			// Characters that are neither original nor standalone are skipped.
			if (!character.IsOriginal
			&& !character.IsStandalone)
			{
				continue;
			}

			if (character.IsPredation())
			{
				continue;
			}

			// Squared distances avoid a square root; with radius 2, a character 1.9 units away
			// gives 3.61 < 4 and is grabbed.
			if ((character.GetCenterPosition() - this.CatchTransform.position).sqrMagnitude < catcherRadius * catcherRadius)
			{
				// Stops after the first successful grab; if CatchCharacter refuses, the next
				// nearby character is tried.
				if (CatchCharacter(character))
				{
					break;
				}
			}
		}
	}

	/**
	 * @brief モンスター生成の更新
	 */
	private void UpdatePopMonster()
	{
		// ポップ個体数のカウントを更新
		if (null != this.popMonsterData
		&& (null != this.popCountParameter))
		{
			// Live summons are enemies whose group, val1 and appear values all match the pop data
			// found in Start.
			List<Character> _popMonsterList = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(o => (o.stageEnemyData.data.group == this.popMonsterData.data.group)
															  && (o.stageEnemyData.data.val1 == this.popMonsterData.data.val1)
															  && (o.stageEnemyData.data.appear == this.popMonsterData.data.appear));
			this.popCountParameter.Value = _popMonsterList.Count;
		}
		

		// ポップ可能か更新
		if (null != this.isValidPopParameter)
		{
			// Counts down only while summoning is blocked and time remains; once the timer is
			// zero, or the flag is already true, the else branch sets the flag true. The timer
			// starts at zero, so summoning is allowed from the first frame.
			if (!this.isValidPopParameter.Value
			&& 0.0f < this.popMonsterTimer)
			{
				this.popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;

				// Clamps at zero so a frame overshooting the end, e.g. 0.01 left minus 0.016,
				// leaves no negative timer behind.
				if (0.0f >= this.popMonsterTimer)
				{
					this.popMonsterTimer = 0.0f;
				}
			}
			else
			{
				this.isValidPopParameter.Value = true;
			}
		}
	}

	/**
	 * @brief ファイアブレスエリアを削除
	 * @param time 削除する際の時間
	 */
	public void ErasefireBreathArea(float time)
	{
		// The null check and reset make repeated calls harmless, and they stop FireDamage at its
		// next check.
		if (this.fireBreathArea != null)
		{
			EraseAngleArea(this.fireBreathArea, time);
			this.fireBreathArea = null;
		}
	}

	/**
	 * @brief 疲れで待機
	 */
	protected void IdleTired(float time)
	{
		// The elapsed time is stored on the new state before it becomes current.
		JaggerStateIdleTired jaggerStateIdleTired = new JaggerStateIdleTired(this);
		jaggerStateIdleTired.elapsedTime = time;
		this.StateContext.SetState((CharacterState)jaggerStateIdleTired);
	}

	/**
	 * @brief ジャンプ可能の判定
	 * @param dir ジャンプする方向
	 * @param targetPosition ジャンプ先のポジション
	 * @return 成功以外の場合はフォルスを返す
	 */
	public bool IsEnableJump(JaggerStateJump.TargetDirection dir, out Vector3 targetPosition)
	{
		// Only cases with a target set this true, so a missing TargetObject or an unlisted
		// direction returns false.
		bool isPossibleDir = false;
		targetPosition = UnityEngine.Vector3.zero;

		switch (dir)
		{
			// 正面
			case JaggerStateJump.TargetDirection.Front:
				if (null != this.TargetObject)
				{
					// Front: with the monster at (10,0,0) and the weak point at the origin, the
					// flattened vector is (10,0,0) and the landing point is (8,0,0), 8 units in
					// front of the target on the monster's side.
					Vector3 fowardV = this.myTransform.position - this.TargetObject.GetWeakPointTransform().position;
					fowardV.y = 0.0f;
					targetPosition = this.TargetObject.GetWeakPointTransform().position + fowardV.normalized * 8.0f;

					isPossibleDir = true;
				}
				break;

			// 背後
			case JaggerStateJump.TargetDirection.Back:
				if (null != this.TargetObject)
				{
					// Back: with the same positions, forwardV is (-10,0,0), and scaling its normal
					// by -6 lands at (16,0,0), 6 units farther from the target.
					Vector3 forwardV = this.TargetObject.GetWeakPointTransform().position - this.myTransform.position;
					forwardV.y = 0.0f;
					targetPosition = this.myTransform.position + forwardV.normalized * -6.0f;
					isPossibleDir = true;
				}
				break;

			// 右側面
			case JaggerStateJump.TargetDirection.Left:
				if (null != this.TargetObject)
				{
					// Side cases turn the target-to-monster direction 90 degrees about the up axis
					// and land 2 units beside the weak point; the height is not flattened here,
					// but moveV below drops it anyway.
					Vector3 forwardV = this.myTransform.position - this.TargetObject.GetWeakPointTransform().position;
					targetPosition = this.TargetObject.GetWeakPointTransform().position + UnityEngine.Quaternion.AngleAxis(90.0f, UnityEngine.Vector3.up) * forwardV.normalized * 2.0f;
					isPossibleDir = true;
				}
				break;

			//　左側面
			case JaggerStateJump.TargetDirection.Right:
				if (null != this.TargetObject)
				{
					Vector3 forwardV = this.myTransform.position - this.TargetObject.GetWeakPointTransform().position;
					targetPosition = this.TargetObject.GetWeakPointTransform().position + UnityEngine.Quaternion.AngleAxis(-90.0f, UnityEngine.Vector3.up) * forwardV.normalized * 2.0f;
					isPossibleDir = true;
				}
				break;
		}

		// 方向決定の成功確認
		if (!isPossibleDir) { return false; }

		// Reachability is a flat ray from the body center over the full distance, and a hit on any
		// collider rejects the jump.
		Vector3 moveV = targetPosition - this.GetCenterPosition();
		moveV.y = 0.0f;

		UnityEngine.Ray ray = new UnityEngine.Ray(this.GetCenterPosition(), moveV.normalized);
		if (UnityEngine.Physics.Raycast(ray, moveV.magnitude))
		{
			// 移動先に経路妨害発生
			return false;
		}

		return true;
	}

	/**
	 * @brief ジャンプ
	 */
	public void Jump()
	{
		// ランダムで方向決定
		JaggerStateJump.TargetDirection[][] RandomSideDir = new JaggerStateJump.TargetDirection[2][]
		{
			new JaggerStateJump.TargetDirection[2]
			{
				JaggerStateJump.TargetDirection.Right,
				JaggerStateJump.TargetDirection.Left,
			},
			new JaggerStateJump.TargetDirection[2]
			{
				JaggerStateJump.TargetDirection.Left,
				JaggerStateJump.TargetDirection.Right,
			}
		}; 

		// Picks one of the two orders at random, so each side is tried first half the time.
		JaggerStateJump.TargetDirection[] targetDirections = RandomSideDir[UnityEngine.Random.Range(0, 2)];

		// ジャンプ可能方向チェック
		UnityEngine.Vector3 targetPosition = Vector3.zero;

		// ジャンプ方向設定判定
		bool flip = true;
		// Tries the two sides first, then Back; only Back passes false to Setup.
		bool isExistDir = false;
		if (this.IsEnableJump(targetDirections[0 /* 先頭 */], out targetPosition)) { flip = true;  isExistDir = true; }
		else if (this.IsEnableJump(targetDirections[1], out targetPosition)) { flip = true;  isExistDir = true; }
		else if (this.IsEnableJump(JaggerStateJump.TargetDirection.Back, out targetPosition)) { flip = false;  isExistDir = true; }

		// If every direction is blocked, no state change is made and the current state goes on.
		if (isExistDir)
		{
			JaggerStateJump jaggerStateJump = new JaggerStateJump(this);
			jaggerStateJump.Setup(targetPosition, flip);
			jaggerStateJump.animationName = "anm_12012005";


			this.StateContext.SetState((CharacterState)jaggerStateJump);
		}
	}

	/**
	 * @brief バックジャンプ
	 */
	private void BackJump()
	{
		JaggerStateJump jaggerStateJump = new JaggerStateJump(this);

		Vector3 targetPosition = Vector3.zero;
		// Setup below uses whatever position this call wrote, even if the path check failed.
		this.IsEnableJump(JaggerStateJump.TargetDirection.Back, out targetPosition); // 前提として、ここに来るまでの判定が行われている為、成功判定のみ検出

		jaggerStateJump.Setup(targetPosition, false);
		jaggerStateJump.animationName = "anm_12012005";

		this.StateContext.SetState((CharacterState)jaggerStateJump);
	}

	/**
	 * @brief 追尾目標から離れる
	 */
	private void DisturbanceDash()
	{
		// With no target there is nothing to move away from, so the boss idles instead.
		if (null == this.TargetObject)
		{
			this.Idle(false);
			return;
		}

		// Unit direction from the target toward the boss on the ground plane; every leg of the
		// zig-zag below is a fixed turn of it.
		Vector3 disturbanceV = this.myTransform.position - this.TargetObject.myTransform.position;
		disturbanceV.y = 0.0f;
		disturbanceV.Normalize();

		CharacterStateMoveToTargetPaths moveToTarget = new CharacterStateMoveToTargetPaths(this);
		// The two branches mirror each other: the first walks 2 units at +30 degrees, 4 at -60
		// (300) and 2 at +60 from the away direction; the second uses the opposite turns.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			
			// Each leg starts from the end of the one before, and ClumpMovePos may shorten it, so
			// later legs begin from the shortened point.
			Vector3 movePos = this.ClumpMovePos(this.myTransform.position, this.myTransform.position + UnityEngine.Quaternion.Euler(0.0f, 30.0f, 0.0f) * disturbanceV * 2.0f);
			moveToTarget.paths.Add(movePos);
			movePos = this.ClumpMovePos(movePos, movePos + UnityEngine.Quaternion.Euler(0.0f, 300.0f, 0.0f) * disturbanceV * 4.0f);
			moveToTarget.paths.Add(movePos);
			movePos = this.ClumpMovePos(movePos, movePos + UnityEngine.Quaternion.Euler(0.0f, 60.0f, 0.0f) * disturbanceV * 2.0f);
			moveToTarget.paths.Add(movePos);
		}
		else
		{
			Vector3 movePos = this.ClumpMovePos(this.myTransform.position, this.myTransform.position + UnityEngine.Quaternion.Euler(0.0f, 330.0f, 0.0f) * disturbanceV * 2.0f);
			moveToTarget.paths.Add(movePos);
			movePos = this.ClumpMovePos(movePos, movePos + UnityEngine.Quaternion.Euler(0.0f, 60.0f, 0.0f) * disturbanceV * 4.0f);
			moveToTarget.paths.Add(movePos);
			movePos = this.ClumpMovePos(movePos, movePos + UnityEngine.Quaternion.Euler(0.0f, 300.0f, 0.0f) * disturbanceV * 2.0f);
			moveToTarget.paths.Add(movePos);
		}

		// The state is set even when raycasts have shortened the legs to almost nothing.
		this.StateContext.SetState(moveToTarget);
	}

	/**
	 * @brief 経路の補正判定をして目的地を決定
	 * @param start スタート地点
	 * @param end 目的地点
	 */
	private Vector3 ClumpMovePos(Vector3 start, Vector3 end)
	{
		// The ray has no length cap of its own; passing the leg length as maxDistance keeps hits
		// beyond the end from counting.
		Vector3 disturbance = end - start;
		UnityEngine.Ray ray = new UnityEngine.Ray(start, disturbance);
		UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
		// A hit ends the leg at the contact point; with no hit the planned end is used.
		if (Physics.Raycast(ray, out hit, disturbance.magnitude))
		{
			return hit.point;
		}
		
		return end;
	}

	/**
	 * ファイアブレスを描く
	 */
	protected void CreateFireBreath(object[] args)
	{
		// args layout: [0] on or off, [1] radius, [2] angle, [3] a time used when creating or,
		// when off, as the erase time, [4] attack id, [5] damage interval.
		bool isActive = (bool)args[0];

		// モンスターの前方angle度の扇型エリアを作成
		// エリアのパラメータは、自由に設定できるようにしておく
		if (isActive)
		{
			// A new area replaces the stored one, and any coroutine still tied to the old area
			// stops at its next check.
			this.fireBreathArea = CreateAngleArea((float)args[1] /* radius*/, (float)args[2] /* angle */, (float)(args[3]) /* 0f */, Color.red /* color */);
			StartCoroutine(FireDamage((int)args[4], (float)args[5]));
		}
		else
		{
			// ファイアブレスエリアを削除
			if (this.fireBreathArea != null)
			{
				// 消す
				EraseAngleArea(this.fireBreathArea, (float)args[3]);
				this.fireBreathArea = null;
			}
		}
	}

	/**
	 * @brief 一定間隔でアタックするコルーチン
	 * @param attackID アタックID
	 * @param spaceTime アタック間隔
	 */
	private IEnumerator FireDamage(int attackID, float spaceTime)
	{
		// Keeps the area this chain began with, so a replaced or erased breath ends the loop.
		AngleArea area = this.fireBreathArea;
		// Damage lands half an interval after each start, then the next start follows half an
		// interval later; with interval 1.0 hits come at 0.5s, 1.5s, 2.5s and on.
		yield return new UnityEngine.WaitForSeconds(spaceTime * 0.5f);

		if (this.fireBreathArea != null && area == this.fireBreathArea)
		{
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			List<StageObject> objs = fireBreathArea.GetStageObjectsInside(fireBreathArea.FilterOtherTeamId);

			// Each tick adds a new AttackCollision to the area's GameObject, set up with this boss
			// as attacker and marked as flying.
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			// The skill id comes from the current action state when there is one, else the
			// collision keeps its default.
			CharacterStateAction actState = StateContext.CurrentState  as CharacterStateAction;
			if (actState != null)
			{
				ac.skillId = actState.SkillId;
			}

			// Hit data is chosen by attack id from the current attack, when one is active.
			if (currentAttack != null)
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}

			foreach (Character chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}

			foreach (StageObject obj in objs)
			{
				DamageData damageData = ac.CreateDamageData(obj.defence, false);
				obj.Damage(damageData);
			}

			yield return new UnityEngine.WaitForSeconds(spaceTime * 0.5f);

			// Starts a new coroutine for the next tick instead of looping, only if the area was
			// not replaced during the second wait.
			if (area == this.fireBreathArea) StartCoroutine(FireDamage(attackID, spaceTime));
		}
	}


	/**
	 * @brief 死亡後処理
	 */
	public override void OnCompleteDead()
	{
		base.OnCompleteDead();

		// Erases any breath still showing at death over 0.25 seconds and clears the field, which
		// also ends FireDamage.
		if (this.fireBreathArea != null)
		{
			EraseAngleArea(this.fireBreathArea, 0.25f);
			this.fireBreathArea = null;
		}
	}

	/**
	 * @brief 走りスピードを返す
	 */
	public override float GetRunSpeed()
	{
		// Run speed is four times the move speed coefficient; a coefficient of 1.2 gives 4.8.
		return base.MoveSpeedCoefficient * 4.0f;
	}

	/**
	 * @brief 警戒待機に切り替える
	 */
	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f,2.0f,1.0f, true));
	}

	/**
	 * @brief ゆっくり近付く
	 * @param isRight 左右どちらから近づくか
	 */
	public override void PlayWalkStealthily(bool isRight)
	{
		base.PlayWalkStealthily(isRight);

		// The directional clip plays only if the animation holds it; otherwise the base behaviour
		// stands alone.
		string animationName = isRight ? "anm_12012012_right" : "anm_12012012_left";
		if (base.animation.GetClip(animationName) != null)
		{
			currentAnimationName = animationName;
			Motion.CrossFade(base.animation, currentAnimationName, -1f);
		}
	}

	/**
	 * @brief 行動終了時の処理
	 */
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// An erase time of zero removes the breath cone at once when any action ends.
		this.ErasefireBreathArea(0.0f);
	}

	/**
	 * @brief 通常攻撃終了時の処理
	 */
	public override void OnActionEndAfter(IState state)
	{
		// Effects of the finished state are destroyed only while an action is still running.
		if (IsActingAction())
		{
			CharacterStateAction stateAction = state as CharacterStateAction;
			if (stateAction != null)
			{
				stateAction.DestroyAllEffects();
			}
		}
	}

	/**
	 * @brief キャッチ開始
	 * @param args[0] ジョイント名
	 * @param args[1] ジョイントの有効距離
	 */
	protected void StartCatch(object[] args)
	{
		// args[0] is the joint name and args[1] the unscaled grab distance; the casts throw if the
		// types differ.
		string jointName = (string)args[0];
		float joindDistance = (float)args[1];

		// Drops anyone held from an earlier catch before a new one is set up.
		ReleaseAllCatchCharacter(false);

		// If the joint is missing, the radius is not set, so UpdateCatch stays off.
		UnityEngine.Transform catchTransform = SearchTransform(jointName, false);

		if (null == catchTransform)
		{
			return;
		}

		SetCatchTransform(catchTransform);

		float scale = 1.0f;
		if (null != this.stageEnemyData)
		{
			scale = this.stageEnemyData.param.scale;
		}

		// The radius grows with the enemy's scale; scale 1.5 and distance 2 give 3.
		this.catcherRadius = scale * joindDistance;
	}

	/**
	 * @brief キャッチ終了
	 */
	protected void EndCatch()
	{
		// Stops new grabs only; characters already held stay caught until
		// ReleaseAllCatchCharacter.
		this.catcherRadius = 0.0f;
	}

	/**
	 * @brief キャッチ解除
	 */
	private void ReleaseChara()
	{
		// Clears the radius before releasing so UpdateCatch cannot grab again on the next frame.
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}

	/**
	 * @brief キャッチ攻撃開始
	 */
	public void CatchDamage(int attackId)
	{
		Character[] characters = GetCatchCharacters();

		if (characters != null)
		{
			// One box collision at the boss, with zero offset and unit size, carries the damage
			// for every held character.
			AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, UnityEngine.Vector3.zero, UnityEngine.Vector3.one, string.Empty, 0.1f);
			CharacterStateAction actState = StateContext.CurrentState as CharacterStateAction;
			if (actState != null)
			{
				attackCollision.skillId = actState.SkillId;
			}

			foreach (Character target in characters)
			{
				target.BeHurt(target.GetWeakPointTransform(this).gameObject, attackCollision);
			}
		}
	}

	/**
	 * @brief キャッチ攻撃解除
	 */
	protected void CatchRelease(int attackId)
	{
		// Damage comes first so it reaches the characters while they are still held.
		CatchDamage(attackId);

		ReleaseChara();
	}

	/**
	 * @brief モンスター生成
	 * @param count 生成数
	 */
	protected void PopEnemy(int count)
	{
		// Spawning needs pop data from Start, and in a synced coop session only the room owner
		// spawns, with position packets sent to the others.
		bool isCoopEvent;
		if (this.popMonsterData == null)
		{
			// モンスターのポップデータがなければ、ポップ処理を行わない
			return;
		}

		// ポップ処理
		isCoopEvent = CoopManager.IsSynchronize;
		// Outside a synced session every client counts as allowed and no packets are sent.
		bool isCoopRoomOwner = isCoopEvent && Singleton<CoopManager>.I.IsRoomOwner();
		if (isCoopEvent && !isCoopRoomOwner)
		{
			// オーナー以外はイベント起動したクライアント以外はポップ対象から除外処理
			return;
		}

		// コピーデータ作成
		InGameManager.Enemy copyEnemyData = baseData as InGameManager.Enemy;
		// The boss's own enemy data and its spawn point must both resolve, or nothing is spawned.
		if (null == copyEnemyData)
		{
			return;
		}

		QuestGenerateModel.Stage.Enemy copyEnemy = copyEnemyData.data;
		if (null == copyEnemy)
		{
			return;
		}

		// 味方用
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(copyEnemy.spawnId);
		if (null == spawnPoint)
		{
			return;
		}

		// エネミーポップデータ作成
		Dictionary<int, List<InGameManager.Enemy>> friendUnits = new Dictionary<int, List<InGameManager.Enemy>>();

		// Only one spawn id is used, so the dictionary holds a single list with all the copies.
		if (!friendUnits.ContainsKey(this.popMonsterData.data.spawnId))
		{
			friendUnits.Add(this.popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}

		for (int i = 0; i < count; ++i)
		{
			// Each copy shares the pop data's param and data objects and is marked with
			// isItemDroped set to true.
			InGameManager.Enemy popEnemyData = new InGameManager.Enemy(this.popMonsterData.param, this.popMonsterData.data);
			popEnemyData.isItemDroped = true;

			friendUnits[popEnemyData.data.spawnId].Add(popEnemyData);
		}

		// ポップ実行
		foreach (var unit in friendUnits)
		{
			var result = Singleton<StageManager>.I.SpawnEnemies(unit, false);
			if (result == null)
			{
				continue;
			}

			// Pairs each spawned id with its index so the first two can be put on the summon
			// joints.
			foreach (var t in result.Select((v, i) => new { v, i }))
			{
				Character spownMonster = Singleton<StageManager>.I.GetStageObject(t.v) as Character;
				if (null == spownMonster)
				{
					continue;
				}

				// Every spawned monster gets hate toward the boss's target, including those past
				// the joints.
				if(null != this.TargetObject)
				{
					// 基本的にジャッガーの狙っているキャラクターにヘイトを向けさせる
					spownMonster.AddHate(this.TargetObject, 0f, 1f);
				}

				// 追加：即時ポジションチェック
				if(this.popPosTransform.Length <= t.i)
				{
					// ジョイントポジションが足りないのでポップ中止
					continue;
				}

				// ポップ位置調整
				Vector3 spawnV = this.popPosTransform[t.i].position;
				// Monsters past the second joint hit the continue above, keeping their default
				// spawn position and sending no packet.
				spawnV = CharacterUtility.CorrectPosition(spawnV, myTransform.position, spownMonster);

				int stageLayerMask = 0;
				// The & 31 keeps each shift inside the 32 bits of the mask.
				stageLayerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
				stageLayerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);

				// Falls back to the boss position if there is no stage floor below the joint, or,
				// in the else branch, if any of the four flat directions has no stage hit.
				if (!Physics.Raycast(new UnityEngine.Ray(spawnV, Vector3.down), float.PositiveInfinity, stageLayerMask))
				{
					// 下方向に足場なし
					spawnV = myTransform.position;
				}
				else
				{
					if(!Physics.Raycast(new UnityEngine.Ray(spawnV, Vector3.forward), float.PositiveInfinity, stageLayerMask)
					|| !Physics.Raycast(new UnityEngine.Ray(spawnV, Vector3.back), float.PositiveInfinity, stageLayerMask)
					|| !Physics.Raycast(new UnityEngine.Ray(spawnV, Vector3.right), float.PositiveInfinity, stageLayerMask)
					|| !Physics.Raycast(new UnityEngine.Ray(spawnV, Vector3.left), float.PositiveInfinity, stageLayerMask))
					{
						// 前後左右にステージオブジェクトに触れていないので、足場なしと判定
						spawnV = myTransform.position;
					}
				}

				// Spawns face the same way as the boss.
				spownMonster.myTransform.position = spawnV;
				spownMonster.myTransform.rotation = myTransform.rotation;

				if (isCoopEvent)
				{
					// Position, heading and object id are broadcast so other clients place the
					// monster the same way.
					Coop_Model_Position data = new Coop_Model_Position();

					data.position = spownMonster.myTransform.position;
					data.direction = spownMonster.myTransform.rotation.eulerAngles.y;
					data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(spownMonster);

					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(data);
				}
			}
		}

		// Starts the cooldown; UpdatePopMonster counts it down only while IsValidPop is false.
		this.popMonsterTimer = Monster_2012.WaitPopMonsterTime;
	}
}
