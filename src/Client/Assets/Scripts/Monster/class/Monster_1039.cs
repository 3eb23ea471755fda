/*
 * Runs a monster that heals nearby monsters on its side and backs away from its target. Start
 * fetches the AI parameters and writes their defaults, and each Update retries the fetch until it
 * succeeds. Escape, HealEnemy and the target methods read those parameters and fall back to the
 * constants when one is missing. EvaluateDamageData records where the last hit came from, so
 * Escape still has a point to flee from when no target is set. FindFriend saves the first target
 * mode it replaces so that FindEnemy can put it back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 仲間の回復と対象からの逃走を行うモンスター
/// </summary>
public class Monster_1039 : MiddleMonster
{
	// 範囲回復スキル
	private const int HEAL_SKILL_NO = 1;
	/// <summary>
	/// Used only when the HealRadius AI parameter is absent, and compared squared against squared
	/// distances.
	/// </summary>
	private const float HEAL_DISTANCE = 5f;

	// 対象から離れる距離
	private const float ESCAPE_DISTANCE_MIN = 4f;
	/// <summary>
	/// Escape moves the monster as far as it currently is from the target, clamped into this 4 to 8
	/// range.
	/// </summary>
	private const float ESCAPE_DISTANCE_MAX = 8f;
	private static readonly LayerMask ESCAPE_LAYER_MASK = (1 << LayerMask.NameToLayer("Stage") |
														  1 << LayerMask.NameToLayer("StageAction") |
														  1 << LayerMask.NameToLayer("StageObject") |
														  1 << LayerMask.NameToLayer("BreakableStageObject") |
														  1 << LayerMask.NameToLayer("StageCharaHit") |
														  1 << LayerMask.NameToLayer("HitStageOnly"));

	// 被ダメージしたときの、ダメージ発生源座標
	private Vector3 LastDamagePosition;


	//---------------------------------------------------------------------
	#region // AI用パラメータ取得

	private AIRuntimeController aiRuntimeController;
	private AISystem.BoolParameter aiParamIsEscaped;
	private AISystem.FloatParameter aiParamEscapeDistanceMin;
	private AISystem.FloatParameter aiParamEscapeDistanceMax;
	private AISystem.LayerMaskParameter aiParamEscapeLayerMask;
	private AISystem.BoolParameter aiParamIsEscapeStop;
	private AISystem.FloatParameter aiParamHealRadius;

	protected override void Start()
	{
		base.Start();

		FetchAIParam();
	}

	protected override void Update()
	{
		base.Update();

		// Retried every frame because the AI runtime controller may not exist yet at Start; once
		// it is found, the parameters are not reset again.
		if(aiRuntimeController == null) FetchAIParam();
	}

	private void FetchAIParam()
	{
		var controller = this.controller as EnemyAIController;
		if(controller == null) return;

		aiRuntimeController = controller.aiRuntimeController;
		if(aiRuntimeController == null) return;

		// パラメータ取得
		aiParamIsEscaped = aiRuntimeController.controller.GetParameter<AISystem.BoolParameter>("IsEscaped");
		if(aiParamIsEscaped != null) aiParamIsEscaped.Value = false;

		aiParamEscapeDistanceMin = aiRuntimeController.controller.GetParameter<AISystem.FloatParameter>("EscapeDistanceMin");
		if(aiParamEscapeDistanceMin != null) aiParamEscapeDistanceMin.Value = ESCAPE_DISTANCE_MIN;

		aiParamEscapeDistanceMax = aiRuntimeController.controller.GetParameter<AISystem.FloatParameter>("EscapeDistanceMax");
		if(aiParamEscapeDistanceMax != null) aiParamEscapeDistanceMax.Value = ESCAPE_DISTANCE_MAX;

		aiParamEscapeLayerMask = aiRuntimeController.controller.GetParameter<AISystem.LayerMaskParameter>("EscapeLayerMask");
		if(aiParamEscapeLayerMask != null) aiParamEscapeLayerMask.Value = ESCAPE_LAYER_MASK;

		aiParamIsEscapeStop = aiRuntimeController.controller.GetParameter<AISystem.BoolParameter>("IsEscapeStop");
		if(aiParamIsEscapeStop != null) aiParamIsEscapeStop.Value = false;

		aiParamHealRadius = aiRuntimeController.controller.GetParameter<AISystem.FloatParameter>("HealRadius");
		// A radius of 0 makes HealEnemy heal every living monster on the enemy side regardless of
		// distance, until the AI changes this value.
		if(aiParamHealRadius != null) aiParamHealRadius.Value = 0;
	}

	#endregion

	//---------------------------------------------------------------------
	#region // スキル用

	/// <summary>
	/// 移動(走る)モーション再生
	/// </summary>
	public override void PlayMotionRun()
	{
		// Uses the backward-run motion while the current state's ID is MoveToPaths, and the normal
		// run motion in any other state.
		bool is_escape = (StateContext.CurrentState.GetID() == CharacterState.ID.MoveToPaths);
		currentAnimationName = GetMotionName((is_escape) ? MonsterMotionType.BackRun : MonsterMotionType.Run);
		Motion.CrossFade(this.animation, currentAnimationName, -1);
	}

	/// <summary>
	/// ダメージ適用
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		// Stored before the base handles the damage so that Escape can flee from the attacker's
		// position when no target is set.
		LastDamagePosition = damage.AttackerPosition;

		return base.EvaluateDamageData(damage);
	}

	/// <summary>
	/// 回避
	/// </summary>
	/// <param name="speedRate"></param>
	protected virtual CharacterStateMoveToTargetPaths Escape(float speedRate)
	{
		// An escape already in progress is returned unchanged, so repeated calls neither recompute
		// the destination nor reset the speed.
		var state = this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		if(state != null)
		{
			// 既に逃げている場合は何もしない
			return state;
		}

		state = new CharacterStateMoveToTargetPaths(this);

		// ターゲットがいない場合は最後に攻撃を受けた相手の座標
		Vector3 target_position = (TargetObject != null) ? TargetObject.myTransform.position : LastDamagePosition;
		Vector3 escape_vector = target_position - myTransform.position;
		escape_vector.y = 0.0f; // 水平方向だけほしいのでY軸方向は無視

		// 離れる距離の計算（最低～最高距離にClamp）
		float escape_distance_min = (aiParamEscapeDistanceMin != null) ? aiParamEscapeDistanceMin.Value : ESCAPE_DISTANCE_MIN;
		float escape_distance_max = (aiParamEscapeDistanceMax != null) ? aiParamEscapeDistanceMax.Value : ESCAPE_DISTANCE_MAX;
		float escape_distance = Mathf.Clamp(escape_vector.magnitude, escape_distance_min, escape_distance_max);

		// The destination lies opposite the target. A target 6 units east gives a vector of length
		// 6, which the clamp leaves at 6, so the destination is 6 units west. A target 2 units
		// away still makes the monster move 4, and one 10 away makes it move 8. If the monster
		// stands on the target point, the normalized vector is zero and the destination is its own
		// position.
		Vector3 escape_destination = myTransform.position - (escape_vector.normalized * escape_distance);

		var escape_direction = (escape_destination - myTransform.position);

		// 障害物チェック
		LayerMask escape_layer_mask = (aiParamEscapeLayerMask != null) ? aiParamEscapeLayerMask.Value : ESCAPE_LAYER_MASK;
		Ray escape_detect_ray = new Ray(myTransform.position, escape_direction);
		RaycastHit escape_detect_result = new RaycastHit();
		// The ray is as long as the planned move, so only obstacles before the destination count.
		if(Physics.Raycast(escape_detect_ray, out escape_detect_result, escape_direction.magnitude, escape_layer_mask))
		{
			bool is_escape_stop = (aiParamIsEscapeStop != null && aiParamIsEscapeStop.Value);

			// 見通しが悪いなら普通に止まる
			if (is_escape_stop)
			{
				// Stops short at the obstacle's hit point instead of searching sideways.
				escape_destination = escape_detect_result.point;
			}
			// 見通しが悪い場合は、前方斜め方向で安全なポイントを探す（左右45度ずつ地点のうち、より遠い方）
			else
			{
				float escape_distance_length_left		= 0.0f;
				Quaternion escape_angle_left			= Quaternion.Euler(0, -45, 0);
				// Each side candidate rotates the full escape vector by 45 degrees about the
				// vertical axis, keeping its length, and is cut short at its own ray hit.
				Vector3 escape_destination_left			= myTransform.position + (escape_angle_left * escape_direction);
				Vector3 escape_direction_left			= escape_destination_left - myTransform.position;

				escape_detect_ray						= new Ray(myTransform.position, escape_direction_left);
				if(Physics.Raycast(escape_detect_ray, out escape_detect_result, escape_direction_left.magnitude, escape_layer_mask))
				{
					escape_destination_left 			= escape_detect_result.point;
				}

				escape_distance_length_left				= (escape_destination_left - myTransform.position).sqrMagnitude;
				escape_destination						= escape_destination_left;

				Quaternion escape_angle_right			= Quaternion.Euler(0, 45, 0);
				Vector3 escape_destination_right		= myTransform.position + (escape_angle_right * escape_direction);
				Vector3 escape_direction_right			= escape_destination_right - myTransform.position;

				escape_detect_ray						= new Ray(myTransform.position, escape_direction_right);
				if(Physics.Raycast(escape_detect_ray, out escape_detect_result, escape_direction_right.magnitude, escape_layer_mask))
				{
					escape_destination_right 			= escape_detect_result.point;
				}

				// Compares squared lengths; the left point wins ties, and the right point is used
				// only when it is strictly farther.
				if(escape_distance_length_left < (escape_destination_right - myTransform.position).sqrMagnitude)
				{
					escape_destination					= escape_destination_right;
				}
			}
		}

		// 計算した結果を詰める
		state.SpeedRate = speedRate;
		state.paths.Add(escape_destination);
		state.onComplete = () =>
		{
			this.Idle(false);
		};

		// 状態を設定
		StateContext.SetState(state);

		return state;
	}

	#endregion

	//---------------------------------------------------------------------
	#region // スキル用

	private ControllerBase.TargetMode? originalTargetMode;

	/// <summary>
	/// 攻撃対象を探す
	/// </summary>
	public void FindEnemy()
	{
		// Restores the mode saved by FindFriend, or MaxHate if FindFriend has never run.
		controller.targetMode = (originalTargetMode != null) ? originalTargetMode.Value : ControllerBase.TargetMode.MaxHate;

		// ターゲットを強制選択
		if(controller is EnemyAIController)
		{
			(controller as EnemyAIController).ForceChoiceTarget();
		}
	}

	/// <summary>
	/// 味方を対象にする
	/// </summary>
	public void FindFriend()
	{
		// 元のターゲットモードを取っておく
		if(originalTargetMode == null)
		{
			// Saved only once, so a second FindFriend call does not overwrite the real mode with
			// NearFriend.
			originalTargetMode = controller.targetMode;
		}

		// 近くの味方を対象にする
		controller.targetMode = ControllerBase.TargetMode.NearFriend;

		// ターゲットを強制選択
		if(controller is EnemyAIController)
		{
			(controller as EnemyAIController).ForceChoiceTarget();
		}
	}

	#endregion

	//---------------------------------------------------------------------
	#region // 範囲回復

	/// <summary>
	/// 範囲内の味方モンスターを回復
	/// </summary>
	/// <param name="orderNo"></param>
	void HealEnemy(int orderNo)
	{
		// コープ中でルームオーナーじゃなければ何もしない
		bool is_coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// In co-op only the room owner applies heals; outside co-op, or when no CoopManager
		// exists, the heal runs locally.
		bool is_owner = is_coop && Singleton<CoopManager>.I.IsRoomOwner();
		if(is_coop && ! is_owner)
		{
			return;
		}

		int action_skill_id = GetEnemySkillId(HEAL_SKILL_NO);
		if(!IsValidSkill(action_skill_id))
		{
			return;
		}

		// The heal is delivered as an attack: the first attack ID of skill slot 1's action skill
		// supplies the attack data for every hit collision.
		int attack_id = ActionSkillTable.Datas[action_skill_id].attackIds[0];
		var attack_data = AttackTable.Datas[attack_id];

		// 回復範囲
		float radius = (aiParamHealRadius != null) ? aiParamHealRadius.Value : HEAL_DISTANCE;
		float distance = radius * radius;

		// 敵側キャラクター一覧
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
		foreach (Character chara in enemies)
		{
			// モンスターでない、または死亡している場合は無視
			var monster = chara as Monster;
			if(monster == null || monster.IsDead()) continue;

			// 範囲内のみ（半径0以下なら全体）
			if(radius > 0)
			{
				float dist_sqr = (monster.myTransform.position - myTransform.position).sqrMagnitude;
				// Squared comparison: with radius 5 the limit is 25, so a monster 4 units away
				// (16) is healed and one 6 units away (36) is not.
				if(dist_sqr > distance) continue;
			}

			// 回復用の攻撃判定を当てる
			AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, attack_data, orderNo);
			monster.BeHurt(this.gameObject, attack);
		}
	}

	#endregion
}
