/*
 * A boss copy bound to a Monster_2011 parent in its own group. Each frame it counts the live
 * minions spawned from a matching stage enemy entry. When it is an original or standalone, it
 * looks up its parent and calls Death if no parent is found or the parent is dead. PopEnemy spawns
 * minions in a ring around itself, or around the parent when placement there fails, and broadcasts
 * their positions in co-op. MirrorSkill either sends a message trigger (PtBoss AI) or casts the
 * skill directly.
 */
using System.Collections.Generic;
using System.Linq;

public class Monster_2014 : BossMonster
{
	/// <summary>
	/// MonsterAi value that IsPtBoss compares against; it decides movement and how MirrorSkill
	/// casts.
	/// </summary>
	private const int MonsterAi_PtBoss = 1;
	/// <summary>
	/// Minion cap, read from the entry's val2 in Start; while it is 0, the cap checks in
	/// PopMonsterFromMirror and PopEnemy always return early.
	/// </summary>
	private int maxPopMonster;
	/// <summary>
	/// Stage entry that minions are cloned from; if it stays null, minion counting and spawning are
	/// both skipped.
	/// </summary>
	private InGameManager.Enemy popMonsterData;
	private int popMonsterCount;

	// 分身元のボス
	private Monster_2011 masterMonster;

	public override bool IsMainBody
	{
		get
		{
			return IsPtBoss();
		}
	}
	protected override void Awake()
	{
		base.Awake();
		isEnableCage = false;
	}
	protected override void Start()
	{
		base.Start();

		if (InGameManager.I.stages.ContainsKey(InGameManager.I.currentStageId))
		{
			var stage = InGameManager.I.stages[InGameManager.I.currentStageId];
			if (stage != null)
			{
				// Example: with own val1 of 4, this picks the first entry in the same group with
				// val1 5 and appear 6, or null if none exists.
				popMonsterData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1 && o.data.appear == 6);

				maxPopMonster = stageEnemyData.data.val2;
			}
		}
	}

	protected override void SetupShadow()
	{
		// Shadows are searched only once, under the Root node, when the list is still empty.
		if (this.shadows.Count == 0)
		{
			var parentNode = new string[1] { "Root" };
			this.SearchShadows(parentNode, this.myTransform, ref this.shadows);
		}
		base.SetupShadow(0.75f, false);
	}

	protected override void Update()
	{
		base.Update();

		if (popMonsterData != null)
		{
			// Recounted every frame; enemies without stage data never match, so only clones of
			// popMonsterData count toward the cap.
			popMonsterCount = CharacterManager.I.GetEnemies(false).FindAll(o => o.stageEnemyData != null ? o.stageEnemyData.data.group == popMonsterData.data.group
							&& o.stageEnemyData.data.val1 == popMonsterData.data.val1
							&& o.stageEnemyData.data.appear == popMonsterData.data.appear : false).Count;
		}

		if (IsOriginal || IsStandalone)
		{
			// フェーズ1用
			if (null == masterMonster)
			{
				// Takes the first Monster_2011 whose val1 is one or three below its own; e.g. own
				// val1 5 accepts 4 or 2.
				foreach (var o in CharacterManager.I.GetEnemiesFromGroup(this.GroupID))
				{
					var monster = o as Monster_2011;
					if (!(o is Monster_2011))
					{
						continue;
					}

					// 自分の1つ前か、3つ前
					if (o.stageEnemyData.data.val1 != stageEnemyData.data.val1 - 1
						&& o.stageEnemyData.data.val1 != stageEnemyData.data.val1 - 3) continue;

					masterMonster = monster;
					break;
				}

				// 親探したけど見つからなかったら死亡。
				if (null == masterMonster && !IsDead())
				{
					Death();
				}
			}
			else if (masterMonster.IsDead() && !IsDead())
			{
				Death();
			}
		}
	}
	public override void UpdatePosition()
	{
		// Only the PtBoss AI moves; other copies keep their position.
		if (IsPtBoss())
		{
			base.UpdatePosition();
		}
	}
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Hit mode is turned back on after every action ends.
		SetHitMode(true);
	}
	public override void Death(int skillId = 0, StageObject attacker = null)
	{
		base.Death(skillId, attacker);
		if (null != masterMonster)
		{
			// Dying passes a blast to the parent with a zero vector.
			masterMonster.DamageBlast(UnityEngine.Vector3.zero);
		}
		SetShowRender(true);
		SetHitMode(true);
	}

	// 鏡モードの時に子ボス召喚
	public void PopMonsterFromMirror()
	{
		// Example: cap 3 with 3 matching minions alive returns without casting.
		if (maxPopMonster <= popMonsterCount)
		{
			return;
		}
		MirrorSkill(0);
	}

	// 1つ前のやつから開始スキルを呼んでもらう
	public void MirrorSkill(int num)
	{
		if (IsPtBoss())
		{
			OnMessageTrriger("MirrorSkill_" + num);
		}
		else
		{
			Skill(GetEnemySkillId(num));
		}
	}

	private void PopEnemy(int count)
	{
		// 召喚時にもキャンセルしてみる
		if (null == masterMonster)
		{
			return;
		}
		if(popMonsterData == null)
		{
			return;
		}

		if (maxPopMonster <= popMonsterCount)
		{
			return;
		}

		bool isSynchronize = CoopManager.IsSynchronize;
		bool isOwner = isSynchronize && CoopManager.I.IsRoomOwner();
		// In co-op only the room owner spawns; other clients get positions from the broadcast
		// below.
		if (isSynchronize && !isOwner)
		{
			return;
		}

		// 自分が配置されたスポーンポイントからエネミー生成
		var data = ((InGameManager.Enemy)baseData).data;
		if (data == null)
		{
			return;
		}
		var spawn = StageManager.I.GetEnemySpawnPoint(data.spawnId);
		if (null == spawn)
		{
			return;
		}

		// Holds one key, the entry's spawnId, which every clone copies, so the Add below always
		// finds its list.
		var pools = new Dictionary<int, List<InGameManager.Enemy>>();

		if (!pools.ContainsKey(popMonsterData.data.spawnId))
		{
			pools.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		for (int i = 0; i < count; ++i)
		{
			var enemy = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
			// 分身はアイテムドロップさせない
			enemy.isItemDroped = true;
			pools[enemy.data.spawnId].Add(enemy);
		}

		// 敵グループの出現
		foreach (var pair in pools)
		{
			var objIds = StageManager.I.SpawnEnemies(pair, false);
			if (objIds == null) continue;

			foreach (var x in objIds.Select((v, i) => new { v, i }))
			{
				Monster mon = StageManager.I.GetStageObject(x.v) as Monster;
				if (null == mon)
				{
					continue;
				}

				// Example: 4 spawned gives 90° steps, each placed forward of the current facing at
				// collider radius times scale.
				float angleDiff = 360f / objIds.Count();
				UnityEngine.Vector3 pos = myTransform.position + (myTransform.rotation * UnityEngine.Quaternion.Euler(0, angleDiff * x.i, 0) * UnityEngine.Vector3.forward) * (characterController.radius * stageEnemyData.param.scale);// 現在の向きから角度付けて配置

				// 来た方向が地面じゃなかったらオリジナルに貼り付ける
				int stageLayerMask = 0;
				stageLayerMask |= 1 << (UnityEngine.LayerMask.NameToLayer("Stage") & 31);
				stageLayerMask |= 1 << (UnityEngine.LayerMask.NameToLayer("StageCharaHit") & 31);

				// No ground below this copy means it is placed around the parent instead.
				if (!UnityEngine.Physics.Raycast(new UnityEngine.Ray(myTransform.position, UnityEngine.Vector3.down), float.PositiveInfinity, stageLayerMask))
				{
					// Uses this copy's collider radius but the parent's scale.
					pos = masterMonster.myTransform.position + (masterMonster.myTransform.rotation * UnityEngine.Quaternion.Euler(0, angleDiff * x.i, 0) * UnityEngine.Vector3.forward) * (characterController.radius * masterMonster.stageEnemyData.param.scale);
				}
				else
				{
					{// マスターと生成場所の間に壁があったらずらす。
						int stageLayerMask2 = 0;
						stageLayerMask2 |= 1 << (UnityEngine.LayerMask.NameToLayer("Stage") & 31);
						stageLayerMask2 |= 1 << (UnityEngine.LayerMask.NameToLayer("StageAction") & 31);
						stageLayerMask2 |= 1 << (UnityEngine.LayerMask.NameToLayer("StageObject") & 31);
						stageLayerMask2 |= 1 << (UnityEngine.LayerMask.NameToLayer("BreakableStageObject") & 31);
						stageLayerMask2 |= 1 << (UnityEngine.LayerMask.NameToLayer("StageCharaHit") & 31);
						stageLayerMask2 |= 1 << (UnityEngine.LayerMask.NameToLayer("HitStageOnly") & 31);

						var dir = (myTransform.position - masterMonster.myTransform.position);
						var ray = new UnityEngine.Ray(masterMonster.myTransform.position, dir);
						UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
						// Casts from the parent toward this copy over their distance; any stage
						// hit means a wall between them, so placement moves to the parent.
						if (UnityEngine.Physics.Raycast(ray, out hit, dir.magnitude, stageLayerMask2))
						{
							pos = masterMonster.myTransform.position + (masterMonster.myTransform.rotation * UnityEngine.Quaternion.Euler(0, angleDiff * x.i, 0) * UnityEngine.Vector3.forward) * (characterController.radius * masterMonster.stageEnemyData.param.scale);
						}
					}
				}

				mon.myTransform.position = pos;
				mon.myTransform.rotation = myTransform.rotation;

				// マルチ同期
				if (isSynchronize)
				{// 同じ位置にNPCを出現
					// Sends the position, yaw and object id so other clients place the same
					// object.
					var param = new Coop_Model_Position();
					param.position		= mon.myTransform.position;
					param.direction		= mon.myTransform.rotation.eulerAngles.y;
					param.dest_object_id= StageManager.I.GetStageObjectId(mon);
					CoopManager.I.SendInGameEventPacketBroadcast(param);
				}
			}
		}
	}

	// アクション
	public override void PlayMotionWalk()
	{
		// Walk, run, damage and stun motions all fall back to idle.
		PlayMotionIdle();
	}
	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}
	public override void PlayMotionDamage()
	{
		PlayMotionIdle();
	}
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}
	public override bool IsDisplayMinimap()
	{
		// Hidden from the minimap while it takes no damage.
		if (IsNoDamage)
		{
			return false;
		}
		return base.IsDisplayMinimap();
	}

	public override void Status(StatusData status)
	{
		// 親のフェーズ移行によるダメージは受けない
		if (status.Attacker == masterMonster)
		{
			return;
		}
		base.Status(status);
	}

	// 警戒待機に遷移
	void SetStateCautionIdle()
	{
		// Switches to caution idle using the current run speed.
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 3.0f, GetRunSpeed()));
	}

	// PTボス用の動作を営む場合に真
	private bool IsPtBoss()
	{
		return MonsterAi == MonsterAi_PtBoss;
	}
}
