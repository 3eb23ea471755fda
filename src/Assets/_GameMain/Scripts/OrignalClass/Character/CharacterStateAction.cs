using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ExecState
/// </summary>
public class CharacterStateAction : CharacterState
{
    //-------------------------------------------------------------------
    // Static Variable

    private const string CHARACTER_CHANGE_IN_ACT = "act_00000009";

    private const float SYNC_CAN_CONTROLL_INTERVAL = 0.2f;


    public enum SKILL_TYPE
    {
        NONE,                               // None
        CHARA_ACTION_SKIL,                  // Character action skill
        WEAPON_ACTION_SKILL,                // Weapon limit skill
        ADVENTURE_SKILL,                    // Adventure skill
        CHARA_ACTION_NORMAL,                // Character normal action (number not known from src/)
    }

    /// <summary>
    /// SkipActionObject condition.
    /// </summary>
    public enum SKIP_ACTION_OBJECT_CONDITION
    {
        NONE,                               // Regardless of the judgment.
        TARGET_DISTANCE,                    // Target distance.
    }

    //-------------------------------------------------------------------
    // Class

    /// <summary>
    /// Action.
    /// </summary>
    public class Action
    {
        public AttackTable.Data    data;
        public ActionObjectTable   aot;
    }

	/// <summary>
	/// キャッシュされたアクションオブジェクト.
	/// </summary>
	private class CachedActionObject
	{
		/// <summary>
		/// Holds what EndTapActionObject restores after a tap action.
		/// </summary>
		public CachedActionObject(float startTime, ActionObjectTable actionObjectTable, Character.ActingActionMode actingActionMode)
		{
			this.startTime = startTime;
			this.actionObjectTable = actionObjectTable;
			this.actingActionMode = actingActionMode;
		}

		public float startTime
		{
			get;
			private set;
		}

		public ActionObjectTable actionObjectTable
		{
			get;
			private set;
		}

		public Character.ActingActionMode actingActionMode
		{
			get;
			private set;
		}
	}

    //-------------------------------------------------------------------
    // Public Variable


    public List<Action> actions = new List<Action>();                   // Action list
    public List<Action> touch_actions = new List<Action>();             // Action list at touch
    public System.Single    Timer { get; set; }                         // Timer
    public System.Single    ElapsedTimer { get; set; }                  // Elapsed time
    public ActionObjectTable ActionObjectTable
    {
        get { return actionObjectTable; }
    }
    /// <summary>
    /// The member variable to store the skill data.
    /// </summary>
    public ActionSkillTable.Data Skill
    {
        get { return skill; }
    }
    /// <summary>
    /// The member variable to store the skill ID.
    /// </summary>
    public int SkillId
    {
        get { return skillId; }
    }
	/// <summary>
	/// skill load path.
	/// </summary>
	public string SkillPath
	{
		get { return skillPath; }
	}
	/// <summary>
	/// 演出中かどうか.
	/// </summary>
	public bool IsOutGameEffect
	{
		get;
		set;
	}
    /// <summary>
    /// スキル発動前のSP.
    /// </summary>
    public int SpBeforeSkill
    {
        get { return spBeforeSkill; }
        set { spBeforeSkill = value; }
    }
    /// <summary>
    /// スキル種別.
    /// </summary>
    public SKILL_TYPE SkillType
    {
        get { return _skillType; }
        set { _skillType = value; }
    }

    /// <summary>
    /// クエストが保持するステージID.
    /// ※クエスト中しか使われない.
    /// </summary>
    public int StageId
	{
		get { return stageId; }
		set { stageId = value; }
	}

    public bool IsWeaponSkill()
    {
        if (_skillType == SKILL_TYPE.WEAPON_ACTION_SKILL)
        {
            return true;
        }

        return false;
    }

    public Character.ActingActionMode ActingAction
    {
        get
        {
            if(actingAction == null)
            {
                // None when no mode was given through SetupSkillPath.
                return Character.ActingActionMode.None;
            }

            return actingAction.Value;
        }
    }

	/// <summary>
	/// ダメージを無効にする.
	/// ※回避成功率に関係なく、無敵にする
	/// </summary>
	public bool IsNoDamage
	{
		get;
		set;
	}
    //-------------------------------------------------------------------
    // Private Variable


    protected ActionObjectTable  actionObjectTable;         // ActionObjectTable
    protected ActionObjectTable  nextActionObjectTable;

	private CachedActionObject	_cachedActionObject;		// Cached the action objects.

    protected ActionSkillTable.Data skill;                  // Skill table data
    protected int skillId = -1;                             // Skill number
    protected string skillPath = System.String.Empty;       // Skill load path.
    public int nowPlayingActionId;                          // The action ID being played

    public bool isLookTarget;                               // Flag determine whether look at the target
    public bool isTargetReverceRotate;                      // Target facing flag would be reversed
    public bool isInstantlyApproach;                        // Approach instantly to the target
    public float instantlyApproachOffset;                   // Instantly approach offset from the target
    public bool isTeleportationMove;                        // Teleport move toward the target
    public float m_TeleportationMoveDistance;               // Teleport move distance toward the target
    public float m_NoDamageTime;                            // Teleport move no damage time
    private float targetDistance;                           // Distance between the target

    private float moveTargetTime;                           // Movement target until time.
    private float moveTargetTimer;                          // Movement target timer
    private float moveRollTime;                             // Rolling movement by a set period of time
    private float moveRollTimer;                            // Rolling movement torque
	private bool isEasingRotate;							// 回転移動中か
	private Vector3 easingBaseForward;						// 回転移動開始時のforwardベース
	private bool isTargetCenteringMove;						// TargetCenteringMoveで移動中か

    public float moveSpeed;                                 // Movement speed
    public Quaternion moveRotation = Quaternion.identity;   // Movement direction change amount
    public float initialRotation;                           // The rotation angle at the start
    public Vector3 initialPosition;                         // Position at the start

    private int turnDir = 1; // Turn around

    public bool IsForceRotate;                              // Force rotation direction
    public Vector3 ForceTargetPosition;                     // Direction target position

    public System.Action onCompleteAction;                  // Processing after complete action
    public System.Action<string> onChangeCurrentAction;     // Processing changed action object

    // When user does not control to coop member, will get flag.
    // If not, will set true to ActionSkill use when DeckData.
    public bool isPlayingSkillWithoutUserController = false;
    protected int spBeforeSkill = 0;	// 発動前のSP
    SKILL_TYPE _skillType = SKILL_TYPE.NONE;// スキル発動中のスキル種別
    protected int stageId = 0;			// クエストが保持するステージID

