/*
 * Runs the same tackle countdown on the AI graph's IsTackled and IsTackle flags and, when
 * MonsterAi selects the spawning type, summons minions listed in the stage's enemy table. Start
 * caches the flags and a PopMonsterCount parameter and builds the candidate list. Skill counts
 * each use of the summon skill and mirrors that count into the AI graph. PopEnemy turns the
 * candidates into a random batch, spawns it grouped by spawn ID and points each minion's hate at
 * the current target. Update and OnActionEnd clear the tackle flags on timeout or when an attack
 * ends mid-countdown.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 1004 : シキミガサ.
/// </summary>
public class Monster_1004 : MiddleMonster
{
    public enum StateID
	{
		Guard = 45,
        Max = 46,
    }

	/// <summary>
	/// This is protected and not const, so a subclass may change the 2.5-second window that Update
	/// and OnActionEnd both compare against.
	/// </summary>
	protected float TackleTime = 2.5f;

	/// <summary> AIコントローラ </summary>
    private EnemyAIController aiController = null;

	/// <summary> たげられパラメータ </summary>
	private AISystem.BoolParameter isTackledParameter;

	/// <summary> 突撃パラメータ </summary>
	private AISystem.BoolParameter isTackleParameter;

	/// <summary> たげられタイマー </summary>
	private float tackleTimer = 0f;

	/// <summary> 雑魚敵生成の敵リスト </summary>
	protected List<InGameManager.Enemy> popEnemyDataList;

	/// <summary>
	/// This is the AI graph integer that mirrors popMonsterCount; it stays null until Start or
	/// Update finds it, and the PopMonsterCount setter checks for that.
	/// </summary>
	private AISystem.IntParameter popMonsterCountParameter;

	/// <summary> 雑魚敵生成スキル使用回数 </summary>
	private int popMonsterCount = 0;

	/// <summary>
	/// 雑魚敵召喚スキル番号
	/// </summary>
	protected virtual int GetSummonSkillNo()
	{
		// By default this is 7 from SkillNoType; a subclass can override it to change which skill
		// Skill counts as a summon.
		return (int)SkillNoType.SpawnMonster;
	}

	/// <summary>
	/// Monster_1004 の AI型
	/// </summary>
	public enum AiType
	{
		/// <summary> デフォルト </summary>
		Normal			= 0,
		/// <summary> 雑魚敵召喚 </summary>
		SpawnMonster	= 1,
	}

	/// <summary>
	/// 使用するスキル番号
	/// </summary>
	public enum SkillNoType
	{
		/// <summary> 雑魚敵召喚スキル </summary>
		SpawnMonster = 7,
	}

	/// <summary>
	/// 雑魚敵召喚スキル使用回数
	/// </summary>
	protected int PopMonsterCount{
		get{ return popMonsterCount; }
		// Every write also pushes the count into the AI graph parameter when that exists, so the
		// graph and popMonsterCount hold the same number.
		set{
			popMonsterCount = value;
			if( popMonsterCountParameter != null ){
				popMonsterCountParameter.Value = popMonsterCount;
			}
		}
	}

	/// <summary>
	/// 雑魚敵召喚スキル実行の判定
	/// </summary>
	/// <returns><c>true</c>, if should pop monster was shoulded, <c>false</c> otherwise.</returns>
	protected virtual bool ShouldPopMonster()
	{
		// This is true only when MonsterAi is 1 (SpawnMonster); Normal or any other value turns
		// off both the candidate setup and the summon counting.
		return MonsterAi == (int)AiType.SpawnMonster;
	}

	/// <summary>
	/// 雑魚敵召喚用データのセットアップ
	/// </summary>
	protected virtual void SetupPopMonsterData()
	{
		// Each guard below returns with popEnemyDataList still null, which PopEnemy treats as
		// nothing to spawn.
		if( !ShouldPopMonster() ){
			return;
		}

		if( !InGameManager.IsValid() ){
			return;
		}

		if( !InGameManager.I.stages.ContainsKey(InGameManager.I.currentStageId) ){
			return;
		}

		InGameManager.Stage currentStage = InGameManager.I.stages[InGameManager.I.currentStageId];
		if( currentStage == null ){
			return;
		}

		// Candidates come from the next cluster: with its own clusterId 3, only entries in the
		// same group with clusterId 4 and an appear value of 6 are kept.
		int popClusterId = stageEnemyData.data.clusterId + 1; // 自分自身のクラスターIDの次.

		popEnemyDataList = currentStage.enemies.FindAll(o => {
			return
				o.data.group == stageEnemyData.data.group &&
				o.data.appear == 6 && 
				o.data.clusterId == popClusterId;
		});
	}

	/// <summary>
	/// 雑魚敵召喚
	/// </summary>
	protected virtual void PopEnemy()
	{
		// Outside coop, isCoop is false and every instance runs the spawn; in coop, only the room
		// owner does.
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isOwner = isCoop && CoopManager.I.IsRoomOwner();

		if (isCoop && !isOwner)	{ // マルチプレイの場合はオーナーのみin-game処理.
			return;
		}

		if( popEnemyDataList == null || popEnemyDataList.Count <= 0 ){
			return;
		}

		// This monster's own val2 caps how many minions a single call spawns, and a value of 0 or
		// below spawns none.
		int max = stageEnemyData.data.val2; // 最大生成数.
		if( max <= 0 ){
			return;
		}

		List<InGameManager.Enemy> popTargetList = new List<InGameManager.Enemy>();

		// ステージ初期に配置されている同一タイプの個数をチェック.
		for( int i = 0; i < popEnemyDataList.Count; ++i ){
			InGameManager.Enemy popEnemyData = popEnemyDataList[i];
			
			// This counts characters in this group that came from the same stage entry id; for
			// each candidate, val1 is its target population and val2 its per-call limit.
			int currentCount = CharacterManager.I.GetEnemiesFromGroup(GroupID).FindAll(o => {
				return o.stageEnemyData.data.id == popEnemyData.data.id;
			}).Count;
			// For example, val1 3 with 1 already present and val2 1 gives min(2, 1) = 1 copy; if
			// the group already holds 3 or more, diff is 0 or below and the entry is skipped.
			int diff = Mathf.Min( popEnemyData.data.val1 - currentCount, popEnemyData.data.val2 );
			if( diff <= 0 ){
				continue;
			}

			for( int j = 0; j < diff; j++ ){
				popTargetList.Add( popEnemyData );
			}
		}

		// One entry is added per missing slot, so ordering by a fresh Guid and taking max picks a
		// random mix; with 5 slots and max 2, only 2 spawn.
		if( popTargetList.Count <= 0 ){
			return;
		}

		// 生成数分のランダムLINQ.
		popTargetList = popTargetList.OrderBy((i) => Guid.NewGuid()).Take(max).ToList();

		Dictionary<int, List<InGameManager.Enemy>> popCategories = new Dictionary<int, List<InGameManager.Enemy>>();

		// 重複リスポーンにも対応させるため一匹ずつ登録.
		for( int i = 0; i < popTargetList.Count; ++i ){
			// A new Enemy is built for each pick, so each duplicate is flagged and registered as
			// its own object.
			InGameManager.Enemy popEnemyData = new InGameManager.Enemy(popTargetList[i]);
			popEnemyData.isItemDroped = true; // 落とすかどうかは子カテゴリ判断.

			// Picks are grouped by spawnId, and each group is passed to SpawnEnemies as one key
			// and list pair.
			if (!popCategories.ContainsKey(popEnemyData.data.spawnId)) {
				popCategories.Add(popEnemyData.data.spawnId, new List<InGameManager.Enemy>());
			}
			popCategories[popEnemyData.data.spawnId].Add(popEnemyData);
		}
		
		foreach (var popCategory in popCategories) {
			var spawns = StageManager.I.SpawnEnemies(popCategory, false, false);
			// A null result returns at once, so any groups not yet spawned in this call are
			// skipped.
			if (spawns == null) {
				return;
			}

			//hate.
			foreach (var kv in spawns.Select((v, i) => new { v, i }))
			{
				var enemy = StageManager.I.GetStageObject(kv.v) as Character;
				if (null == enemy) {
					continue;
				}

				// Without a current target no hate is added; otherwise every spawned character
				// gets AddHate toward it with the values 0 and 1.
				if( null == TargetObject ){
					continue;
				}

                enemy.AddHate( TargetObject, 0f, 1f );
			}
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ){
			isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
			isTackleParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackle");
			
			// This pushes the starting count into the graph so it agrees with popMonsterCount from
			// the first frame.
			popMonsterCountParameter = (AISystem.IntParameter)aiController.aiRuntimeController.controller.GetParameter("PopMonsterCount");
			if( popMonsterCountParameter != null ){
				popMonsterCountParameter.Value = PopMonsterCount;
			}
		}
		
		// This builds popEnemyDataList once; PopEnemy does nothing while that list is null or
		// empty.
		SetupPopMonsterData();
	}

	/// <summary>
	/// MoveTurning
	/// </summary>
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		// UnityEngine.Random is written out in full because System is also imported and has its
		// own Random type.
		state.timer = UnityEngine.Random.Range(0.5f, 1.0f);
		state.speed = 1.0f;
		StateContext.SetState(state, true);
		return state;
	}
	
	protected override void Update()
	{
		base.Update();
		
		// This is the same late binding as in Start for a controller that appears after it, and it
		// also pushes PopMonsterCount again.
		if( aiController == null ){
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ){
				isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
				isTackleParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackle");
				
				tackleTimer = 0f;
				isTackledParameter.Value = false;
				isTackleParameter.Value = false;
				
				popMonsterCountParameter = (AISystem.IntParameter)aiController.aiRuntimeController.controller.GetParameter("PopMonsterCount");
				if( popMonsterCountParameter != null ){
					popMonsterCountParameter.Value = PopMonsterCount;
				}
				
				//ここでIdle状態にしておかないと何もしないとAI側でまたIsTackeパラメータが発動します.
				if( IsAlive() ){
					Idle(false);
				}
			}
		}
		
		// IsTackled held true for 2.5 seconds of DeltaTime3D is cleared here and the monster
		// returns to Idle.
		if( isTackledParameter != null && isTackledParameter.Value && tackleTimer < TackleTime ){
			tackleTimer += TimeManager.I.DeltaTime3D;
			
			if( tackleTimer >= TackleTime ){
				tackleTimer = 0f;
				isTackledParameter.Value = false;
				
				//ここでIdle状態にしておかないと何もしないとAI側でまたIsTackeパラメータが発動します.
				if( IsAlive() ){
					Idle(false);
				}
			}
		}
	}

	/// <summary>
	/// actionスキル.
	/// </summary>
	/// <param name="skillId"></param>
	public override CharacterStateAction Skill(int skillId)
	{
		if( ShouldPopMonster() ){
			// The skill ID is mapped to this enemy's skill number before it is compared with
			// GetSummonSkillNo.
			int currentSkillNo = GetEnemySkillNo(skillId);
			if( currentSkillNo == GetSummonSkillNo() ){
				// 怒り中も召喚する.
				PopMonsterCount += 1;
			}
		}

		return base.Skill(skillId);
	}

	/// <summary>
	/// スキルアニメーション終了.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);
		
		//コンポーネント有効化とかもっと軽い方法があるけど、直接攻撃ステートに戻しても攻撃できてしまいその他処理がやばいので判定オンオフだけでやる.
		SetHitMode(true);
		
		//攻撃モーションの終了でたげられパラメータをクリアしない.
		if( null != isTackleParameter && isTackleParameter.Value ){
			// An attack that ends while the timer is between 0 and TackleTime clears both flags
			// and the timer; a timer of exactly 0 leaves them set.
			if( tackleTimer != 0f && tackleTimer < TackleTime ){
				isTackleParameter.Value = false;
				tackleTimer = 0f;
				
				if( null != isTackledParameter ){
					isTackledParameter.Value = false;
				}
			}
		}
	}
}
