/*
 * Runs a boss that summons a linked group of stage enemies and keeps three orbiting knife bullets.
 * It reports both through two boolean AI parameters, so the AI graph knows when a summon is
 * allowed and whether satellites are present. Start finds the stage enemy entry to summon and
 * binds the parameters. Update retries that binding until the AI controller exists, drops the
 * satellites under bad status or time stop, and recomputes whether a summon is allowed. Death
 * works in two steps: the first call handles drops and bookkeeping and starts a final skill, and
 * OnActionEnd performs the real death when that skill ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// #02030 巨大ガラス猫.
/// </summary>
public partial class Monster_2030 : BossMonster
{
	/// <summary>
	/// ナイフ衛星マーカー配列.
	/// </summary>
	private List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();

	/// <summary>
	/// 最後スキル中フラグ.
	/// </summary>
	private bool isLastSkill;

	/// <summary>
	/// 派生モンスターデータ.
	/// </summary>
	private InGameManager.Enemy popMonsterData;

	/// <summary>
	/// AI制御.
	/// </summary>
	private AIRuntimeController aiRuntimeController;

	/// <summary>
	/// 派生モンスター有効フラグ.
	/// </summary>
	private AISystem.BoolParameter isValidSpwnParameter;

	/// <summary>
	/// サテライトモンスター有効フラグ.
	/// </summary>
	private AISystem.BoolParameter isValidSateliteBulletsParameter;

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		InGameManager.Stage stage;
		// The key check keeps stages from being indexed with an id it does not hold; without it
		// popMonsterData stays null and summoning is disabled.
		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (stage != null)
			{
				// Picks the first enemy in the same group that appears as a Satellite and sits in
				// the next cluster. For example, an own clusterId of 4 matches entries with
				// clusterId 5.
				popMonsterData = stage.enemies.Find(
					(InGameManager.Enemy o) => {
						return o.data.group == stageEnemyData.data.group && o.data.appear == (int)Enemy.AppearCondition.Satellite && o.data.clusterId == (stageEnemyData.data.clusterId + 1);
					}
				);
			}
		}

		// Only an EnemyAIController exposes the AI runtime. With any other controller the
		// parameters stay null, and Update keeps retrying the binding each frame.
		EnemyAIController eac = controller as EnemyAIController;
		if (null != eac)
		{
			aiRuntimeController = eac.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				isValidSpwnParameter = aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
				if (null != isValidSpwnParameter)
				{
					// Both flags start false, so the AI neither summons nor sees satellites until
					// Update writes the real values.
					isValidSpwnParameter.Value = false;
				}

				isValidSateliteBulletsParameter = aiRuntimeController.controller.GetParameter("IsValidSateliteBullets") as AISystem.BoolParameter;
				if (null != isValidSateliteBulletsParameter)
				{
					isValidSateliteBulletsParameter.Value = false;
				}
			}
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// AI制御初期化チェック.
		if (null == aiRuntimeController)
		{
			// This is the late binding path for an AI runtime that did not exist yet during Start;
			// once aiRuntimeController is set, this block never runs again.
			EnemyAIController eac = controller as EnemyAIController;
			if (null != eac)
			{
				aiRuntimeController = eac.aiRuntimeController;
				// Besides binding the parameters, this path also resets the boss to a visible,
				// hittable idle state with no caught characters, which Start does not do.
				if (null != aiRuntimeController)
				{
					isValidSpwnParameter = aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
					if (null != isValidSpwnParameter)
					{
						isValidSpwnParameter.Value = false;
					}

					isValidSateliteBulletsParameter = aiRuntimeController.controller.GetParameter("IsValidSateliteBullets") as AISystem.BoolParameter;
					if (null != isValidSateliteBulletsParameter)
					{
						isValidSateliteBulletsParameter.Value = false;
					}

					// 捕縛キャラ解放.
					ReleaseAllCatchCharacter(false);

					// 状態初期化.
					SetShowRender(true);

					// 自身当判定有効.
					SetHitMode(true);

					// 待機.
					Idle(false);
				}
			}
		}

		// サテライト出現状態更新.
		bool is_valid_sattelite_bullets = 0 < sateliteBullets.Count;
		// Satellites are only checked while at least one is tracked; any bad status or time stop
		// releases them all at once.
		if (is_valid_sattelite_bullets)
		{
			// 異常状態のいずれかになった場合は出現しない.
			if (HaveBadStatus() || IsStatusActive(Refer.Status.TimeStop))
			{
				ClearSatelliteBullet();
				is_valid_sattelite_bullets = false;
			}
		}
		// Written every frame, so the AI sees true only while satellites remain after the status
		// check. For example, three satellites plus a bad status gives false after clearing.
		if (null != isValidSateliteBulletsParameter)
		{
			isValidSateliteBulletsParameter.Value = is_valid_sattelite_bullets;
		}

		// 生成モンスター更新.
		UpdateSpwnMonster();
	}

	/// <summary>
	/// 派生モンスター取得可能状態の更新.
	/// </summary>
	protected void UpdateSpwnMonster()
	{
		// Without a summon entry or a bound parameter there is nothing to report, and the
		// parameter keeps its last value.
		if (null == popMonsterData || null == isValidSpwnParameter)
		{
			return;
		}

		List<Character> monster_chara_list = new List<Character>();
		// Matches enemies on the same group, appear condition and clusterId as the summon entry,
		// so only copies of that entry are counted.
		monster_chara_list = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(
			(Character o) => {
				return o.stageEnemyData.data.group == popMonsterData.data.group && o.stageEnemyData.data.appear == popMonsterData.data.appear && o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId;
			}
		);
		// True only when the match list is empty, so a new summon becomes allowed after every
		// earlier copy is gone.
		isValidSpwnParameter.Value = (0 == monster_chara_list.Count);
	}

	/// <summary>
	/// 影の作成.
	/// </summary>
	protected override void SetupShadow()
	{
		// Bones are searched only while the list is empty, so repeated setup calls do not add
		// duplicate shadows.
		if (shadows.Count == 0)
		{
			string[] bones = new string[] { "Spine1", "ForeArmTw_L", "ForeArmTw_R", "Wing4_L", "Wing4_R" };
			SearchShadows(bones, myTransform, ref shadows);
		}

		// 影サイズ.
		SetupShadow(0.9f, false, false);
	}

	/// <summary>
	/// 死亡.
	/// </summary>
	public override void Death()
	{
		// Once the final skill has started, further Death calls do nothing, so drops and the death
		// record happen once.
		if (isLastSkill)
		{
			// 通常のものはすでに最後のスキルを実行している.
			return;
		}

		// ドロップ.
		DropItems(items.ToArray());

		// 死亡数確認.
		DeathEnemyRecode();

		// 自身当判定無効.
		SetHitMode(false);

		IsTargetable = false;

		// サテライト攻撃削除.
		ClearSatelliteBullet();

		// Only the original or standalone instance stops AI thinking and starts the final skill.
		if (IsOriginal || IsStandalone)
		{
			if (controller is EnemyAIController)
			{
				controller.isStopThinking = true;
			}

			// 最後スキル用リーアクション初期化.
			Idle(false);

			// 最後スキル用リアクションへ.
			Skill(GetEnemySkillId((int)ActionSkillId.ActionEnd));
		}

		// Set on every path through here, including instances that did not start the skill, so any
		// later Death call returns early.
		isLastSkill = true;
	}

	/// <summary>
	/// 警戒待機ステート.
	/// </summary>
	private void SetStateCautionIdle()
	{
		// Replaces the current state with a caution idle that uses the three fixed values shown.
		this.StateContext.SetState(new MonsterStateCautionIdle(this, 7.0f, 10.0f, 2.0f));
	}

	/// <summary>
	/// Motion PlayRun.
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running reuses the walk motion.
		PlayMotionWalk();
	}

	/// <summary>
	/// Motion PlayDieLoop.
	/// </summary>
	public override void PlayMotionDieLoop()
	{
		// The name is stored before the cross fade so currentAnimationName matches the motion that
		// plays.
		currentAnimationName = GetMotionName(MotionId.DIE);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// スキル終了コールバック.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Only the end of the final skill started in Death leads to base.Death. Other skills that
		// end while isLastSkill is set change nothing.
		if (isLastSkill && skill.skillId == GetEnemySkillId((int)ActionSkillId.ActionEnd))
		{
			base.Death();
		}
	}

	/// <summary>
	/// 削除処理.
	/// </summary>
	protected override void OnDestroy()
	{
		// サテライト攻撃削除.
		ClearSatelliteBullet();

		// Satellites are released before base teardown, so none outlive the boss.
		base.OnDestroy();
	}

	/// <summary>
	/// 敵を出現させます.
	/// </summary>
	/// <param name="args">Arguments.</param>
	private void PopEnemy(object[] args)
	{
		if (popMonsterData == null)
		{
			return;
		}

		// args[0] is the enemy count (int) and args[1] the ring radius (float). Fewer than two
		// entries aborts, and other types would fail the casts.
		if (args.Length < 2)
		{
			return;
		}

		int enemy_count = (int)args[0];
		float range = (float)args[1];

		bool synchronize = CoopManager.IsSynchronize;
		bool is_room_owner = synchronize && Singleton<CoopManager>.I.IsRoomOwner();

		// In a synchronized session only the room owner spawns; guests receive the positions
		// broadcast below.
		if (synchronize && !is_room_owner)
		{
			// オーナー出ないなら何もしない.
			return;
		}

		InGameManager.Enemy baseEnemyData = baseData as InGameManager.Enemy;
		if (baseEnemyData == null)
		{
			return;
		}

		QuestGenerateModel.Stage.Enemy data = baseEnemyData.data;
		if (data == null)
		{
			return;
		}

		EnemySpawnPoint baseSpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if (null == baseSpawnPoint)
		{
			return;
		}

		// Only one spawn id key is ever created, because every clone shares popMonsterData.data.
		Dictionary<int, List<InGameManager.Enemy>> spawns = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!spawns.ContainsKey(popMonsterData.data.spawnId))
		{
			spawns.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}

		for (int count = 0; count < enemy_count; ++count)
		{
			// Each clone is built from the summon entry's param and data. Marking it as already
			// dropped keeps summons from dropping items.
			InGameManager.Enemy spawned = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);

			// ※ドロップしないように変更.
			spawned.isItemDroped = true;

			spawns[spawned.data.spawnId].Add(spawned);
		}

		foreach (KeyValuePair<int, List<InGameManager.Enemy>> pair in spawns)
		{
			// SpawnEnemies returns the stage object ids of the new enemies; a null result skips
			// that group.
			int[] spawned = Singleton<StageManager>.I.SpawnEnemies(pair, false);
			if (null == spawned)
			{
				continue;
			}

			foreach (var v in spawned.Select((v, i) => new { v, i }))
			{
				Character chara = Singleton<StageManager>.I.GetStageObject(v.v) as Character;
				if (null == chara)
				{
					continue;
				}

				// Without a characterController no summon is positioned, hated or synced.
				if (null == characterController)
				{
					continue;
				}

				// 位置を指定.
				float deg = 360.0f / spawned.Count();
				// Places the summons evenly on a ring around the boss's facing, at radius times
				// the boss scale. For example, 3 enemies with range 4 and scale 1.5 sit at 0, 120
				// and 240 degrees, 6 units away.
				Vector3 pos = myTransform.position + (myTransform.rotation * Quaternion.Euler(0, deg * v.i, 0) * Vector3.forward) * (range * stageEnemyData.param.scale);
				pos = CharacterUtility.CorrectPosition(pos, myTransform.position, chara);

				// 端の判定.
				int layer = 0;
				// Builds a mask of the Stage and StageCharaHit layers; the & 0x1f keeps each shift
				// inside a 32-bit mask.
				layer |= 1 << (LayerMask.NameToLayer("Stage") & 0x1f);
				layer |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1f);
				// A point with no stage below it falls back to the boss position.
				if (!Physics.Raycast(new Ray(pos, Vector3.down), float.PositiveInfinity, layer))
				{
					pos = myTransform.position;
				}
				else if (!Physics.Raycast(new Ray(pos, Vector3.forward), float.PositiveInfinity, layer) ||
					!Physics.Raycast(new Ray(pos, Vector3.back), float.PositiveInfinity, layer) ||
					!Physics.Raycast(new Ray(pos, Vector3.right), float.PositiveInfinity, layer) ||
					!Physics.Raycast(new Ray(pos, Vector3.left), float.PositiveInfinity, layer))
				{
					// A point where any of the four horizontal rays misses the stage also falls
					// back to the boss position.
					pos = myTransform.position;
				}

				chara.myTransform.position = pos;
				chara.myTransform.rotation = myTransform.rotation;

				// ターゲットキャラクタにヘイト.
				if (null != TargetObject)
				{
					// Each summon is made to target the boss's current target right away.
					chara.AddHate(TargetObject, 0.0f, 1.0f);
				}

				// ゲスト通信同期.
				if (is_room_owner)
				{
					// The owner broadcasts each final position and yaw by stage object id so
					// guests place the same enemies in the same spots.
					Coop_Model_Position fixed_position = new Coop_Model_Position();
					fixed_position.position = chara.myTransform.position;
					fixed_position.direction = chara.myTransform.rotation.eulerAngles.y;
					fixed_position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(chara);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(fixed_position, true);
				}
			}
		}
	}

	/// <summary>
	/// サテライトマーカー作成.
	/// </summary>
	private void CreateSatelliteBullet(int actId)
	{
		// オブジェクト削除.
		ClearSatelliteBullet();

		// 敵に周りにくるくるしたナイフを出す.
		int count = 3;
		// Any earlier satellites are cleared first, so at most three are tracked at once; each is
		// a shot from actId with the fixed values shown.
		for (int i = 0; i < count; ++i)
		{
			// 作成.
			BulletController bulletController = Shoot(actId, 221, 2.0f, 0.0f, string.Empty, Vector3.zero, false, 0.0f);
			// Only shots that turn out to be SatelliteBulletController get orbit settings and are
			// tracked; other shots are left untracked.
			SatelliteBulletController satellite = bulletController as SatelliteBulletController;
			if (null != satellite)
			{
				// 角度、距離、位置のセット.
				satellite.DefaultAngle = 120.0f * i;
				// The angles come out to 0, 120 and 240 degrees, orbiting between 2 and 4 units at
				// 0.8 units above the base.
				satellite.MinDistance = 2.0f;
				satellite.MaxDistance = 4.0f;
				satellite.Offset = Vector3.up * 0.8f;

				// 番兵として追加.
				sateliteBullets.Add(satellite);
			}
		}
	}

	/// <summary>
	/// サテライトマーカー削除.
	/// </summary>
	private void ClearSatelliteBullet()
	{
		// Null entries are skipped, so bullets already destroyed elsewhere do not break the loop;
		// the list is emptied either way.
		foreach (var bullet in sateliteBullets)
		{
			// 一応NULLだったら抜ける.
			if (bullet == null)
			{
				continue;
			}

			// 解放.
			bullet.Release();
		}

		// 空にする.
		sateliteBullets.Clear();
	}

	/// <summary>
	/// 状態異常を付加する.
	/// </summary>
	/// <param name="status">status</param>
	/// <returns>成功した場合は追加した状態異常,失敗した場合はnull.</returns>
	public override CharacterStatus AddStatus(CharacterStatus status)
	{
		if (status is CharacterStatusPoison)
		{
			CharacterStatusPoison poison = status as CharacterStatusPoison;
			// Any poison applied to this boss gets its DamageRate set to 10 before the base adds
			// it.
			poison.DamageRate = 10f;
		}
		return base.AddStatus(status);
	}
}