    public bool isChangeIdleAfterAction = true;             // After completion of an operation, to determine whether changing to Idle action

    /// <summary>
    /// Null means OnEnter leaves the owner's acting mode alone.
    /// </summary>
    protected System.Nullable<Character.ActingActionMode>   actingAction;   // Character executing action

    public bool IsAbsolutePlay = false;                    // Whether calculation of Timer and execution of state are asynchronous.
    public int ActionFrameCount = 0;                       // The number of frames worked during the execution of the state.

    public bool IsRolling = false;                          // Is MoveSpeedCoef Rolling?
    private bool m_isUpdateRolling = false;                 // Avoid flag at rolling.

    public bool isThinkingValid = true;

    /// <summary>
    /// Starts at the interval so the first controllable frame sends at once.
    /// </summary>
    private float syncCanControllElapsedTime = SYNC_CAN_CONTROLL_INTERVAL;

    public bool IsPauseAction;


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="p">State holder</param>
    public CharacterStateAction(Character p)
        : base(p)
    {
        IsNoDamage = false;
    }

    /// <summary>
    /// Get unique ID of class
    /// </summary>
    /// <returns>unique ID of class</returns>
    public override int GetID()
    {
        return (int)ID.ACTION;
    }


    public virtual void Setup(int skillId)
    {
        Setup(skillId, -1);
    }

    /// <summary>
    /// Set up action skill
    /// </summary>
    public virtual void Setup(int skillId, int filterAttackId)
    {
		// 0 or a negative id, such as the -1 from Setup(int), loads every attack of the skill.
		var bFilterAttackId = filterAttackId > 0;

        this.skillId = skillId;

        // skillId is stored even when the lookup fails, then the owner goes idle.
        if (!ActionSkillTable.Datas.ContainsKey(skillId))
        {
            owner.Idle();

            return;
        }

        // Load the action from the Action skill table
        skill = ActionSkillTable.Datas[skillId];

        // Entries are appended to whatever actions and touch_actions already hold.
        foreach (var atkId in skill.attackIds)
        {
            if (bFilterAttackId && atkId != filterAttackId)
                continue;
            
            var act = CreateActionFromAttackId(atkId);
            if (act != null)
            {
                actions.Add(act);
            }

            //--- Coop ---
            if (skill.Touchable)
            {
                // Missing tap prefabs are skipped, so touch_actions indices can differ from the
                // tap numbers.
                for (int i = 0; i < skill.TouchActionLength; i++)
                {
                    var touch_act = CreateTapAction(atkId, i);
                    if(touch_act != null)
                    {
                        touch_actions.Add(touch_act);
                    }
                }
            }
            //--- Coop ---
        }

        CalcInitialRotationAndPosition();

        ClearParameter();

        SetupTargetDistance();

		// Kept so OnEnter can detect a stage change.
		if(Singleton<StageManager>.IsValid())
		{
            stageId = Singleton<StageManager>.I.CurrentStage.data.stageId;
		}

		// クエスト固有イベントを検知する
		// ※ステージは、作られた時には破棄している為、ここで検知するのは無理
		if( Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsStageTalkEventQuest )
		{
			Singleton<InGameManager>.I.InGameUI.stageTalkEventListener.SetCheckCharacter(owner);
		}

        if (Singleton<CharacterManager>.IsValid())
        {
            Singleton<CharacterManager>.I.AddActingActionSkillPlayer(owner, SkillId);
        }
    }


    /// <summary>
    /// Returns null for an unknown attack id, no CharacterManager, or no prefab. Setup skips nulls.
    /// </summary>
    private Action CreateActionFromAttackId(int attackId)
    {
        if (!AttackTable.Datas.ContainsKey(attackId))
            return null;
        if (!Singleton<CharacterManager>.IsValid())
            return null;

        AttackTable.Data atkData = AttackTable.Datas[attackId];
        Object prefab = Singleton<CharacterManager>.I.LoadAction(atkData.actionId);
        if(prefab == null) return null;

        Action action = new Action();
        action.data = atkData;
        action.aot = (ActionObjectTable)(GameObject.Instantiate(prefab));

        return action;
    }

    private Action CreateTapAction(int attackId, int index)
    {
        if (!AttackTable.Datas.ContainsKey(attackId))
            return null;

        AttackTable.Data atkData = AttackTable.Datas[attackId];
        Object prefab = Singleton<CharacterManager>.I.LoadAction(GetTapActId(atkData, index));
        if(prefab == null) return null;

        Action action = new Action();
        action.data = atkData;
        action.aot = (ActionObjectTable)GameObject.Instantiate(prefab);
        return action;
    }

    public static string GetTapActId(AttackTable.Data atkData, int index)
    {
        // An actionId of "a" with index 2 gives "a_tap_2".
        return atkData.actionId + "_tap_" + index;
    }

    /// <summary>
    /// Clear set parameter
    /// </summary>
    protected void ClearParameter()
    {
        owner.MoveSpeed = 0.0f;                         // Movement speed
        Timer = 0.0f;
        ElapsedTimer = 0.0f;
        owner.currentAttack = null;                     // Attack information
        moveRotation = Quaternion.identity;             // Movement direction change amount
        moveSpeed = 0.0f;                               // Movement speed
        moveTargetTime = 0.0f;                          // Movement target until time
        moveTargetTimer = 0.0f;                         // Movement target timer
        moveRollTime = 0.0f;                            // Rolling movement by a set period of time
        moveRollTimer = 0.0f;                           // Rolling movement torque
        IsForceRotate = false;                          // Force rotation direction
		isTargetCenteringMove = false;					// ターゲットセンタリング移動を無効化
        isInstantlyApproach = false;                    // 瞬間接近機能を無効化
        instantlyApproachOffset = 0.0f;                 // 瞬間接近オフセットをクリア
        isTeleportationMove = false;                    // Teleport move function clear.
        m_TeleportationMoveDistance = 0.0f;             // Teleport distance clear.
        m_NoDamageTime = 0.0f;                          // Teleport no damage time clear.
        // Restored to BasedOnRenderers in OnExit.
        owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;    // Culling type : Always play the animation, even when it is not shown on the screen.
        // Drops any queued tap table so it cannot carry into the next action.
        nextActionObjectTable = null;
        IsPauseAction = false;
    }


