/*
 * Holds the per-character state for a StageObject in battle: group membership, damage, heal,
 * revive and buff events, shadow object lists, movement and speed settings, per-element normal
 * attack tables, stealth shader parameters, cached lists, and a set of static arrays that group
 * Refer.Status values by category. It has only a few small methods. IsVisibleWeakResist and
 * SetRecentAttacker work as a pair through recentAttacker and weakResistDrawInterval.
 * GetWeakResistThreshold computes its result once and caches it. CheckUseLongWarp compares the
 * long warp times with Time.time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Security.Cryptography;


public partial class Character : StageObject
{
    protected const float LabelHeight = 1.0f;
    public const float DEFAULT_SPEED = 1.0f;

    /// <summary>
    /// Sets the length of movePursuitLimit, so the valid indices into that array are 0 to
    /// MovePursuitNum - 1.
    /// </summary>
    public const int MovePursuitNum = 6;
    /// <summary>
    /// Sets the length of counterPursuitLimit in the same way MovePursuitNum sets movePursuitLimit.
    /// </summary>
    public const int CounterPursuitNum = 2;

    public const int TapLoopEffectId = 15630;

    protected int groupID;
    public int GroupID
    {
        get { return groupID; }
        set { groupID = value; }
    }

    /// <summary>
    /// AnyDamage starts with an empty delegate, so raising it with no subscribers does not throw.
    /// AnyHeal, AnyRevive and AnyBuff have no such default and stay null until a handler is added,
    /// so raising them needs a null check.
    /// </summary>
    public event AnyDamageHandler AnyDamage = delegate { };
    public event AnyHealHandler AnyHeal;
    public event AnyReviveHandler AnyRevive;
    public event AnyBuffHandler AnyBuff;

    /// <summary>
    /// The alpha component is 0, unlike alwaysHitAttackFlashMulColor below, which uses the
    /// three-argument constructor and so gets an alpha of 1.
    /// </summary>
    protected static Color attackFlashColor = new Color(0.75f, 0.0f, 0.0f, 0.0f);
    protected static Color alwaysHitAttackFlashMulColor = new Color(1.0f, 0.5f, 0.5f);

    protected Transform rootTransform;

    protected CharacterManager characterManager;

    public CharacterController characterController;
    public ControllerBase controller;

    [SerializeField]
    protected List< GameObject > shadows = new List< GameObject >();
    [SerializeField]
    protected List< GameObject > shadowsSub = new List< GameObject >();
    [SerializeField]
    protected List< GameObject > rootShadows = new List< GameObject >();
    [SerializeField]
    protected List< GameObject > rootShadowsSub = new List< GameObject >();

    public GameObject ShadowRoot { get; set; }
    public GameObject ShadowRootSub { get; set; }

    public AngleArea SensorArea { get; set; }
    public Vector3 TargetPosition { get; set; }
    public Quaternion TargetRotate { get; set; }

    public Vector3 WarpTargetPosition { get; set; }

    public Weapon EquipWeapon { get; set; }

    private EffectController defaultEffectController;

    /// <summary>
    /// Starts at ActingActionMode.None, so IsActingAction returns false until a different mode is
    /// assigned.
    /// </summary>
    private Character.ActingActionMode m_ActingAction = ActingActionMode.None;
    public Character.ActingActionMode ActingAction { get { return m_ActingAction; } set { m_ActingAction = value; } }
    /// <summary>
    /// Returns true for every mode except None; it does not tell the other modes apart.
    /// </summary>
    public bool IsActingAction ()
    {
        return ActingActionMode.None != ActingAction;
    }

    public bool IsSkillPlaying { get; set; }
    
    protected bool isChangeAmbientColor = true;
    public bool IsChangeAmbientColor { get { return isChangeAmbientColor; } set { isChangeAmbientColor = value; } }
    
    public virtual bool IsEnableExecAction { get { return true; } }
    public virtual bool IsEnableCreateAttackBoxCollision(ActionSkillTable.Data skill, ActionObject.Hit hit) { return true; }

    protected List<IScapeGoat> m_scapeGoats = new List<IScapeGoat>(0);

    public List<IScapeGoat> ScapeGoats { get { return m_scapeGoats; } }

    public bool IsBindOnlyCatch = false;

    /// <summary>
    /// recentAttacker and weakResistDrawInterval are read together by IsVisibleWeakResist and
    /// written together by SetRecentAttacker.
    /// </summary>
    protected StageObject recentAttacker;
    protected float weakResistDrawInterval = 0f;
    /// <summary>
    /// Any attacker other than the stored one always gets true. The stored attacker gets true only
    /// once the interval is at or below zero. For example, after SetRecentAttacker(a), a call with
    /// a returns false while the interval is still 1, and a call with b returns true.
    /// </summary>
    public bool IsVisibleWeakResist(StageObject attacker)
    {
        if (recentAttacker != attacker)
        {
            return true;
        }

        return weakResistDrawInterval <= 0f;
    }

    /// <summary>
    /// Stores the attacker and restarts the interval at 1, which hides the weak-resist display for
    /// that same attacker until the interval runs down.
    /// </summary>
    public void SetRecentAttacker(StageObject attacker)
    {
        this.recentAttacker = attacker;
        this.weakResistDrawInterval = 1f;
    }

    /// <summary>
    /// nullで下位1/4の抵抗属性数、それ以外だとその数。
    /// </summary>
    protected int? weakResistThreshold;
    /// <summary>
    /// 抵抗属性数の閾値を取得
    /// </summary>
    public int GetWeakResistThreshold()
    {
        // The value is computed on the first call and cached. Later calls return it without
        // recounting the resistances, even if the defence blocks change.
        if (weakResistThreshold == null)
        {
            // This is the fallback result: 0 is kept when the combined resistance count is below
            // 8.
            weakResistThreshold = 0;

            int NumOfWpResists = defence.WeaponAttributeBlock.GetResistanceList(30).Count(); //下位1/4は9(8.25)
            int NumOfAtkResists = defence.AttributeBlock.GetResistanceList(30).Count(); //下位1/4は12(12.75)

            // Worked example: 3 weapon resistances plus 4 attribute resistances gives 7, so the
            // result stays 0. A total of 5 plus 3 gives 8, so the result becomes 31.
            bool execPseudo = (NumOfWpResists + NumOfAtkResists) >= 8; //下位1/4より少なかったら抵抗ダウン率増減はしない
            if (execPseudo) weakResistThreshold = 31; //抵抗属性数閾値を31にするとダウンのみに
        }
        return weakResistThreshold.Value;
    }

    protected BlockParams m_blockParams = new BlockParams();

    public BlockParams BlockParams { get { return m_blockParams; } }
    /// <summary>
    /// The default is a no-op lambda, so invoking the delegate works even when no handler has been
    /// set through the property.
    /// </summary>
    protected Action<ActionSkillTable.Data> onActionStartDelegate = (skill) => { };
    public Action<ActionSkillTable.Data> OnActionStartDelegate
    {
        get { return onActionStartDelegate; }
        set { onActionStartDelegate = value; }
    }

    public MoveStateType MoveState { get; set; }

    public Action<Character, bool> DepopCharacter { get; set; }

    [System.NonSerialized]
    public InGameManager.Enemy stageEnemyData;

    private Dictionary<string, Transform> externalTransforms = new Dictionary<string, Transform>();

    public virtual bool IsBossMonster { get { return false; } }


    private Vector3 _moveDirection;
    /// <summary>
    /// Every assignment clears IsInvalidDirection. Any code that wants to mark a direction as
    /// invalid has to set the flag after assigning the direction, or the flag is lost.
    /// </summary>
    public Vector3 MoveDirection {
        get { return _moveDirection; }
        set { 
            _moveDirection = value;
            IsInvalidDirection = false;
        }
    }
    /// <summary>
    /// 無効な方向(orbエリア外など)
    /// </summary>
    public bool IsInvalidDirection { get; set; }
    
    public float MoveSpeed { get; set; }
    private float rotateSpeed = 10.0f;
    public float RotateSpeed
    {
        get { return rotateSpeed; }
        set { rotateSpeed = value; }
    }

    public float GhostSpeedCoefficient = 1.0f;

    public bool IsSpeedForceDefined;
    public float ForceDefinedMoveSpeed = 1.0f;
    public float ForceDefinedAttackSpeed = 1.0f;

    public bool IsMoveSpeedFixed;
    public float FixedMoveSpeed = 1.0f;
    public float FixedAddBuffSpeedRate = 1.0f;

    /// <summary>
    /// Holds one entry per element, all starting at 1, and is indexed by the integer value of
    /// Refer.ElementType. An element value outside 0 to 5 throws IndexOutOfRangeException.
    /// </summary>
    protected float[] m_baseElementNormalAtkAddRate = new float[] { 1f, 1f, 1f, 1f, 1f, 1f };
    public float GetBaseElmNorAtkAddRate(Refer.ElementType type)
    {
        return this.m_baseElementNormalAtkAddRate[(int)type];
    }

    /// <summary>
    /// Holds six entries, all starting at 0, and is indexed the same way as
    /// m_baseElementNormalAtkAddRate, so the same range limit applies.
    /// </summary>
    protected int[] m_baseElementNormalAtkAddValue = new int[6];
    public int GetBaseElmNorAtkAddValue(Refer.ElementType type)
    {
        return this.m_baseElementNormalAtkAddValue[(int)type];
    }

    public BuffParamData BuffParams = new BuffParamData();

    private AttackTable.HitData m_StageHealHit;

    public List<string> animationNames = new List<string>() ;
    private Dictionary<int, CharacterActionData> attackSkillIds = new Dictionary<int, CharacterActionData>();

    public List<string> speedUpAttackAnimations = new List<string>();
    public List<string> notSpeedUpAttackAnimations = new List<string>();

    public string currentAnimationName = "";

    protected StatusAilmentCondition statusAilmentCondtions = null;
    /// <summary>
    /// Returns false when statusAilmentCondtions is null, so a character with no conditions
    /// assigned never reports a down-status block.
    /// </summary>
    public bool IsDownStatusBlock
    {
        get
        {
            return (this.statusAilmentCondtions != null && this.statusAilmentCondtions.IsDownStatusBlock(this));
        }
    }

    public bool IsLookTargetMove { get; protected set; }
    public bool IsLookAtMoveDirectionInv { get; set; }

    public virtual bool IsMainBody { get { return true; } }

    public bool IsEnabledDeadDropBullet { get { return IsMainBody; } }

    /// <summary>
    /// Returns true if either a ghost card is set or IsFriendshipGhost is true. Clearing
    /// GhostRawCard alone does not end ghost status while IsFriendshipGhost still holds.
    /// </summary>
    public bool IsGhost
    {
        get { return GhostRawCard != null || IsFriendshipGhost; }
    }

    public CardModel.Param GhostRawCard { get; set; }

    /// <summary>
    /// The backing field isEnableCage is declared in the status-ailment region and starts as true.
    /// </summary>
    public bool IsEnableCage
    {
        get { return isEnableCage; }
        set { isEnableCage = value; }
    }

    /// <summary>
    /// A protected route to the same IsEnableCage property; it adds no further logic.
    /// </summary>
    protected void SetEnableCage(bool enable)
    {
        IsEnableCage = enable;
    }

    public bool IsDeleteCageBullet { get; protected set; }

    /// <summary>
    /// Returns true while Time.time is earlier than LongWarpStartTime plus LongWarpJumpTime plus
    /// one second. For example, with a start of 10 and a jump time of 2, it returns true until
    /// Time.time reaches 13. With both fields left at 0, it returns true only during the first
    /// second of Time.time.
    /// </summary>
    public bool CheckUseLongWarp()
    {
        if (LongWarpStartTime + LongWarpJumpTime + 1f > Time.time)
        {
            return true;
        }
        return false;
    }

    public int superiorSleepCount = 0;
    public int superiorFlameCount = 0;

    public bool isBuddyMember = false;

    public int ForceExecActionSkillId = -1;   // InGameに配置された際にAI行動を強制的に指定したスキルに上書きする

    /// <summary>
    /// Starts null, so any use of the icon has to check that it has been assigned.
    /// </summary>
    private UI_EnemyRegistIcon enemyRegistIcon = null;

    /// <summary>
    /// 復活タイミングを管理する変数
    /// 必要なタイミングで値を変更する
    /// </summary>
    [SerializeField]
    protected int resurrectionCount = 0;   // 残り回数

    public bool IsPlayableAI = false; // 操作可能AIをオンオフするフラグ

    #region 状態異常系

    /// <summary>
    /// statusAilments is kept separate from statusAilmentCondtions above, and each field is read on
    /// its own.
    /// </summary>
    protected StatusAilments statusAilments;

    protected bool isEnableCage = true;

    /// <summary>
    /// 長距離ワープ発動開始時刻
    /// </summary>
    public float LongWarpStartTime;
    /// <summary>
    /// 長距離ワープジャンプへの遷移時刻
    /// </summary>
    public float LongWarpJumpTime;

    #endregion

    public AutoSupportComponent AutoSupport;


    public BlockType blockType = BlockType.BlockTypeNone;

    protected MonsterTable.Data monsterData;

    /// <summary>
    /// The base attack, defence, hit and agility values are stored as XorInt rather than plain int.
    /// </summary>
    protected XorInt baseAttackValue;
    protected XorInt baseDefenseValue;
    protected XorInt baseHit;
    protected XorInt baseAgi;

    private List<ActionTimer> m_actionTimerList = new List<ActionTimer>();

    public IntKeyDictionary<XorInt> currentSequenceIds = new IntKeyDictionary<XorInt>(4);

    protected bool isLookDamage = true;

    /// <summary>
    /// Unity still serializes this private field because of SerializeField, so the value can be set
    /// in the Inspector.
    /// </summary>
    [SerializeField]
    private float attackSpeedRate = 1.0f;

    /// <summary>
    /// The entries run in ChargeAttack1 to ChargeAttack5 order, so positions 0 to 4 map to those
    /// five types.
    /// </summary>
    private static readonly Refer.SpecialActionType[] chargeActionSubTypeList =
    {
        Refer.SpecialActionType.ChargeAttack1,
        Refer.SpecialActionType.ChargeAttack2,
        Refer.SpecialActionType.ChargeAttack3,
        Refer.SpecialActionType.ChargeAttack4,
        Refer.SpecialActionType.ChargeAttack5,
    };

    /// <summary>
    /// NonSerialized keeps Unity from saving this public field or showing it in the Inspector; it
    /// only holds a value at run time.
    /// </summary>
    [System.NonSerialized]
    public AttackTable.Data currentAttack;

    private bool isGravity = true;

    protected float AddSpeedRate;
    protected float AddCalcSpeedRate;
    protected float m_CarryingSpeedCoefficient = 1.0f;

    protected float m_MoveSpeedCoefficient;

    // 基礎の速度増減増幅(バフ最大値のみ算出する場合に使う)
    protected float AddBuffBaseSpeedRate = 1.0f;

    /// <summary>
    /// HideInInspector only hides the field in the Inspector. Unity still serializes it, so a value
    /// stored in a prefab or scene is still loaded.
    /// </summary>
    [HideInInspector]
    public Transform statusTransform = null;

    /* ************************************************************
     * プライベート変数
     * ************************************************************/

    /// <summary>
    /// ダメージヘイト準備
    /// </summary>
    private List<HateWrapper> hates = new List<HateWrapper>(40);

    /// <summary>
    /// Starts at Vector3.zero, so the first read before any update sees no previous motion.
    /// </summary>
    private Vector3 prevVelocity = Vector3.zero;

    [HideInInspector]
    public float baseScale = 1.0f;

    [HideInInspector]
    public bool isDamage = false;

    protected bool isSlipping = false;

    private bool isNoDamage;

    protected Dictionary<int, AttackEffect> m_attackEffects = new Dictionary<int, AttackEffect>();

    protected int deadlyWeaponAtb = 0;
    protected int noDamageWeaponAtb = 0;

    private float targetPriority;

    public List<int> Races = new List<int>();


    private List<StageObject> deleteList = new List<StageObject>();

    /// <summary>
    /// Because the field is static, the count is shared by every Character instance rather than
    /// kept per character.
    /// </summary>
    private static int totalAttackCount = 0;

    /// <summary>
    /// Each component is divided by 255 to turn a 0-255 value into Unity's 0-1 range. The
    /// three-argument constructor sets the alpha to 1.
    /// </summary>
    protected static Color defaultOutlineColor = new Color(( 64f / 255f ), ( 34f / 255f ), ( 17f / 255f ));
    protected float justTouchAttackLimit;
    protected float justTouchAttackLimitDefault;

    protected JustDodgeCollider m_JustDodgeCollider = null;
    public float JustDodgeColliderSizeUpRate;
    public float JustDodgeColliderSizeUpRateDefault;

    protected float justTouchPursuitLimit;
    /// <summary>
    /// The array lengths come from MovePursuitNum and CounterPursuitNum, so changing a constant
    /// resizes the matching array.
    /// </summary>
    protected float[] movePursuitLimit = new float[MovePursuitNum];
    protected float[] counterPursuitLimit = new float[CounterPursuitNum];

    /// <summary>
    /// These static defaults are copied into StealthMainColorAlpha and StealthOutlineAlpha when
    /// each instance is constructed. Changing a static default later does not affect instances that
    /// already exist.
    /// </summary>
    public static float StealthMainColorAlphaDefault = 0.4f;
    public static float StealthOutlineAlphaDefault = 0.5f;

    private Dictionary<Material, Shader> materialShaderMap = new Dictionary<Material, Shader>();

    /// <summary>
    /// Character.shaderのステルス土台に使うスクリプトの各種パラメータ群
    /// </summary>
    public Color StealthMainColor;
    /// <summary>
    /// Starts from the static default but can be changed per instance without affecting other
    /// characters.
    /// </summary>
    public float StealthMainColorAlpha = StealthMainColorAlphaDefault;
    public float StealthOutlineAlpha = StealthOutlineAlphaDefault;
    public Color GhostMulColor;

    // スキル時間に影響を与えるパラメータ
    public float BuffTimeUpRate;
    public float BuffTimeUpValue;
    public float BuffForceTimeUpRate;
    public float BuffBoostRate;
    public float OrchestraBuffBoostRate;    // オーケストラ効果による効果時間増幅

    // アクションセンサー(索敵)に影響を与えるパラメータ
    protected float sensorUpValueForAction;
    // スタータイズセンサー(索敵)に影響を与えるパラメータ
    protected float sensorUpValueForStatus;
    // ステルスセンサー(索敵)に影響を与えるパラメータ
    private float sensorUpValueForSneak;

    public float HealUpRate;
    public int HealUpValue;

    /// <summary>
    /// Has 290 entries, the same size as statusList further down.
    /// </summary>
    protected float[] BadStatusKiller = new float[290];
    protected bool m_HasBadStatusKiller = false;

    /// <summary>
    /// Kept next to m_HasBadStatusKiller, which is a separate flag for the plain killer array.
    /// </summary>
    bool m_HasBadStatusKillerElement = false;

    protected List<BadStatusKillerElementInfo> BadStatusKillerElementInfoList = new List<BadStatusKillerElementInfo>();
    
    public FookShotTarget FookTarget = null;

    protected StageObject ownerHandlingTargetObject;

    protected ControllerBase.TargetMode tempTargetMode;
    public bool IsOperableSkill;
    public bool IsBlockOverrideSpeed;
    public bool IsOperableRush;
    public bool IsCanTouchAndLookTarget;
    public bool IsNowUserTouching;
    public bool IsNowUserSwiping; // ニアミス対応のためにスワイプ中であることを保持しておく
    public float BeforeSetSpeed;
    public Vector3 SavedMoveDirection; // AIが強制的に方向指示をした時に、ユーザーから入力が無い場合はOrigin位置から解除する
    public bool IsInputDirectionOnly; // ユーザーからの回避方向の入力は回避挙動中に新しい方向を上書きしない
    public bool IsLateLookingDirectionTouch; // タッチしていたら方向は入力により上書きされる

    /// <summary>
    /// Both ids start at 0.
    /// </summary>
    private int targetId = 0;
    private int carryingStyleId = 0;

    protected GameObject hitForOtherChara = null;

    private bool isNPC = false;

    private bool isChatchable = true;

    public MoveFloor CurrentMoveFloor;

    protected bool m_isSuccessAvoidGimmick;

    protected int[] m_avoidGimmickCounts;

    private float m_GuardCatchTime;

    #region 魂の覚醒システム導入
    /// <summary>
    /// 魂の覚醒用パラメータ
    /// </summary>
    private bool isStartUp = false;    // スキル発動時に立てるフラグ

    /// <summary>
    /// 操作不能になる確率を無視するかどうか
    /// </summary>
    public bool IsEnableIgnoreCatch;

    #endregion

    public bool bValidMentalConcentaration = true;

    private SoulBoostParam soulBoostParam = null;

    // WeaponAIAction用の情報
    protected static int hitTotalCount;

    protected static Color hitFlashColor = new Color(0.5f, 0.5f, 0.5f, 0.0f);

    /// <summary>
    /// Starts null, unlike the other dictionaries here, which are created when the object is built,
    /// so code that reads it needs a null check.
    /// </summary>
    private Dictionary<string, int> m_characterIntParam = null;

    /// <summary>
    /// Seven of these eight statuses also appear in callbackStatus; only ShootBulletField is
    /// missing from that list.
    /// </summary>
    public static readonly Refer.Status[] UpdateRotationStatus =
    {
        Refer.Status.ShootBulletField,
        Refer.Status.AttackInChargeStand,
        Refer.Status.ShootInChargeStand,
        Refer.Status.AttackInAtkChargeStand,
        Refer.Status.ShootInAtkChargeStand,
        Refer.Status.ChargeAndAutoShootStand,
        Refer.Status.ChargeAndGuardStand,
        Refer.Status.ChargeAndAutoAttackAlma,
    };
    protected AngleArea effectArea;

    // キャッシュ系
    private List<Character> cacheCharaList = new List<Character>(20);
    /// <summary>
    /// Both cache lists are created with capacities of 20 and 50 up front, so they do not grow
    /// until they pass those sizes.
    /// </summary>
    private List<PlacementObject> cachePlacementObjectList = new List<PlacementObject>(50);

    // 同期したかどうかのフラグ
    protected bool m_isRequiredSyncIdle = true;

    // 逃走時の方向
    protected Character.PlayableAIEscapeMode m_EscapeMode;

    /// <summary>
    /// Shares the charge stand statuses with UpdateRotationStatus and also lists concentration,
    /// clone, diffuser and other class-skill statuses.
    /// </summary>
    private static readonly Refer.Status[] callbackStatus = new Refer.Status[]
    {
        Refer.Status.SkillAtkUpTimes,
        Refer.Status.MentalConcentration,
        Refer.Status.MentalConcentrationLv2,
        Refer.Status.ShadowCloneStand,
        Refer.Status.SkillSpDownTimes,
        Refer.Status.MultiBuff,
        Refer.Status.MentalUpsage,
        Refer.Status.ShieldLevelBuff,
        Refer.Status.DoubleSwordPursuitSuccessBuff,
        Refer.Status.ShadowCloneOrbStand,
        Refer.Status.ShadowCloneAutoStand,
        Refer.Status.ShadowCloneLongAtkStand,
        Refer.Status.AttackInChargeStand,
        Refer.Status.ShootInChargeStand,
        Refer.Status.AttackInAtkChargeStand,
        Refer.Status.ShootInAtkChargeStand,
        Refer.Status.SkillBall,
        Refer.Status.ChargeAndAutoShootStand,
        Refer.Status.ChargeAndGuardStand,
        Refer.Status.ChainChaseStand,
        Refer.Status.ChargeAndAutoAttackAlma,
        Refer.Status.BurstComboCharge,
        Refer.Status.ShadowCloneChargeChainChase,
        Refer.Status.FlameDiffuser,
        Refer.Status.ShootBulletUnionLevelup,
        Refer.Status.CounterDiffuser,
        Refer.Status.SongDiffuser
    };
    #region 思考遅延
    /// <summary>
    /// 思考を遅延させるための時間
    /// </summary>
    [SerializeField]
    private float m_ThinkDelayTimeRemain = 0.0f;
    #endregion
        
    /// <summary>
    /// 攻撃範囲を補完するためのセンサーサイズ
    /// </summary>
    private float _sensorRadius = float.NegativeInfinity;
    /// <summary>
    /// 件数を補完するための円のサイズ
    /// </summary>
    private float _radius = float.NegativeInfinity;
    /// <summary>
    /// Starts at zero.
    /// </summary>
    private float beforeEffectTime = 0.0f;

    #region 減衰
    /// <summary>
    /// 減衰計算
    /// </summary>
    private List<AttenuatorData> m_AttenuatorMap = new List<AttenuatorData>();
    #endregion
    
    protected Character m_LastAttacker = null;   
    private bool isCompleteDead = false;

    // キャラクターにオプション的に設定できるオブジェクトスケールの取得用変数
    private List<CharacterScaleComponent> m_characterScaleComponents = new List<CharacterScaleComponent>();

    /// <summary>
    /// The list is created with room for 10 effects.
    /// </summary>
    protected List<EffectController> playingEffects = new List<EffectController>(10);

    private static Color attackUpFlashColor = new Color(0.75f, 0.75f, 0.0f, 0.0f);

    public bool IsActiveStealthShader = false;

    /// <summary>
    /// Holds only DefenceChangeDamageBarrier, which is also one of the entries in
    /// RELATED_BARRIER_STATUSES.
    /// </summary>
    private static readonly Refer.Status[] defenceChangeBarrierStatuses = new Refer.Status[]
    {
        Refer.Status.DefenceChangeDamageBarrier
    };

    private float deltaTime3DScale = 1.0f;

    /// <summary>
    /// Created empty along with the character and kept as a field rather than made on each use.
    /// </summary>
    private List<AnyDamageArgs> anyDamageArgsList = new List<AnyDamageArgs>();

    #region ランダム後にラグ入れ

    /// <summary>
    /// The start and end times are kept as a pair.
    /// </summary>
    private float shootRandomDelayStartTime;
    private float shootRandomDelayEndTime;
    #endregion


    private int m_LoopCount;

    /// <summary>
    /// The tap-loop fields are read as a group. The index, cancel index, maximum and SP fields
    /// start at -1 rather than 0, while the count and both flags start at 0 and false.
    /// </summary>
    private bool m_tapLoopRegistered;
    private bool m_tapLoopTapped;
    private int m_tapLoopCount;
    private int m_tapLoopNeedSp = -1;
    private int m_tapLoopIndex = -1;
    private int m_tapLoopCancelIndex = -1;
    private int m_tapLoopMax = -1;

    protected RevengeAttack m_revengeAttack;
        
    //--------------------------------------------------
    //--------------------------------------------------
    // がっつりステータス操ってる状態系

    /// <summary>
    /// バッドステータス群
    /// </summary>
    public static readonly Refer.Status[] badStatuses =
    {
        Refer.Status.Poison,
        Refer.Status.SpPoison,
        Refer.Status.SuperiorPoison,
        Refer.Status.Freeze,
        Refer.Status.DevilFreeze,
        Refer.Status.Shock,
        Refer.Status.DontMove,
        Refer.Status.Sleep,
        Refer.Status.SpeedDown,
        Refer.Status.Conversion,
        Refer.Status.Burning,
        Refer.Status.SkillBan,
        Refer.Status.Darkness,
        Refer.Status.Stickiness,
        Refer.Status.Confusion,
        Refer.Status.ChocolateCovered,
        Refer.Status.HpSpControl,
        Refer.Status.Infect,
        Refer.Status.SuperiorSleep,
        Refer.Status.SuperiorBurning,
        Refer.Status.Dominant
    };

    /// <summary>
    /// Stun and SuperiorFaint appear here and in bindStatuses but not in badStatuses. AtkDown and
    /// DefDown also appear in debuffStatuses, and DebuffSpeedDown also appears in downStatuses.
    /// </summary>
    public static readonly Refer.Status[] blockNoBadStatus =
    {
        Refer.Status.Stun,              // 気絶
        Refer.Status.SuperiorFaint,     // 気絶
        Refer.Status.BeeInfest,
        Refer.Status.AtkDown,
        Refer.Status.DefDown,
        Refer.Status.AttackSpeedDown,
        Refer.Status.DebuffSpeedDown    // 移動速度デバフ
    };

    /// <summary>
    /// Every entry uses a Debuff prefix, and none of them appears in badStatuses.
    /// </summary>
    public static readonly Refer.Status[] downStatuses =
    {
        Refer.Status.DebuffAtkDown,
        Refer.Status.DebuffDefDown,
        Refer.Status.DebuffAllElementDown,
        Refer.Status.DebuffSprDown,
        Refer.Status.DebuffAllStatusDown,
        Refer.Status.DebuffParamDown,
        Refer.Status.DebuffHealEnhanceBlock,
        Refer.Status.DebuffWeakBlockDown,
        Refer.Status.DebuffSpeedDown // 移動速度デバフ
    };

    /// <summary>
    /// Both entries are also in blockNoBadStatus.
    /// </summary>
    public static readonly Refer.Status[] debuffStatuses =
    {
        Refer.Status.AtkDown,
        Refer.Status.DefDown,
    };

    /// <summary>
    /// 拘束系の状態異常
    /// </summary>
    public static readonly Refer.Status[] bindStatuses =
    {
        Refer.Status.Sleep,
        Refer.Status.Stun,
        Refer.Status.Freeze,
        Refer.Status.DevilFreeze,
        Refer.Status.Shock,
        Refer.Status.Stickiness,
        Refer.Status.TimeStop,
        Refer.Status.SuperiorSleep,
        Refer.Status.SuperiorFaint,
    };

    /// <summary>
    /// イコールタイミング、戦迅等のコーラス系効果の対象（主にバフ系）
    /// </summary>
    private static readonly Refer.Status[] buffBoostableStatuses =
    {
            Refer.Status.SpeedUp,
            Refer.Status.AtkUp,
            Refer.Status.DefUp,
            Refer.Status.HitUp,
            Refer.Status.ElementDamageUp,
            Refer.Status.AttackDrain,
            Refer.Status.Smart,
            Refer.Status.DamageDown,
            Refer.Status.DamageReflection,
            Refer.Status.ElementUp,
            Refer.Status.AttackSpeedUp,
            Refer.Status.HealUp,
            Refer.Status.AtkUpTimes,
            Refer.Status.RaceKillerAdd,
            Refer.Status.StatusKillerAdd,
            Refer.Status.SkillAtkUpTimes,
            Refer.Status.SkillSpDownTimes,
            Refer.Status.OrchestraBuff,
            Refer.Status.OrchestraAtkBuff,
            Refer.Status.OrchestraDefBuff,
            Refer.Status.OrchestraSpeedBuff,
            Refer.Status.OrchestraAtkSpeedBuff,
            Refer.Status.OrchestraDamageCutBuff,
            Refer.Status.Transform,
            Refer.Status.CounterAttackBuff,
            Refer.Status.AbnormalAcumulationGrant,
            Refer.Status.ReduceChargeTimeBuff,
            Refer.Status.MultiBuff,
            Refer.Status.NormalAttackDamageUp,
            Refer.Status.CriticalUpBuff,
            Refer.Status.SprUpBuff,
            Refer.Status.DebuffGrant,
            Refer.Status.AtkUpDependOnHp,
            Refer.Status.ElementDamageCut,
            Refer.Status.SpMax,
            Refer.Status.BerserkGaugeUpBuff,
            Refer.Status.SpUnreduced,
            Refer.Status.SwordChargeAttackBuff,
            Refer.Status.OrchestraLimitBreak,
    };

    /// <summary>
    /// 被ダメージ時に掛け算のエフェクトを再計算させるステータスを記載する配列
    /// ※ CharaStateAIに記載しているものは自動追加されます
    /// </summary>
    private static readonly Refer.Status[] DAMAGE_CALLBACK_STATUS = new Refer.Status[]
        {
            Refer.Status.MentalConcentration,
            Refer.Status.ModeChange,
            Refer.Status.FlyBuff,
            Refer.Status.ChangeSubWeaponType,
            Refer.Status.SuperiorSleep,
            Refer.Status.HitCountParamUp,
        };

    /// <summary>
    /// Unlike the private barrier arrays, this one is protected, so derived classes can read it.
    /// </summary>
    protected static readonly Refer.Status[] RevengeBarrierStatuses =
    {
            Refer.Status.RevengeBarrier,
            Refer.Status.RaceRevengeBarrier
    };

    /// <summary>
    /// ダメージバリアの群会を指定する配列
    /// </summary>
    private static readonly Refer.Status[] RELATED_BARRIER_STATUSES =
        {
            Refer.Status.DamageBarrier,
            Refer.Status.DamageBarrierOfDefence,
            Refer.Status.DamageBarrierHeal,
            Refer.Status.DamageBarrierLongRange,
            Refer.Status.AccumulationDamageBarrier,
            Refer.Status.SpDamageBarrier,
            Refer.Status.DefenceChangeDamageBarrier,
            Refer.Status.HpDamageBarrier,
        };

    /// <summary>
    /// スキル用のダメージバリア
    /// </summary>
    private static readonly Refer.Status[] RELATED_BARRIER_SKILL_STATUSES =
        {
            Refer.Status.DamageBarrierSkill
        };


    /// <summary>
    /// 基礎効果である速度増減を除外するための配列
    /// </summary>
    public static readonly Refer.Status[] BASIC_ENHANCE_STATUSES =
        {
            Refer.Status.SpeedUp,
            Refer.Status.AtkUp,
            Refer.Status.DefUp,
            Refer.Status.HitUp,
            Refer.Status.DamageDown,
            Refer.Status.AttackSpeedUp,
        };

    /// <summary>
    /// クラススキルの判定に使用する配列
    /// </summary>
    public static readonly Refer.Status[] CLASS_SKILL_STATUS =
         {
            Refer.Status.SwordChargeAttackBuff,
            Refer.Status.MentalConcentration,
            Refer.Status.MentalConcentrationLv2,
            Refer.Status.ShieldLevelBuff,
            Refer.Status.ShieldGuard,
            Refer.Status.BurstComboCharge,
            Refer.Status.DoubleSwordPursuitSuccessBuff,
            Refer.Status.SkillBall,
            Refer.Status.Immortal,
            Refer.Status.AttackInsideRectField,
            Refer.Status.TransBurst
        };

    /// <summary>
    /// ガス系の判定に使用する配列
    /// </summary>
    public static readonly Refer.Status[] GAS_STATUS =
    {
            Refer.Status.PlaceEffectGasBlind,
            Refer.Status.PlaceEffectGasDamage,
    };

    /// <summary>
    /// 特殊系の判定に使用する配列
    /// </summary>
    public static readonly Refer.Status[] SPECIAL_STATUS =
    {
            Refer.Status.Carrying,
            Refer.Status.CarryingStyleChange,
            Refer.Status.ChargeShootBullet,
            Refer.Status.TimeScale,
            Refer.Status.MoveSpeedScale,
            Refer.Status.SpecialStatusUp,
            Refer.Status.ShootBulletField,
            Refer.Status.AttackRect,
            Refer.Status.LevelupAttackRect,
            Refer.Status.CountdownDeath,
            Refer.Status.ExtremeKnockDown,
    };

    /// <summary>
    /// 速度増減値群
    /// </summary>
    private static readonly Refer.Status[] relatedSpeedStatuses =
    {
            Refer.Status.SpeedUp,
            Refer.Status.SpeedDown,
            Refer.Status.DebuffSpeedDown
    };

    /// <summary>
    /// Color状態色としてかかるキャラの状態色の設定範囲を制限するための変数
    /// </summary>
    [SerializeField]
    Color _statusColor;

    /// <summary>
    /// The non-generic OrderedDictionary keeps entries in insertion order and allows access by key
    /// or by index. Its values are typed as object, so reading them needs a cast.
    /// </summary>
    System.Collections.Specialized.OrderedDictionary statusColorStack =
        new System.Collections.Specialized.OrderedDictionary();

    InGame.TemporaryStatusHolder m_StatusHolder = new InGame.TemporaryStatusHolder();

    /// <summary>
    /// Has 290 slots, the same length as BadStatusKiller.
    /// </summary>
    private CharacterStatus[] statusList = new CharacterStatus[290];

    /// <summary>
    /// Both lists are created with a capacity of 0, so no storage is allocated until the first
    /// entry is added.
    /// </summary>
    public List<IHasCanRemoveStatus> CanRemoveStatusList = new List<IHasCanRemoveStatus>(0);
    public List<IHasCanRemovePassiveSkill> CanRemovePassiveSkillList = new List<IHasCanRemovePassiveSkill>(0);
    /// <summary>
    /// A plain Action field with no default, so it is null until assigned and has to be checked
    /// before it is invoked.
    /// </summary>
    public Action OnBadStatusCallback;
}
