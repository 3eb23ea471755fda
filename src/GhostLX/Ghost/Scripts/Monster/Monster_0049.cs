/*
 * Runs a monster that grabs characters inside a radius around one of its bones, puts them in a
 * predation state, and lets them break free by tapping. Start reads the release tap count from
 * stage data, seeds the enemy AI's bool parameters, and plays the entry motion at most once.
 * Update repeats that AI hookup if the runtime controller was missing, then runs the look-away
 * rotation and the catch logic. StartCatch and EndCatch open and close the catch radius that
 * UpdateCatch sweeps each frame. ForceReleaseChara drops every caught character and raises a local
 * parameter, which Update passes to the AI as isForceReleaseChara.
 */
using System;
using UnityEngine;

public partial class Monster_0049 : LowMonster
{
	/// <summary>
	/// Indices into the motion list: the first is played instead of idle on the first appearance,
	/// the second instead of the normal death motion when the special die motion is enabled.
	/// </summary>
	private const int MotionIndex_Entry = 7;
	private const int MotionIndex_EscapeAfter = 13;

	/// <summary>
	/// Start overwrites this from getFirstIdleMeteor and clears it again at its end, and
	/// PlayMotionIdle clears it too, so the entry motion is played at most once from each path.
	/// </summary>
	private bool isFirstIdleMeteor = true;
	private AIRuntimeController aiRuntimeController;
	/// <summary>
	/// ForceReleaseChara sets this local parameter to true, and also broadcasts it in synchronized
	/// boss fights. Update turns a true value into the AI's isForceReleaseChara flag and then
	/// resets the parameter to false.
	/// </summary>
	private const string ParameterKey_IsForceRelease = "ParameterKey_IsForceRelease";
	/// <summary>
	/// Cached AI parameters. They stay null when the AI is missing or does not define them, so
	/// every write checks for null first.
	/// </summary>
	private AISystem.BoolParameter isFirstMeteorParameter;
	private AISystem.BoolParameter isForceReleaseCharaParameter;

	/// <summary>
	/// Set through OatEnableSpecialDieMotion. When true, PlayMotionDie plays the escape-after
	/// motion instead of the base death motion.
	/// </summary>
	private bool isNotPlayMotionDie = false;
	/// <summary>
	/// Zero means no catch is active. StartCatch sets it to scale times radius, EndCatch zeroes it,
	/// and a positive value also makes the monster unpushable.
	/// </summary>
	private float catcherRadius = 0.0f;
	/// <summary>
	/// Number of taps a caught character needs to break free. Start replaces the default of 5 with
	/// val1 from stage data, and zero or a negative value turns the tap check in UpdateCatch off.
	/// </summary>
	private int chatchReleaseTap = 5;
	/// <summary>
	/// Highest TapCount seen since the last StartCatch. With a threshold of 5, counts 1 to 4 each
	/// spawn the tap effect once, and count 5 releases everyone.
	/// </summary>
	private int catchReleaseTapMax = 0;
	/// <summary>
	/// Head bone found in Awake and passed to PlayHitEffect for every damage effect.
	/// </summary>
	private Transform weakpointTransform;

	public Monster_0049()
	{
	}

	/// <summary>
	/// True only when the stage data's appear value equals 6.
	/// </summary>
	protected virtual bool getFirstIdleMeteor()
	{
		if (this.stageEnemyData.data.appear == 6)
			return true;
		else
			return false;
	}

	protected override void Awake()
	{
		base.Awake();
		this.SetRotateSpeed(this.GetDefaultRotateSpeed());
		weakpointTransform = SearchTransform("Head");
	}