    /// <summary>
    /// Set up the distance from the target
    /// </summary>
    private void SetupTargetDistance()
    {
        // When target is null
        if (null == owner.TargetObject)
        {
            // A distance of 0 turns off the move-to-target speed in Update.
            targetDistance = 0.0f;
            return;
        }

        // The distance from the target
        targetDistance = Vector3.Distance(owner.myTransform.position, owner.TargetObject.myTransform.position);

    }


    /// <summary>
    /// Start to move target until time.
    /// </summary>
    public void StartMoveToTargetTime(float time)
    {
        moveTargetTime = time;
        moveTargetTimer = 0.0f;
    }


    /// <summary>
    /// Start rolling movement in a set period of time.
    /// </summary>
    /// <param name="time">Time</param>
    public void StartMoveToRollTime(float time)
    {
        moveRollTime = time;
        moveRollTimer = 0.0f;
    }


    /// <summary>
    /// 移動速度を減速移動
    /// </summary>
    /// <param name="speed">移動速度</param>
    /// <param name="time">時間</param>
    public void StartMoveDecelerate(float speed, float time)
    {
        // 速度ゼロ以下は無効
        if (0 >= speed) return;

        // 同じ処理を止めてから初期化
        iTween.StopByName(owner.gameObject, "MoveDecelerate");
        iTween.StopByName(owner.gameObject, "MoveEase");
        moveSpeed = speed;
        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", "MoveDecelerate", "from", moveSpeed, "to", 0.0f, "time", time,
            "easetype", iTween.EaseType.easeOutQuad, "onupdate", new iTween.OnUpdateDelegate((float value) => { moveSpeed = value; })
            ));
    }


    /// <summary>
    /// 移動速度を設定値へ緩やかに移動開始
    /// </summary>
    /// <param name="from">開始速度</param>
    /// <param name="to">目標速度</param>
    /// <param name="time">時間</param>
    public void StartMoveEase(float from, float to, float time, iTween.EaseType easeType)
    {
        // 速度ゼロ以下は無効
        if (0 >= from && 0 >= to) return;

        // 同じ処理を止めてから初期化
        iTween.StopByName(owner.gameObject, "MoveDecelerate");
        iTween.StopByName(owner.gameObject, "MoveEase");
        moveSpeed = from;
        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", "MoveEase", "from", from, "to", to, "time", time,
            "easetype", easeType, "onupdate", new iTween.OnUpdateDelegate((float value) => { moveSpeed = value; })
            ));
    }


    /// <summary>
    /// 指定角度で一定時間かけて回転開始
    /// </summary>
    /// <param name="angle">回転角度</param>
    /// <param name="time">回転前秒数</param>
    public void StartDirectionRotate(float angle, float time)
    {
        // 時間ゼロ以下は無効
        if (0 >= time) return;

        // 現在の向きをベースにして回転させる
        Vector3 baseAngle = owner.myTransform.rotation.eulerAngles;
        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", "DirectionRotateEasing", "from", 0f, "to", angle, "time", time,
            "onupdate", new iTween.OnUpdateDelegate((float value) => { Character c = owner; Quaternion a = Quaternion.Euler(baseAngle.x, baseAngle.y + value, baseAngle.z); owner.myTransform.rotation = a; c.TargetRotate = a; })
            ));
    }


    /// <summary>
    /// 指定角度で一定時間かけて渡された回転式で回転開始
    /// </summary>
    /// <param name="angle">回転角度</param>
    /// <param name="time">回転前秒数</param>
    public void StartDirectionRotateEasing(float angle, float time)
    {
        // 時間ゼロ以下は無効
        if (0 >= time) return;

        // 現在の向きをベースにして回転させる
        Vector3 baseAngle = owner.myTransform.rotation.eulerAngles;
        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", "DirectionRotateEasing", "from", 0f, "to", angle, "time", time,
            "easetype", iTween.EaseType.easeOutQuart, "onupdate", new iTween.OnUpdateDelegate((float value) => { Character c = owner; Quaternion a = Quaternion.Euler(baseAngle.x, baseAngle.y + value, baseAngle.z); owner.myTransform.rotation = a; c.TargetRotate = a; })
            ));
    }


    /// <summary>
    /// 進行方向を基点に対象の方向に回転して移動
    /// </summary>
    /// <param name="angle">回転角度</param>
    /// <param name="time">回転前秒数</param>
    public void StartMoveRotateEasing(float angle, float time)
    {
		StartMoveRotateEasing( angle, time, 1.0f );
	}

    /// <summary>
    /// 進行方向を基点に対象の方向に回転して移動( 任意の回転位置を指定可能 )
    /// </summary>
    /// <param name="angle">回転角度</param>
    /// <param name="time">回転前秒数</param>
    /// <param name="rotateRange">回転位置</param>
    public void StartMoveRotateEasing( float angle, float time, float rotateRange )
    {
        // 時間ゼロ以下は無視
        if (0 >= time) return;
        // 開始情報を設定
        isEasingRotate = true;
        // The length of this vector is rotateRange, and MoveDirection is this vector rotated, so
        // 0.5 gives a half-length forward.
        easingBaseForward = owner.myTransform.forward * rotateRange;
        Vector3 baseAngle = moveRotation.eulerAngles;
        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", "RotateMoveEasing", "from", 0f, "to", angle, "time", time,
            "easetype", iTween.EaseType.easeOutQuart,
            "onupdate", new iTween.OnUpdateDelegate((float value) => { moveRotation = Quaternion.Euler(baseAngle.x, baseAngle.y + value, baseAngle.z); }),
            "oncomplete", (System.Action)(() => { isEasingRotate = false; })
            ));
    }
    /// <summary>
    /// ターゲットを中心に回転して移動開始
    /// </summary>
    /// <param name="isStart">開始するか</param>
    /// <param name="speed">移動速度</param>
    /// <param name="isRightTurn">右回りか</param>
    public void StartMoveCenteringTarget(bool isStart, float speed, bool isRightTurn)
    {
        if (owner.targetObject == null)
        {
            return;
        }

        // 移動開始
        if (isStart)
        {
            // ロック状態にしてターゲット方向へ移動
            isLookTarget = true;
            isTargetCenteringMove = true;
            moveSpeed = speed;
            turnDir = isRightTurn ? 1 : -1;
        }
        // 移動停止
        else
        {
            // 開始されていなかったら無視
            if (!isTargetCenteringMove)
                return;

            // ロック状態を解除して移動停止
            isLookTarget = false;
            isTargetCenteringMove = false;
        }
    }
    /// <summary>
    /// ターゲットに対して瞬間接近アクションをセットアップ
    /// </summary>
    /// <param name="approachOffset">接近後のオフセット距離</param>
    public void StartInstantlyApproachAction(float approachOffset)
    {
        isInstantlyApproach = true;
        instantlyApproachOffset = approachOffset;
        // 最大移動時間を除去
        moveTargetTime = 0.0f;
        moveTargetTimer = 0.0f;
    }
    /// <summary>
    /// ターゲット方向に相対したテレポート移動をセットアップ.
    /// </summary>
    public void StartTeleportationMoveAction(float targetOffset, float nodamageTime)
    {
        isTeleportationMove = true;
        m_TeleportationMoveDistance = targetOffset;
        m_NoDamageTime = nodamageTime;
        // 最大移動時間を除去
        moveTargetTime = 0.0f;
        moveTargetTimer = 0.0f;
    }
	/// <summary>
	/// Setup the skill action.
	/// </summary>
	/// <param name="skillPath">アクションのロードパス.</param>
	/// <param name="actingAction">アクションアクティング.</param>
	public bool SetupSkillPath(string skillPath, Character.ActingActionMode actingAction = Character.ActingActionMode.None, System.Action onComplete = null)
	{
		this.skillPath = skillPath;

		var prefab = Singleton<CharacterManager>.I.LoadAction( skillPath );
		if(prefab == null)
		{
			return false;
		}

		actionObjectTable = (ActionObjectTable)GameObject.Instantiate(Singleton<CharacterManager>.I.LoadAction(skillPath));
		// Read before CalcInitialRotationAndPosition, which uses isLookTarget to choose the start
		// facing.
		isLookTarget = actionObjectTable.isLookTarget;

		// Always non-null after this call, so OnEnter applies this mode to the owner.
		this.actingAction = actingAction;

		// Calculate the rotation and the start position
		CalcInitialRotationAndPosition();

		// Clear the parameter
		ClearParameter();

		if( onComplete != null )
		{
			// Handlers accumulate across calls and are all invoked in OnExit.
			onCompleteAction += onComplete;
		}

		return true;
	}

    public void SetupActionObjectTable(ActionObjectTable aot)
    {
        actionObjectTable = aot;
        
        // Same order as SetupSkillPath: isLookTarget first, then the initial rotation.
        isLookTarget = actionObjectTable.isLookTarget;

        // Calculate the rotation and the start position
        CalcInitialRotationAndPosition();

        // Clear the parameter
        ClearParameter();
    }

    /// <summary>
    /// When the state has accessed to the start
    /// </summary>
    /// <param name="prev_state">If there has been migration from prior section, the status before migration is stored in this argument</param>
    public override void OnEnter(IState prev_state)
    {
        if( Singleton<StageManager>.IsValid() == true &&
            Singleton<StageManager>.I.CurrentStage != null )
        {
            int stageId = Singleton<StageManager>.I.CurrentStage.data.stageId;
            // The stored stage id differs only after a stage change since Setup. For the
            // character-change action, only the start position is refreshed.
            if( this.stageId != stageId )
            {
                // ステージ外に飛ばされていることが確定するタイミング
                // ※ステージ移動中に基礎位置や角度を再設定すると、場所がおかしくなる為、次のステージの初回にだけ行う
                if( skillPath == CHARACTER_CHANGE_IN_ACT )
                {
                    // キャラ変更開始時に変更すると、キャラが先陣の位置に無い時に、キャラ移動を伴うontの後の
                    // On系to1 の位置が狂う可能性が出来る為、終了時に変数を変更するのでは無く、
                    // 初期位置を更新するのみとする
                    this.initialPosition = owner.myTransform.position;
                }
            }
        }

        // Set starting position
        owner.myTransform.position  = this.initialPosition;
        owner.TargetRotate = Quaternion.AngleAxis(this.initialRotation, Vector3.up);

        // Null leaves the owner's mode as it is. Only SetupSkillPath sets a value.
        if (actingAction != null)
        {
            owner.ActingAction = ActingAction;
        }

        owner.ResetNonTargetingTimer();
        if (null != owner.stageEnemyData)
        {
            // Defaults used when the state runs from a path without skill data.
            Refer.ActionSkillCategory category = Refer.ActionSkillCategory.NearAttack;
            int skill_id = 0;

            if (skill != null)
            {
                category = skill.category;
                skill_id = skill.skillId;
            }

            owner.SetupAttackFlash(category, skill_id);
        }

        owner.OnActionStart(skill);

        // Movement flag
        owner.IsMoving = false;
        ActionFrameCount = 0;
        ElapsedTimer = 0.0f;
    }

    /// <summary>
    /// Do the things the first time the state update 
    /// </summary>
    public override void Start()
    {

    }

    /// <summary>
    /// 協力プレイ時にアクション中の移動情報を送信する
    /// </summary>
    private void SyncActionMove()
    {
        if (!CoopManager.IsSynchronize || owner.IsPuppet)
        {
            return;
        }

        var userController = owner.controller as UserController;
        if (userController != null && userController.CanControll)
        {
            syncCanControllElapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
            // Packets go out at most every 0.2 seconds. The timer advances and resets only while
            // the user controller can control, even when the owner is neither original nor
            // standalone.
            if (syncCanControllElapsedTime >= SYNC_CAN_CONTROLL_INTERVAL)
            {
                if (owner.IsOriginal || owner.IsStandalone)
                {
                    Coop_Model_ActionSkillMove packet = new Coop_Model_ActionSkillMove(owner
                        , moveRotation, moveSpeed
                    );
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet);
                }
                syncCanControllElapsedTime = 0.0f;
            }
        }
    }
    /// <summary>
    /// 定期更新
    /// </summary>
    /// <returns>毎フレームの状態値</returns>
    public override IState Update()
    {
        // Advance timer
        ElapsedTimer += Singleton<TimeManager>.I.DeltaTime3D;

        if (Singleton<InGameManager>.IsValid())
        {
            Singleton<InGameManager>.I.UpdateTotalActionTime(owner);
        }

        // There are three modes: a skill's action list, a single table, or nothing, in which case
        // the action finishes.
        if (skill != null)
        {
            // Update of ActionSkill
            UpdateSkill();
        }
        else if(actionObjectTable != null)
        {
            // Update of ActionObjectTable
            Timer = UpdateActionObjectTable(Timer);

            // Returns before rolling and movement are applied, so a finished table does not move
            // the owner on its Idle frame.
            if (owner.ActingAction == Character.ActingActionMode.None && isChangeIdleAfterAction)
            {
                owner.Idle();

                // return before reflecting the rolling(フラスコ向けでは発生しないはずのフローを通らないようにする為に処理改善).
                return this;
            }
        }
        else
        {
            owner.OnFinishAction(skillId);
            return this;
        }

        // Avoid
        if (m_isUpdateRolling == false)
        {
            // Force rotation direction
            if (IsForceRotate)
            {
                Vector3 dir = ForceTargetPosition - owner.myTransform.position;
                dir.y = 0.0f;
                owner.TargetRotate = Util.LookRotation(dir);
            }
            // Look target
            else if (isLookTarget)
            {
                // While the user swipes and may look at the target, the frame ends here after
                // sending sync. Movement and the ActionFrameCount increment are skipped for that
                // frame.
                if ((owner.IsNowUserSwiping) &&
                    (owner.IsCanTouchAndLookTarget))
                {
                    // 攻撃中に置き換えた場合を考慮して、キャラクター移動パケットを送信する
                    SyncActionMove();
                    return this;
                }
                if (null != owner.TargetObject)
                {
                    // Calculate the direction
                    Vector3 dir = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;

                    // Target facing flag would be reversed
                    if (isTargetReverceRotate)
                    {
                        dir *= -1.0f;
                    }

                    dir.y = 0.0f;

                    owner.TargetRotate = Util.LookRotation(dir);
                }
            }
        }

        // Calculate the speed
        if( 0.0f < moveTargetTime )
        {
            owner.MoveDirection = moveRotation * owner.myTransform.forward;

            moveTargetTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (moveTargetTime > moveTargetTimer && 0.0f < targetDistance)
            {
                // Constant speed that covers the distance measured at Setup within moveTargetTime;
                // for example, 6 units over 0.5 seconds gives 12 units per second. It stops once
                // the timer passes the time, or at once if the distance is 0.
                owner.MoveSpeed = targetDistance / moveTargetTime;
            }
            else
            {
                moveTargetTime = 0.0f;
                moveTargetTimer = 0.0f;
            }

        }
        // Rolling movement by a set period of time
        else if (0.0f < moveRollTime)
        {
            moveRollTimer += Singleton<TimeManager>.I.DeltaTime3D;

            // Action timer is less than the set value
            if (moveRollTime > moveRollTimer)
            {
                // One full turn per second of moveRollTimer, so 0.25 seconds points 90 degrees
                // around world forward. The character's own facing is not used.
                owner.MoveDirection = Quaternion.AngleAxis(moveRollTimer * 360.0f, Vector3.up) * Vector3.forward;

                // Gets wobble speed
                owner.MoveSpeed = Mathf.Sin(Mathf.Deg2Rad * ((moveRollTimer / moveRollTime) * 180.0f)) * 5.0f;
            }
            else
            {
                moveRollTime = 0.0f;
                moveRollTimer = 0.0f;
            }
        }
        // 回転移動中？
        else if (isEasingRotate)
        {
            owner.MoveDirection = moveRotation * easingBaseForward;
            // When the skill is operable, MoveSpeedCoefficient is not applied.
            if (owner.IsOperableSkill)
            {
                owner.MoveSpeed = moveSpeed;
            }
            else
            {
                owner.MoveSpeed = moveSpeed * owner.MoveSpeedCoefficient;
            }
        }
        // ターゲットを中心に回転して移動中？
        else if (isTargetCenteringMove)
        {
            // ターゲットを失ったら終了
            if (owner.TargetObject == null)
            {
                isLookTarget = false;
                isTargetCenteringMove = false;
            }
            else
            {
                // turnDir is +1 to circle right and -1 to circle left.
                owner.MoveDirection = turnDir * owner.myTransform.right;
            
                if (owner.IsOperableSkill)
                {
                    owner.MoveSpeed = moveSpeed;
                }
                else
                {
                    owner.MoveSpeed = moveSpeed * owner.MoveSpeedCoefficient;
                }
            }
        }
        // 瞬間接近
        else if (isInstantlyApproach)
        {
            // One-shot flag, cleared on the first frame it is seen whether or not a target exists.
            isInstantlyApproach = false;
            if (null != owner.TargetObject)
            {
                Vector3 approach_dir = owner.TargetObject.myTransform.position - owner.myTransform.position;
                approach_dir.y = 0.0f;
                //ターゲットにオフセット引いた位置に速度指定なく一瞬で移動するAPIが無いので、移動速度を算出して設定する
                owner.MoveDirection = approach_dir.normalized;
                Vector3 offset_pos = owner.MoveDirection * instantlyApproachOffset;
                Vector3 move_vec = approach_dir - offset_pos;
                move_vec.y = 0.0f;
                // Speed is chosen so one frame covers the whole move. For example, a target 10
                // ahead with offset 2 gives a move of 8, and at a delta of 0.02 the speed is 400.
                owner.MoveSpeed = move_vec.magnitude / owner.DeltaTime3D;

                //瞬間移動中に攻撃食らうと、見た目上の位置と攻撃のヒット判定位置が合わなくなるので、攻撃判定無効を有効にしておく
                owner.SetNoDamage(Singleton<TimeManager>.I.DeltaTime3D * 0.1f);
            }
        }
        else if (isTeleportationMove)
        {
            // One-shot like the instant approach. The distance moved is
            // m_TeleportationMoveDistance itself, not the distance to the target. With no target
            // it moves along the current move direction.
            isTeleportationMove = false;
            if (null != owner.TargetObject)
            {
                Vector3 _dir = owner.TargetObject.myTransform.position - owner.myTransform.position;
                _dir.y = 0.0f;
                owner.MoveDirection = _dir.normalized;
                Vector3 _moveVec = owner.MoveDirection * m_TeleportationMoveDistance;
                _moveVec.y = 0.0f;
                owner.MoveSpeed = _moveVec.magnitude / owner.DeltaTime3D;
            }
            else
            {
                owner.MoveDirection = moveRotation * owner.myTransform.forward;
                Vector3 _moveVec = owner.MoveDirection * m_TeleportationMoveDistance;
                _moveVec.y = 0.0f;
                owner.MoveSpeed = _moveVec.magnitude / owner.DeltaTime3D;
            }

            // Teleport move no damage.
            owner.SetNoDamage(m_NoDamageTime);
        }
        // Cleared desired repeat Move
        else if (owner.IsMoving == false)
        {
            // Movement direction and movement speed
            owner.MoveDirection = moveRotation * owner.myTransform.forward;            
            if (owner.IsOperableSkill)
            {
                owner.MoveSpeed = moveSpeed;
            }
            else
            {
                owner.MoveSpeed = moveSpeed * owner.MoveSpeedCoefficient;
                var userController = owner.controller as UserController;
                if (userController != null && userController.IsAcceleratedMotion)
                {
                    // Accelerated motion replaces the speed computed above.
                    owner.MoveSpeed = userController.GetMoveAccelerationSpeed();
                }
            }
        }

        // Sent each frame but throttled inside SyncActionMove.
        SyncActionMove();

        // Increment the count of frames worked during the execution of the state.
        ActionFrameCount += 1;
        return this;
    }

    // 最初のモーション貼り付け処理
    public void ApplyFirstMotion()
    {
        // Prefers the first skill action's table and falls back to the single table.
        ActionObjectTable aot = null;
        if( actions != null && actions.Count > 0 )
        {
            Action action = actions[0];
            aot = action.aot;
        }
        if( aot == null )
        {
            aot = actionObjectTable;
        }
        if( aot == null )
        {
            return;
        }
        if( aot.actionObjects.Count <= 0 )
        {
            return;
        }
        owner.animation.Play(aot.actionObjects[0].animeName);
    }

    /// <summary>
    /// Update of ActionSkill
    /// </summary>
    void UpdateSkill()
    {
        // controller が記録しているスキル実行時と状態が変わっている場合、再度登録をし直し、
        // controllerをスキルの実行状態に戻す.
        if (null != owner.controller)
        {
            // ローリング実行中は何もしない.
            // ※崩した場合、ローリング中にキャラクターを振り向く処理が実行されてしまう.
            m_isUpdateRolling = owner.controller.UpdateRolling();
            if (m_isUpdateRolling)
            {
                return;
            }
        }

        // If the animation is finished, it shifts to the next action.
        // Return skill is OnExit. since in the GameState because No action does not end is called
        if (nowPlayingActionId >= actions.Count)
        {
			if (null != owner.controller)
			{
				owner.controller.OverStateActionArray(skillId, Timer);
			}
			else if (isPlayingSkillWithoutUserController)
			{
				owner.IdleFromAction(skillId, Timer);
			}

            // 終了.
            return;
        }

        Action action = actions[nowPlayingActionId];

        // 現在のアクション情報を更新する
        if (owner.currentAttack != action.data)
        {
            owner.currentAttack = action.data;

            // Set the timing of the current attack is cancelable.
            if (skill.isCancelable)
            {
                owner.ActingAction = Character.ActingActionMode.IsCancelable;
            }
            else
            {
                owner.ActingAction = Character.ActingActionMode.Normal;
            }

            actionObjectTable = action.aot;
            isLookTarget = actionObjectTable.isLookTarget;

            owner.CleanupSensorArea();

            // トレイルON
            if (owner.EquipWeapon != null)
            {
                owner.EquipWeapon.SetTrailActive(true);
            }
        }

        // May be canceled.
        if ((owner.ActingAction == Character.ActingActionMode.Normal) || (owner.ActingAction == Character.ActingActionMode.IsCancelable))
        {
            // Update of ActionObejctTable
            if (actionObjectTable != null)
            {
                Timer = UpdateActionObjectTable(Timer);
                // A table queued by ChangeTapActionObject replaces the current one only after this
                // frame's update, with the timer restarted from 0.
                if (null != nextActionObjectTable)
                {
                    // 次のActionObjectTableがセットされてたら、そっちを再生
                    actionObjectTable = nextActionObjectTable;
                    Timer = 0.0f;
                    nextActionObjectTable = null;
                    // The swap happens after UpdateActionObjectTable may already have set the mode
                    // to None, so the mode is restored here from isCancelable.
                    if (owner.ActingAction == Character.ActingActionMode.None)
                    {
                        // この処理はUpdateActionObjectTable()の終了処理が終わってからだから
                        // ActionObjectTableを再生する時にはこの処理が呼ばれてない
                        if (skill.isCancelable)
                        {
                            owner.ActingAction = Character.ActingActionMode.IsCancelable;
                        }
                        else
                        {
                            owner.ActingAction = Character.ActingActionMode.Normal;
                        }
                    }
                }
            }
            // If you do not have the accessories does not switch
            else
            {
                owner.ActingAction = Character.ActingActionMode.None;
            }
        }

        // If you do not have the timer until sensor opens to the next action
        if (owner.ActingAction == Character.ActingActionMode.None)
        {
            //--- Coop ---
            if (IsPlayingTapActionObject())
            {
                // Update of ActionObjectTable
                if (actionObjectTable != null)
                {
                    Timer = UpdateActionObjectTable(Timer);
                }
            }
            // アクションを次に進める.
            else
            {
                nowPlayingActionId++;
            }
        }

        // AcceleratedTimeを更新する
        var userController = owner.controller as UserController;
        if (userController != null && userController.IsAcceleratedMotion)
        {
            userController.UpdateAcceleratedTime();
        }
    }
    public bool IsPlayingTapActionObject()
    {
        return(_cachedActionObject != null);
    }
    public bool PlayTapActionObject(int index)
    {
        int c = touch_actions.Count();
        if(touch_actions.Count() <= index)
            return false;
        if(c <= index)
            return false;

        Timer = 0f;
        // Switches immediately and restarts the timer, unlike ChangeTapActionObject, which defers
        // the switch to the next UpdateSkill.
        actionObjectTable = touch_actions[index].aot;
        return true;
    }
    public bool ChangeTapActionObject(int index)
    {
        int c = touch_actions.Count();
        if(touch_actions.Count() <= index)
            return false;
        if(c <= index)
            return false;

        nextActionObjectTable = touch_actions[index].aot;
        return true;
    }
	public void CacheCurrentActionObject()
	{
		// Snapshot of timer, table and mode. EndTapActionObject restores it, and
		// IsPlayingTapActionObject stays true until then.
		_cachedActionObject = new CachedActionObject(Timer, actionObjectTable, owner.ActingAction);
	}
    public void EndTapActionObject()
    {
        if(_cachedActionObject == null)
            return;

        Timer = _cachedActionObject.startTime;
        actionObjectTable = _cachedActionObject.actionObjectTable;
        owner.ActingAction = _cachedActionObject.actingActionMode;
        
        _cachedActionObject = null;

        // Runs the restored table's events up to the restored timer.
        actionObjectTable.ResumeActionObject(owner, skill, Timer);
    }
    //--- Coop ---
    public void SkipCurrentActionObject(int targetActionId)
    {
        if (nowPlayingActionId != targetActionId)
            return;

        if (nowPlayingActionId >= actions.Count)
            return;

        //アクションスキルに登録されている全アクションの合計時間を算出する
        float start_time = 0.0f;
        float end_time = 0.0f;
        // Walks all actions' objects as one timeline and moves Timer to the end of the object that
        // contains it. With durations 1.0, 0.5 and 2.0 and Timer 1.2, Timer becomes 1.5. Past the
        // last object, Timer becomes the total.
        foreach (var i in actions)
        {
            foreach (var j in i.aot.ActionObjects)
            {
                end_time = start_time + j.time;
				if (Timer < end_time)
				{
					break;
				}
                start_time = end_time;
            }
            if (Timer < end_time)
                break;
        }

        //スキップ実行
        Timer = end_time;
    }
    public void SkipCurrentActionObject(int targetActionId, int actionIndex)
    {
        if (nowPlayingActionId != targetActionId)
            return;

        if (nowPlayingActionId >= actions.Count)
            return;

        //アクションスキルの指定されているアクション番号を再生開始している時間を算出する.
        float start_time = 0.0f;
        float end_time = 0.0f;
        foreach (var i in actions)
        {
            // Sums every object of earlier actions plus the first actionIndex objects of the
            // current one, with actionIndex capped at its count. An earlier action of 2.0 and
            // current objects 1.0 and 0.5 with index 1 give 3.0.
            int count = (i == actions[nowPlayingActionId]) ? Mathf.Min(actionIndex, i.aot.ActionObjects.Count()) : i.aot.ActionObjects.Count();
            for(int j = 0; j < count; j++)
            {
                var actionObj = i.aot.ActionObjects[j];
                end_time = start_time + actionObj.time;
                start_time = end_time;
            }
            if (i == actions[nowPlayingActionId])
                break;
        }

        //スキップ実行
        Timer = end_time;
    }

    /// <summary>
    /// ActionObejctTableスキップ処理.
    /// 現在キャラが再生している ActionObjectTable のinsert終了位置になるよう
    /// タイマー値を調整する
    /// ※ Json で指定した controls を実行した後再生する.
    ///  ※ 終了間際に実行すると、 Json で指定した controls に
    ///  設定された次のひも付け処理が実行されない.
    /// </summary>
    /// <param name="index"></param>
    public void SkipCurrentAction(int index)
    {
        // Index 0 skips to the end of the current object; any other index jumps to the start of
        // that object in the current action.
        if (index == 0)
        {
            SkipCurrentActionObject(nowPlayingActionId);
        }
        else
        {
            SkipCurrentActionObject(nowPlayingActionId, index);
        }

        // Json で指定した controls を実行する.
        // ※ SkipCurrentAction は、 ３回ある独自処理の中の１回であり、他の処理もまた記述する必要があり
        // 実行か未実行か都度判定はされるがまとめて実行は出来ない為、
        // 最も設置時間の長い判定を行うこのInsert終了付近で未実行分の独自処理を全て実行しておく
        actionObjectTable.ResumeActionObject(owner, skill, Timer);
    }
    //--- Coop ---

    /// <summary>
    /// Update action object
    /// </summary>
    /// <param name="timer">Timer value</param>
    /// <returns>Timer value</returns>
    protected float UpdateActionObjectTable(float timer)
    {
        // アクションポーズ中は更新を行わない
        if (IsPauseAction)
        {
            // The timer is returned unchanged while paused, while skipping, or with no table.
            return timer;
        }

        // スキップ中なので更新をしない
        if (owner.IsSkipCurrentAction)
            return timer;

        // ActionObjectTableがない場合は冒頭時点の時間を返す
        if (actionObjectTable == null)
            return timer;


        return actionObjectTable.UpdateActionObject(owner, skill, timer, IsOutGameEffect, onChangeCurrentAction);
    }

    /// <summary>
    /// Processing when you leave the state (puppet version)
    /// </summary>
    /// <param name="next_state">State of the next shift</param>
    private void OnExitByCoopPuppet(IState next_state)
    {
        // アクションからIdle状態に戻るタイミングを判定
        CharacterStateIdle state = (next_state as CharacterStateIdle);
        if (state == null)
        {
            return;
        }

        // アイドル移行の場合にIdleの前回情報が設定されている場合のみ、時間を多少戻す
        if (state.PrevSkillId == -1)
        {
            return;
        }

        // 別のものが再生されているケースがある為、このActionが前回と一緒かを確認する
        if(state.PrevSkillId == this.skillId &&
            state.PrevActionTime > this.Timer)
        {
            // 時間を進めるだけ反映する
            // ※引数requestStateによってUpdateActionObjectTableの内部処理が変化するのを防ぐ為、呼出し状態を再設定する
            IState bkCurrentState = owner.StateContext.CurrentState;
            owner.StateContext.CurrentState = owner.StateContext.CurrentStateForOnExit;
            this.Timer = UpdateActionObjectTable(state.PrevActionTime);
            owner.StateContext.CurrentState = bkCurrentState;
        }
    }

    /// <summary>
    /// The things to do when you leave the state
    /// </summary>
    /// <param name="next_state">State of the next shift</param>
    public override void OnExit(IState next_state)
    {
		Player player = owner as Player;

        if (Singleton<CoopManager>.IsValid())
        {
            if (Singleton<CoopManager>.I.IsCoop2p && player != null)
            {
                // When this is the 2P change-return action, the object is hidden on exit.
                if (SkillPath == player.unit.GetChangeReturnActionName(player.CurrentWeaponSubType, player.jobStyleScene))
                {
                    // 2Pの切替戻には2pは会場から離れてしまうので非表示する.
                    owner.gameObject.SetActive(false);
                }
            }
            if (Singleton<CoopManager>.I.IsCoop && owner.IsPuppet)
            {
                OnExitByCoopPuppet(next_state);
            }
        }

        owner.OnActionEnd(skill);
        owner.OnActionEndAfter(this);

        // Collision delete occurred due to action
        DestroyAllAttackCollision();

        // Delete when processing is interrupted and the effects that occurred from actions remain
        if (owner.IsActingAction())
        {
            DestroyAllEffects();
        }

        if (onCompleteAction != null)
        {
            onCompleteAction();
        }

        // Change the aggregate setting to the animation component
        if (owner.animation != null)
        {
            // Undoes the AlwaysAnimate culling that ClearParameter sets for the action.
            owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }

		//--- Coop 2P Control ---
		if( player != null )
		{
			player.ResetCanUserControll();
		}
		//--- Coop 2P Control ---

        //--- Coop 2P Control ---
		if (Singleton<CharacterManager>.IsValid())
		{
			Singleton<CharacterManager>.I.RemoveActingActionPlayer(owner, SkillId);
		}
        //--- Coop 2P Control ---

        // 規定の処理を実行せず終了してしまう場合に止まれないケースがある為、終了時に停止処理を行う
        ForceExecFunction();
        // 状態を抜ける場合は動作中の処理を全て停止
        iTween.StopByName(owner.gameObject, "MoveDecelerate");
        iTween.StopByName(owner.gameObject, "MoveEase");
        iTween.StopByName(owner.gameObject, "DirectionRotateEasing");
        iTween.StopByName(owner.gameObject, "RotateMoveEasing");
    }
    /// <summary>
    /// Delete collision occurred due to action
    /// </summary>
    public void DestroyAllAttackCollision()
    {
        var attackCollisions = owner.GetComponentsInChildren<AttackCollision>(true);
        foreach (var attackCollision in attackCollisions)
        {
            // GetComponentsInChildren with true also finds inactive children. Only collisions this
            // owner created are released.
            if (owner != attackCollision.Attacker)
                continue;

            attackCollision.Release();
        }
    }

    // 状態を抜ける時に残留しているエフェクトを除去する
    public void DestroyAllEffects()
    {
        if (null != actionObjectTable)
        {
            actionObjectTable.DestroyAllEffects(owner);
        }
    }
    /// <summary>
    /// Returns elapsed time since the beginning of the action. we return the time current the action object end
    /// </summary>
    /// <returns></returns>
    public float GetCurrentActionObjectEndTime()
    {
        //アクションスキルに登録されているアクションを反映する
        float endTime = 0.0f;
        foreach (var i in actions)
        {
            foreach (var t in i.aot.actionObjects)
            {
                endTime += t.time;

                // Returns the running total up to and including the current action's current
                // object. Durations 1.0 and 0.5 with the second current give 1.5. If the object is
                // never found, this returns 0.
                if (t == actions[nowPlayingActionId].aot.currentActionObj)
                {
                    //現在ActionObject位置を考慮して加算した値を返す
                    return endTime;
                }
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// 現在参加しているActionObjectのアニメーションを強制終了する
    /// </summary>
    public void ForcePlayNextAction()
    {
        // Places Timer 1/30 of a second past the end of the current object.
        const float AddingTime = 0.033333335f;
        Timer = GetCurrentActionObjectEndTime() + AddingTime;
    }

    /// <summary>
    /// 現在参加しているActionObjectのアニメーションを強制終了する
    /// </summary>
    /// <param name="time">タイマーに足す時間</param>
    public void ForcePlayNextAction(float time)
    {
        float exec_timer = GetCurrentActionObjectEndTime() + time;
        // Timer only moves forward.
        if(exec_timer > this.Timer)
            this.Timer = exec_timer;
    }
    
    /// <summary>
    /// 指定した位置まで移動させる
    /// </summary>
    /// <param name="exe_name">登録されてる関数の名前</param>
    /// <param name="pointId">判定タイミングの番号</param>
    public void SkipSpecificPoint(string exe_name, int pointId)
    {
        //アクションスキルに登録されているアクションを反映する
        float endTime = 0.0f;
        foreach (var i in actions)
        {
            foreach (var t in i.aot.actionObjects)
            {
                //Event中で指定したポイントの時間まで進める
                foreach (var evt in t.events)
                {
                    foreach (var exe in evt.actions)
                    {
                        //指定した場所に一致したら
                        if (exe.name == exe_name)
                        {
                            // The first argument must parse as an integer. Timer jumps to the
                            // first matching point later than the current Timer and never moves
                            // back.
                            if (int.Parse(exe.args[0]) == pointId)
                            {
                                endTime += evt.time;
                                if (endTime > this.Timer)
                                {
                                    this.Timer = endTime;
                                    return;
                                }
                            }
                        }
                    }
                }

                endTime += t.time;
            }
        }
    }

    /// <summary>
    /// Calculate the starting rotation and position
    /// </summary>
    protected void CalcInitialRotationAndPosition()
    {
        // Calculating the initial position
        // The starting position
        initialPosition = owner.myTransform.position;

        // When does looking at the target, in order to match the direction of the target, Calculate the initial rotation
        if (isLookTarget && (null != owner.TargetObject))
        {
            Vector3 dir = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;

            // Target facing flag would be reversed
            if (isTargetReverceRotate)
            {
                dir *= -1.0f;
            }

            dir.y = 0.0f;
            initialRotation = Util.LookRotation(dir).eulerAngles.y;
        }
        //If not, calculate the rotation amount of the original rotation
        else
        {
            initialRotation = owner.myTransform.rotation.eulerAngles.y;
        }
    }

    /// <summary>
    /// 人工知能が思考するかを取得します.
    /// </summary>
    /// <returns>人工知能が思考するか.</returns>
    public override bool IsThinkingValid()
    {
        return isThinkingValid;
    }

    /// <summary>
    /// Forcibly execute the function that is registered in the action object.
    /// </summary>
    protected virtual void ForceExecFunction()
    {
        // A current table takes priority. Actions are only converted when IsAbsolutePlay is set
        // and nowPlayingActionId is within range.
        if (null != actionObjectTable)
        {
            // It is being executed in the action of the object.
            // Forcibly execute the function that is registered in the action object.
            actionObjectTable.ForceExecActionObject(owner, skill, Timer, IsAbsolutePlay);
        }
        // When it is an action skill
        // Forcibly execute the function after converting to the action of the object.
        else if (IsAbsolutePlay && actions != null && this.nowPlayingActionId < actions.Count && actions[this.nowPlayingActionId] != null)
        {
            // Set only while the forced execution runs, and reset to -1 afterwards.
            owner.ForceExecActionSkillId = SkillId;

            Action action = actions[this.nowPlayingActionId];

            // Update the current action information
            owner.currentAttack = action.data;

            // Conversion to ActionObjectTable
            actionObjectTable = action.aot;
            actionObjectTable.ForceExecActionObject(owner, skill, Timer, IsAbsolutePlay);

            owner.ForceExecActionSkillId = -1;
        }
    }
}
