/*
 * Declares the fields, constants, events and helpers shared across the Monster partial class.
 * Monster ids are decoded by integer division: the size type comes from the digits above ten
 * million, and the model type from the three digits above the last. Awake sets up the state
 * context starting in idle. SetupMonsterSpecialActinSkillIds must run before
 * GetMonsterSpecialActionSkillId can find anything. The movement helpers funnel into MovePos, and
 * three events expose destroy, death and parameter-change notices through backing delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター（各ピースが使うフィールド・プロパティ・イベントの定義）
/// </summary>
public partial class Monster : Character, ICatchable
{
	/// <summary> モデルの分岐タイプ（FIXED はアニメーションしない固定モデル） </summary>
	protected enum BranchType
	{
		NORMAL = 0,
		/// <summary>
		/// The values are 0 and 9, not consecutive, so compare against the named members rather
		/// than assuming a sequence.
		/// </summary>
		FIXED = 9,
	}

	/// <summary>
	/// モーション（モンスター固有のモーション番号を足したもの。Motion.CrossFade などはそのまま使える）
	/// </summary>
	public class Motion : global::Motion
	{
		public const int ANGRY_RUN = (int)DefaultMotionId.Standing + 1;	// 怒り時の走り // 値は src/ から不明
		public const int PEDIGREE_4 = ANGRY_RUN + 1;						// 値は src/ から不明
	}

	public const string ParameterKey_RandomSeed = "ParameterKey_RandomSeed";
	public const string ParameterKey_ChoiceTarget = "ParameterKey_ChoiceTarget";
	private const string POP_ENEMY_HP_RATE_PARAM_KEY = "PopEnemyHpRate";
	private const string POP_ENEMY_HP_CHECK_PARAM_KEY = "PopEnemyHpCheck";
	public const string DamageDataParamMessage_InValidSkillDamage = "InvalidSkillDamage";

	protected const float DEFAULT_WARP_MOVE_RATE = 1.0f;
	protected const string DEFAULT_APPEAR_CAMERA_SMALL = "CameraAnime/mns_small_appear_cam";
	protected const string DEFAULT_APPEAR_CAMERA_MIDDLE = "CameraAnime/mns_middle_appear_cam";
	protected const string DEFAULT_APPEAR_CAMERA_LARGE = "CameraAnime/mns_large_appear_cam";

	/// <summary> スロー演出カメラの距離 </summary>
	protected float CameraSlowMotonPolarD = 10.0f;

	// モンスターID・モデル情報
	public SizeType sizeType;
	/// <summary>
	/// Set from outside; MonsterDiff returns ModelSubType directly.
	/// </summary>
	public int MonsterId { get; set; }
	public int MonsterType { get; set; }
	public int MonsterAi { get; set; }
	public int ModelId { get; set; }
	public int ModelType { get; set; }
	public int ModelSubType { get; set; }

	/// <summary> この場にいるか（表示中か） </summary>
	public bool IsVisible { get; protected set; } = true;

	/// <summary> 弱体効果を受けるか </summary>
	public virtual bool IsDebuffEnabled { get { return true; } }

	/// <summary>
	/// The public auto-property and the protected isForceAttackMode field below are separate
	/// storage, so setting one does not change the other.
	/// </summary>
	public bool IsForceAttackMode { get; set; }
	protected bool isForceAttackMode;
	protected bool isDiffuseHate;

	// スクリプト番号ごとのエフェクトID・アクション名
	protected static Dictionary<int, int[]> monsterEffects = new Dictionary<int, int[]>();
	/// <summary>
	/// Static, so both tables are shared by every Monster instance.
	/// </summary>
	protected static Dictionary<int, string[]> monsterActions = new Dictionary<int, string[]>();

	// モーション名・アクション名のキャッシュ
	protected Dictionary<int, string> motionNameDictionary = new Dictionary<int, string>();
	protected Dictionary<int, string> actionNameDictionary = new Dictionary<int, string>();
	protected Dictionary<int, string> motionNameWithMotionListDictionary = new Dictionary<int, string>();

	// ビヘイビア
	protected List<MonsterBehaviour> behaviours = new List<MonsterBehaviour>();
	protected int behaviourFlags;
	protected MonsterBehaviourQTE behaviourQTE;
	protected MonsterBehaviourAngry behaviourAngry;
	protected MonsterBehaviourAtkSpeed behaviourAtkSpeed;
	protected MonsterBehaviourPairMonster behaviourPairMonster;
	protected MonsterBehaviourMoveSpeed behaviourMoveSpeed;
	protected MonsterBehaviourAvoidInstantDeath behaviourAvoidInstantDeath;
	protected MonsterBehaviourStageChange behaviourStageChange;
	protected MonsterBehaviourChangeMode behaviourChangeMode;
	protected MonsterBehaviourAbsorbBuff behaviourAbsorbBuff;

	// パラメータ
	private Dictionary<string, object> _parameters = new Dictionary<string, object>();
	protected List<DamageDataParam> damageDataParams = new List<DamageDataParam>();
	protected List<DefenceDataParam> defenceDataParams = new List<DefenceDataParam>();
	protected int defenceDataParamCurrentKey;
	protected List<PopEnemyParam> popEnemyParams = new List<PopEnemyParam>();
	protected List<ForceMovePlayerParam> forceMovePlayerParams = new List<ForceMovePlayerParam>();
	protected List<CatchParam> catchParams = new List<CatchParam>();
	protected Defence recentDefence;

	// 強制移動
	protected bool isForceMovePlayer;
	protected Transform forceMoveTransform;
	protected float forceMoveSpeed;
	protected float forceMoveAreaRadius;
	protected Vector3 savedPosition;

	// 捕獲
	protected Transform catcherTransform;
	protected int m_catchSkillId = -1;
	protected int m_catchSuccessSkillId = -1;

	// 演出・エフェクト
	protected Transform angryEffectParent;
	protected int angryEffectId;
	protected List<EffectController> blockTypeEffectList = new List<EffectController>();
	protected List<EffectController> rouletteEffectList = new List<EffectController>();
	protected CameraAnimePlayer m_selfCamera;
	protected StageManager.BgmObject m_playingBGM;
	protected UI_InGameHpGauge m_hpGaugeUI;

	// 行動
	protected WarpAction m_WarpAction;
	protected AngleArea poisonArea;
	protected HoldArea m_holdArea;
	protected int restHoldEnemyNum;
	protected int stageChangeNextStageId = -1;
	protected List<Character> ruleApplyCharas;
	protected InGameManager.Enemy m_PairMonsterData;
	protected ControllerBase.TargetMode originalTargetMode;
	/// <summary>
	/// Starts true, so exec actions are allowed until something clears this flag.
	/// </summary>
	protected bool m_isEnableExecAction = true;
	protected string[] execActionObjectName;
	protected Dictionary<int, float> m_skillEndTimes = new Dictionary<int, float>();
	protected Vector3 m_DefaultControllerCenterPos;
	protected float m_DefaultControllerRadius;

	// 特殊アクション種別ごとのスキル
	private Dictionary<Refer.MonsterSpecialActionType, ActionSkillTable.Data> m_specialActionSkills = new Dictionary<Refer.MonsterSpecialActionType, ActionSkillTable.Data>();

	// 破棄時・死亡時・パラメータ変更時の通知
	public event Action eeh = delegate { };
	/// <summary>
	/// Unlike eeh and eej, eei starts with no empty handler, so it stays null until OnDead gets a
	/// subscriber.
	/// </summary>
	protected Action eei;
	protected ParameterChangedEvent<object> eej = delegate { };

	/// <summary>
	/// These events only forward add and remove to their backing delegates. eeh is itself a public
	/// event, so handlers can also be added to it directly.
	/// </summary>
	public event Action OnDestroyed { add { eeh += value; } remove { eeh -= value; } }
	public event Action OnDead { add { eei += value; } remove { eei -= value; } }
	public event ParameterChangedEvent<object> OnParameterChanged { add { eej += value; } remove { eej -= value; } }

	/// <summary> トリガー型ボスのモーションリスト番号 </summary>
	protected enum eMotionListName
	{
		TriggerAIIdle = 0,
		TriggerAIIdleStun,
		TriggerAIWalk,
		TriggerAIWalkStun,
		TriggerTargetLost,
		TriggerTargetFound,
		TriggerCombat,
		TriggerAbilityUp,
		TriggerHit,
		TriggerHit2,
		TriggerAIIdle2,
		TriggerAIIdleStun2,
		TriggerAIWalk2,
		TriggerAIWalkStun2,
	}

	/// <summary> モンスターの差分番号（モデルIDの一の位） </summary>
	public int MonsterDiff { get { return ModelSubType; } }

	/// <summary> 敵AIコントローラーが持つAI実行コントローラー </summary>
	protected AIRuntimeController MyEnemyAIRuntimeController
	{
		get
		{
			EnemyAIController ai = controller as EnemyAIController;
			// Returns null when controller is null or is not an EnemyAIController.
			return ai != null ? ai.aiRuntimeController : null;
		}
	}

	/// <summary> モンスターIDからサイズタイプを取り出す </summary>
	public static SizeType MonsterIdToSizeType(int monsterId)
	{
		// Example: 21234567 / 10000000 = 2, so the size type is value 2; integer division drops
		// the lower digits.
		return (SizeType)(monsterId / 10000000);
	}

	/// <summary> モンスターIDからモデルタイプを取り出す </summary>
	public static int MonsterIdToModelType(int monsterId)
	{
		// Example: 21234567 / 10 = 2123456, and 2123456 % 1000 = 456.
		return (monsterId / 10) % 1000;
	}

	/// <summary> AIを持つか </summary>
	public virtual bool HasAI()
	{
		return true;
	}

	/// <summary> 登場演出開始 </summary>
	public virtual void StartAppeal()
	{
		int appear = GetEnemySkillId_Appear();
		// Only a positive id triggers the skill. A 0, which is returned when monsterData is null,
		// skips the appeal.
		if (appear > 0)
		{
			Skill(appear);
		}
	}

	/// <summary> 登場演出終了 </summary>
	public virtual void StopAppeal()
	{
	}

	/// <summary> 登場時スキルID </summary>
	public virtual int GetEnemySkillId_Appear()
	{
		return monsterData != null ? monsterData.appearSkillId : 0;
	}

	/// <summary> ボスカメラ演出スキルID </summary>
	public virtual int GetEnemySkillId_BossCamera()
	{
		return monsterData != null ? monsterData.bossCameraSkillId : 0;
	}

	/// <summary> 大きさを設定 </summary>
	public virtual void SetupScale(float scale)
	{
		// A scale of zero or less leaves localScale unchanged. A positive value is applied on all
		// axes, e.g. 1.5 gives (1.5, 1.5, 1.5).
		if (scale > 0f)
		{
			myTransform.localScale = Vector3.one * scale;
		}
	}

	/// <summary> 補助当たり判定（球）を追加 </summary>
	public virtual void AddDamageSphere(Transform damageTransform, float radius, Vector3 center)
	{
		// A null transform adds nothing. Otherwise each call adds another collider, so repeated
		// calls stack colliders on the same object.
		if (damageTransform == null)
		{
			return;
		}
		SphereCollider sphere = damageTransform.gameObject.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.center = center;
	}

	/// <summary> 補助当たり判定（カプセル）を追加 </summary>
	public virtual void AddDamageCapsule(Transform damageTransform, float radius, Vector3 center, float height)
	{
		if (damageTransform == null)
		{
			return;
		}
		CapsuleCollider capsule = damageTransform.gameObject.AddComponent<CapsuleCollider>();
		capsule.radius = radius;
		capsule.center = center;
		capsule.height = height;
	}

	/// <summary> 指定位置まで強制的に走って移動する </summary>
	public void ForceMoveRun(Vector3 pos)
	{
		// Same call that EscapeFromCertainPos makes, but with the run flag fixed to true.
		MovePos(pos, true, true);
	}

	/// <summary> 敵スキル1～12のうち、特殊アクション（サブタイプ）を持つものを登録 </summary>
	public void SetupMonsterSpecialActinSkillIds()
	{
		// Cleared first, so a second call rebuilds from the current skill data instead of keeping
		// old entries.
		m_specialActionSkills.Clear();
		for (int no = (int)Refer.EnemySkillNo.SKILL1; no <= (int)Refer.EnemySkillNo.SKILL12; ++no)
		{
			ActionSkillTable.Data data = GetEnemyActionSkillDataWithEnemySkillNo(no);
			// Skips slots that have no skill data or whose sub type is None.
			if (data == null || data.subType == (int)Refer.MonsterSpecialActionType.None)
			{
				continue;
			}
			Refer.MonsterSpecialActionType type = (Refer.MonsterSpecialActionType)data.subType;
			// When two skills share a sub type, the lowest-numbered slot is kept and later ones
			// are ignored.
			if (!m_specialActionSkills.ContainsKey(type))
			{
				m_specialActionSkills.Add(type, data);
			}
		}
	}

	public ActionSkillTable.Data GetMonsterSpecialActionSkillId(Refer.MonsterSpecialActionType type)
	{
		ActionSkillTable.Data data;
		// Returns null for any type not registered, including before setup has run.
		return m_specialActionSkills.TryGetValue(type, out data) ? data : null;
	}

	/// <summary> 指定位置から距離を取るように移動する </summary>
	public void EscapeFromCertainPos(Vector3 pos, float distance, bool isRun)
	{
		Vector3 dir = myTransform.position - pos;
		dir.y = 0f;
		// If the monster stands almost on pos (squared distance under 0.0001, i.e. closer than
		// 0.01), it backs away opposite its facing instead of normalizing a near-zero vector.
		if (dir.sqrMagnitude < 0.0001f)
		{
			dir = -myTransform.forward;
		}
		// Example: monster at (3,0,4), pos at the origin and distance 10 give direction
		// (0.6,0,0.8) and target (6,0,8); y is then reset to the monster's own height.
		Vector3 target = pos + dir.normalized * distance;
		target.y = myTransform.position.y;
		MovePos(target, true, isRun);
	}

	/// <summary> 指定秒数のダウン（起き上がるまで動かない） </summary>
	public void Down(float time)
	{
		StateContext.SetState(new MonsterStateDown(this, time));
	}

	protected override void Awake()
	{
		base.Awake();
		// The base Awake runs first, then the initial state is set.
		SetInitialState();
	}

	/// <summary> 初期ステートの設定（ステート同期の仕方を変える時は派生側で差し替える） </summary>
	protected virtual void SetInitialState()
	{
		// Only in play mode; outside play no state context is created.
		if (Application.isPlaying)
		{
			this.StateContext = new MonsterStateContext();
			this.StateContext.SetState(new CharacterStateIdle(this));
		}
	}

	/// <summary>
	/// 狙う相手を見つけるセンサーの範囲（Player.SetupSensorArea と同じく GetSensorRadius の円）。EnemySpawnPoint・LowMonster.Start が呼ぶ
	/// </summary>
	public override void SetupSensorArea()
	{
		float sensorRadius = GetSensorRadius();
		// A radius of zero or less sets up no sensor area at all.
		if (sensorRadius <= 0f)
		{
			return;
		}
		SetupSensorArea(Relationship.Infos[1].color, 360f, sensorRadius);
	}
}