	protected override void Start()
	{
		base.Start();

		// Read after base.Start so stage data is available.
		this.chatchReleaseTap = stageEnemyData.data.val1;

		//初回周回状態の決定.
		this.isFirstIdleMeteor = this.getFirstIdleMeteor();

		// エネミーAIを使用している.
		EnemyAIController aiController = this.controller as EnemyAIController;
		// The AI parameters can only be reached through an EnemyAIController that has a runtime
		// controller. If either is missing here, the fields stay null and Update retries.
		if (aiController != null)
		{
			aiRuntimeController = aiController.aiRuntimeController;

			if (aiRuntimeController != null)
			{
				isFirstMeteorParameter = aiRuntimeController.controller.GetParameter("isFirstMeteor") as AISystem.BoolParameter;
				if (isFirstMeteorParameter != null)
				{
					isFirstMeteorParameter.Value = this.isFirstIdleMeteor;
				}
				isForceReleaseCharaParameter = aiRuntimeController.controller.GetParameter("isForceReleaseChara") as AISystem.BoolParameter;
				if (isForceReleaseCharaParameter != null)
				{
					isForceReleaseCharaParameter.Value = false;
				}
			}
		}

		//初回周回はイベントモーション再生.
		if (this.isFirstIdleMeteor)
		{
			// If the entry clip is missing, no motion is started here at all.
			string name = this.GetMotionNameWithMotionList(Monster_0049.MotionIndex_Entry);
			if (animation.GetClip(name) != null)
			{
				currentAnimationName = name;
				Motion.Play(animation, currentAnimationName);
			}
		}
		else
		{
			currentAnimationName = this.GetMotionName(0);
			Motion.Play(animation, currentAnimationName);
		}

		//初回移行は初回モーションOFF.
		this.isFirstIdleMeteor = false;

		// Clears the local flag so Update does not pass a stale true to the AI on the first frame.
		SetParameter(ParameterKey_IsForceRelease, false);
	}

	protected override void Update()
	{
		base.Update();

		// Late AI hookup for when the runtime controller was not ready at Start. Because Start has
		// already cleared isFirstIdleMeteor, the AI receives false for isFirstMeteor here. The
		// monster is then reset to idle, with caught characters dropped and rendering and hits
		// switched on.
		if (this.aiRuntimeController == null)
		{
			// エネミーAIを使用している.
			EnemyAIController aiController = this.controller as EnemyAIController;
			if (aiController != null)
			{
				aiRuntimeController = aiController.aiRuntimeController;

				if (aiRuntimeController != null)
				{
					isFirstMeteorParameter = aiRuntimeController.controller.GetParameter("isFirstMeteor") as AISystem.BoolParameter;
					if (isFirstMeteorParameter != null)
					{
						isFirstMeteorParameter.Value = this.isFirstIdleMeteor;
					}
					isForceReleaseCharaParameter = aiRuntimeController.controller.GetParameter("isForceReleaseChara") as AISystem.BoolParameter;
					if (isForceReleaseCharaParameter != null)
					{
						isForceReleaseCharaParameter.Value = false;
					}

					// 待機状態に戻す.
					ReleaseAllCatchCharacter(false);
					SetShowRender(true);
					SetHitMode(true);
					this.Idle(false);
				}
			}
		}

		// Rotation is updated before the catch logic, which may release characters or catch new
		// ones this frame.
		this.UpdateLookAtInverse();

		this.UpdateCatch();

		//チャージ解除パラメータ
		if (GetParameter<bool>(ParameterKey_IsForceRelease))
		{
			// Passes the one-shot request to the AI, then clears it so each ForceReleaseChara is
			// passed on only once.
			if (isForceReleaseCharaParameter != null)
			{
				isForceReleaseCharaParameter.Value = true;
			}

			SetParameter(ParameterKey_IsForceRelease, false);
		}
	}

	#region Motion

	// 回転速度を変更する.
	public void SetRotateSpeed(float speed)
	{
		this.SetupRotateSpeed(speed);
	}

	public override void PlayMotionIdle()
	{
		// If the entry clip is missing, no idle motion plays at all, but the flag is still
		// cleared, so later calls fall through to the base idle.
		if (this.isFirstIdleMeteor)
		{
			//初回周回はイベントモーション再生.
			string name = this.GetMotionNameWithMotionList(Monster_0049.MotionIndex_Entry);
			if (animation.GetClip(name) != null)
			{
				currentAnimationName = name;
				Motion.Play(animation, currentAnimationName);
			}

			//初回移行は初回モーションOFF.
			this.isFirstIdleMeteor = false;
		}
		else
		{
			base.PlayMotionIdle();
		}
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Look-away rotation lasts only until the current action ends.
		this.isLookAtInverse = false;
	}

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// ドレインスピリットはスキルキャンセル終了してほしくない.
		if (skill != null)
		{
			// These two skills skip the base release handling. A null skill still goes to the
			// base.
			if (GetEnemySkillId(ENEMY_SKILLINDEX.WITHERFORCE) == skill.skillId)
				return;
			if (GetEnemySkillId(ENEMY_SKILLINDEX.MORTALGAZE) == skill.skillId)
				return;
		}

