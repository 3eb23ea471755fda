using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
	// 統一
	private const float DefaultWalkSpeed = 2.5f;    //仮：歩行速度
	/// <summary>
	/// This is a public const, so the compiler copies its value into every assembly that reads it,
	/// and changing it requires rebuilding those callers. At 3.5 against DefaultWalkSpeed's 2.5,
	/// running is 1.4 times walking speed.
	/// </summary>
	public const float DefaultRunSpeed = 3.5f;      //走行速度

	public const float DeadChangeNoDamageTime = 2.0f;

	/// <summary>
	/// This is also a public const and is copied into callers the same way.
	/// </summary>
	public const float SHIELD_VITAL_RATE = 4.5f;

	/// <summary>
	/// 待機状態
	/// </summary>
	public static readonly Refer.Status[] STAND_STATUS =
	{
		Refer.Status.ShadowCloneStand,
		Refer.Status.ShadowCloneOrbStand,
		Refer.Status.ShadowCloneAutoStand,
		Refer.Status.ShadowCloneLongAtkStand,
		Refer.Status.AttackInChargeStand,
		Refer.Status.ShootInChargeStand,
		Refer.Status.AttackInAtkChargeStand,
		Refer.Status.ShootInAtkChargeStand,
		Refer.Status.ChargeAndAutoShootStand,
		Refer.Status.ChargeAndGuardStand,
		Refer.Status.ChainChaseStand,
		Refer.Status.ShadowCloneChargeChainChase,
		Refer.Status.ChargeAndAutoAttackAlma,
	};

	/// <summary>
	/// Unlike the static STAND_STATUS, this array belongs to each instance, so every Player
	/// allocates its own three-entry copy. readonly fixes only the reference, and its elements can
	/// still be overwritten. The same holds for the public STAND_STATUS, where any caller can
	/// change the entries for every Player.
	/// </summary>
	private readonly Refer.Status[] AttackInChargeStatus =
	{
		Refer.Status.AttackInsideRectField,
		Refer.Status.ShootBulletField,
		Refer.Status.AttackRect,
	};

	public int motionType;

	public CardModel.Param.JobStyleScene jobStyleScene;

	public int CurrentVoiceType;

	/// <summary>
	/// 手（R）
	/// </summary>
	private Transform attachHandR;

	/// <summary>
	/// 手（L）
	/// </summary>
	private Transform attachHandL;

	/// <summary>
	/// 足（\R）
	/// </summary>
	private Transform footR;

	/// <summary>
	/// 足（\L）
	/// </summary>
	private Transform footL;

	/// <summary>
	/// 手メタモルフォーゼ（R）
	/// </summary>
	private Transform attachHandR_m;

	/// <summary>
	/// 手メタモルフォーゼ（L）
	/// </summary>
	private Transform attachHandL_m;

	/// <summary>
	/// 手（F）
	/// </summary>
	private Transform attachHandF;

	/// <summary>
	/// オプションノード.
	/// SpActionCharactorOptionManager#calculationSpActionOption によって配置位置が決まる。
	/// </summary>
	private Transform optionNode;

	/// <summary>
	/// メタモルフォーゼ
	/// </summary>
	private Transform metamorphoseTransform;

	/// <summary>
	/// メタモルフォーゼ中のレベル毎のトランスフォーム
	/// </summary>
	private List<Transform> metamorphoseTransformLevel = new List<Transform>();

	/// <summary>
	/// メタモルフォーゼ中のレベル毎のトランスフォームの寿命
	/// </summary>
	private float metamorphoseTransformTimer;

	/// <summary>
	/// 人間のトランスフォーム
	/// </summary>
	private Transform humanTransform;

	/// <summary>
	/// ローグスティンガー用の弾コントローラ
	/// </summary>
	private BulletController chargeWeaponBulletController;
	private bool isSkillUsable = false;

	/// <summary>
	/// プレイヤー側で飛行状態を管理するフラグ
	/// </summary>
	private bool isOverrideFlying = false;

	// AnimatorClipRender用
	public bool IsRotateEnable = true;
	private float flyingTime;
	private bool IsVisibleOAT = false;

	private int m_CashLayer;
	// スキル攻撃ゲージ
	private GaugeLoopFinish gaugeAttackAction;

	// バーストゲージ
	public BurstSkillGaugeController burstSkillGaugeController;

	// ルーン駆動ゲージのコントローラ
	private RuneDriveController runeDriveController;

	/// <summary>
	/// These are read-only views of private fields, so nothing outside Player can assign them. Each
	/// one reads null until Player sets its field.
	/// </summary>
	public Transform AttachHandR
	{
		get
		{
			return attachHandR;
		}
	}

	public Transform AttachHandL
	{
		get
		{
			return attachHandL;
		}
	}

	public Transform AttachHandF
	{
		get
		{
			return attachHandF;
		}
	}

	public Transform AttachHandR_m
	{
		get
		{
			return attachHandR_m;
		}
	}

	public Transform AttachHandL_m
	{
		get
		{
			return attachHandL_m;
		}
	}

	public Transform OptionNode
	{
		get
		{
			return optionNode;
		}
	}

	public Transform HumanTransform
	{
		get
		{
			return humanTransform;
		}
	}

	/// <summary>
	/// This is true exactly while chargeWeaponBulletController is non-null. Clearing that field is
	/// the only thing that makes it false.
	/// </summary>
	public bool IsChargeBulletAttack
	{
		get
		{
			return chargeWeaponBulletController != null;
		}
	}

	/// <summary>
	/// This auto-property has no initializer, so it reads 0 until assigned; an unassigned player
	/// looks the same as slot 0.
	/// </summary>
	public int PlayerSlotNo
	{
		get;
		set;
	}

	/// <summary>
	/// This reads false until something sets it.
	/// </summary>
	public bool IsFirstAttack
	{
		get;
		set;
	}

	/// <summary>
	///  AiStageControllerからAIを追加させた時にオーバーライドされるAIタイプ
	/// </summary>
	public int DirectiveAIType
	{
		get;
		set;
	}

	/// <summary>
	/// Unlike the other accessors, this one has a setter with no checks, so outside code can swap
	/// or null the gauge directly.
	/// </summary>
	public GaugeLoopFinish GaugeAttackAction
	{
		get
		{
			return gaugeAttackAction;
		}
		set
		{
			gaugeAttackAction = value;
		}
	}

	public RuneDriveController RuneDriveController
	{
		get
		{
			return runeDriveController;
		}
	}

	//リーダーチェンジ時一緒にチェンジしたプレイヤの経験値を加算
	public bool IsActionSkillGainCountUp
	{
		get
		{
			return isActionSkillGainCountUp;
		}
		set
		{
			isActionSkillGainCountUp = value;
		}
	}

	/// <summary>
	/// This defaults to true, so the count-up applies unless something switches it off through
	/// IsActionSkillGainCountUp.
	/// </summary>
	private bool isActionSkillGainCountUp = true;

	public UnitModel.Param unit;

	// チェンジスキル使用後の使用不可時間
	private float[] changeUnableTime = new float[4];
	// アクションスキル箇所情報
	private Player.ActionSkillStatus[] actionSkillStatusSlot  = new Player.ActionSkillStatus[4];

	// アクションスキルデータ
	private ActionSkillTable.Data[,] actionSkillDatas = new ActionSkillTable.Data[4, 2];
	// チェンジスキル準備中にチェンジが入った時のエフェクト
	private EffectController m_ChangeSkillEffect;
	// アクションスキルが使用可能かどうか
	private bool[] bEnableChangeSkillRamainTime = new bool[] { true, true, true, true };
	// アクションスキルのリキャストタイマー
	public float[] skillRecastTimer = new float[4];

	// アクションスキルの冷却時間リセットができるかどうか(冷却時間適用含)
	private bool[] enableSkillCoolTime = new bool[4];

	// スキルリキャストタイム変化率
	private float SkillCoolTimeRate;

	// スキルリキャストタイム変化値
	private float SkillCoolTimeValue;

	// バトンタッチの使用不可時間(交代可能まで)
	private float batonTouchRecastTimer = -1f;// 理想の数値が出ないため初期値は変に設定。データベース値でもこの値に上書きさせて理想の値にできるように。
	private float batonTouchEnableWaitTime = -1f;// 理想の数値が出ないため初期値は変に設定。データベース値でもこの値に上書きさせて理想の値にできるように。
	/// <summary>
	/// This field is static and not readonly, so one value is shared by every Player. Writing it
	/// changes the default for all instances at once, including ones that already exist.
	/// </summary>
	private static float defaultBatonTouchEnableWaitTime = 3f;//↑を上書きさせるデフォルト値

	// バトンタッチスキル
	private ActionSkillTable.Data batonTouchSkill;

	/// <summary>
	/// バトンタッチでメインプレイヤを交代した時に、交代する前に操作していたプレイヤのコントローラにオートAIを設定する.
	/// </summary>
	public ControllerBase prevPlayerController;

	// 起動スキル
	private ActionSkillTable.Data startUpSkill;

	//パッシブスキルリスト
	public System.Collections.Generic.List<PassiveSkill> PassiveSkills
	{
		// Only Player can replace this list, but it has no initializer. It stays null until Player
		// assigns it, so reading it earlier needs a null check.
		get;
		private set;
	}

	public bool HaveBatonTouchSkill
	{
		get
		{
			return batonTouchSkill != null;
		}
	}

	/// <summary>
	/// These ids are static readonly rather than const, so they are read at run time and cannot be
	/// used as case labels or attribute arguments.
	/// </summary>
	public static readonly int SwordGuardDisableEffectId = 14321;
	public static readonly int SwordGuardDisableEndEffectId = 14322;

	/// <summary>
	/// The lancer ids do not rise with level: Lv1 is 14760 and Lv2 is 14457. An id for one level
	/// cannot be derived from the other by adding an offset.
	/// </summary>
	public static readonly int AdvLancerGuardLv1ShieldLevelBufEffectId = 14760;
	public static readonly int AdvLancerGuardLv2ShieldLevelBufEffectId = 14457;
	public static readonly int AdvLancerGuardShieldLv1EffectId = 14777;
	public static readonly int AdvLancerGuardShieldLv2EffectId = 14459;
	public static readonly int AdvLancerGuardShieldFieldEffectId = 14458;
		
	/// <summary>
	/// シールドタイプ
	/// </summary>
	private Player.ShieldType m_shieldType;
	/// <summary>
	/// シールドレベル 現在
	/// </summary>
	private int m_shieldLevel;
	/// <summary>
	/// シールドレベル 最大
	/// </summary>
	private int m_shieldLevelMax;
	/// <summary>
	/// シールドレベル 各レベル 最大値
	/// </summary>
	private XorInt[] m_shieldValMax = new XorInt[] { (XorInt)0, (XorInt)0 };
	/// <summary>
	/// シールドカット率 通常
	/// </summary>
	private float m_shieldDamageCutRate;
	/// <summary>
	/// バースト系シールドカット率 通常
	/// </summary>
	private float m_otherShieldDamageCutRate;
	/// <summary>
	/// シールドカット率 属性
	/// </summary>
	private float m_shieldElementDamageCutRate;
	/// <summary>
	/// バースト系シールドカット率 属性
	/// </summary>
	private float m_otherShieldElementDamageCutRate;
	/// <summary>
	/// シールド回復量
	/// </summary>
	public  XorFloat ShieldRecoverRate;
	/// <summary>
	/// シールド再生までの時間.
	/// </summary>
	public  XorFloat ShieldBreakTimeMax = (XorFloat)0f;
	/// <summary>
	/// シールド破壊した時の処理.
	/// </summary>
	public System.Action onRecoveryShieldBreak = null;
	/// <summary>
	/// シールドエフェクト
	/// </summary>
	private EffectController m_ShieldEffect;
	/// <summary>
	/// 受け流し発動エフェクト
	/// </summary>
	private EffectController m_JustGurdEffect;
	/// <summary>
	/// 受け流し範囲エフェクト(本体側)
	/// </summary>
	private EffectController m_JustGuardAreaEffect;
	/// <summary>
	/// 受け止め状態用エフェクト 
	/// </summary>
	private EffectController m_ChatchGurdEffect;
	/// <summary>
	/// シールド展開不可発動エフェクト 
	/// </summary>
	private EffectController m_DisableGurdEffect;
	/// <summary>
	/// もとのエフェクトの色
	/// </summary>
	private UnityEngine.Color m_ShieldEffectDefaultColor = UnityEngine.Color.white;
	/// <summary>
	/// もとのエフェクトのカラー
	/// </summary>
	private UnityEngine.Color m_RejectBurstEffectDefaultColor = UnityEngine.Color.white;
	/// <summary>
	/// シールドエフェクトのもとのアルファ乗数
	/// </summary>
	private float m_ShieldEffectDefaultAlphaPower = 1.571429f;
	/// <summary>
	/// 防具人形とかSPアクションの展開効果区分で更新
	/// </summary>
	private float shieldGenerateEffectTimer;

	/// <summary>
    /// エフェクト点灯タイマー
	/// </summary>
	private float shieldHitEffectTimer;
	private float shieldHitEffectTimerMax = 0.33f;
	/// <summary>
	/// 受け流しの判定中
	/// </summary>
	public bool isJustGurdJudging;
	private float justGurdTimer;
	/// <summary>
	/// 受け止めていた攻撃回数カウント
	/// </summary>
	private int m_justGurdCout;
	private int m_needJustGurdCountForLvUp;

	public int rollingActionId = -1;

	/// <summary>
	/// チャージ攻撃の対象範囲を指定する情報
	/// </summary>
	private int chargeMode = -1;
	/// <summary>
	/// This starts at -1, like chargeMode, rather than 0, so an unset value stays distinct from a
	/// count of zero.
	/// </summary>
	private int chargeMaxCount = -1;

	/// <summary>
	/// チャージ攻撃中のエフェクト
	/// </summary>
	private EffectController m_ChargeEffect;

	/// <summary>
	/// 特殊エフェクト切り替え用モード（前フレームの切り替え値を保持する）
	/// </summary>
	private int m_prevChargeMode = -1;

	/// <summary>
	/// This is a lookup by position. It has twelve slots, with non-zero ids only at index 1 and
	/// index 7; every other slot holds 0. An index of 12 or more throws IndexOutOfRangeException.
	/// Inserting an entry instead of editing a slot in place shifts every later index.
	/// </summary>
	private static readonly int[] justDodgeSkillIds = new int[]
	{
		0,
		10191, //剣
		0,
		0,
		0,
		0,
		0,
		70190, //槍
		0,
		0,
		0,
		0,
	};

	/// <summary>
	/// スペシャルアクションのデータ
	/// </summary>
	public List<SpecialAction> specialActions = new List<SpecialAction>();

	/// <summary>
	/// スペシャルアクション発動条件の発動判定に使用する割合(MAX100～MIN0)
	/// </summary>
	private float spConditionRate = 100.0f;

	/// <summary>
	/// 変更コスト軽減率(バフや装備効果)
	/// </summary>
	private float changeCostReductionRate = 100.0f;

	/// <summary>
	/// ステータス変化で変更スペシャルアクションコストへ加算する軽減値(装備効果等)
	/// </summary>
	private float changeSpCostReductionRateforStatus = 0;

	/// <summary>
	/// いのり
	/// </summary>
	private float hpUpRate;
	/// <summary>
	/// こころ
	/// </summary>
	private float spUpRate;
	/// <summary>
	/// つよさ
	/// </summary>
	private float atkUpRate;
	/// <summary>
	/// かたさ
	/// </summary>
	private float defUpRate;
	/// <summary>
	/// かしこさ
	/// </summary>
	private float hitUpRate;
	
	/// <summary>
	/// バースト解放までの色々なパッシブスキル
	/// </summary>
	private float hpUpValue;
	private float spUpValue;
	private float atkUpValue;
	private float defUpValue;
	private float hitUpValue;

	/// <summary>
	/// ダメージ軽減%
	/// </summary>
	private float damageTakenOffRate;
	/// <summary>
	/// 空中のダメージ軽減%
	/// </summary>
	private float damageTakenOffFlyingRate;
	/// <summary>
	/// 敵に攻撃を与えたときに、与ダメージの吸収率
	/// </summary>
	private float damageHpAbsorptionRate;
	/// <summary>
	/// 切り替え終了するときに連動して強制終了する条件時のダメージ吸収率
	/// </summary>
	private float damageHpAbsorptionRateWithChange;
	/// <summary>
	/// 敵に攻撃を与えたときに、与ダメージの吸収率に依存してinvokeで回復する回数
	/// </summary>
	private float damageHpDinamicallyAbsorptionRate;
	/// <summary>
	/// SPアクションに依存してinvokeで回復する回数
	/// </summary>
	private float damageHpDinamicallyAbsorptionRateAS;
	/// <summary>
	/// 通常攻撃に依存してinvokeで回復する回数
	/// </summary>
	private float damageHpDinamicallyAbsorptionRateNormal;

	/// <summary>
	/// 探知距離
	/// </summary>
	private float sensorUpRate;
	private float sensorUpValue;

	/// <summary>
	/// シールドレベル上昇効果(数値UP)
	/// </summary>
	private float shieldUpValue;
	/// <summary>
	/// シールドレベル上昇効果(割合UP)
	/// </summary>
	private float shieldUpRate;

	/// <summary>
	/// シールドレベルMAXになった時のBURST(SP)上昇効果
	/// </summary>
	private float m_shieldBurstUpValue;

	/// <summary>
	/// ジャストガード成功時のBURST(SP)上昇効果
	/// </summary>
	private float m_justGuardBurstUpValue;

	/// <summary>
	/// リジェクトバースト消費SP上昇効果
	/// </summary>
	private RejectBurstParam m_rejectBurstParam;

	/// <summary>
	/// シールドレベルに応じたSPグレードアップ効果
	/// </summary>
	private float shieldSPRUpValue;
	/// <summary>
	/// シールドレベルに応じたSPグレードアップ効果(超越された判定)
	/// </summary>
	private float m_addShieldSPRUpValue;
	/// <summary>
	/// ジャストガードしたSPグレードアップ効果(超越された判定)
	/// </summary>
	private float m_addJustGuardSPRUpValue;

	private int sprUpValue;      //ステータス画面数値（上昇値）
	private int sprMaxUpValue;   // MAX超越値
	/// <summary>
	/// SPランクアップ率(変更による効果)
	/// </summary>
	private int changeSprUpValue;
	
