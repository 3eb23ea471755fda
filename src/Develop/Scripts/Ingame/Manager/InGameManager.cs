/*
 * Holds the per-run data that the in-game manager keeps during a quest: tournament ranking entries
 * that can be ghosts, reward and statistics counters for the result screen, and the state of each
 * stage's enemies, treasure boxes, doors and placed objects. The Stage constructor joins generated
 * quest data with the map's StageData and creates one state object per enemy, box, door and map
 * object. It sorts each map object into a typed list by its script name. GetStageData and
 * GetCurrentStageData look up built stages by id. CarryoverStageLimitTime lazily creates a queue
 * that EnqueueCarryoverStageLimitTime fills.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;




/// <summary>
/// インゲン管理クラス.
/// </summary>
public partial class InGameManager : Singleton<InGameManager>
{
	/// <summary>
	/// Timing for a tournament run plus one ranking entry per participant, which is the local
	/// player or a ghost.
	/// </summary>
	public class TournamentInfo
	{
		public float currentFloorTime = 0f;
		public float totalTime = 0f;
		public List<RankingInfo> rankingInfoList;
		/// <summary>
		/// Returns the floor clear times of the first non-ghost entry; First throws
		/// InvalidOperationException when the list is empty or every entry is a ghost.
		/// </summary>
		public Int32[] GetResultRapTime()
		{
			var playerInfo = rankingInfoList.Where(o => !o.IsGhost).First();
			return playerInfo.floorClearTimeList.ToArray();
		}
	}

	/// <summary>
	/// One ranking participant; it counts as a ghost when ghostData is set, and otherwise its
	/// identity properties read the local player from GlobalDataManager.
	/// </summary>
	public class RankingInfo
	{
		public List<int> floorClearTimeList;
		public int currentRank = 0;
		public int prevRank = 0;
		public QuestGenerateModel.RankingEventInfo.Ghost ghostData;

		public bool IsGhost { get { return (ghostData != null); } }

		/// <summary>
		/// Sums the first floor entries, capped at the list length; a negative floor gives 0.
		/// Example with times [30,40,50]: floor 2 gives 70, floor 5 gives 120.
		/// </summary>
		public int GetTotalTimeFromFloor(int floor)
		{
			if(floor < 0)
			{
				return 0;
			}

			int allTime = 0;
			// The cap keeps the loop inside the list when floor exceeds the number of recorded
			// floors.
			var loops = Mathf.Min(floor, floorClearTimeList.Count);
			for(int cnt=0; cnt < loops; cnt++)
			{
				allTime += floorClearTimeList[cnt];
			}
			return allTime;
		}

		/// <summary>
		/// Returns the smallest floor count whose cumulative time exceeds time. Example with
		/// [30,40,50] and time 50: totals 0, 30 and 70 are checked, and 70 &gt; 50 returns 2. Time
		/// 0 returns 1.
		/// </summary>
		public int GetCurrentFloor(int time)
		{
			var maxloop = floorClearTimeList.Count;
			// The loop includes floor == Count so the full total is tested; GetTotalTimeFromFloor
			// caps the sum, so this cannot index past the list.
			for(int floor=0; floor<=maxloop; floor++)
			{
				if( GetTotalTimeFromFloor(floor) > time)
				{
					return floor;
				}
			}

			// 全部クリアしてる場合
			return maxloop + 1;
		}

		/// <summary>
		/// Takes a zero-based floor index; any index outside the list yields 0 rather than
		/// throwing.
		/// </summary>
		public int GetFloorClearTime(int floor)
		{
			if(floor < 0 || floor >= floorClearTimeList.Count)
			{
				return 0;
			}

			return floorClearTimeList[floor];
		}

		/// <summary> ゴースト時にユニット情報を取得する </summary>
		public UnitModel.Param DummyUnit
		{
			get
			{
				if (IsGhost)
				{
					return ghostData.dmyUnit.Unit;
				}

				return null;
			}
		}

		/// <summary>
		/// Ghosts use the card stored in their ghost data; the player uses the leader unit card of
		/// the current deck.
		/// </summary>
		public CardModel.Param LeaderCard
		{
			get
			{
				if (IsGhost)
				{
					return ghostData.card;
				}

				return GlobalDataManager.I.m_Player.CurrentDeck.HandLeaderUnit.Card;
			}
		}

		/// <summary>
		/// UserId, UserName, UserComment and UserLevel all follow one rule: ghosts read
		/// ghostData.userInfo or userStatus, and the player reads GlobalDataManager's player info
		/// or status.
		/// </summary>
		public int UserId
		{
			get
			{
				if(IsGhost)
				{
					return ghostData.userInfo.id;
				}

				return GlobalDataManager.I.m_Player.info.id;
			}
		}

		public string UserName
		{
			get 
			{
				if (IsGhost)
				{
					return ghostData.userInfo.name;
				}

				return GlobalDataManager.I.m_Player.info.name;
			}
		}

		public string UserComment
		{
			get
			{
				if (IsGhost)
				{
					return ghostData.userInfo.comment;
				}

				return GlobalDataManager.I.m_Player.info.comment;
			}
		}

		public int UserLevel
		{
			get
			{
				if (IsGhost)
				{
					return ghostData.userStatus.level;
				}

				return GlobalDataManager.I.m_Player.status.level;
			}
		}
	}

	/// <summary>
	/// Invincibility state for an appearing player; SetNoDamageTimer is the only writer here, and
	/// it always sets IsNoDamage to true.
	/// </summary>
	public class AppearPlayerInfo
	{
		public bool IsNoDamage { get; private set; }
		public float NoDamageTimer { get; private set; }

		public void SetNoDamageTimer( float timer )
		{
			IsNoDamage	  = true;
			NoDamageTimer = timer;
		}
	}

	
	/// <summary>
	/// Snapshot of a main bullet's attack state, kept so that sub bullets fired later carry the
	/// same boosts.
	/// </summary>
	protected class ShootSubBulletInfo {
		public float waitTime;
		public int shootCount;

		public StageObject shooter;
		public int attackId;
		public Vector3 position;
		public Quaternion rotate;
		public Transform startTransform;
		public int skillId;
		public float skillDamageUpRate;
		public float soulBoostDamageUpRate;
		public float rejectBurstDamageUpRate;
		public float actionUpRateToTheEnd;
		public int attackBoostValue;
		public int usedSpBySkill;

		public GlobalDataManager.ProjectileWeapon.Bullet bulletInfo;

		/// <summary>
		/// Copies the main bullet's ids and damage multipliers at construction time. waitTime
		/// starts from the bullet definition and shootCount starts at 0.
		/// </summary>
		public ShootSubBulletInfo( StageObject shooter, BulletController mainBullet, GlobalDataManager.ProjectileWeapon.Bullet bulletInfo ) {
			this.waitTime = bulletInfo.WaitTime;
			this.shootCount = 0;

			this.shooter = shooter;	
			this.attackId = mainBullet.AttackId;
			// Vector3 is a struct, so position is fixed at the main bullet's spawn point.
			// startTransform keeps a reference to the live transform.
			this.position = mainBullet.myTransform.position;
			// Sub bullets inherit the main bullet's rotation only when the definition asks for it;
			// otherwise they start with no rotation.
			this.rotate = bulletInfo.IsRotDepentOnMainBullet ? mainBullet.myTransform.rotation : Quaternion.identity;
			this.startTransform = mainBullet.myTransform;
			this.skillId = mainBullet.SkillId;
			this.skillDamageUpRate = mainBullet.skillDamageUpRate;
			this.soulBoostDamageUpRate = mainBullet.soulBoostDamageUpRate;
			this.rejectBurstDamageUpRate = mainBullet.rejectBurstDamageUpRate;
			this.actionUpRateToTheEnd = mainBullet.ActionUpRateToTheEnd;
			this.attackBoostValue = mainBullet.AttackBoostValue;
			this.usedSpBySkill = mainBullet.usedSpBySkill;

			this.bulletInfo = bulletInfo;
		}
	}

	/// <summary>
	/// リザルト用データ.
	/// </summary>
	[System.Serializable]
	public class Result
	{
		// クエスト毎の特殊な表彰用に使うとか
		public XorInt QuestGameType { get; set; }

		//--------------------------------------------
		/* ここから戦闘リザルト画面での表彰用 */

		// 合計ダメージ回数
		public XorInt TotalDamageNum { get; set; }

		// 敵から受けた合計ダメージ数(分析用)
		public XorInt TotalAttackedDamageNum { get; set; }

		// 配置オブジェクトから与えたダメージ数
		public XorInt TotalDamageNumFromPlacementObject { get; set; }

		// 合計ダメージ量
		public XorInt TotalDamageAmount { get; set; }

		// 味方の死亡回数
		public XorInt TotalDeadNum { get; set; }

		// 助っ人の死亡回数
		public XorInt TotalHelperDeadNum { get; set; }

		// 特殊スキル発動回数
		public XorInt TotalUseActionSkillNum { get; set; }

		// 回復特殊スキル発動回数
		public XorInt TotalUseHealActionSkillNum { get; set; }

		// 味方の状態異常に掛かった回数
		public XorInt TotalBadStatusNum { get; set; }

		// 連鎖数最大
		public XorInt MaxChainNum { get; set; }

		// 到達したルート
		public XorInt RouteId { get; set; }

		// トータルのプレイ時間（秒）
		public XorInt PlayingTime { get; set; }

		// 残り時間（秒）
		public XorInt RestTime { get; set; }

		//--------------------------------------------

		// 到達したフロア数
		public XorInt ClearFloorNum { get; set; }

		// 合計の行動回数
		public XorInt TotalActionTime { get; set; }

		//--------------------------------------------

		// 発見された回数
		public XorInt TotalFoundByEnemyCount { get; set; }

		// レイドボスのレベル
		public XorInt RaidBossLevel { get; set; }

		// 自分がレイドボスに与えたダメージ量
		public XorInt MyDamageAmountToRaidBoss { get; set; }

		// レイドボスに与えた合計ダメージ量
		public XorInt TotalDamageAmountToRaidBoss { get; set; }

		// 合計の拠点数
		public XorInt TotalBaseCount { get; set; }

		// 報酬
		public XorInt gold;
		public XorInt soul;
		public XorInt questGameVal;
		// クエストMVPリザルト用文字列
		public string questStringGameVal;
		public XorInt questOtherGameVal;
		/// <summary>
		/// The reward and id lists start empty rather than null, so callers can Add without a null
		/// check.
		/// </summary>
		public List<XorInt> cardIds = new List<XorInt>();
		public List<XorInt> weaponIds = new List<XorInt>();
		public List<XorInt> ornamentIds = new List<XorInt>();
		public List<XorInt> itemIds = new List<XorInt>();

		// 撃破した敵の ＩＤリスト
		public List<XorInt> destroyEnemyIds = new List<XorInt>();

		// 撃破した破壊オブジェクトの ＩＤリスト
		public List<XorInt> destroyObjectIds = new List<XorInt>();

		// 開いた宝箱の　コイン分類　のＩＤリスト （宝箱はRouteEvent.RewardDataにデータが無く、破壊オブジェクトはある）
		public List<XorInt> openTreasureIds = new List<XorInt>();

		// 連れて行ったHELPERのID(ULTIMATEキャラのため、String型に変更)
		public List<string> partyUeIds = new List<string>();

		// 宝箱に入っているＳＰ枠のＩＤリスト （宝箱はRouteEvent.RewardDataにデータが無い）
		public List<XorInt> spTreasureIds = new List<XorInt>();

		// 有効化したスイッチのＩＤリスト
		public List<XorInt> validSwitchObjectIds = new List<XorInt>();

		// 発動したパッシブアイテムのＩＤリスト
		public List<XorInt> passiveItemIds = new List<XorInt>();

		// 獲得した戦力数
		public XorInt crusadePoint = 0;

		// ランダム報酬アクセサリグループのＩＤリスト
		public List<XorInt> randomDropAccessoryGroupIds = new List<XorInt>();

		// ウェアポンのエンハンスパラメータ	
		public XorInt[] weaponEnhanceParams = new XorInt[4];
		// 到達したイベントＩＤ
		public XorInt crusadeEventId;
		// 到達したフロア
		public int crusadeFloor;
		// クルセイドコンティニュー回数
		public int crusadeContinueCount;

		// 到達した宝箱
		public List<XorInt> paramBoxIds = new List<XorInt>();
	}



	/// <summary>
	/// Returns null both when no stages have been built and when the id is missing, so callers must
	/// handle null.
	/// </summary>
	public Stage GetStageData(int stageId)
	{
		if (stages == null)
		{
			return null;
		}
		if (!stages.ContainsKey(stageId))
		{
			return null;
		}
		return stages[stageId];
	}


	/// <summary>
	/// Looks up the stage whose id is held in currentStageId.
	/// </summary>
	public Stage GetCurrentStageData()
	{
		return GetStageData(currentStageId);
	}

	/// <summary>
	/// Creates the queue on first access, so callers never receive null.
	/// </summary>
	public Queue<float> CarryoverStageLimitTime
	{
		get
		{
			if (carryoverStageLimitTime == null)
			{
				carryoverStageLimitTime = new Queue<float>();
			}
			return carryoverStageLimitTime;
		}
	}

	/// <summary>
	/// Records the time both as StageManager's current remaining add time and as a queued carryover
	/// entry.
	/// </summary>
	public void EnqueueCarryoverStageLimitTime(float time)
	{
		StageManager.I.StageRemainingAddTime = time;
		CarryoverStageLimitTime.Enqueue(time);
	}

	/// <summary>
	/// Common base for stage object data; each instance carries a QuestData that holds hp, maxHp
	/// and team.
	/// </summary>
	[System.Serializable]
	public class Data
	{
		public StageObject.QuestData questData = new StageObject.QuestData();
	}

	/// <summary>
	/// 敵オブジェクトのデータ.
	/// </summary>
	[System.Serializable]
	public class Enemy : Data
	{
		public Enemy()
		{
		}
		/// <summary>
		/// Copy constructor; it passes the source's param, data and step to the main constructor,
		/// which rebuilds questData and resets the flags.
		/// </summary>
		public Enemy(Enemy enemy):this(enemy.param, enemy.data, enemy.step)
		{
		}
		public Enemy(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data):this(param, data, null)
		{
		}
		/// <summary>
		/// A null step becomes an empty step, so later step reads need no null check. hp and maxHp
		/// both start from GetParam's hp, and the team is Enemy.
		/// </summary>
		public Enemy(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data, QuestGenerateModel.Stage.EnemyParamStep step)
		{
			this.param = param;
			this.data = data;
			this.step = step ?? new QuestGenerateModel.Stage.EnemyParamStep();

			var ep = this.GetParam();
			questData = new StageObject.QuestData() { hp = ep.hp, maxHp = ep.hp, teamID = (int)TeamType.Enemy };
			// deadTime and startTime both start at -1.0 and spawnPointId comes from the generated
			// data's spawnId.
			deadTime = -1.0f;
			startTime = -1.0f;
			spawnPointId = data.spawnId;
			this.isItemDroped = false;
			this.isOnceDead = false;
			this.isHpRateDamageHit = false;
		}

		public QuestGenerateModel.Stage.EnemyParam param = new QuestGenerateModel.Stage.EnemyParam();
		public QuestGenerateModel.Stage.Enemy data = new QuestGenerateModel.Stage.Enemy();
		public QuestGenerateModel.Stage.EnemyParamStep step = new QuestGenerateModel.Stage.EnemyParamStep();
		/// <summary>
		/// When this is set, IsAlive reads hp from the shared data instead of this enemy's own
		/// questData.
		/// </summary>
		public Data shareData;
		public bool isPopComplete;
		public bool isNeedPop;
		public float deadTime;
		public float startTime;
		public int spawnPointId;
		public bool isItemDroped;
		public bool isOnceDead;
		/// <summary>
		/// 死亡を記録したかどうか.
		/// </summary>
		public bool isDeathRecorded;
		public bool isHpRateDamageHit;
		/// <summary>
		/// ゲームオブジェクトインスタンスID
		/// </summary>
		public int instanceId { get; set; }

		/// <summary>
		/// Alive means hp &gt; 0, read from shareData when present, otherwise from the enemy's own
		/// questData.
		/// </summary>
		public bool IsAlive
		{
			get
			{
				if (shareData != null)
				{
					return (shareData.questData.hp > 0);
				}
				return (questData.hp > 0);
			}
		}
	}

	/// <summary>
	/// 宝箱オブジェクトのデータ.
	/// </summary>
	[System.Serializable]
	public class TreasureBox : Data
	{
		public TreasureBox()
		{
		}
		/// <summary>
		/// A box gets hp and maxHp of 1 and starts unopened and not popped.
		/// </summary>
		public TreasureBox(QuestGenerateModel.Stage.TreasureBox data)
		{
			this.data = data;
			isOpened = false;
			isPopComplete = false;
			questData = new StageObject.QuestData();
			questData.hp = questData.maxHp = 1;
		}

		public QuestGenerateModel.Stage.TreasureBox data = new QuestGenerateModel.Stage.TreasureBox();
		public bool isPopComplete;
		public bool isOpened;
		public bool isAppear;
	}

	/// <summary>
	/// 汎用の配置オブジェクトのデータ.
	/// </summary>
	[System.Serializable]
	public class PlacementObject : Data
	{
		/// <summary>
		/// isMain marks the one map instance that is bound to a generated stage entry. generateData
		/// is null for map objects that have no generated entry.
		/// </summary>
		public PlacementObject(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain)
		{
			this.mapData = map;
			this.generateData = data;
			this.isMain = isMain;
		}
		public global::PlacementObject.SaveData mapData = new global::PlacementObject.SaveData();
		public QuestGenerateModel.Stage.PlacementObject generateData = new QuestGenerateModel.Stage.PlacementObject();
		public bool isMain;
		public bool isPopIgnoreHp;
	}

	/// <summary>
	/// ドアオブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class Door : Data
	{
		/// <summary>
		/// The open state starts from the map's default. generateData can be null, because
		/// List.Find returns null when no generated door matches.
		/// </summary>
		public Door(global::Door.SaveData mapData, QuestGenerateModel.Stage.Door data)
		{
			this.generateData = data;
			this.mapData = mapData;
			this.isOpen = mapData.isDefaultOpen;
		}
		public bool isOpen;
		public int openCount;
		public int closeCount;
		public global::Door.SaveData mapData = new global::Door.SaveData();
		public QuestGenerateModel.Stage.Door generateData = new QuestGenerateModel.Stage.Door();
	}

	/// <summary>
	/// スイッチの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class Switch : PlacementObject
	{
		/// <summary>
		/// limitTime comes from the generated data's atk value; it stays 0 when data is null.
		/// </summary>
		public Switch(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) 
		{
			if (data != null)
			{
				limitTime = data.atk;
			}

		}
		public SwitchBase.ColorType colorType;
		public bool isValid;
		public bool isUnlock;
		public float limitTime;
		/// <summary>
		/// restCount and lastPushingUserId both start at -1.
		/// </summary>
		public int restCount = -1;
		public int state;
		
		/// <summary>
		// 最後にスイッチを起動させたユーザのID
		/// </summary>
		public int lastPushingUserId = -1; 

	}

	/// <summary>
	/// パズルスイッチの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class PuzzleSwitch : PlacementObject
	{
		/// <summary>
		/// Same as Switch: limitTime comes from atk when generated data exists.
		/// </summary>
		public PuzzleSwitch(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) :  base(map, data, isMain) 
		{
			if (data != null)
			{
				limitTime = data.atk;
			}
		}
		public PuzzleSwitchBase.SymbolType symbolType;
		public float limitTime;
	}

	/// <summary>
	/// 花SP回復オブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class FlowerSpRecoveryData : PlacementObject
	{
		public FlowerSpRecoveryData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		public int stateId;
	}
		
	/// <summary>
	/// 監視カメラオブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class MonitoringCameraObjectData : PlacementObject
	{
		public MonitoringCameraObjectData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		public int stateId = 3;
	}

	/// <summary>
	/// 流砂オブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class QuickSandData : PlacementObject
	{
		public QuickSandData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		public int stateId = 3;
	}

	/// <summary>
	/// 移動オブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class MoveObjectData : PlacementObject
	{
		public MoveObjectData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		public bool isMove;
		public Vector3 currentPosition;
	}

	/// <summary>
	/// 回復カプセルオブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class RecoverCapsuleData : PlacementObject
	{
		public RecoverCapsuleData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		public int stateId;
	}

	/// <summary>
	/// 攻撃可能ルーレットオブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class AttackableObjRouletteData : PlacementObject
	{
		public AttackableObjRouletteData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		/// <summary>
		/// credit starts at 6 and itemTypes has six slots.
		/// </summary>
		public int credit = 6;

		public int[] itemTypes = new int[6];
		public bool isFormat;
	}

	/// <summary>
	/// 回転オブジェクトの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class RotatingObjectData : PlacementObject
	{
		public RotatingObjectData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) { }

		public bool isRotate;
		public Vector3 currentRotation = Vector3.zero;
	}

	/// <summary>
	/// ステージの情報を保持するクラス.
	/// </summary>
	[System.Serializable]
	public class Stage
	{
		/// <summary>
		/// Builds the stage state from generated quest data s and map layout map; the typed lists
		/// are filled here.
		/// </summary>
		public Stage(QuestGenerateModel.Stage s, StageData map)
		{
			IsSkipBossAppearCamera = false;

			data = s;

			// ToDictionary throws ArgumentException if two enemy params share an smonId or two
			// steps share a step value.
			var enemyParamDic = data.stageEnemyParams.ToDictionary(ps => (int)(ps.smonId));
			var enemyParamStepDic = data.enemyParamSteps.ToDictionary(step => (int)(step.step));

			this.map = map;
			foreach (var e in data.stageEnemies)
			{
				QuestGenerateModel.Stage.EnemyParam p;
				// Enemies whose smonId has no param are skipped. A missing step leaves step null,
				// and the Enemy constructor replaces it with an empty step.
				enemyParamDic.TryGetValue(e.smonId, out p);
				if (p != null)
				{
					var step = default(QuestGenerateModel.Stage.EnemyParamStep);
					enemyParamStepDic.TryGetValue(e.step, out step);
					this.enemies.Add(new Enemy(p, e, step));
				}
			}
			foreach (var t in data.stageTreasures)
			{
				this.treasureBoxs.Add(new TreasureBox(t));
			}

			// Groups map objects by objectId, since several map objects can share one id, and
			// indexes generated objects by spawnId.
			var mapDataDic = new Dictionary<int, List<global::PlacementObject.SaveData>>();
			var stageDataDic = new Dictionary<int, QuestGenerateModel.Stage.PlacementObject>();
			foreach (var map2 in map.Objects)
			{
				if (!mapDataDic.ContainsKey(map2.objectId)) {
					mapDataDic.Add(map2.objectId, new List<global::PlacementObject.SaveData>());
				}
				mapDataDic[map2.objectId].Add(map2);
			}
			foreach (var stage in data.stageObjects)
			{
				// When two generated objects share a spawnId, only the first is kept.
				if (!stageDataDic.ContainsKey(stage.spawnId))
				{
					stageDataDic.Add(stage.spawnId, stage);
				}
			}
			foreach (var map3 in mapDataDic)
			{
				int id = map3.Key;
				// A map id with no generated entry adds each of its objects with null data and
				// isMain false.
				if (!stageDataDic.ContainsKey(id))
				{
					foreach (var var in map3.Value)
					{
						AddPlacemetObject(var, null, false);
					}
				}
				else
				{
					if (map3.Value.Count == 1)
					{
						AddPlacemetObject(map3.Value[0], stageDataDic[id], true);
					}else if (map3.Value.Count > 1)
					{
						// With several map objects for one id, Random.Range(0, Count) picks one
						// index, excluding Count. That object becomes main and the others get the
						// same generated data with isMain false. Example: Count 3 picks index 0, 1
						// or 2.
						var randMin = UnityEngine.Random.Range(0, map3.Value.Count);
						var cnt = 0;
						foreach (var var in map3.Value)
						{
							if (cnt == randMin)
							{
								AddPlacemetObject(var, stageDataDic[id], true);
							}
							else
							{
								AddPlacemetObject(var, stageDataDic[id], false);
							}
							++cnt;
						}
					}
				}
			}

			foreach (var door in map.Doors)
			{
				// Each map door is paired with the generated door whose spawnId equals its doorId.
				var iniData = data.stageDoors.Find((d) =>
				{
					return (d.spawnId == door.doorId);
				});
				this.doors.Add(new Door(door, iniData));
			}
		}
		public bool IsSkipBossAppearCamera { get; set; }

		/// <summary>
		/// CantSkipBossAppear, HideBossAppear and IsExistStageStartBGM all return false when data
		/// is null.
		/// </summary>
		public bool CantSkipBossAppear
		{
			get { return (data != null && data.notSkipFlag); }
		}

		public bool HideBossAppear
		{
			get { return (data != null && data.notBossAppearFlag); }
		}

		public bool IsExistStageStartBGM
		{
			get { return data != null && !String.IsNullOrEmpty(data.startBgm); }
		}

		/// <summary>
		/// Chooses the data class by substring match on the object type's script name from
		/// GlobalDataManager. Order matters: "PuzzleSwitch" also contains "Switch", so it must be
		/// tested first. Unknown scripts and types with no data become plain PlacementObject
		/// entries.
		/// </summary>
		private void AddPlacemetObject(global::PlacementObject.SaveData place, QuestGenerateModel.Stage.PlacementObject generate, bool isMain)
		{
			GlobalDataManager.PlacementObjectData data = GlobalDataManager.I.GetPlacementObjectData(place.GetTypeId());
			if (data != null && !String.IsNullOrEmpty(data.script))
			{
				if (data.script.Contains("PuzzleSwitch"))
				{
					this.puzzleswitchs.Add(new PuzzleSwitch(place, generate, isMain));
			}
				else if (data.script.Contains("Switch"))
				{
					this.switchs.Add(new Switch(place, generate, isMain));
				}
				else if (data.script.Contains("FlowerSpRecovery"))
				{
					this.flowerSpRecoveries.Add(new FlowerSpRecoveryData(place, generate, isMain));
				}
				else if (data.script.Contains("MonitoringCameraObject") || data.script.Contains("EnemyTube"))
				{
					this.monitoringCameraObjects.Add(new MonitoringCameraObjectData(place, generate, isMain));
				}
				else if (data.script.Contains("QuickSand"))
				{
					this.quickSands.Add(new QuickSandData(place, generate, isMain));
				}
				else if (data.script.Contains("MoveObject"))
				{
					this.moveObjects.Add(new MoveObjectData(place, generate, isMain));
				}
				else if (data.script.Contains("RecoverCapsule"))
				{
					this.recoverCapsules.Add(new RecoverCapsuleData(place, generate, isMain));
				}
				else if (data.script.Contains("AttackableObjRoulette"))
				{
					this.attackableObjRoulettes.Add(new AttackableObjRouletteData(place, generate, isMain));
				}
				else if (data.script.Contains("RotatingObject"))
				{
					this.rotatingObjects.Add(new RotatingObjectData(place, generate, isMain));
				}
				else
				{
					this.placementObjects.Add(new PlacementObject(place, generate, isMain));
				}

			}
			else
			{
				this.placementObjects.Add(new PlacementObject(place, generate, isMain));
			}
		}

		/// <summary>
		/// Returns false on the first countable enemy whose data id is not in destroyedEnemyIds.
		/// Enemies with excludeType 1 and enemies rejected by IsValidAddDestroyedEnemy are ignored,
		/// so a stage with no countable enemies returns true.
		/// </summary>
		public bool IsAllEnemyDestroyed(int[] destroyedEnemyIds)
		{
			for(int i=0 ; i < enemies.Count ; i++)
			{
				// 掃討除外敵
				if( this.enemies[i].data.excludeType == 1 )
				{
					continue;
				}
				else if( InGameUtility.IsValidAddDestroyedEnemy(this.enemies[i].data) )
				{
					if( !destroyedEnemyIds.Contains(this.enemies[i].data.id) )
					{
						return false;
					}
				}
			}
			return true;
		}

		public List<Enemy> enemies = new List<Enemy>();
		public List<TreasureBox> treasureBoxs = new List<TreasureBox>();
		public List<PlacementObject> placementObjects = new List<PlacementObject>();
		public List<Door> doors = new List<Door>();
		public List<Switch> switchs = new List<Switch>();
		public List<PuzzleSwitch> puzzleswitchs = new List<PuzzleSwitch>();
		public List<FlowerSpRecoveryData> flowerSpRecoveries = new List<FlowerSpRecoveryData>();
		public List<MonitoringCameraObjectData> monitoringCameraObjects = new List<MonitoringCameraObjectData>();
		public List<QuickSandData> quickSands = new List<QuickSandData>();
		public List<MoveObjectData> moveObjects = new List<MoveObjectData>();
		public List<RecoverCapsuleData> recoverCapsules = new List<RecoverCapsuleData>();
		public List<AttackableObjRouletteData> attackableObjRoulettes = new List<AttackableObjRouletteData>();
		public List<RotatingObjectData> rotatingObjects = new List<RotatingObjectData>();
		public List<int> appearedWarpIds = new List<int>();
		public QuestGenerateModel.Stage data;
		/// <summary>
		/// Starts true for a stage not yet entered. isStartTalkCalled starts false.
		/// </summary>
		public bool neverEnter = true;
		public bool isStartTalkCalled = false;
		public StageData map;
		public FpsLog fpsLog = new FpsLog();
	}
}