		base.OnActionEndRelease(skill);
	}

	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		// hitObj is not used; every hit effect is placed using the centre position and the Head
		// bone.
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, weakpointTransform, !(damage.IsRollOver), PopDamageEffectInfo());
	}

	public override void PlayMotionDie()
	{
		// Caught characters are released before either death motion starts.
		this.ReleaseChara();

		if (this.isNotPlayMotionDie)
		{
			// A missing escape-after clip means no motion plays, because the base death motion is
			// skipped in this branch.
			string name = this.GetMotionNameWithMotionList(Monster_0049.MotionIndex_EscapeAfter);
			if (animation.GetClip(name) != null)
			{
				currentAnimationName = name;
				Motion.Play(animation, currentAnimationName);
			}
		}
		else
		{
			base.PlayMotionDie();
		}
	}
	#endregion

	#region Life

	public override void Death()
	{
		// Caught characters are released before the base death runs.
		this.ReleaseChara();
		base.Death();
	}

	public override bool IsEnablePush()
	{
		// The monster cannot be pushed while a catch is active.
		if (catcherRadius > 0.0f && CatchTransform != null)
		{
			return false;
		}

		return base.IsEnablePush();
	}
	#endregion

	#region AIMessage
	public void AiMsgPlayAction(object[] args)
	{

		// args[0] must be a boxed int, or the cast throws; for example, 3 gives the skill path
		// "act_3".
		int act = (int)args[0];
		string act_path = "act_" + act.ToString();

		var state = new CharacterStateAction(this);
		state.SetupSkillPath(act_path, Character.ActingActionMode.Normal);
		this.StateContext.SetState(state);
	}

	protected void AiMsgDeath()
	{
		this.Death();
	}
	#endregion

	#region AIMethod
	void OatEnableSpecialDieMotion(bool isEnable)
	{
		this.isNotPlayMotionDie = isEnable;
	}
	#endregion

	#region lookAtInverse

	/// <summary>
	/// Set through SetLookAtInverse and cleared by OnActionEnd.
	/// </summary>
	bool isLookAtInverse;

	void SetLookAtInverse(bool enable)
	{
		this.isLookAtInverse = enable;
	}
	void UpdateLookAtInverse()
	{
		if (this.isLookAtInverse == false)
			return;
		if (this.targetObject != null)
		{
			// The direction runs from the target to the monster, with height flattened, so the
			// monster turns away from the target horizontally. For example, with the target at x=5
			// and the monster at x=0, dir is (-5,0,0).
			Vector3 targetPos = this.targetObject.transform.position;
			Vector3 mypos = this.myTransform.position;
			targetPos.y = mypos.y;
			Vector3 dir = mypos - targetPos;

			this.TargetRotate = Util.LookRotation(dir);
		}
	}
	#endregion

	#region Catch
	protected void UpdateCatch()
	{
		//離脱判定
		if (this.chatchReleaseTap > 0)
		{
			Character[] characters = this.GetCatchCharacters();
			if (characters != null)
			{
				foreach (Character character in characters)
				{
					if (character.IsOriginal == false && character.IsStandalone == false)
						continue;
					var state = character.StateContext.CurrentState as CharacterStatePredation;
					if (state != null)
					{
						// The first character to reach the threshold frees all caught characters
						// and ends this frame's update, which skips the catch sweep below.
						if (state.TapCount >= this.chatchReleaseTap)
						{	//一定回数を超えたら離脱
							this.ForceReleaseChara();
							return;
						}
						else if (state.TapCount > this.catchReleaseTapMax)
						{	//タップ可能数を大きくする度にエフェクト
							this.catchReleaseTapMax = state.TapCount;
							Player player = character as Player;
							if (player != null)
							{
								Transform transform = player.statusTransform;
								Singleton<EffectManager>.I.Create(EffectManager.Effect.StickinessTap, transform);
							}
						}
					}
				}
			}
		}

		//いっぱい捕まえる
		if (this.catcherRadius > 0.0f && CatchTransform != null)
		{
			Vector3 catchPosition = CatchTransform.position;
			var valid_friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (Character character in valid_friends)
			{
				if (character.IsOriginal == false && character.IsStandalone == false)
					continue;
				if (character.IsPredation())
					continue;

				if ((character.GetCenterPosition() - catchPosition).sqrMagnitude < this.catcherRadius * this.catcherRadius)
				{
					CatchCharacter(character);
				}
			}
		}
	}

	protected void StartCatch(object[] args)
	{
		// args must hold a string and a boxed float, since a boxed int would fail the float cast.
		string bone_name = (string)args[0];
		float radius = (float)args[1];

		// 指定名のボーンを取得する.
		Transform transform = SearchTransform(bone_name);
		// An unknown bone leaves the previous catch transform and radius unchanged.
		if (transform == null)
		{
			return;
		}

		this.SetCatchTransform(transform);

		float scale = 1.0f;
		if (stageEnemyData != null)
		{
			scale = this.stageEnemyData.param.scale;
		}
		// For example, a scale of 1.5 and a radius of 2 give a catch radius of 3.
		this.catcherRadius = scale * radius;

		// Resets the counter so tap effects start again from count 1 for this catch.
		this.catchReleaseTapMax = 0;
	}

	protected void EndCatch()
	{
		// Stops catching new characters but does not release those already caught.
		this.catcherRadius = 0.0f;
	}

	/// <summary>
	/// 捕まえたキャラクターがダメージを与える
	/// </summary>
	/// <param name="attackId"></param>
	protected void CatchDamage(int attackId)
	{
		// Nothing happens without a current attack. Otherwise one short-lived box collision is
		// built from it, and each caught character is hurt through its own weak point facing this
		// monster.
		if (currentAttack == null)
			return;

		//攻撃判定の生成
		var attack = AttackCollision.CreateAttackBoxCollision(this
												, base.gameObject
												, this.currentAttack
												, attackId
												, Vector3.zero
												, Vector3.one
												, string.Empty
												, 0.1f);

		//捕まえている方々にダメージ付与
		var characters = GetCatchCharacters();
		if (characters != null)
		{
			foreach (Character character in characters)
			{
				character.BeHurt(character.GetWeakPointTransform(this).gameObject, attack);
			}
		}
	}

	/// <summary>
	/// 捕まえたキャラクターの解除
	/// </summary>
	protected void ReleaseChara()
	{
		this.ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// 捕まえたキャラクターの解除
	/// </summary>
	protected void ForceReleaseChara()
	{
		string paramName = ParameterKey_IsForceRelease;
		bool isForceRelease = true;
		// Raising the local parameter makes the next Update set the AI's force-release flag.
		SetParameter(paramName, isForceRelease);

		this.ReleaseAllCatchCharacter(true);

		// Only synchronized boss fights broadcast the parameter to the other players.
		if (CoopManager.IsSynchronize && stageEnemyData != null && stageEnemyData.data.IsBoss())
		{
			Coop_Model_MonsterParameterBool msg = new Coop_Model_MonsterParameterBool();
			msg.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			msg.Key = paramName;
			msg.BoolValue = isForceRelease;

			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(msg);
		}
	}

	protected override void ReleaseCatchCharacter(Character target, bool isLast)
	{
		if (target == null)
			return;

		// 捕食時以外は普通の離し方.
		if (target.IsPredation() == false)
		{
			// Characters that are not in predation are released through the normal
			// OnReleaseCatchCharacter path.
			this.OnReleaseCatchCharacter(target);
			return;
		}

		// Every character except the last one is put into idle before being knocked back.
		if (isLast == false)
		{
			target.Idle(false);
		}

		// A horizontal knockback of length 4 pushes the character away from the monster. If both
		// are at the same spot, Normalize yields a zero vector and the blast is zero.
		Vector3 dir = (target.myTransform.position - this.myTransform.position);
		dir.y = 0.0f;
		dir.Normalize();
		target.DamageBlast(dir * 4.0f);
	}

	/// <summary>
	/// 指定したキャラクターを捕まえます
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	protected override bool CatchCharacter(Character target)
	{
		if (!(this.IsValidCatchCharacter(target)))
		{
			return false;
		}

		// The position is corrected before the predation state is set, so the caught character
		// starts out of walls.
		this.catchCorrectPosition(target);

		CharacterStatePredation state = new CharacterStatePredation(target);
		state.PreyingObject = this;
		// Enables tapping, whose TapCount is what UpdateCatch compares to the release threshold.
		state.IsVallidTap = true;
		target.StateContext.SetState(state);

		return true;
	}

	void catchCorrectPosition(Character target)
	{
		int layerMask = 0;
		layerMask |= (1 << (LayerMask.NameToLayer("Stage") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("StageCharaHit") & 31));

		bool is_move = false;

		Vector3 checkPos = target.transform.position;
		// Uses twice the character controller radius as the wall clearance.
		float checkRadius = target.characterController.radius * 2.0f;

		RaycastHit rayHitInfo = new RaycastHit();

		Vector3 rayDir = checkPos - this.transform.position;
		// Casts from the monster toward the target, reaching one clearance past it. If a wall is
		// hit, the check point moves to the hit point, pushed out along the wall normal by the
		// clearance.
		if (rayDir.magnitude > 1e-06f && Physics.Raycast(new Ray(myTransform.position, rayDir), out rayHitInfo, (rayDir.magnitude + checkRadius), layerMask) == true)
		{
			// ターゲットへ発射したレイが、横からめりこんでいるので、位置移動.
			checkPos = rayHitInfo.point + rayHitInfo.normal * checkRadius;

			is_move = true;
		}

		// From the possibly moved point, only the first of the four axis rays that hits, in the
		// order forward, back, right, left, adjusts the point again.
		if (Physics.Raycast(new Ray(checkPos, Vector3.forward), out rayHitInfo, checkRadius, layerMask) == true)
		{
			// 前方から進入されているので、足元から上にめりこんでいるので、位置移動.
			checkPos = rayHitInfo.point + rayHitInfo.normal * checkRadius;

			is_move = true;
		}
		else if (Physics.Raycast(new Ray(checkPos, Vector3.back), out rayHitInfo, checkRadius, layerMask) == true)
		{
			// 後方から進入されているので、足元から前にめりこんでいるので、位置移動.
			checkPos = rayHitInfo.point + rayHitInfo.normal * checkRadius;

			is_move = true;
		}
		else if (Physics.Raycast(new Ray(checkPos, Vector3.right), out rayHitInfo, checkRadius, layerMask) == true)
		{
			// 右から進入されているので、左にめりこんでいるので、位置移動.
			checkPos = rayHitInfo.point + rayHitInfo.normal * checkRadius;

			is_move = true;
		}
		else if (Physics.Raycast(new Ray(checkPos, Vector3.left), out rayHitInfo, checkRadius, layerMask) == true)
		{
			// 左から進入されているので、右にめりこんでいるので、位置移動.
			checkPos = rayHitInfo.point + rayHitInfo.normal * checkRadius;

			is_move = true;
		}

		// Keeps the target's height, and moves the monster by the same offset so they stay
		// together. For example, if the target is pushed 0.5 along x, the monster also moves 0.5.
		if (is_move == true)
		{
			checkPos.y = target.transform.position.y;

			Vector3 gap = checkPos - target.transform.position;

			target.transform.position = checkPos;

			this.transform.position += gap;
		}
	}

	public override bool IsValidCatchCharacter(Character target)
	{
		// The base check runs first, then death, blast, and player return or appear states each
		// rule the target out.
		if (!(this.isValidCatchCharacterBase(target)))
		{
			return false;
		}

		//除外判定.
		IState state = target.StateContext.CurrentState;
		// 死亡中は無効.
		if (target.IsDeathState() == true)
		{
			return false;
		}
		//吹き飛び中は無効.
		if (state is CharacterStateDamageBlast)
		{
			return false;
		}
		Player player = target as Player;
		if (player != null)
		{
			if (player.IsReturning == true ||
				 player.IsAppearing == true)
			{
				return false;
			}
		}

		// 相互に視認していないのは無効.
		int layerMask = 0;
		layerMask |= (1 << (LayerMask.NameToLayer("Stage") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("StageAction") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("StageObject") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("BreakableStageObject") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("StageCharaHit") & 31));
		layerMask |= (1 << (LayerMask.NameToLayer("HitStageOnly") & 31));

		Vector3 dir = target.myTransform.position - myTransform.position;
		Ray ray = new Ray(myTransform.position, dir);
		RaycastHit info = new RaycastHit();

		// Any blocking collider on these layers makes the target invalid. The only exception is a
		// target riding a ballista whose own collider is the one hit.
		if (Physics.Raycast(ray, out info, dir.magnitude, layerMask))
		{
			bool is_exclude = false;

			// 騎乗状態のバリスタの場合.
			if (state is CharacterStateMountableBallista)
			{
				MountableBallista ballista = info.collider.gameObject.GetComponentInParent<StageObject>() as MountableBallista;
				if (ballista != null)
				{
					// 遮蔽物から除外する.
					is_exclude = true;
				}
			}

			if (is_exclude == false)
			{
				return false;
			}
		}

		return true;
	}
	#endregion
}