// プレイヤーのStatusUpdateFrameのみで使用される値 ////////////////////////////////
	/// <summary>
	/// 属性値別バフ率（アクションスキル）
	/// </summary>
	public float[] UpdateParamSpecialElementalUpRate = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	
	/// <summary>
	/// 属性値別バフ率（通常攻撃）
	/// </summary>
	public float[] UpdateParamNormalElementalUpRate = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	/// <summary>
	/// 属性値別 被ダメージ軽減
	/// </summary>
	public float[] UpdateParamElementalDamageDownRate = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	/// <summary>
	/// 状態異常時、クリティカルダメージ増加
	/// </summary>
	protected float criticalDamageUpRateForStatusAilmentCondition = 0;

	/// <summary>
	/// アクションスキル・バーストの与ダメージUP
	/// </summary>
	protected float criticalActionDamageUpRate = 0;

	/// <summary>
	/// 通常攻撃の与ダメージUP
	/// </summary>
	protected float criticalNormalDamageUpRate = 0;

	/// <summary>
	/// スペシャルアクション毎のSPランクアップ効果値
	/// </summary>
	private Dictionary<int, float> SpecialActionSPRUpValue = new Dictionary<int, float>();
	/// <summary>
	/// スペシャルアクション毎のダメージアップ効果値
	/// </summary>
	private Dictionary<int, float> SpecialActionDamageUpRate = new Dictionary<int, float>();
	/// <summary>
	/// スペシャルアクション毎の属性ダメージアップ効果値
	/// </summary>
	private Dictionary<int, float> SpecialActionElementDamageUpRate = new Dictionary<int, float>();
	
	/// <summary>
	/// スペシャルアクション毎のSPランクアップ効果値（一定以上SPで効果）
	/// </summary>
	private Dictionary<int, int> ConditionSpecialActionSPRUpValue = new Dictionary<int, int>();
	/// <summary>
	/// スペシャルアクション毎のダメージアップ効果値（一定以上SPで効果）
	/// </summary>
	private Dictionary<int, float> ConditionSpecialActionDamageUpRate = new Dictionary<int, float>();
	/// <summary>
	/// スペシャルアクション毎の属性ダメージアップ効果値（一定以上SPで効果）
	/// </summary>
	private Dictionary<int, float> ConditionSpecialActionElementDamageUpRate = new Dictionary<int, float>();

	/// <summary>
	/// スペシャルアクション時、SP減少効果
	/// </summary>
	private float spDistributeRate;

	/// <summary>
	/// 防御貫通系パッシブのタイプ
	/// </summary>
	private PassiveSkill.PenetrateType m_penetrateType = PassiveSkill.PenetrateType.NONE;

	/// <summary>
	/// 属性パッシブ発動時
	/// </summary>
	public float[] passiveElementUpRate = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	/// <summary>
	/// 種族毎の属性攻撃時追加ダメージのパッシブ値格納用配列（※属性攻撃がヒットした時の一番最初に使われて、その後使用不可になる）
	/// </summary>
	private ElementCriticalData[] elementCriticalBaseDamageUp;

	/// <summary>
	/// いのちのふるべ
	/// 状態異常最大継続時間UP率
	/// </summary>
	private float badStatusTimeUpRate;

	private float chargeDamageUpRate;

	/// <summary>
	/// チェーンキラー
	/// </summary>
	public int ChainCount;
	private bool isChainCount = false;
	private EffectController chainCountEffect;
	/// <summary>
	/// 表示する最大のチェーン値
	/// </summary>
	private int maxChainCount = 0;

	/// <summary>
	/// チェインカウントのエフェクトID
	/// </summary>
	private int chainEffectId = -1;

	/// <summary>
	/// エフェクトの拡大率
	/// </summary>
	private float effectExpandRate = 0;

	private bool isReduce;
	private Vector3 reduceScale;
	private float reduceTime;

	private bool isAttracted = false;
	private float attractRadius;
	private float attractSpeed;
	private Vector3 attractOffset;
	private string attractCenterTransName;

	/// <summary>
	/// 協力連撃のエフェクト
	/// </summary>
	private EffectController collisionCountEffect;

	/// <summary>
	/// 協力連撃時に表示する子エフェクト
	/// </summary>
	private GameObject[] collisionCountEffectChildren;

	/// <summary>
	/// 協力連撃発動中に使うSPバーストID
	/// </summary>
	private int collisionCountBurstId = 0;

	/// <summary>
	/// 協力連撃発動中に使うSPバーストのSE
	/// </summary>
	private string collisionCountBurstSe;

	/// <summary>
	/// 協力連撃開始済み
	/// </summary>
	private bool collisionCountStart = false;

	/// <summary>
	/// チャージ攻撃中に使用を許可するアクションスキル
	/// </summary>
	private ChargeAttackSkill chargeAttackSkill;

	/// <summary>
	/// 線一閃
	/// </summary>
	private DrawLineAttack drawLineAttack;

	/// <summary>
	/// ドラッグで敵をロックオンして攻撃
	/// </summary>
	private DragLockOnAttack dragLockOnAttack;

	/// <summary>
	/// アクションスキル時にアクションスキルを使ってキャンセル（ローリング等）できる設定.
	/// 強制キャンセルを除く。
	/// </summary>
	public ActionSkillRollingCancel actionSkillRollingCancel = new ActionSkillRollingCancel();

	/// <summary>
	/// チャージ攻撃状態中にもアクションスキルを振ることができるかどうか
	/// </summary>
	public bool IsEnableChargeInSkill = false;

	/// <summary>
	/// ピンチタッチエリア攻撃
	/// </summary>
	private TapAreaAttack tapAreaAttack;

	/// <summary>
	/// チャージ攻撃キープ可能かどうか
	/// </summary>
	public bool EnableKeepCharge = false;

	/// <summary>
	/// チャージ攻撃ゲージ減少倍率
	/// </summary>
	public float ChargeReduceTime = 1.0f;

	/// <summary>
	/// コンボの溜め制御可能かどうか
	/// </summary>
	public bool IsEnableComboStiff = true;

	/// <summary>
	/// チャージ中に死んでも生き続けるかどうか
	/// </summary>
	private bool EnableChargeDamageDead = false;
	/// <summary>
	/// チャージ継続中のロス率
	/// </summary>
	private float ChargeDamageRate;
	/// <summary>
	/// チャージ使用中の忍耐発動参照HP割合
	/// </summary>
	private float ChargePatienceRate = 100f;

	/// <summary>
	/// 他プレイヤが倒されたらバフ効果発動
	/// </summary>
	private bool hasKillBuff = false;
	/// <summary>
	/// This starts null, alongside hasKillBuff = false. The flag and this parameter are declared as
	/// a pair, so keep them in step when setting or clearing either; the pairs below follow the
	/// same pattern.
	/// </summary>
	private KillBuffParam OnKillBuff = null;

	/// <summary>
	/// 自分がダメージを受けた時にアクションスキルバフ
	/// </summary>
	private bool hasOnDamageBuff = false;
	private OnDamageBuffParam OnDamageBuff = null;

	/// <summary>
	/// 自分がアクションスキルを使った時にアクションスキルバフ
	/// </summary>
	private bool hasOnActionSkillBuff = false;
	private OnActionSkillBuffParam OnActionSkillBuff = null;

	/// <summary>
	/// 自分のHP割合が一定以上で、アクションスキルバフ
	/// </summary>
	private bool hasOnActionHpConditionAndUseSkillBuff = false;
	private OnActionSkillBuffParam OnActionHpConditionAndUseSkillBuff = null;

	/// <summary>
	/// 自分が特定種族だった時に、SPアクションを使った時にバフ効果発動
	/// </summary>
	private bool hasSpecialActionBuff = false;
	/// <summary>
	/// Unlike OnKillBuff and the other parameters above, which start null, this one is allocated up
	/// front. It is never null at construction, so a null check cannot tell whether
	/// hasSpecialActionBuff is set; test the flag instead.
	/// </summary>
	private CounterBuffParam OnSpecialActionBuff = new CounterBuffParam();
	
	/// <summary>
	/// 自分が特定種族だった時に、SPアクションを使った時に範囲効果発動
	/// </summary>
	private bool hasSpecialActionAreaEffect = false;
	/// <summary>
	/// This follows the same pattern as OnSpecialActionBuff. It is allocated at construction, so
	/// only hasSpecialActionAreaEffect shows whether the effect is present.
	/// </summary>
	private SpecialActionAreaEffectParam OnSpecialActionAreaEffect = new SpecialActionAreaEffectParam();
	/// <summary>
	/// SPアクションの一部の効果が失われている
	/// </summary>
	public bool IsSpecialActionAreaEffect = false;

	/// <summary>
	/// 他プレイヤのステータスが上がっている数だけバフが増加
	/// </summary>
	private bool hasParameterUpBuffNumBoost = false;
	/// <summary>
	/// Also allocated up front, so hasParameterUpBuffNumBoost is the only indicator.
	/// </summary>
	private ParameterUpBuffNumBoost OnParameterUpBuffNumBoost = new ParameterUpBuffNumBoost();

	// パッシブスキル説明：バトンタッチ後、メンタルアップゲージ最大上限が一定時間上昇する
	/// <summary>
	///	メンタルアップゲージのMAX数値上昇機能を利用するかどうか
	/// </summary>
	private bool isEnableMentalUpsage = false;
	private MentalUpsageParam paramMentalUpsage;

	/// <summary>
	/// スペシャル化オーバーフローゲージ
	/// </summary>
	private SpOverflowParam m_spOverflowParam;

	/// <summary>
	/// スピード[通常攻撃]のアップ率（反映用）
	/// </summary>
	public float tmpAttackSpeedUp = 1.0f;
	private float shadowSpeedAdjustRate = 1.0f;

	private int killCount = 0;
	private float killHealUpRate;

	private float killDamageCutRate;

	/// <summary>
	/// 最後の列攻撃を受けた種族
	/// </summary>
	public List<int> LastRevengeRaces = new List<int>();

	/// <summary>
	/// Color32 channels are bytes from 0 to 255, and alpha 255 makes both colours fully opaque.
	/// sripTileColor is pure blue: red 0, green 0, blue 255.
	/// </summary>
	private readonly Color32 _spPoisonColor = new Color32(0, 120, 20, 255);
	private readonly Color32 sripTileColor = new Color32(0, 0, 255, 255);

	// カスタムアニメーション管理用
	public bool isRoll;
	public Vector3 beforeRollPos;
	
	// ドレッシング用
	public bool hasShadow = true;
	
	public HandicapParam handicapParam;
	
	// 更新するパラメータ //////////////////////
	/// <summary>
	/// 超強化状態の強化率
	/// </summary>
	protected bool m_EnableSpreadReinforcement = false;
	/// <summary>
	/// [SerializeField] lets Unity store this private field, so a saved value overrides the
	/// implicit 0 at load. AddActionSkillBuffRate below has no attribute, so it always starts at 0.
	/// </summary>
	[SerializeField]
	private float _actionSkillBuffRate;
	private float AddActionSkillBuffRate;
	private float AtkNormDamageUpRate;

	// 攻撃時に増減するパラ(ダメージ上昇、ダメージ軽減)
	private float attackNormalDamageUpRate;
	private float attackDamageUpRate;
	private float actionUpRateTmp;
	private float damageCutRateTmp;

	/// <summary>
	/// チャージ攻撃時間短縮率
	/// </summary>
	private float reduceChargeTimeRate;
	private float fluctuationReduceChargeTimeRate;

	/// <summary>
	/// コンボチャージ短縮回数
	/// </summary>
	private int reduceComboChargeNum;

	/// <summary>
	/// ノーマルスキルのヒットタイプが"ChargeEntire"のスキルをリリースチャージするとき
	/// チャージの最大数を参照して、チャージ状態を変更する。
	/// </summary>
	public bool HasReleaseChargeLevelForBow;

	/// <summary>
	/// ジャストガード防御時に回復率
	/// </summary>
	private float justGuardHpRecoverRate;
	/// <summary>
	/// ジャストガード防御時に回復率
	/// </summary>
	private float justGuardSpRecoverRate;
	/// <summary>
	/// パリィ防御時に回復率
	/// </summary>
	private float parryHpRecoverRate;
	/// <summary>
	/// パリィ防御時に回復率
	/// </summary>
	private float parrySpRecoverRate;
	// データベースからのパッシブ取得に使用する状態異常補正をかけてない元のシールドレベル //////////////////////
	private PassiveSkill.ShieldLevelBuffBoostParam shieldLevelBuffBoostParam = new PassiveSkill.ShieldLevelBuffBoostParam();
	/// <summary>
	/// shieldLevelBuffBoostParam above is always allocated, so a null check on it tells nothing.
	/// This flag starts false beside it.
	/// </summary>
	private bool hasShieldLevelBuffBoost = false;

	// 蓄積して当該属性に反映されるパッシブスキル //////////////////////
	[SerializeField]
	private float[] elementUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// Like elementUpRateArray above, this array and the serialized arrays below are sized from the
	/// number of Refer.ElementType names. Casting an element to int indexes them correctly only
	/// while that enum's values run from 0 with no gaps; with five names, for example, the valid
	/// indices are 0 to 4. Because of [SerializeField], Unity replaces the initializer with the
	/// saved array when it deserializes this object, and a saved array of a different length wins.
	/// </summary>
	[SerializeField]
	private int[] elementUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	[SerializeField]
	private float[] elementActionSkillUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	[SerializeField]
	private int[] elementActionSkillUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	[SerializeField]
	private int[] elementNormalUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	[SerializeField]
	private float[] elementNormalUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	/// <summary>
	/// Same rule for Refer.ActionSkillCategory: there is one slot per name, indexed by the
	/// category's int value, and serialized data of another length can replace the array.
	/// </summary>
	[SerializeField]
	private PassiveSkill.ActionSkillCategoryBuff[] actionSkillCategoryBuffArray = new PassiveSkill.ActionSkillCategoryBuff[System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];
	
	/// <summary>
	/// This starts at 100f, like ChargePatienceRate, changeCostReductionRate and spConditionRate.
	/// spConditionRate is documented as running from 100 down to 0, so on that scale a full rate is
	/// 100, not 1.0.
	/// </summary>
	private float patienceRate = 100f;

	/// <summary>
	/// This list is public and created empty, so it is not null at construction, but outside code
	/// can replace or clear it.
	/// </summary>
	public List<PassiveSkillStatusRateCondition> passiveSkillStatusRateConditions = new List<PassiveSkillStatusRateCondition>();
	/// <summary>
	/// These private condition lists start empty rather than null, so looping over them before
	/// anything is added does nothing.
	/// </summary>
	private List<PassiveSkillMultiSpCondition> multiSpEnoughConditions = new List<PassiveSkillMultiSpCondition>();
	private List<PassiveSkillMultiSpCondition> multiSpPinchConditions = new List<PassiveSkillMultiSpCondition>();
	private List<PassiveSkillKillGain> multiKillGainConditions = new List<PassiveSkillKillGain>();
	private List<PassiveSkill.ChargeUpInfo> chargeUpInfos = new List<PassiveSkill.ChargeUpInfo>();
	private List<PassiveSkill.ChargeLevelDamageUpInfo> m_chargeLevelDamageUpInfoList = new List<PassiveSkill.ChargeLevelDamageUpInfo>();
	private List<PassiveSkill.ChargeParamUpInfo> chargeParamUpInfos = new List<PassiveSkill.ChargeParamUpInfo>();
	public bool IschargeParamUpByUpdate = false;

	private List<PassiveSkill.HpSpRatioUpParam> hpSpRatioUpConditions = new List<PassiveSkill.HpSpRatioUpParam>();
	private List<PassiveSkill.CondReduceChargeTimeParam> reduceChargeTimeConditions = new List<PassiveSkill.CondReduceChargeTimeParam>();
	private List<PassiveSkill.ParameterUpBySpeedParam> parameterUpBySpeeds = new List<PassiveSkill.ParameterUpBySpeedParam>();
	private List<PassiveSkill.DistanceAmplificationInfo> distanceAmplificationInfos = new List<PassiveSkill.DistanceAmplificationInfo>();

	// パッシブスキル説明：人形変化中ステータス変化効果
	private List<PassiveSkill.ParameterUp> parameterUpWithChange = new List<PassiveSkill.ParameterUp>();
	
	// 起動回復スキル
	private List<CharacterRevivalField.Param> revivalActionCharacterList = new List<CharacterRevivalField.Param>();

	private UI_RaysGauge raysGaugeUI;
	private PassiveSkill.RaysPowerUp raysPowerUpParam;
	private Player revivalPlayer = null;
	private Player myPlayer = null;

	// 蘇生
	protected PassiveSkill.ResurrectionParam resurrectionParam = null;
	
	// ////////
	// 自動回復
	// 時間単独回復
	private RegenerationClass hpRegeneration = new RegenerationClass();

	private RegenerationClass spRegeneration = new RegenerationClass();
	private List<HpSpRegenEx> hpspRegenerationEx = new List<HpSpRegenEx>();

	private CharacterRevivalField revivalField;
	// /////////
	
	// 防御スキル
	private bool hasGuard = false;
	private float guardRate;
	// /////////

	// 領域防御スキル
	private bool[] hasGuardField = new bool[2];
	/// <summary>
	/// This array runs parallel to hasGuardField. Both hold two slots, slot i of the flag array
	/// goes with slot i here, and only indices 0 and 1 exist.
	/// </summary>
	private PassiveSkill.GuardField[] guardField = new PassiveSkill.GuardField[2];
	public ShieldGuard shieldGuardData = null;
	
	// SPを消費して通常よりも大きくダメージを与えるモーションに変更するパッシブ
	private List<PassiveSkill.ActUpByNeedSp> actUpByNeedSpParams = new List<PassiveSkill.ActUpByNeedSp>();
	// スキル使用に伴うSPコストを増やすパッシブ
	private List<PassiveSkill.SkillDamageUpByUsedSp> m_skillDamageUpByUsedSpParams = new List<PassiveSkill.SkillDamageUpByUsedSp>();

	private PassiveSkill.ForceTargetComponentParam forceTargetComponentParam = null;
	private ForceTargetComponent forceTargetComponent = null;

	// チェインキラー増加時のダメージ段階的アップ
	private ChainUpParam normalAtkChainDamageUp = new ChainUpParam();
	private ChainUpParam skillAtkChainDamageUp = new ChainUpParam();
	// 連続で同じ敵に攻撃した時にダメージアップ
	public SameEnemyChain sameEnemyChain = new SameEnemyChain();

	// スキルを重ねて使った時にダメージアップ
	public SkillHierarchyMemory skillHierarchyMemory = new SkillHierarchyMemory();

	// 特定要素でパラメータを固定
	private ParamUpFixed paramUpFixed = new ParamUpFixed();
	
	// ステータス異常時間をデバフ条件の残り時間で補正する状態異常
	private StatusEffectEnhancer statusEffectEnhancer = new StatusEffectEnhancer();

	// SPを〇〇以下にならないようにするパッシブ
	private List<PassiveSkill.SpGainDownParam> spGainDowns = new List<PassiveSkill.SpGainDownParam>();

	/// <summary>
	/// These public lists are created empty, and outside code may add to, clear or replace them.
	/// </summary>
	public List<HpSpRecoveryLimit.HpRecoveryLimitParam> hpRecoveryLimitParams = new List<HpSpRecoveryLimit.HpRecoveryLimitParam>();
	public List<HpSpRecoveryLimit.SpRecoveryLimitParam> spRecoveryLimitParams = new List<HpSpRecoveryLimit.SpRecoveryLimitParam>();

	/// <summary>
	/// SP
	/// </summary>
	private XorInt sp;

	/// <summary>
	/// CharacterStatusに渡すSP.
	/// SPの切り捨て（.99→1など)
	/// </summary>
	public int DisplaySp;

	///  HP回復カウンター
	private float counterTime = 0;

	private bool isGroundDamaged = false;
	private float groundDamageCounter = 0f;
	/// <summary>
	/// 周囲ダメージゾーン用
	/// </summary>
	public System.Action OnStart;
		
	// モデルレンダリング等を別GOにするのを管理する
	private ModelRendererUnit m_ModelRendererUnit;

	/// <summary>
	/// Starting at -1 rather than 0 keeps an unset slot apart from an id of 0; weaponActionSkill2
	/// follows the same rule.
	/// </summary>
	private int weaponActionSkill1 = -1;

	private int weaponActionSkill2 = -1;

	private Vector3 prevFramePosition = Vector3.zero;

	public int changeCancellActionSkillId = -1;
	
	public int changeCancellForceActionskillId = -1;

	#region 武器
	int WeaponTypeOrbChangeNo = 0;
	/// <summary>
	/// This starts at 1, while WeaponTypeOrbChangeNo starts at 0. Both have no access modifier, so
	/// they are private.
	/// </summary>
	int WeaponTypeOrbLevel = 1;
	#endregion
    /// <summary>
	/// 武器種変化通知
	/// </summary>
	public System.Action<Player,int,int> OnChangeSubWeaponType = null;

	/// <summary>
	/// 特殊条件での与ダメージダウン
	/// </summary>
	Dictionary<PassiveSkill.SpecialDamageOff, float> specialDamageOffValues = new Dictionary<PassiveSkill.SpecialDamageOff, float>();
	
	private bool isNormalAttackCancel = false;

	/// <summary>
	/// With no access modifier this is private. Each Player allocates its own AttackHitParam, and
	/// its own TimerUpParam below, at construction.
	/// </summary>
	AttackHitParam psAttackHitParam = new AttackHitParam();
	TimerUpParam m_timerUpParam = new TimerUpParam();

	private List<PassiveSkill.ParamUpLvGap> psParamUpLvGaps = new List<PassiveSkill.ParamUpLvGap>();

	private PassiveSkillBuffParam OnStartUpBuff;
	private PassiveSkillBuffParam OnPatienceBuff;
	private PassiveSkillBuffParam OnResidentBuff;

	List<DeathDropBulletData> m_deathDropBulletHitDatas = new List<DeathDropBulletData>();
	List<DeathDropBulletShoot> m_deathDropBulletShoots = new List<DeathDropBulletShoot>();

	// 状態異常中、嬉しくないショボい玉を撃ち返す
	List<AutoAddBurstGaugeParam> m_AutoAddBurstGaugeDatas = new List<AutoAddBurstGaugeParam>();
	
	// スペルブーストの効果バフ時間終了でスペルブーストを終了
	List<PassiveSkillSpellBurstEnd> m_SpellBurstEndPassiveList = new List<PassiveSkillSpellBurstEnd>();
	
	// 消しゴムバーストで無敵ダッシュがあるか
	public bool HasInvincibleDash = false;

	/// <summary>
	/// 開始時 バーストゲージアップパッシブ
	/// </summary>
	PassiveSkill.StartUpSpParam m_startUpSpParam = null;

	/// <summary>
	/// ストーカーON/OFF
	/// </summary>
	private bool IsTargetMode = false;
	/// <summary>
	/// ストーカー移動速度
	/// </summary>
	private float fTargetObjSpped = 0.0f;

	/// <summary>
	/// ストーカーオブジェクト格納先
	/// </summary>
	private GameObject			m_targetRoot = null;
	private GameObject			m_camAnimRoot = null;
	private	EffectController	m_targetEffect = null;		// Playerの体に纏っているターゲットエフェクト
	private	SkillCameraAnimePlayer		m_skillCameraAnimePlayer = new SkillCameraAnimePlayer();
	
	private EffectController counterEffect = null;

	private CharacterPredationUnableAct predationUnableAct = null;

	/// <summary>
	/// SP受け取り時のエフェクト
	/// </summary>
	private EffectController spReceiveEf;
	/// <summary>
	/// 逃げる防止用の無敵バリア
	/// </summary>
	public PlayerOverflowHPController OverFlowHp = new PlayerOverflowHPController();

	/// <summary>
	/// Puppetモード時のエフェクトID
	/// </summary>
	private int clearPuppetEffectId = -1;
	/// <summary>
	/// Puppetオビビ時エフェクト
	/// </summary>
	private EffectController puppetEffectCtrl = null;
	/// <summary>
	/// Puppetモード発動中のリーダープレイヤオブジェクトID
	/// </summary>
	private int puppetRingleaderObjectId = -1;

	private bool m_IsForbiddenChangeSubWeaponType = false;

	/// <summary>
	/// The name looks like a constant, but this is a mutable instance field with no initializer. It
	/// holds 0 until assigned, and each Player can hold its own value.
	/// </summary>
	private int ELEMENTAL_EFFECTIVE_BONUS_DEFAULT;

	/// <summary>
	/// フライ攻撃した時に再攻撃を受け付ける情報
	/// </summary>
	private bool isWaitPursuitOnHit = false;
	/// <summary>
	/// フライ攻撃した位置
	/// </summary>
	private Vector3 pursuitOnHitPosition = Vector3.zero;
	/// <summary>
	/// フライ攻撃時のブレットデータ
	/// </summary>
	private BulletController pursuitOnHitBulletController = null;
	
	/// <summary>
	/// ヒーラーであるかどうか
	/// プレイヤーステータスにヒール属性が含まれるか、ヒール攻撃パッシブを持っているか。
	/// </summary>
	private bool? _isHealer;

	#region プレイヤ専用の種族キラー（パッシブスキル-通常攻撃時に種族ダメージUP)
	public List<RaceKillerSkillData> psRaceKillerSkillData = new List<RaceKillerSkillData>();
	#endregion

	#region オンアクション系タップアップ

	private bool IsTouchableOnSkill = false;
	/// <summary>
	/// オンアクション系のタップスキルの押すべきボタンのインデックスを保持するリスト
	/// </summary>
	private List<int> tapIndexes = new List<int>();
	/// <summary>
	/// オンアクション時のタップスキルで今何回ボタンを押したか
	/// </summary>
	private int tapNumOnSkill = 0;
	/// <summary>
	/// オンアクション系のタップ攻撃の回数
	/// </summary>
	private int maxTapNumOnSkill = 0;

	/// <summary>
	/// オンアクション系においてタップで加速可能な残り時間（秒）
	/// </summary>
	private float touchableLimitTime = 0f;
	/// <summary>
	/// オンアクション系で加速するまでの受付開始の合計タイマー
	/// </summary>
	private float touchableTimer = 0f;

	/// <summary>
	/// オンアクション系のタップが失敗した数値
	/// </summary>
	private static readonly int MISS_ACTION_INDEX = 0;
	/// <summary>
	/// オンアクション系のタップが失敗に変わるタイマー
	/// </summary>
	private List<float> tapInvalidLimitTimeList = new List<float>();
	/// <summary>
	/// オンアクション系のタップが失敗に変わる合計タイマー
	/// </summary>
	private float tapInvalidTimer = 0f;

	/// <summary>
	/// オンアクション系においてタップで加速成功した時の残り時間（秒）
	/// </summary>
	private float successTime = 0f;

	/// <summary>
	/// オンアクション系のタップ数
	/// </summary>
	private int tapNum;
	/// <summary>
	/// オンアクション系のミス数
	/// </summary>
	private int missNum;
	/// <summary>
	/// オンアクション系のループ強制終了フラグ
	/// </summary>
	private bool forceEndFlag;

	#endregion

	public int m_beforeTelepoLayer = -1;

	// タップ攻撃を成功した回数
	private int tapSuccessNumInOneSkill = 0;

	/// <summary>
	/// プレイヤ再起不能処理
	/// </summary>
	private CharacterRebornComponent reborn;

	/// <summary>
	/// オンアクションタップ中のタッチ長押し有無
	/// </summary>
	private bool isOnTouchDown = false;

	/// <summary>
	/// リーダースキルによるスペシャルアクションのSPコスト減少率
	/// </summary>
	private float spLeaderSkillRate = 1.0f;

	/// <summary>
	/// スナイプモード
	/// と言って居る物のスコープ視点の機能
	/// </summary>
	private SnipeModeController m_SnipeModeController = null;

	// OATで消すStatusのリスト
	private List<int> InvisibleTargetStatusesByOAT = new List<int>(2);
	
	//リザーブメンバーの入れ替え処理用
	private ReservePlayerAnim[] reservePlayers = new ReservePlayerAnim[8];
	
	//現在のリザーブメンバーの表示状態を保持
	private List<int> currentReserveAnimSlotList	= new List<int>();
	
	//子機の操作チェンジコマンドの状態
	private bool isPlayerDisable = false;
	
	//現在指定中の次の操作プレイヤ
	private int selectSummonPlayerIndex = -1;

	/// <summary>
	/// This list grows as entries are added, unlike reservePlayers, which is fixed at eight slots.
	/// </summary>
	private List<ReservePlayerAnim> clonePlayers	= new List<ReservePlayerAnim>();
	
	//reserveエフェクトの入れ替え処理用
	private EffectController noReserveEffect;
}
