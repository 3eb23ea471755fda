public partial class Monster_2125 : BossMonster {
    /// <summary>
    /// Damage-data key registered in Start; callbacks with this key count down the flinch counter.
    /// </summary>
    private const int DAMAGE_DATA_PARAM_KEY = 0;
    private const string DAMAGE_DATA_PARAM_MESSAGE = "FlinchDamage";

    /// <summary>
    /// Action names returned by ForceExecActionObjectName.
    /// </summary>
    static readonly string[] EXEC_ACTION_OBJECT_NAME_TBL = new string[] {
        "SetTargetable",
        "SetHitMode",
        "RequestAllCharacterNoDamage",
    };
	
	/// <summary>
	/// Qualifying hits left before "FlinchDamage" is sent; it starts at the barrier life.
	/// </summary>
	private int m_flinchCount = 0;

    public override string[] ForceExecActionObjectName()
    {
        return EXEC_ACTION_OBJECT_NAME_TBL;
    }

    #region Mono

    protected override void Start()
    {
        // All three registrations use key 0, so sword, double-sword and counter hits all reach the
        // countdown in DamageDataParamCallBack.
        SetDamageDataParamWeaponType(DAMAGE_DATA_PARAM_KEY, Refer.WeaponType.Sword);
        SetDamageDataParamWeaponType(DAMAGE_DATA_PARAM_KEY, Refer.WeaponType.DoubleSword);
        SetDamageDataParamSpecialActionType(DAMAGE_DATA_PARAM_KEY, Refer.SpecialActionType.Counter);

        ResetFlinchCount();

        base.Start();

        // The avoid-instant-death target HP is 1.
        SetAvoidInstantDeathTargetHp(1);
    }

    protected override void Update()
    {
        base.Update ();

        // 低HP時に気絶を解除する.
        if (Hp <= 1 && behaviourAvoidInstantDeath != null) {
            // Stun and superior faint are cleared only while the avoid-instant-death behaviour
            // still exists; after StartSeriousMode removes it, they are left alone.
            if (IsStatusActive(Refer.Status.Stun)) {
                StatusEnd (Refer.Status.Stun);
            }
            if (IsStatusActive(Refer.Status.SuperiorFaint)) {
                StatusEnd(Refer.Status.SuperiorFaint);
            }
        }
    }

    #endregion

    #region DamegedDown Param

    public override void DamageDataParamCallBack(DamageDataParam param, DamageData damageData)
    {
        if (param.Key == DAMAGE_DATA_PARAM_KEY) {
            // For example, with a barrier life of 3, the third key-0 callback sends "FlinchDamage"
            // once. Later hits keep the count at 0 and send nothing until ResetFlinchCount runs.
            // The base callback always runs.
            if (m_flinchCount > 0) {
                m_flinchCount--;
                if (m_flinchCount == 0) {
                    OnMessageTrriger(DAMAGE_DATA_PARAM_MESSAGE);
                }
            }
        }

        base.DamageDataParamCallBack(param, damageData);
    }

    void ResetFlinchCount()
    {
        // The barrier life is the start value; 0 or less means the message is never sent.
        m_flinchCount = GetMonsterBarrierLife();
    }

    public override void OnAvoidInstantDeath()
    {
        // Sends "OnTargetHP" instead of any base handling.
        OnMessageTrriger ("OnTargetHP");
    }

    public override void SetupBehaviour ()
    {
        // Both behaviours are created before the base setup runs.
        behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
        behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
        base.SetupBehaviour();
    }

    #endregion

    public override string[] GetSpeedUpMotionNameList() {
        return new string[] {
			GetMotionNameWithMotionList(MotionIndex.ATTACK),
			GetMotionNameWithMotionList(MotionIndex.ATTACK2),
            GetMotionNameWithMotionList(MotionIndex.ATTACK3),
            GetMotionNameWithMotionList(MotionIndex.ANGRY_BREATH),
            GetMotionNameWithMotionList(MotionIndex.ANGRY_BLACK_HOLE),
            GetMotionNameWithMotionList(MotionIndex.ANGRY_FLOOD),
		};
	}
	
    /// <summary>
    /// 歩いてるモーションで走るようにする.
    /// </summary>
    public override void PlayMotionRun()
    {
        // Run uses the walk motion.
        base.PlayMotionWalk();
    }

    /// <summary>
    /// だめーじモーションなし.
    /// </summary>
    public override void PlayMotionDamage()
    {
    }

    void StartSeriousMode()
    {
        // Removes the avoid-instant-death behaviour and clears the field, which also stops the
        // low-HP stun release in Update.
        if (behaviourAvoidInstantDeath != null) {
            RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
            behaviourAvoidInstantDeath = null;
        }

        // A heal of MaxHp on itself, applied only when not synchronized, or on the original or
        // standalone instance.
        HealData data = new HealData(MaxHp, false, null, Refer.AttackTarget.Myself, false, false, true);
        if (!CoopManager.IsSynchronize || this.IsOriginal || this.IsStandalone) {
            Heal(data);
        }

        // Removing key 0 ends the flinch countdown.
        RemoveDamageDataParam(DAMAGE_DATA_PARAM_KEY);
    }

    protected override bool CanKnockBack()
    {
        // ノックバックを行わない.
        return false;
    }

    #region HpBar

    public override void ShowHpBar(float time)
    {
        // While hidden, no HP bar is shown.
        if (!IsVisible) return;
        base.ShowHpBar(time);
    }

    #endregion

    /// <summary>
    /// ワープ開始アニメーション終了時の処理.
    /// </summary>
    public override void OnWarpStartAnimationFinish()
    {
        Visible(false);
    }

    /// <summary>
    /// ワープ終了アニメーション開始時の処理.
    /// </summary>
    public override void OnWarpEndAnimationBegin()
    {
        // When the warp ends, the position is synced, move speed is set to zero, and the boss is
        // rendered again, made hittable and made visible.
        SyncWarpPosition();
        MoveSpeed = 0.0f;
        SetShowRender(true);
        SetHitMode(true);
        Visible(true);
    }

    protected override void SetStatusEffectVisible(bool visible)
    {
        var list = this.GetStatusList();
        foreach (var status in list) {
            if (status == null) continue;

            // 怯み硬直のエフェクトは除外.
            if (status == GetStatus(Refer.Status.ForcedCancelAttack)) {
                continue;
            }

            if (visible) {
                status.PlayEffectByOwner();
            } else {
                status.DestroyEffectByOwner();
            }
        }
    }
}
