/*
 * Runs a middle-sized monster that counters attacks, jumps and dashes around its target, and
 * breathes fire over an angled area. Each Update runs the base update first. When the AI type is
 * Fenrir and this instance is the original or standalone, it then checks whether the target is
 * mid-skill, and if so resets the AI controller and forces the counter skill. Movement helpers
 * cast rays from the monster to test jump landings and to clamp dash waypoints, then pass them to
 * new states through StateContext.SetState. CreateFireBreath stores its area in fireBreathArea,
 * and FireDamage keeps running only while that same area object is still stored, so clearing the
 * field ends the damage loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// フェンリル
public class Monster_1000 : MiddleMonster
{
	public enum ActionSkillType
	{
		/// <summary>
		/// Enemy skill number passed to GetEnemySkillId to look up the actual skill ID of the
		/// counter.
		/// </summary>
		SkillCounter = 5
	}

	public enum StateID
	{
		SideJump = 45,
		IdleTired = 46,
		Max
	}

	public enum AiType
	{
		/// <summary>
		/// Compared against MonsterAi in UpdateFanrir; only this value turns the counter check on.
		/// </summary>
		Fenrir = 2	// 攻撃が来たらカウンターをする。
	}

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();

		// Subclasses may override UpdateFanrir. Instances with another AI type, or that are
		// neither original nor standalone, return at once, so only an original or standalone
		// Fenrir triggers counters.
		UpdateFanrir();
    }

	// 遠吠え攻撃検地
	protected virtual void UpdateFanrir()
	{
		// フェンリル以外は処理終わり
		if(MonsterAi != (int)AiType.Fenrir) return;

		// スタンドアロンではない場合は終わり
		if(!IsOriginal && !IsStandalone) return;

		// All three checks are needed before the cast. With no target, no state context or no
		// current state, nothing happens this frame.
		if(TargetObject != null && TargetObject.StateContext != null && TargetObject.StateContext.CurrentState != null)
		{
			// The target counts as attacking only when its current state is a skill action whose
			// ID passes IsActionSkillIgnoreAllUnit and fails IsStartUpSkill; anything else
			// returns.
			CharacterStateAction target_cur_action = TargetObject.StateContext.CurrentState as CharacterStateAction;
			// ターゲットが攻撃中以外の場合終わる
			if(target_cur_action == null || !InGameUtility.IsActionSkillIgnoreAllUnit(target_cur_action.SkillId) || InGameUtility.IsStartUpSkill(target_cur_action.SkillId))
				return;
			
			// Returns if the monster is already in the counter skill, so the counter is not
			// restarted every frame while the target's attack lasts.
			CharacterStateAction cur_action = StateContext.CurrentState as CharacterStateAction;
			// フェンリルが遠吠えスキルの間
			if(cur_action != null && cur_action.SkillId == GetEnemySkillId((int)ActionSkillType.SkillCounter))
				return;

			// The counter is skipped while HaveUndesirableStatusForCounter is true. Without an
			// EnemyAIController nothing happens; otherwise SetDefault runs on the controller
			// before Skill starts the counter.
			if(HaveUndesirableStatusForCounter() == false)
			{
				EnemyAIController ai_controller = controller as EnemyAIController;
				if(ai_controller != null)
				{
					ai_controller.SetDefault();
					Skill(GetEnemySkillId((int)ActionSkillType.SkillCounter));
				}
			}
		}
	}

	protected override void SetupShadow()
    {
        // Bones are searched only on the first call; later calls reuse the filled shadows list.
        if(shadows.Count == 0)
        {
            string[] names = {
                "Foot_R", 
                "Foot_L",
                "Spine",
                "Hand_L",
                "Hand_R",
                "Head",
            };
            SearchShadows(names, this.myTransform, ref shadows);
        }
        
        // Half extents on X and Z handed to the base shadow setup.
        const float HalfExtentsXZ = 0.75f;
        base.SetupShadow(HalfExtentsXZ);
    }

	/// <summary>
	/// Every valid skill runs as a JaggerStateAction that becomes the current state; an invalid ID
	/// returns null and leaves the state unchanged.
	/// </summary>
	public override CharacterStateAction Skill(int skillId)
	{
		if(IsValidSkill(skillId) == false)
			return null;

		JaggerStateAction jr = new JaggerStateAction(this);
		jr.Setup(skillId);
		StateContext.SetState(jr);
		return jr;
	}

	/// <summary>
	/// Holds the fire breath area while it is shown. FireDamage compares against this reference to
	/// decide whether to keep dealing damage.
	/// </summary>
	AngleArea fireBreathArea = null;

	/// <summary>
	/// Erases the area after time seconds and clears the field, which also ends any FireDamage loop
	/// at its next check.
	/// </summary>
	public void ErasefireBreathArea(float time)
	{
		if(this.fireBreathArea != null)
		{
			EraseAngleArea(this.fireBreathArea, time);
			this.fireBreathArea = null;
		}
	}

	/// <summary>
	/// Enters the tired idle state with its elapsedTime preset to time.
	/// </summary>
	protected void IdleTired(float time)
	{
		JaggerStateIdleTired state = new JaggerStateIdleTired(this);
		state.elapsedTime = time;
		StateContext.SetState(state);
	}

	// ジャンプ可能か探索
	public bool IsEnableJump(JaggerStateJump.TargetDirection dir, out Vector3 targetPosition)
	{
		// Computes a landing point for dir, then reports whether a flat ray from the center to
		// that point hits nothing. With no target every direction fails and targetPosition stays
		// Vector3.zero.
		bool is_enable = false;

		targetPosition = Vector3.zero;
		switch (dir)
		{
			case JaggerStateJump.TargetDirection.Front:
				if (TargetObject != null)
				{
					// Front lands 8 units from the target's weak point on the monster's side,
					// along the flattened line between them. For example, a monster at (10,0,0)
					// and a weak point at the origin give (8,0,0).
					Vector3 to_dir = myTransform.position - TargetObject.GetWeakPointTransform().position;
					to_dir.y = 0;
					targetPosition = TargetObject.GetWeakPointTransform().position + to_dir.normalized * 8;
					is_enable = true;
				}
				break;

			case JaggerStateJump.TargetDirection.Back:
				if (TargetObject != null)
				{
					// Back moves 2 units straight away from the target, measured from the
					// monster's own position. For example, a monster at (10,0,0) and a target at
					// the origin give (12,0,0).
					Vector3 to_dir = TargetObject.GetWeakPointTransform().position - myTransform.position;
					to_dir.y = 0;
					targetPosition = myTransform.position + to_dir.normalized * -2;
					is_enable = true;
				}
				break;

			case JaggerStateJump.TargetDirection.Left:
				if (TargetObject != null)
				{
					// Left turns the direction from weak point to monster 90 degrees about the up
					// axis and lands 2 units from the weak point. This offset keeps its y part,
					// unlike Front and Back. A monster at (10,0,0) and a weak point at the origin
					// give (0,0,-2).
					Vector3 from_target = myTransform.position - TargetObject.GetWeakPointTransform().position;
					targetPosition = TargetObject.GetWeakPointTransform().position + Quaternion.AngleAxis(90, Vector3.up) * from_target.normalized * 2f;
					is_enable = true;
				}
				break;

			case JaggerStateJump.TargetDirection.Right:
				if (TargetObject != null)
				{
					// Right uses -90 degrees instead, landing on the other side; the same setup
					// gives (0,0,2).
					Vector3 from_target = myTransform.position - TargetObject.GetWeakPointTransform().position;
					targetPosition = TargetObject.GetWeakPointTransform().position + Quaternion.AngleAxis(-90, Vector3.up) * from_target.normalized * 2f;
					is_enable = true;
				}
				break;
		}

		if(is_enable == false)
			return false;

		// レイキャストの方向ベクトル
		Vector3 dir_vec = targetPosition - GetCenterPosition();
		// The ray is flattened and starts at the center, so only obstacles on the horizontal path
		// at center height block the jump. The ray length equals that horizontal distance.
		dir_vec.y = 0;
		// 放射状に飛ばすレイキャスト
		Ray ray = new Ray(GetCenterPosition(), dir_vec.normalized);
		// レイキャストでターゲット位置の間に障害物がないかどうか
		if (Physics.Raycast(ray, dir_vec.magnitude) == false)
		{
			return true;
		}
		return false;
	}

	// ジャンプ移動
	public void Jump()
	{
		// ジャンプ移動を行う方向
		// 0 : [0]右 → [1]左 → [2]戻る
		// 1 : [0]左 → [1]右 → [2]戻る
		JaggerStateJump.TargetDirection[][] jump_directions = {
			new JaggerStateJump.TargetDirection[]{ JaggerStateJump.TargetDirection.Right, JaggerStateJump.TargetDirection.Left, },
			new JaggerStateJump.TargetDirection[]{ JaggerStateJump.TargetDirection.Left, JaggerStateJump.TargetDirection.Right, },
		};

		// Random.Range with int arguments excludes the upper bound, so the index is 0 or 1.
		JaggerStateJump.TargetDirection[] directions = jump_directions[UnityEngine.Random.Range(0, 2)];

		Vector3 targetPosition = Vector3.zero;
		bool is_lookAt = true;	// 向き補正あり
		bool is_success = false;
		// 移動できない場合は、１つ目の方向から検索して正面から戻るまでジャンプしているか
		if (IsEnableJump(directions[0], out targetPosition))
		{
			is_lookAt = true;
			is_success = true;
		}
		else if (IsEnableJump(directions[1], out targetPosition))
		{
			is_lookAt = true;
			is_success = true;
		}
		else if (IsEnableJump(JaggerStateJump.TargetDirection.Back, out targetPosition))
		{
			// Backing away skips turning toward the target at the end, unlike the two side jumps.
			is_lookAt = false;
			is_success = true;
		}


		// If all three checks fail, no state is set and the monster keeps its current state.
		if (is_success)
		{
			// ジャンプする
			JaggerStateJump jump = new JaggerStateJump(this);
			// The clip name comes from the virtual getter, so subclasses can supply another clip.
			jump.animationName = GetJaggerStateJumpAnimationName();
			jump.Setup(
				targetPosition, 	// 移動位置
				is_lookAt);			// 移動終了時にターゲットの方に向くかどうか
			StateContext.SetState(jump);
		}
	}

	// アニメーション名を返す
	protected virtual string GetJaggerStateJumpAnimationName()
	{
		return "anm_11000005";
	}

	private void BackJump()
	{
		// 後ろにジャンプする
		JaggerStateJump jump = new JaggerStateJump(this);
		Vector3 dummy;
		// IsEnableJump is called here only to write the back landing point into dummy.
		IsEnableJump(JaggerStateJump.TargetDirection.Back, out dummy);
		jump.animationName = GetJaggerStateJumpAnimationName();
		jump.Setup(
			dummy, 	// ダミー
			false);	// 移動終了時にターゲットに向く必要はない
		StateContext.SetState(jump);
	}

	// かく乱ダッシュ移動
	private void DisturbanceDash()
	{
		if (TargetObject == null)
		{
			// ターゲットがいない時は待機
			Idle(false);
		}
		else
		{
			// dir points from the target to the monster on the flat plane. Each path leg rotates
			// and scales it, then clamps the result.
			Vector3 dir = this.myTransform.position - TargetObject.myTransform.position;
			dir.y = 0;
			dir.Normalize();

			// ターゲットがいる時はかく乱する
			CharacterStateMoveToTargetPaths moveTarget = new CharacterStateMoveToTargetPaths(this);
			// Two mirrored zigzags with leg lengths 2, 4 and 2: turns of 30, 300 and 60 degrees,
			// or 330, 60 and 300. A Y turn of 300 equals -60 degrees.
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				Vector3 start = myTransform.position;
				Vector3 end = start + Quaternion.Euler(0, 30, 0) * dir * 2;
				// Each leg starts from the previous clamped end, so a wall hit moves where the
				// next leg begins.
				end = ClumpMovePos(start, end);
				moveTarget.paths.Add(end);

				start = end;
				end = start + Quaternion.Euler(0, 300, 0) * dir * 4;
				end = ClumpMovePos(start, end);
				moveTarget.paths.Add(end);

				start = end;
				end = start + Quaternion.Euler(0, 60, 0) * dir * 2;
				end = ClumpMovePos(start, end);
				moveTarget.paths.Add(end);
			}
			else
			{
				Vector3 start = myTransform.position;
				Vector3 end = start + Quaternion.Euler(0, 330, 0) * dir * 2;
				end = ClumpMovePos(start, end);
				moveTarget.paths.Add(end);

				start = end;
				end = start + Quaternion.Euler(0, 60, 0) * dir * 4;
				end = ClumpMovePos(start, end);
				moveTarget.paths.Add(end);

				start = end;
				end = start + Quaternion.Euler(0, 300, 0) * dir * 2;
				end = ClumpMovePos(start, end);
				moveTarget.paths.Add(end);
			}

			StateContext.SetState(moveTarget);
		}
	}

	//--------------------------------------------
	// 行き先のクランプ
	// startからendへのレイキャストを行い、障害物がある場所に制限する
	//--------------------------------------------
	private Vector3 ClumpMovePos(Vector3 start, Vector3 end)
    {
        // Unity's Ray normalizes the direction, and the distance limit is the segment length. The
        // stop point is exactly on the hit surface.
        Vector3 targetPositionVec = end - start;
        Ray ray = new Ray(start, targetPositionVec);
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit, targetPositionVec.magnitude))
        {
            return hit.point;
        }
        else
        {
            return end;
        }
    }

	protected void CreateFireBreath(object[] args)
	{
		// Argument layout for a start call is start flag, radius, angle, delay, index into
		// currentAttack.hitDatas, and damage interval. A stop call reads only indices 0 and 3.
		bool isStart = (bool)args[0];
		if(isStart)	// 開始
		{
			float uiRadius = (float)args[1];
			float uiAngle = (float)args[2];
			float delayTime = (float)args[3];
			int attackID = (int)args[4];
			float spaceTime = (float)args[5];

			// A second start call overwrites fireBreathArea, so a loop tied to the old area stops
			// at its next check.
			this.fireBreathArea = this.CreateAngleArea(uiRadius, uiAngle, delayTime, Color.red);

			this.StartCoroutine(this.FireDamage(attackID, spaceTime));
		}
		else	// 終了
		{
			if(this.fireBreathArea != null)
			{
				// 一応削除
				float delayTime = (float)args[3];
				this.EraseAngleArea(this.fireBreathArea, delayTime);
				this.fireBreathArea = null;
			}
		}
	}

	/// <summary>
	/// Deals one round per spaceTime: wait half, hit everyone inside, wait half, then start a fresh
	/// coroutine. For example, spaceTime 1.0 gives hits at 0.5, 1.5 and 2.5 seconds.
	/// </summary>
	IEnumerator FireDamage(int attackID, float spaceTime)
	{
		AngleArea area = this.fireBreathArea;
		yield return new WaitForSeconds(spaceTime * 0.5f);

		// Stops if the area was erased or replaced during the wait.
		if(this.fireBreathArea == null || area != this.fireBreathArea)
			yield break;

		List<Character> charas = this.fireBreathArea.GetCharactersInside(this.fireBreathArea.FilterOwner);
		List<StageObject> objs = this.fireBreathArea.GetStageObjectsInside(this.fireBreathArea.FilterOtherTeamId);

		// Each round adds an AttackCollision to the area object and configures it from this
		// monster's attack value and hit.
		AttackCollision ac = this.fireBreathArea.gameObject.AddComponent<AttackCollision>();
		ac.SetupAttacker(this);
		ac.attack.IsFlying = true;
		ac.SetCollisionData(1f, this.AttackValue, this.Hit);
		// Without a current attack, the hit set by SetCollisionData is kept.
		if(this.currentAttack != null)
			ac.hit = this.currentAttack.hitDatas[attackID];

		// キャラ側へ送っちゃっいます💛
		foreach(Character chara in charas)
		{
			// Characters are hurt through BeHurt with their own game object; stage objects get a
			// damage record built against their defence.
			chara.BeHurt(chara.gameObject, ac);
		}

		// ステージオブジェクトへ送っちゃっいます💛
		foreach(StageObject obj in objs)
		{
			DamageData damageData = ac.CreateDamageData(obj.defence);
			obj.Damage(damageData);
		}

		yield return new WaitForSeconds(spaceTime * 0.5f);
		// The next round starts only if the area is still the one this loop began with.
		if(area == this.fireBreathArea)
			this.StartCoroutine(this.FireDamage(attackID, spaceTime));
	}

	public override void OnCompleteDead()
	{
		base.OnCompleteDead();
		
		// Clears any leftover breath area after death, erasing it over 0.25 seconds.
		if(this.fireBreathArea != null)
		{
			// 一応削除.
			const float DeleteTime = 0.25f;
			this.EraseAngleArea(this.fireBreathArea, DeleteTime);
			this.fireBreathArea = null;
		}
	}

	public override float GetRunSpeed()
	{
		// Base run speed 4 scaled by MoveSpeedCoefficient; a coefficient of 1.5 gives 6.
		return 4.0f * MoveSpeedCoefficient;
	}

	void SetStateCautionIdle()
	{
		MonsterStateCautionIdle designated = new MonsterStateCautionIdle((Character)this, 1.5f, 2.0f, 1.0f, true);
		StateContext.SetState(designated);
	}

	// 小走りで移動させる
	public override void PlayWalkStealthily(bool isRight)
	{
		base.PlayWalkStealthily(isRight);
		string walk_stealthily = GetWalkStealthily(isRight);
		// If this side's clip is missing, only the base behavior runs and the current animation
		// name stays unchanged.
		if (animation.GetClip(walk_stealthily) == null)
			return;
		currentAnimationName = walk_stealthily;
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}

	// 小走りの移動アニメーションの名前を返す
	protected virtual string GetWalkStealthily(bool isRight)
	{
		return isRight ? "anm_11000012_right" : "anm_11000012_left";
	}
}
