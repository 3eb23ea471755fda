/*
 * Runs a boss that has walk and fly modes. A mode parameter, seeded from the parity of the stage
 * AI value, chooses whether idle, walk, damage, stun and die use the base motions or the "_02" fly
 * set. The boss links to a pair monster found in its group and fires rings of satellite bullets,
 * whose distances come from attack-table hit data. Special attacks switch the target mode while
 * they run, and angry and lost-target states are kept as parameters. On a lost target, the room
 * owner broadcasts the boss position, and incoming lost-target bool packets replay LostTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Monster_2124 : BossMonster {
    /// <summary>
    /// Values of the mode parameter, with 0 for walk and 1 for fly. IsWalkModeType checks only for
    /// 0, so any other value plays fly motions.
    /// </summary>
    enum ModeType{
        Walk = 0,
        Fly,
    }

	const string PARAMETER_KEY_MODE = "ParameterKey_Mode";
    const string PARAMETER_KEY_ANGRY = "ParameterKey_Angry";
    const string PARAMETER_KEY_ANGRY_MODE = "ParameterKey_AngryMode";//浮遊怒り時は怯み無視.
	const string PARAMETER_KEY_USE_SPECIAL_ATTACK = "ParameterKey_UseSpecialAttack";
	const string PARAMETER_KEY_CREATE_BULLET = "ParameterKey_CreateBullet";
	const string PARAMETER_KEY_LOST_TARGET = "ParameterKey_LostTarget";
	const string PARAMETER_KEY_PAIR_SKILL = "ParameterKey_PairSkill";
	
	/// <summary>
	/// Values passed to GetEnemySkillId to get each action's skill id.
	/// </summary>
	enum MonsterAction
    {
        BlackWarrior_CatchAttack = 2,
		BlackWarrior_Angry = 3,
        BlackWarrior_SpecialAttack = 4,
        WhiteWarrior_Angry = 5,
        WhiteWarrior_SpecialAttack = 6,
        SatelliteBullet = 10,
	}
	/// <summary>
	/// Projectile weapon ids that GetBulletIds walks through with Enum.GetValues.
	/// </summary>
	public enum SatelliteBulletIDs
	{
		BLACK_WARRIOR = 1689,
		WHITE_WARRIOR = 1690,
	};

	/// <summary>
	/// Filled in Start from GetChangeDefaultMotionList; while it is null, PlayChangeMotion returns
	/// false.
	/// </summary>
	private string[] m_flyModeAnimationList = null;
	/// <summary>
	/// First hit data of the SatelliteBullet skill; it stays null if the attack table has no entry.
	/// </summary>
	private AttackTable.HitData m_satelliteBulletsHitData = null;
	/// <summary>
	/// -1 means no look mode has been chosen, so the first valid ChangeLookMode call always
	/// applies.
	/// </summary>
	private int m_CameraLookMode = -1;

	/// <summary>
	/// True from the start of a special attack until its end.
	/// </summary>
	private bool IsCameraChange = false;
	
	private string[] execActionObjectName = new string[] {
        "SetHitMode",
        "SetTargetable",
        "CreateSatelliteBullet",
		"ReleaseAllCatchCharacter",
		"SetupRotateSpeed",
		"InitRotate",
        "Angry",
	};
	
	/// <summary>
	/// Bullets of the current ring; ClearSatelliteBullet releases them before a new ring is made.
	/// </summary>
	List<SatelliteBulletController> m_satelliteBullets = new List<SatelliteBulletController>();

	#region Query

	/// <summary>
	/// PlayChangeMotion reads this array by the integer value of Monster.DefaultMotionId, so the
	/// order here has to follow that enum.
	/// </summary>
	string[] GetChangeDefaultMotionList() {
		return new string[] {
			GetMotionNameWithMotionList((int)MotionIndex.IDLE_02),
			GetMotionNameWithMotionList((int)MotionIndex.WALK_02),
			GetMotionNameWithMotionList((int)MotionIndex.DAMAGE_02),
			GetMotionNameWithMotionList((int)MotionIndex.IDLE_STAN_02),
			GetMotionNameWithMotionList((int)MotionIndex.DIE_02),
		};
	}
	
	/// <summary>
	/// Builds a new array on each call, listing the eight attack motions the speed-up applies to.
	/// </summary>
	public override string[] GetSpeedUpMotionNameList() {
		return new string[] {
			GetMotionNameWithMotionList((int)MotionIndex.HAND_WARS_BIG),
			GetMotionNameWithMotionList((int)MotionIndex.HAND_WARS_BIG2),
			GetMotionNameWithMotionList((int)MotionIndex.MOUTH_WARS_BIG),
			GetMotionNameWithMotionList((int)MotionIndex.HAND_ANGRY),
			GetMotionNameWithMotionList((int)MotionIndex.HAND_ANGRY2),
			GetMotionNameWithMotionList((int)MotionIndex.EMIT_BIND_WARS),
			GetMotionNameWithMotionList((int)MotionIndex.HAND_WARS_BIG_NEW),
			GetMotionNameWithMotionList((int)MotionIndex.HAND_WARS_BIG2_NEW),
		};
	}
	
	/// <summary>
	/// Returns an empty list while ProjectileWeaponManager is not valid. Otherwise it returns one
	/// prefab id per SatelliteBulletIDs value, in enum order.
	/// </summary>
	public static List<int> GetBulletIds()
	{
		var list = new List<int>();
		
		if (!ProjectileWeaponManager.IsValid()) { return list; }
		
		// enumの作り.
		var values = System.Enum.GetValues(typeof(SatelliteBulletIDs));
		foreach(SatelliteBulletIDs bullet in values)
		{
			var projectileWeapon = ProjectileWeaponManager.I.GetProjectileWeapon((int)bullet);
			list.Add(projectileWeapon.prefabId);
		}
		return list;
	}
	
	bool IsWalkModeType() {
		return GetParameter<int>(PARAMETER_KEY_MODE) == (int)ModeType.Walk;
	}

    bool IsAngryAttack(int id)
    {
        // Compares the id with the skill ids of both warriors' angry actions.
        return id == GetEnemySkillId((int)MonsterAction.BlackWarrior_Angry)
            || id == GetEnemySkillId((int)MonsterAction.WhiteWarrior_Angry);
    }

	bool IsSpecialAttack(int id) {
        return id == GetEnemySkillId((int)MonsterAction.BlackWarrior_CatchAttack)
            || id == GetEnemySkillId((int)MonsterAction.BlackWarrior_SpecialAttack)
            || id == GetEnemySkillId((int)MonsterAction.WhiteWarrior_SpecialAttack);
	}
	#endregion
	
    #region Move
    /// <summary>
    /// Returns false if the fly list is missing, too short for the id, or empty at that slot. In
    /// each case the calling PlayMotion override falls back to the base motion.
    /// </summary>
    bool PlayChangeMotion(Monster.DefaultMotionId target) {
		if (m_flyModeAnimationList == null) return false;
		if (m_flyModeAnimationList.Length <= (int)target) return false;
		if (string.IsNullOrEmpty(m_flyModeAnimationList[(int)target])) return false;
		currentAnimationName = m_flyModeAnimationList[(int)target];
		Motion.CrossFade(animation, currentAnimationName, -1.0f);
		return true;
	}
	#endregion

	#region Action
	public override string[] ForceExecActionObjectName() {
		return execActionObjectName;
	}
	#endregion
	
	#region Animation 
	/// <summary>
	/// In walk mode the base motion plays. In fly mode the list entry plays if PlayChangeMotion
	/// finds one, and the base motion plays if not. The four overrides below follow the same rule.
	/// </summary>
	public override void PlayMotionIdle ()
	{
		if (IsWalkModeType()) {
			base.PlayMotionIdle();
		} else if (!PlayChangeMotion(Monster.DefaultMotionId.Idle)) {
			base.PlayMotionIdle();
		}
	}

	public override void PlayMotionWalk ()
	{
		if (IsWalkModeType()) {
			base.PlayMotionWalk();
		} else if (!PlayChangeMotion(Monster.DefaultMotionId.Walk)) {
			base.PlayMotionWalk();
		}
	}

	public override void PlayMotionDamage ()
	{
		if (IsWalkModeType()) {
			base.PlayMotionDamage();
		} else if (!PlayChangeMotion(Monster.DefaultMotionId.Damage)) {
			base.PlayMotionDamage();
		}
	}


	public override void PlayMotionIdleStun ()
	{
		if (IsWalkModeType()) {
			base.PlayMotionIdleStun();
		} else if (!PlayChangeMotion(Monster.DefaultMotionId.IdleStan)) {
			base.PlayMotionIdleStun();
		}
	}
	
	public override void PlayMotionDie ()
	{
		if (IsWalkModeType()) {
			base.PlayMotionDie();
		} else if (!PlayChangeMotion(Monster.DefaultMotionId.Die)) {
			base.PlayMotionDie();
		}
	}
	
	#endregion
	
	#region Mono
	protected override void Start()
	{
		base.Start();
		// The fly list is built after base.Start; InitMonsterParameter then sets the mode that
		// decides whether the list is used.
		m_flyModeAnimationList = GetChangeDefaultMotionList();
		InitMonsterParameter();
		// The pair lookup runs once right away and again every Update until a pair is found.
		SetPairMonster();
		UpdatePairMonster();
		// The hit data must be cached before CreateSatelliteBullet runs, since
		// ShootSatelliteBullet reads it.
		SetSatelliteBulletHitData();
	}
	
	public override void SetupBehaviour()
	{
		// After the base behaviours, adds attack-speed, move-speed and pair-monster behaviours.
		// Each result is cast with as, so a behaviour of another type leaves that field null.
		base.SetupBehaviour();
		
		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		behaviourMoveSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
		behaviourPairMonster = CreateBehaviour(MonsterBehaviour.BehaviourType.PairMonster) as MonsterBehaviourPairMonster;
	}
	
	protected override void Update()
	{
		base.Update();
		UpdatePairMonster();
	}
	#endregion
	
	#region Mode
	void InitMonsterParameter()
	{
		// Defaults are written first, so every key has a value even without stage data.
		SetParameter<int>(PARAMETER_KEY_MODE, (int)ModeType.Walk);
        SetParameter<bool>(PARAMETER_KEY_ANGRY, false);
        SetParameter<bool>(PARAMETER_KEY_ANGRY_MODE, false);
		SetParameter<bool>(PARAMETER_KEY_CREATE_BULLET, false);
		SetParameter<bool>(PARAMETER_KEY_LOST_TARGET, false);

		if (stageEnemyData != null) {
			// For example, ai 3 gives 3 % 2 = 1 (fly) and ai 4 gives 0 (walk); SetParameter and
			// SetParameterInt receive the same value.
			var ai = (int)stageEnemyData.param.ai;
			SetParameter<int>(PARAMETER_KEY_MODE, ai % 2);
			SetParameterInt(PARAMETER_KEY_MODE, ai % 2);
		}
	}
	
	void SetEnemyModeParameter(int mode) {
		// Sets the mode through SetParameterInt only.
		SetParameterInt(PARAMETER_KEY_MODE, mode);
	}
	#endregion
	
	#region 影処理
	
	/// <summary>
	/// 影用意.
	/// </summary>
	protected override void SetupShadow()
	{
		if (shadows.Count == 0) {
			string[] searchNames = { "Root" };
			SearchShadows(searchNames, myTransform, ref shadows);
		}
		
		// Uses a fixed shadow radius of 0.9.
		base.SetupShadow (0.9f, false);
	}
	
	#endregion 影処理
	
	#region PairMonster
	
	void UpdatePairMonster()
	{
		// ペア設定参照がない、既にモンスターの生成用データが無い場合は処理しない
		if (m_PairMonsterData == null) { return; }
		
		// Once a pair is set, the search stops.
		if (PairMonster == null)
		{
	        // Scans the group for an enemy whose stageEnemyData is the pair data. A match that is
	        // not a Monster becomes null through as, and the scan repeats next frame.
	        var monster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => {
				return o.stageEnemyData == m_PairMonsterData;
			}) as Monster;
			if (monster != null) {
				SetPairMosnterData(monster);
			}
		}
	}
	
	#endregion
	
	#region Attack
    void SetSatelliteBulletHitData() {
        int skillId = GetEnemySkillId((int)MonsterAction.SatelliteBullet);
        // Reads the entry indexed by skill id; a null entry leaves the hit data null.
        var data = AttackTable.Datas[skillId];
        if (data == null) return;

        // Only the first hit data is used.
        m_satelliteBulletsHitData = data.hitDatas[0];
    }

    void CreateSatelliteBullet(int createNum)
    {
        // The previous ring is released first, so at most one ring is tracked.
        ClearSatelliteBullet();

        // The create-bullet flag is set even when createNum is 0 or no bullet comes back.
        SetParameter<bool>(PARAMETER_KEY_CREATE_BULLET, true);
        for (int i = 0; i < createNum; i++) {
            // Bullets are spaced evenly: createNum 4 gives 0, 90, 180 and 270 degrees, and 3 gives
            // 0, 120 and 240. With 0 the loop body never runs.
            float rotateY = (360f / createNum) * i;

            var bullet = ShootSatelliteBullet(rotateY);
            if (bullet != null){
                m_satelliteBullets.Add(bullet);
            }
        }
    }

    SatelliteBulletController ShootSatelliteBullet(float rotateY) {
        // The hit data's num0 is the bullet type passed to Shoot.
        int bulletId = m_satelliteBulletsHitData.num0;

        // Every bullet is shot with rotateY 0 and no offset; its own angle is set afterwards
        // through DefaultAngle.
        var bulletController = Shoot(hitId: 1, type: bulletId, speed: 2f,
                                     rotateY: 0f, name: string.Empty, offset: Vector3.zero,
                                     chaseFlag: false, distanceDamageRate: 0f);

        // A Shoot result that is not a SatelliteBulletController becomes null and is not kept.
        var bullet = bulletController as SatelliteBulletController;
        if (null != bullet) {
            bullet.DefaultAngle = rotateY;
            if (m_satelliteBulletsHitData != null) {
                // Num1 and Num2 are divided by 100, so 150 and 300 give 1.5 and 3.0.
                bullet.MinDistance = m_satelliteBulletsHitData.Num1 / 100.0f;
                bullet.MaxDistance = m_satelliteBulletsHitData.Num2 / 100.0f;
            }
        }

        return bullet;
    }

    /// <summary>
    /// Release is called on each stored bullet before the list is emptied.
    /// </summary>
    void ClearSatelliteBullet() {
        for (int i = 0; i < m_satelliteBullets.Count; ++i) {
            m_satelliteBullets[i].Release();
        }
        m_satelliteBullets.Clear();
    }
	#endregion
	
	#region PairMonster
    public void OnPairMonsterDead()
    {
        // The pair's death switches on angry mode through SetParameterBool.
        SetParameterBool(PARAMETER_KEY_ANGRY_MODE, true);
    }
    #endregion
	
	#region Status
	protected override void OnStartAngry()
    {
		base.OnStartAngry();
        // After the base handling, force-attack mode is turned on and the angry parameter is set.
        IsForceAttackMode = true;
		SetParameterBool(PARAMETER_KEY_ANGRY, true);
	}

    /// <summary>
    /// Returns a fixed effect id.
    /// </summary>
    public override int AngryEffectId
    { 
        get { return 15469; }
    }

    public override Transform AngryEffectParent
    {
        get
        {
            // Uses "ShadowRoot" when it is found, and the base parent when it is not.
            Transform transform = SearchTransform("ShadowRoot");
            return transform != null ? transform : base.AngryEffectParent;
        }
    }
	#endregion
	
	#region CameraLook
	void ChangeLookMode(int mode) {
		// For example, with three LookMode names only 0, 1 and 2 pass. A mode equal to the current
		// one is skipped, so the camera is not reassigned.
		if (mode < 0 || System.Enum.GetNames(typeof(FieldCamera.LookMode)).Length <= mode) { return; }
		if (m_CameraLookMode == mode) { return; }

		m_CameraLookMode = mode;
		StageManager.I.mainCamera.lookMode = (FieldCamera.LookMode)mode;
	}
	#endregion
	
	#region Release
	protected override void ReleaseAllCatchCharacter(bool isLast = false) {
		// Only forwards to the base.
		base.ReleaseAllCatchCharacter(isLast);
	}
	#endregion

    #region LostTarget

    public override void LostTarget()
    {
        base.LostTarget();
        // The lost-target flag is set before the position sync.
        SetParameterBool(PARAMETER_KEY_LOST_TARGET, true);

        // 強制移動でターゲットを見失った場合は座標を同期する
        SyncLostTargetPosition();
    }

    /// <summary>
    /// ターゲットを見失った場合は座標を同期する
    /// </summary>
    void SyncLostTargetPosition()
    {
        // Only the room owner of a synchronized session sends; offline play or a non-owner sends
        // nothing. The packet holds the position and the Y rotation.
        if (CoopManager.IsSynchronize && CoopManager.I.IsRoomOwner())
        {
            var send = new Coop_Model_Position();
            send.position = myTransform.position;
            send.direction = myTransform.rotation.eulerAngles.y;
            send.dest_object_id = StageManager.I.GetStageObjectId(this);

            CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(send);
        }
    }

    //! 協力：パケット受信
    override public bool HandleCoopEvent(Coop_Model_Base model)
    {
        // Packets other than monster bool parameters go straight to the base.
        if (model.packet_type != PACKET_TYPE.MONSTER_PARAMETER_BOOL)
        {
            return base.HandleCoopEvent(model);
        }

        // モンスター真偽値パケット.
        Coop_Model_MonsterParameterBool push_bool_param_model = model as Coop_Model_MonsterParameterBool;
        // A bool packet with the lost-target key runs LostTarget locally; its BoolValue is not
        // read.
        if (push_bool_param_model != null
            && push_bool_param_model.Key == PARAMETER_KEY_LOST_TARGET)
        {
            // プレイヤーが逃げた
            LostTarget();
            return true;
        }
        // Bool packets with any other key fall through to the base.
        return base.HandleCoopEvent(model);
    }

    #endregion

    #region ActionEvent
    public override void OnActionStart(ActionSkillTable.Data skill) {
		base.OnActionStart(skill);
		
		// Special attacks switch targeting to NearEnemyCheckCatch for their duration.
		if (IsSpecialAttack(skill.skillId)) {
            IsCameraChange = true;
            controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill) {
		base.OnActionEnd(skill);
		
		// The end of a special attack restores MaxHate targeting. The end of an angry attack sets
		// angry mode through SetParameter.
		if (IsSpecialAttack(skill.skillId)) {
		    IsCameraChange = false;
            controller.targetMode = ControllerBase.TargetMode.MaxHate;
		} else if (IsAngryAttack(skill.skillId)) {
            SetParameter<bool>(PARAMETER_KEY_ANGRY_MODE, true);
	    }

        // Rotate speed is reset after every action, whatever its type.
        RotateSpeed = GetDefaultRotateSpeed();
	}
	#endregion

	#region PairSkill
	/// <summary>
	/// Copies the pair's pair-skill flag into this monster, and skips this when there is no pair or
	/// the pair is dead.
	/// </summary>
	void PairMonsterSkillCheck() {
		if (PairMonster == null) { return; }
        if (PairMonster.IsDead()) { return; }

		SetParameter<bool>(PARAMETER_KEY_PAIR_SKILL, PairMonster.GetParameter<bool>(PARAMETER_KEY_PAIR_SKILL));
	}

	void ForcePairMonsterAction() {
		if (PairMonster == null) { return ; }
        if (PairMonster.IsDead()) { return ; }

		// Sends the "OnForceAction" message to a living pair.
		PairMonster.OnMessageTrriger("OnForceAction");
	}
	#endregion

}
