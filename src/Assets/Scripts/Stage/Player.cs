/*
 * Handles a player's in-battle reactions and side systems. Kill, damage and skill events grant HP,
 * SP and stacking buffs, and a kill also stacks the kill buff on other players that hold one.
 * Skill bans and cooldowns are looked up per slot, and the strongest penetrate type granted by
 * passive skills is kept. Opposing characters can be pulled toward this player, and the player can
 * switch collision layers for teleport and no-hit modes. Carryable objects are picked up and
 * dropped through carrying statuses, and a removal is broadcast to the coop room before it is
 * applied locally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;



// プレイヤー
public partial class Player : Character
{
    /// <summary>
    /// Only forwards the appear event to the RuleNoChange status. Nothing happens when that status
    /// is absent.
    /// </summary>
    public void OnOptionalAppear()
    {
        CharacterStatusRuleNoChange status = GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;

        if (status != null)
        {
            status.OnOptionalAppear();
        }
    }

    /// <summary>
    /// Runs every frame while skill 2 accepts taps. Time is measured with DeltaTime3D, and
    /// StopTapOnSkill2 is called once touchableTimer reaches touchableLimitTime.
    /// </summary>
    private void UpdateTouchableStateOnSkill2()
    {
        if (IsStartMissAction)
        {
            // A tap during a shown miss is used to skip that display. Returning here leaves the
            // timers untouched for this frame.
            bool isSkipViewableMissAction = OnTapOnMiss();
            if (isSkipViewableMissAction)
            {
                IsSkipMissAction = true;

                // ミスったあと表示がリセットされるのを防ぐため表示中はスキップ発動しない
                return;
            }
            else
            {
                IsStartMissAction = false;
            }
        }

        float delta = Singleton<TimeManager>.I.DeltaTime3D;
        touchableTimer += delta;

        // tapInvalidTimer only counts down while positive, so it ends at zero or slightly below.
        if (tapInvalidTimer > 0f)
        {
            tapInvalidTimer -= delta;
        }

        if (touchableTimer >= touchableLimitTime)
        {
            StopTapOnSkill2();
        }

        // AI friends tap at evenly spaced times. With touchableLimitTime 3 and maxTapNumOnSkill 6
        // the spacing is 0.5, so when tapNumOnSkill is 2 the threshold is 1.0 seconds.
        if (controller is FriendAIController)
        {
            float idealSuccessFrequency = touchableLimitTime / maxTapNumOnSkill;

            if (touchableTimer >= tapNumOnSkill * idealSuccessFrequency)
            {
                // No tap is made while successTime is still ahead of the timer.
                if (successTime > touchableTimer)
                {
                    return;
                }

                // タップ
                OnTapOnSkill2(UnityEngine.Vector2.zero);
            }
        }
    }

    public override void OnKill(Character character)
    {
        // A null victim returns before anything is counted.
        if (character == null)
        {
            return;
        }

        // killCount goes up before the statuses and the base class are told of the kill, so they
        // already see the new count.
        killCount++;

        ForEachStatus((CharacterStatus s) =>
        {
            s.OnKill(character);
        });

        base.OnKill(character);
    }

    public override void OnKillGain(Character character)
    {
        // HP and SP gains are tried only when at least one multi-kill condition exists. Whether
        // anything is actually gained depends on killCount inside GainHP and GainSP.
        if (multiKillGainConditions.Any())
        {
            GainHP();
            GainSP();
        }

        if (hasKillBuff)
        {
            GainOnKillBuff();
        }

        // Runs on every kill, whatever this player's own flags are.
        OnKillGainBuffCharacters();
    }

    // キルゲイン処理を起動中の味方 全員のバフカウントを加算。(ultDark_death_AT1_paraboraSickle.csより)
    private void OnKillGainBuffCharacters()
    {
        // Without a valid CharacterManager there is no list to read.
        if (!Singleton<CharacterManager>.IsValid())
        {
            return;
        }

        foreach (Character c in Singleton<CharacterManager>.I.HasKillBuffCharacters)
        {
            Player p = c as Player;
            if (p == null)
            {
                continue;
            }

            // This player is skipped because its own buff was already handled by GainOnKillBuff in
            // OnKillGain.
            if (p == this)
            {
                continue;
            }

            if (!p.gameObject.activeSelf)
            {
                continue;
            }

            p.GainOnKillBuff();
        }
    }

    /// <summary>
    /// Needs both the flag and a buff object. A set flag with a null buff counts as invalid.
    /// </summary>
    bool IsGainBuffValid()
    {
        return (hasKillBuff && OnKillBuff != null);
    }

    public void GainOnKillBuff()
    {
        if (!IsGainBuffValid())
        {
            return;
        }

        // StackBuff reports whether a stack was added, and the effect plays only then. The kill
        // buff receives this player, while the action skill buffs below pass null.
        bool isGained = OnKillBuff.StackBuff(this);
        if (isGained)
        {
            PlayGainBuffEffect();
        }
    }

    bool IsOnDamageBuffValid()
    {
        return (hasOnDamageBuff && OnDamageBuff != null);
    }

    public void OnDamageGain()
    {
        if (!IsOnDamageBuffValid())
        {
            return;
        }

        bool isGained = OnDamageBuff.StackBuff();
        if (isGained)
        {
            PlayGainBuffEffect();
        }
    }

    bool IsOnActionSkillBuffValid()
    {
        return (hasOnActionSkillBuff && OnActionSkillBuff != null);
    }

    /// <summary>
    /// The same rule as the other validity checks, written as early returns: the flag must be set
    /// and the buff object must exist.
    /// </summary>
    bool IsOnActionHpConditionAndUseSkillBuffValid()
    {
        if (hasOnActionHpConditionAndUseSkillBuff == false)
        {
            return false;
        }

        if (OnActionHpConditionAndUseSkillBuff == null)
        {
            return false;
        }

        return true;
    }

    public void OnActionSkillGain()
    {
        if (!IsOnActionSkillBuffValid())
        {
            return;
        }

        bool isGained = OnActionSkillBuff.StackBuff(null);
        if (isGained)
        {
            PlayGainBuffEffect();
        }
    }

    public void OnActionHpConditionAndUseSkillGain()
    {
        if (!IsOnActionHpConditionAndUseSkillBuffValid())
        {
            return;
        }

        bool isGained = OnActionHpConditionAndUseSkillBuff.StackBuff(null);
        if (isGained)
        {
            PlayGainBuffEffect();
        }
    }


    /// <summary>
    /// Spawns a fixed effect at the player. It is reparented with zero local offset and unit scale,
    /// and isDependRotation is false.
    /// </summary>
    void PlayGainBuffEffect()
    {
        int effectIndex = 1497;
        EffectController effect = Singleton<EffectManager>.I.Create(effectIndex, myTransform);
        if (effect != null)
        {
            effect.Parent = myTransform;
            effect.LocalPosition = Vector3.zero;
            effect.LocalScale = Vector3.one;
            effect.isDependRotation = false;
        }
    }

    public EffectController PlayEffectFollow(int id)
    {
        // Ids of zero or below, and a failed Create, both give null. Unlike PlayGainBuffEffect,
        // the local position and scale are left as Create made them.
        if (0 < id)
        {
            EffectController ec = Singleton<EffectManager>.I.Create(id, myTransform);
            if (ec != null)
            {
                ec.Parent = this.myTransform;
                return ec;
            }
        }
        return null;
    }

    // 一定間隔のキル数時にHp回復
    void GainHP()
    {
        // Rates and values are summed over every condition whose interval divides killCount. For
        // killCount 6, conditions with interval 2 (rate 0.05) and interval 3 (value 100), and
        // MaxHp 2000, the heal is 2000 * 0.05 + 100 = 200.
        float rate = 0.0f;
        float value = 0.0f;
        // A killCount of zero matches no condition, so the result is 0 and nothing happens.
        if (0 < killCount)
        {
            foreach (var itr in multiKillGainConditions)
            {
                if( 0 == (killCount % itr.intervalKillGainCount))
                {
                    rate += itr.hpKillGainRate;
                    value += itr.hpKillGainValue;
                    // Each matching condition plays its own effect, so several can play on one
                    // kill.
                    if (0 < itr.gainEffectId)
                    {
                        PlayEffect(itr.gainEffectId, name, Vector3.zero);
                    }
                }
            }
        }

        int heal = Util.Ftoi(MaxHp * rate + value);
        // A positive total heals this player. A total of -1 or less becomes self damage instead,
        // and exactly 0 does nothing.
        if (0 < heal)
        {
            HealData healData = new HealData(heal, true, this, Refer.AttackTarget.Myself, false, false, true);
            Heal(healData);
        }
        else if (heal <= -1)
        {
            int damage = Mathf.Abs(heal);

            AttackCollision.Attack atk = new AttackCollision.Attack();
            atk.AttackValue = damage;

            DamageData damageData = new DamageData();
            // The damage has no attacker and uses this player's own defence. IsDestruct is set on
            // the damage data before Damage is called.
            damageData.Setup(atk, null, -1, defence, null, false, true, false, DamageFontBase.ColorType.ToUser);
            damageData.IsDestruct = true;
            Damage(damageData);
        }
    }

    // 一定間隔のキル数時にSp回復
    void GainSP()
    {
        // Mirrors GainHP with the SP fields. Matching conditions play their gainEffectId here too,
        // so such an effect plays once in GainHP and once in GainSP.
        float rate = 0.0f;
        float value = 0.0f;
        if (0 < killCount)
        {
            foreach (var itr in multiKillGainConditions)
            {
                if (0 == (killCount % itr.intervalKillGainCount))
                {
                    rate += itr.spKillGainRate;
                    value += itr.spKillGainValue;
                    if (0 < itr.gainEffectId)
                    {
                        PlayEffect(itr.gainEffectId, name, Vector3.zero);
                    }
                }
            }
        }

        // MaxSp is cast to int before the rate is applied. With MaxSp 100, rate 0.1 and value 5
        // the result is 15.
        int sp = Util.Ftoi((int)MaxSp * rate + value);
        if (0 < sp)
        { 
            Refer.AttackTarget target = Refer.AttackTarget.Myself;
            
            SpHealData spHealData = new SpHealData(sp, true, target, this);
            SpHeal(spHealData);
        }
        else if (sp <= -1)
        {
            SpDamageData spDamageData = new SpDamageData(Mathf.Abs(sp), true, Refer.AttackTarget.Myself);
            SpDamage(spDamageData);
        }
    }
    public bool IsMentalUpsageValid()
    {
        // All three must hold: the enable flag, a parameter object, and permission for the
        // ComboCharge special action.
        return isEnableMentalUpsage && paramMentalUpsage != null && CanSpecialAttack(Refer.SpecialActionType.ComboCharge);
    }

    public void OnHitAttackMentalUpsage(int skillId)
    {
        if (IsMentalUpsageValid())
        {
            paramMentalUpsage.OnHitAttack(skillId);
        }
    }

    public void SetupHandicap()
    {
        // Cleared first, so the previous handicap does not remain when no InGameManager is
        // available.
        handicapParam = null;
        if (Singleton<InGameManager>.IsValid())
        {
            handicapParam = new HandicapParam(this, Singleton<InGameManager>.I.generate.handicap);
        }
    }

    /// <summary>
    /// 指定のスロットINDEXのスキルが縛りプレイで使用不可にされているか
    /// </summary>
    /// <param name="slotNo"></param>
    /// <returns></returns>
    public bool IsBanSkillBySlotNo(int slotNo)
    {
        // Without handicap data no slot is ever banned.
        if (handicapParam == null)
        {
            return false;
        }

        return handicapParam.IsBanSkillBySlotNo(slotNo);
    }

    public bool IsCoolTimeSkillBySkillID(int skillID)
    {
        // Checks slots 0 to 3 and reads the skill data of each slot's current status. The first
        // slot holding skillID decides the result, and with no match the answer is false.
        for (int slotNo = 0; slotNo < 4; slotNo++)
        {
            ActionSkillTable.Data data = GetActionSkillData(slotNo, GetActionSkillStatusSlot(slotNo));
            if(data == null)
            {
                continue;
            }
            if (data.skillId != skillID)
            {
                continue;
            }
            return IsCoolTimeSkillBySlotNo(slotNo);
        }
        return false;
    }

    public bool IsCoolTimeSkillBySlotNo(int slotNo)
    {
        // The slot indexes the array directly, so an out-of-range slot throws.
        return enableSkillCoolTime[slotNo];
    }

    public bool IsSkillBan(int slotNo)
    {
        // Any one cause bans the slot: a SkillBan status, a buff disabling slot 0 or slot 1, or
        // the slot's cooldown.
        return 
            (GetStatus(Refer.Status.SkillBan) != null) ||
            (BuffParams.addParam.invalidActionSkill1 && slotNo == 0) ||
            (BuffParams.addParam.invalidActionSkill2 && slotNo == 1) ||
            (IsCoolTimeSkillBySlotNo(slotNo));
    }

    /// <summary>
    /// m_penetrateType is only ever raised, in this order: NONE, ONCRITICAL,
    /// ONCRITICAL_IGNORE_REGIST, ALWAYS, ALWAYS_IGNORE_REGIST. For example, ONCRITICAL followed by
    /// ALWAYS becomes ALWAYS, and a later ONCRITICAL_IGNORE_REGIST keeps ALWAYS.
    /// </summary>
    private void UpdatePassiveSkillPenetrate(PassiveSkill ps)
    {
        switch( m_penetrateType )
        {
        case PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST:
            {
                break;
            }
        case PassiveSkill.PenetrateType.ALWAYS:
            {
                if( ps.penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST )
                {
                    m_penetrateType = ps.penetrateType;
                }
                break;
            }
        case PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST:
            {
                if( ps.penetrateType != PassiveSkill.PenetrateType.NONE &&
                    ps.penetrateType != PassiveSkill.PenetrateType.ONCRITICAL )
                {
                    m_penetrateType = ps.penetrateType;
                }
                break;
            }
        case PassiveSkill.PenetrateType.ONCRITICAL:
            {
                if( ps.penetrateType != PassiveSkill.PenetrateType.NONE )
                {
                    m_penetrateType = ps.penetrateType;
                }
                break;
            }
        // Any value not listed above, such as NONE, takes the skill's type without comparison.
        default:
            {
                m_penetrateType = ps.penetrateType;
                break;
            }
        }
    }

    public override bool IsPenetrate(bool IsCritical)
    {
        // The ALWAYS types penetrate on every hit, the ONCRITICAL types only on critical hits, and
        // anything else never does.
        if( m_penetrateType == PassiveSkill.PenetrateType.ALWAYS ||
            m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST )
        {
            return true;
        }

        if( m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL ||
            m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST )
        {
            return IsCritical;
        }

        return false;
    }

    public override bool IsPenetrateWeaponRegist(bool IsCritical)
    {
        // Only the IGNORE_REGIST variants get past weapon resistance. The ONCRITICAL one still
        // needs a critical hit.
        if( m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST )
        {
            return true;
        }

        if( m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST )
        {
            return IsCritical;
        }

        return false;
    }

    public override bool IsEnablePush()
    {
        // The checks return false in order: bound in catch-only mode, no current state, a state
        // that forbids pushing, or an active auto support skill. Otherwise pushing is allowed.
        if (IsBindOnlyCatch)
        {
            return false;
        }

        if (StateContext == null || StateContext.CurrentState == null)
        {
            return false;
        }

        CharacterState characterState = StateContext.CurrentState as CharacterState;
        if (characterState != null && !characterState.IsEnablePush())
        {
            return false;
        }

        // 回避中
        if (IsAutoSupportSkillActive)
        {
            return false;
        }

        return true;
    }

    protected override bool IsEnableRotate()
    {
        // Rotation needs a current state, IsRotateEnable, and a state that does not forbid
        // rotating.
        if (StateContext.CurrentState == null)
        {
            return false;
        }

        if (!IsRotateEnable)
        {
            return false;
        }

        CharacterState characterState = StateContext.CurrentState as CharacterState;
        if (characterState != null && !characterState.IsEnableRotate())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The arguments are read by position: [0] bool, [1] radius, [2] speed, then an optional [3]
    /// Vector3 offset and an optional [4] center transform name. Unboxing needs the exact types, so
    /// an int boxed at [1] or [2] throws.
    /// </summary>
    protected void Attracted(object[] args)
    {
        bool isAttracted = (bool)args[0];
        float attractRadius = (float)args[1];
        float attractSpeed = (float)args[2];

        Vector3 attractOffset = Vector3.zero;
        if (3 < args.Length)
        {
            attractOffset = (Vector3)args[3];
            // The offset is turned into world space with the rotation at call time. It does not
            // follow later turns.
            attractOffset = myTransform.rotation * attractOffset;
        }

        string centerTransName = string.Empty;
        if (4 < args.Length)
        {
            centerTransName = (string)args[4];
        }

        Attracted(isAttracted, attractRadius, attractSpeed, attractOffset, centerTransName);
    }

    protected void Attracted(bool isAttracted)
    {
        // Only switches attraction on or off. The radius, speed, offset and center name already
        // stored are kept.
        this.isAttracted = isAttracted;
    }

    protected void Attracted(bool isAttracted, float attractRadius, float attractSpeed, Vector3 attractOffset, string centerTransName)
    {
        this.isAttracted = isAttracted;
        this.attractRadius = attractRadius;
        this.attractSpeed = attractSpeed;
        this.attractOffset = attractOffset;
        this.attractCenterTransName = centerTransName;
    }

    protected void UpdateAttracted()
    {
        if (!isAttracted)
        {
            return;
        }

        // Players on the user team pull enemies, and any other team pulls the user's players.
        List<Character> attractTargets = (TeamID == InGameManager.GetUserTeamId()) ? Singleton<CharacterManager>.I.GetEnemies(false) : Singleton<CharacterManager>.I.GetUserPlayers();
        if(attractTargets == null)
        {
            return;
        }

        Vector3 offset = attractOffset;

        // A named center transform shifts the pull point each frame by its offset from this
        // player. A name that is not found is ignored.
        if(!string.IsNullOrEmpty(attractCenterTransName))
        {
            Transform centerTrans = SearchTransform(attractCenterTransName);

            if(centerTrans != null)
            {
                offset += (centerTrans.position - myTransform.position);
            }
        }

        // The offset is flattened so only horizontal distance counts.
        offset.y = 0f;

        // A radius of zero or less skips the filter and pulls every target.
        if(0f < attractRadius)
        {
            attractTargets = attractTargets.FindAll(o => IsInsideRadius(o, offset, attractRadius, 360f));
        }

        foreach (Character character in attractTargets)
        {
            // Null, inactive, dead, controller-less or disabled-controller targets are skipped, as
            // are targets with attraction disabled or not in hit mode.
            if(character == null)
            {
                continue;
            }

            if(!character.gameObject.activeInHierarchy)
            {
                continue;
            }

            if(character.IsDead())
            {
                continue;
            }

            if(character.characterController == null)
            {
                continue;
            }

            if(!character.characterController.enabled)
            {
                continue;
            }

            if(!character.IsAttractEnabled)
            {
                continue;
            }

            if (!character.IsHitMode())
            {
                continue;
            }

            if (character is Player)
            {
                // プレイヤーも非殺傷状態で動かないように
                if (!character.IsEnablePush())
                {
                    continue;
                }
            }
            
            // マグネットって名称だけど、実際は中心部からの距離に応じてぴったりくっつけてる
            Vector3 direct = (myTransform.position + offset) - character.myTransform.position;
            direct.y = 0f;
            // The step toward the pull point is capped at attractSpeed. A target 5 units away with
            // speed 2 moves 2 units, and one 1.5 units away moves the full 1.5.
            Vector3 move = (attractSpeed < direct.magnitude) ? direct.normalized * attractSpeed : direct;

            // CharacterController.SimpleMove takes a speed in units per second and applies gravity
            // itself.
            character.characterController.SimpleMove(move);
        }
    }

    public void OnAppear()
    {
        // オーケストラバフBGMチェック
        CharacterStatus orchestraBuff = GetStatus(Refer.Status.OrchestraBuff);
        // With an OrchestraBuff status the buff decides the BGM, and otherwise the stage BGM is
        // played.
        if (orchestraBuff != null)
        {
            CharacterStatusOrchestraBuff buff = orchestraBuff as CharacterStatusOrchestraBuff;
            if (buff != null)
            {
                buff.CheckBGM();
            }
        }
        else
        {
            Singleton<StageManager>.I.PlayBGM();
        }

        if (Singleton<StageManager>.IsValid())
        {
            // A pending BGM stop request is checked after the BGM choice above.
            Singleton<StageManager>.I.CheckBGMStopRequest();
        }

        if (Singleton<InGameManager>.IsValid() == true && Singleton<InGameManager>.I.QuestTypeEventController != null)
        {
            Singleton<InGameManager>.I.QuestTypeEventController.OnAppearPlayer(this);
        }
    }

    /// <summary>
    /// False stores the current layer and moves to the teleport layer, and enemies also disable
    /// HitForOtherChara. True acts only while on the teleport layer: it restores the stored layer,
    /// or Monster or Player when none is stored (-1), and re-enables that child. Calls must
    /// alternate, or the stored layer would be the teleport layer itself.
    /// </summary>
    void SetTelepoMode(bool bHit)
    {
        if (this.IsGhost)
        {
            // ゴーストは敵扱いで来るがレイヤー変更は行わない
            return;
        }

        if (bHit)
        {
            if (gameObject.layer == Util.LAYER_TELEPO)
            {
                if (m_beforeTelepoLayer >= 0)
                {
                    gameObject.layer = m_beforeTelepoLayer;
                    // Reset to -1 so a later restore without a new save falls back to the Monster
                    // or Player layer.
                    m_beforeTelepoLayer = -1;
                }
                else
                {
                    int layervalue = LayerMask.NameToLayer(IsEnemy() ? "Monster" : "Player");
                    gameObject.layer = layervalue;
                }

                GameObject hitOtherChara = SearchTransform("HitForOtherChara").gameObject;
                hitOtherChara.SetActive(true);
            }
        }
        else
        {
            m_beforeTelepoLayer = gameObject.layer;
            gameObject.layer = Util.LAYER_TELEPO;

            if (IsEnemy())
            {
                Transform hitOtherChara = transform.FindChild("HitForOtherChara");

                hitOtherChara.gameObject.SetActive(false);
            }
        }
    }

    void SetPlayerHitMode(bool bHit)
    {
        if (this.IsGhost)
        {
            // ゴーストは敵扱いで来るがレイヤー変更は行わない
            return;
        }

        // Restores the cached layer unless the player is on the Friend layer. The Default layer
        // means nothing is cached, so a real Default layer is never restored.
        if (bHit)
        {
            if (gameObject.layer == LayerMask.NameToLayer("Friend"))
            {
                return;
            }

            if (m_CashLayer != LayerMask.NameToLayer("Default"))
            {
                this.gameObject.layer = m_CashLayer;
                m_CashLayer = LayerMask.NameToLayer("Default");
            }
        }
        else
        {
            // As with teleport mode, a second false call caches CharacterIgnore itself.
            m_CashLayer = this.gameObject.layer;
            this.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
        }
    }

    private void SetPlayerVisible(bool isActive)
    {
        IsVisibleOAT = !isActive;   //当該Visibleと符号反転
        SetVisible(isActive);
    }

    public bool IsStandAttackStatus(StatusData status)
    {
        return IsStandAttackStatus(status.AttackId, status.HitId);
    }

    public bool IsStandAttackStatus(int attackId, int hitId)
    {
        // STAND_STATUS is searched in order, and the first shadow clone stand status found decides
        // alone. When none is present the answer is false.
        int STAND_STATUS_LEN = STAND_STATUS.Length;
        for (int i = 0; i < STAND_STATUS_LEN; i++)
        {
            CharacterStatusShadowCloneStand status = GetStatus(STAND_STATUS[i]) as CharacterStatusShadowCloneStand;
            if (status != null)
            {
                return status.IsStandAttack(attackId, hitId);
            }
        }

        return false;
    }

    public override void PickUpCarryableObject(CarryableObjectBase co)
    {
        // A pending charge is reset for user-controlled players before the status change.
        UserController ctrl = controller as UserController;
        if (ctrl != null)
        {
            ctrl.ResetCharge(false);
        }

        if (IsHoldingWeaponBerserker())
        {
            ChaingeSubWeaponType(0); // 怨念器の手持ちならボタンを無効にする
        }

        // A num0 of 90000 or more in the first hit data selects the style-change carrying status,
        // for example 90500. Anything lower gives normal carrying. Both paths record the object
        // id, add the status, notify the object and return to idle.
        if (co.AttackData.hitDatas[0].num0 >= 90000)
        {
            CharacterStatusCarryingStyleChange csc = SetStatus<CharacterStatusCarryingStyleChange>(co.AttackData.hitDatas[0]) as CharacterStatusCarryingStyleChange;
            csc.setCarryableObject(co.objectId);
            AddStatus(csc);
            co.OnPickedUpObject();
            PlayMotionIdle();
        }
        else
        {
            CharacterStatusCarrying csc = SetStatus<CharacterStatusCarrying>(co.AttackData.hitDatas[0]) as CharacterStatusCarrying;
            csc.setCarryableObject(co.objectId);
            AddStatus(csc);
            co.OnPickedUpObject();
            PlayMotionIdle();
        }
    }


    public override void LoseCarryableObject(int carryableObjectId, bool foceIdleMotion, bool foceDamage)
    {
        CarryableObjectBase co = Singleton<StageManager>.I.GetCarryableObject(carryableObjectId);
        if (co != null)
        {
            // ForceDamage is set before OnLoseObject so the object sees it while it handles the
            // loss.
            co.ForceDamage = foceDamage;
            co.OnLoseObject();
        }

        // Dead players are not forced back into idle.
        if (foceIdleMotion && !IsDead())
        {
            PlayMotionIdle();
        }
    }

    //バースト駆動中か
    public bool IsBurstDriving()
    {
        // True only for a sword master style job with a gauge attack that is currently playing.
        return IsSwordMaster() && IsStyleJob() && gaugeAttackAction != null && gaugeAttackAction.IsPlaying;
    }

    //バースト駆動状態を解除
    public void AbortBurstDrive()
    {
        if (gaugeAttackAction != null)
        {
            gaugeAttackAction.Abort();
        }
    }

    public override bool isCarrying()
    {
        CharacterStatusCarrying csc = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        // A present status only counts as carrying while EnableCarrying is set. The style-change
        // check below uses the same rule.
        if (csc != null && csc.EnableCarrying)
        {
            return true;
        }

        return false;
    }

    public override bool IsCarryingStyleChange()
    {
        CharacterStatusCarryingStyleChange csc = GetStatus(Refer.Status.CarryingStyleChange) as CharacterStatusCarryingStyleChange;
        if (csc != null && csc.EnableCarrying)
        {
            return true;
        }

        return false;
    }

    public override bool IsCarryingStyleChangeSkill(int skillId)
    {
        // Decided only by the id: 90000000 and above counts, whatever the player's state.
        if (skillId >= 90000000)
        {
            return true;
        }
        return false;
    }

    public override void setCarryingLoseFoceIdele(bool foceIdle)
    {
        // These setters touch only the normal carrying status, not the style-change one.
        CharacterStatusCarrying csc = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if (csc != null)
        {
            csc.FoceIdleMotion = foceIdle;
        }
    }

    public override void setCarryingLoseFoceDamage(bool foceDamage)
    {
        CharacterStatusCarrying csc = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if (csc != null)
        {
            csc.FoceDamage = foceDamage;
        }
    }

    public override bool IsValidCarrying()
    {
        // Each check can only clear the result. Carrying is refused during an action skill, a
        // changer switch, returning or appearing, when already carrying either kind, or when dead
        // or at 0 HP.
        bool IsvalidCarrying = true;

        if (IsDuringActionSkill())
        {
            IsvalidCarrying = false;
        }

        if (IsChangingChanger())
        {
            IsvalidCarrying = false;
        }

        if (IsReturning || IsAppearing)
        {
            IsvalidCarrying = false;
        }

        if (isCarrying())
        {
            IsvalidCarrying = false;
        }

        if (IsCarryingStyleChange())
        {
            IsvalidCarrying = false;
        }

        if (IsDead() || Hp == 0)
        {
            IsvalidCarrying = false;
        }

        return IsvalidCarrying;
    }

    public override void RemoveCarrying()
    {
        CharacterStatusCarrying csc = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;

        // リターンしておけばRemoveCarrying(Vector3 endPosition, CharacterStatusCarrying csc)の処理は来ない。
        if (csc == null || csc.IsKeepCarry)
        {
            return;
        }

        Vector3 pos = Vector3.zero;
        // A leave motion drops the object 0.5 units ahead of the player, and any other end motion
        // drops it at the player's position.
        if (csc.EndMotion == CharacterStatusCarrying.EndMotionMode.LeaveMotion)
        {
            pos = myTransform.position + (myTransform.forward * 0.5f);   //0.5前方に落とす
        }
        else
        {
            pos = myTransform.position;
        }

        RemoveCarrying(pos, csc);
    }

    public void RemoveCarrying(Vector3 endPosition, CharacterStatusCarrying csc)
    {
        // While synchronizing, the removal is broadcast when this side is the sync host and room
        // owner, or when running in STANDALONE coop mode. The local removal runs afterwards in
        // every case.
        if (CoopManager.IsSynchronize)
        {
            bool isSend = false;
            if (csc.IsSyncHost && Singleton<CoopManager>.I.IsRoomOwner())
            {
                isSend = true;
            }
            else
            {
                if (CoopMode == CoopModeType.STANDALONE)
                {
                    isSend = true;
                }
            }

            if (isSend)
            {
                Coop_Model_RemoveCarrying instance = new Coop_Model_RemoveCarrying();
                instance.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                instance.CarryableObjectPos = endPosition;
                instance.endMotionMode = csc.EndMotion;
                instance.objectId = csc.ObjectId;
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(instance);
            }
        }

        RemoveCarryingImpl(endPosition, csc.EndMotion);
    }

    public override void RemoveCarryingImpl(Vector3 carryableObjectTransformPos, CharacterStatusCarrying.EndMotionMode endMotionMode)
    {
        // The status is read again here, so a call with no carrying status does nothing. The
        // object takes the given position and the player's current rotation.
        CharacterStatusCarrying csc = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        CarryableObjectBase co = null;
        if (csc != null)
        {
            co = Singleton<StageManager>.I.GetCarryableObject(csc.ObjectId);
            if (co != null)
            {
                co.SetRemovedPosRot(carryableObjectTransformPos, myTransform.rotation);
            }
            if (endMotionMode == CharacterStatusCarrying.EndMotionMode.LeaveMotion)
            {
                // With a leave motion the status stays for about 0.4 seconds, so isCarrying still
                // reports true until the coroutine ends.
                StartCoroutine(RemoveCarryingPlayMotion());
            }
            else
            {
                RemoveStatus(Refer.Status.Carrying);
            }
        }
    }

    public IEnumerator RemoveCarryingPlayMotion()
    {
        PlayMotionCarryLeave();
        yield return new WaitForSeconds(0.4f); // 0.4秒くらいで捨てる 
        RemoveStatus(Refer.Status.Carrying);
    }

    // 以下フォースチェンジャー用
    public override void RemoveCarryingStyleChange()
    {
        // Mirrors RemoveCarrying for the style-change status. It still uses the carrying
        // end-motion enum and the same drop positions.
        CharacterStatusCarryingStyleChange csc = GetStatus(Refer.Status.CarryingStyleChange) as CharacterStatusCarryingStyleChange;
        if (csc == null || csc.IsKeepCarry)
        {
            return;
        }

        Vector3 pos = Vector3.zero;
        if (csc.EndMotion == CharacterStatusCarrying.EndMotionMode.LeaveMotion)
        {
            pos = myTransform.position + (myTransform.forward * 0.5f);   //0.5前方に落とす
        }
        else
        {
            pos = myTransform.position;
        }
        
        RemoveCarryingStyleChange(pos, csc);
    }

    public void RemoveCarryingStyleChange(Vector3 endPosition, CharacterStatusCarryingStyleChange csc)
    {
        // Same broadcast rule as RemoveCarrying, and it sends the same Coop_Model_RemoveCarrying
        // packet type.
        if (CoopManager.IsSynchronize)
        {
            bool isSend = false;
            if (csc.IsSyncHost && Singleton<CoopManager>.I.IsRoomOwner())
            {
                isSend = true;
            }
            else
            {
                if (CoopMode == CoopModeType.STANDALONE)
                {
                    isSend = true;
                }
            }

            if (isSend)
            {
                Coop_Model_RemoveCarrying instance = new Coop_Model_RemoveCarrying();
                instance.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                instance.CarryableObjectPos = endPosition;
                instance.endMotionMode = csc.EndMotion;
                instance.objectId = csc.ObjectId;
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(instance);
            }
        }

        RemoveCarryingStyleChangeImpl(endPosition, csc.EndMotion);
    }

    public override void RemoveCarryingStyleChangeImpl(Vector3 carryableObjectTransformPos, CharacterStatusCarrying.EndMotionMode endMotionMode)
    {
        // Same flow as RemoveCarryingImpl, but it reads and removes the CarryingStyleChange
        // status.
        CharacterStatusCarryingStyleChange csc = GetStatus(Refer.Status.CarryingStyleChange) as CharacterStatusCarryingStyleChange;
        CarryableObjectBase co = null;
        if (csc != null)
        {
            co = Singleton<StageManager>.I.GetCarryableObject(csc.ObjectId);
            if (co != null)
            {
                co.SetRemovedPosRot(carryableObjectTransformPos, myTransform.rotation);
            }
            if (endMotionMode == CharacterStatusCarrying.EndMotionMode.LeaveMotion)
            {
                StartCoroutine(RemoveCarryingStyleChangePlayMotion());
            }
            else
            {
                RemoveStatus(Refer.Status.CarryingStyleChange);
            }
        }
    }

    public IEnumerator RemoveCarryingStyleChangePlayMotion()
    {
        PlayMotionCarryLeave();
        yield return new WaitForSeconds(0.4f); // 0.4秒くらいで捨てる 
        RemoveStatus(Refer.Status.CarryingStyleChange);
    }

    public override void CarryingOrLeave(object[] args)
    {
        // Works as a toggle: drop what is held, otherwise look for something to pick up.
        if (isCarrying() || IsCarryingStyleChange())
        {
            LeaveCarryableObject();
        }
        else
        {
            GetNearestCarryableObject(args);
        }
    }

    public override void GetNearestCarryableObject(object[] args)
    {
        // [0] is the search length and [1] the full cone angle in degrees, of which half is used
        // on each side.
        float searchLength = (float)args[0];
        float searchAngle = (float)args[1];

        bool isSync = false;
        // When synchronizing, only the room owner searches. Without synchronization every player
        // does.
        if (CoopManager.IsSynchronize)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                isSync = true;
            }
        }
        else
        {
            isSync = true;
        }

        if (!isSync)
        {
            return;
        }

        if (!Singleton<StageManager>.IsValid())
        {
            return;
        }

        List<CarryableObjectBase> objectList = Singleton<StageManager>.I.GetCarryableObjectList();
        if (objectList == null)
        {
            return;
        }

        CarryableObjectBase nearestObject = null;
        float  minTargetPosSqrDistance = float.MaxValue;
        foreach( CarryableObjectBase co in objectList )
        {
            if (!co.gameObject.activeSelf)
            {
                continue;
            }

            // Distance is measured horizontally to the object's weak point, and the weak point
            // radius extends the reach.
            Vector3 diffPosition = co.GetWeakPointPosition(this) - myTransform.position;
            diffPosition.y = 0f;

            float finalSearchLength = searchLength + co.GetWeakPointRadius();
            float sqrDiffDistance = diffPosition.sqrMagnitude;
            // Squared distances are compared, so no square root is needed. With length 2 and
            // radius 0.5 the limit is 6.25, and an offset of (1.5, 2) gives exactly 6.25, which is
            // not inside.
            if (sqrDiffDistance < finalSearchLength * finalSearchLength)
            {
                bool isFront = false;
                if (co.IsPickUpCheckDirection)
                {
                    float dot = Vector3.Dot(myTransform.forward, diffPosition.normalized);
                    // A 90 degree angle compares against cos 45, about 0.707. Objects without a
                    // direction check skip this test.
                    if (dot > Mathf.Cos(Mathf.Deg2Rad * searchAngle * 0.5f))
                    {
                        isFront = true;
                    }
                }
                if( isFront || !co.IsPickUpCheckDirection )
                {
                    if( minTargetPosSqrDistance > sqrDiffDistance )
                    {
                        nearestObject = co;
                        minTargetPosSqrDistance = sqrDiffDistance;
                    }
                }
            }
        }

        if (nearestObject != null)
        {
            // The pick-up goes through the object's trigger handler with this player's
            // HitForOtherChara collider, as if that collider had touched it.
            nearestObject.OnTriggerEnter_Impl(hitForOtherChara.collider);
        }
    }

    /// <summary>
    /// レバーをはなす。レバー関連
    /// </summary>
    public override void LeaveCarryableObject()
    {
        // Uses the same room-owner rule as the search.
        bool isSync = false;
        if (CoopManager.IsSynchronize)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                isSync = true;
            }
        }
        else
        {
            isSync = true;
        }

        if (!isSync)
        {
            return;
        }

        if (isCarrying())
        {
            CharacterStatusCarrying csc = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
            if (csc != null)
            {
                // A leave motion makes the drop land 0.5 units ahead. IsSyncHost lets the room
                // owner broadcast the removal, though IsKeepCarry can still stop it.
                csc.EndMotion = CharacterStatusCarrying.EndMotionMode.LeaveMotion;
                csc.IsSyncHost = true;
            }
            RemoveCarrying();
        }
        else if (IsCarryingStyleChange())
        {
            CharacterStatusCarryingStyleChange csc = GetStatus(Refer.Status.CarryingStyleChange) as CharacterStatusCarryingStyleChange;
            if (csc != null)
            {
                csc.EndMotion = CharacterStatusCarrying.EndMotionMode.LeaveMotion;
                csc.IsSyncHost = true;
            }
            RemoveCarryingStyleChange();
        }
    }
}
