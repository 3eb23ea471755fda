/*
 * An abstract small monster protected by an "extreme block" barrier until the barrier breaks.
 * While the barrier stands, every weapon attribute except the effective one gets the subclass
 * guard value, defence switches to a custom version with element invalid flags, knockback is off
 * and the block type is Extreme. Damage parameters with key 1001 count toward breaking the barrier
 * and remove element damage; key 1002 counts toward a counter. Each count sends a message when it
 * reaches its limit. The barrier actually breaks when the AI's break skill finishes, and then the
 * normal guard, defence and block type come back. The limits are read from the AI runtime
 * controller.
 */
using UnityEngine;
using AISystem;

public abstract class LowMonsterWithExtremeBlock : LowMonster
{
    const int INVALID_EFFECT_ID = -1;
    const string PARAM_NAME_COUNTER_COUNT = "CounterCount";
    const string PARAM_NAME_BARRIER_COUNT = "BarrierCount";
    const string MESSAGE_BARRIER_BREAK = "BarrierBroken";
    const string MESSAGE_EXECUTE_COUNTER = "ExtremeBlockSuccess";

    #region 受ける派生用関数
    /// <summary>
    /// 極受け無効なガード値を取得
    /// ※登録するガード値が0の場合、相対とはならないので注意
    /// </summary>
    /// <returns></returns>
    protected abstract int GetGuardValueForExtremeBlock();
    /// <summary>
    /// 極受けが有効な属性の取得
    /// ガード値が限定的に有効になる属性
    /// ※登録するガード値が0の場合、相対とはならないので注意
    /// </summary>
    /// <returns></returns>
    protected abstract Refer.WeaponAttribute GetEffectiveWeaponAttribute();
    #endregion
    #region 壊される派生用関数
    /// <summary>
    /// 受け破壊後のアクション取得関数
    /// 現状壊されたときのみに1回だけ使う想定。
    /// </summary>
    /// <returns></returns>
    protected abstract int GetBarrierBreakSkillIndex();
    #endregion
    #region 攻撃を指定回数受けたら反撃する派生用関数
    /// <summary>
    /// 極受け有効な属性受けた際に展開されるエフェクトの取得
    /// </summary>
    /// <returns></returns>
    protected virtual int GetEffectiveDamageEffectId() { return INVALID_EFFECT_ID; }
    #endregion

    #region 受け破壊
    /// <summary>
    /// 受け破壊後に呼ばれるコールバック
    /// </summary>
    protected virtual void OnBarrierBreak() { }
    /// <summary>
    /// 破壊後の属性に無効の設定を行う
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    protected virtual bool IsElementInvalid(Refer.ElementType element) { return true; }
    #endregion

    #region 攻撃を指定回数受けたら反撃
    bool m_IsBarrierBroken;
    /// <summary>
    /// int.MinValue until the AI limits are read, so the counting blocks are skipped until then.
    /// </summary>
    int m_BarrierCountMax = int.MinValue;
    int m_BarrierCount;
    int m_CounterCountMax = int.MinValue;
    int m_CounterCount;
    int m_EffectiveDamageEffectId;
    #endregion

    #region inner param
    int m_GuardValue;
    Refer.WeaponAttribute m_EffectiveWeaponAttribute;
    int m_BarrierBreakSkillIndex;
    AIRuntimeController m_AiRuntimeController;  //パラメータ保持用
    StageObject.Defence m_DefenceExtremeBlock;  //極受け無効用のパラメータ
    #endregion

    #region override props

    protected override void Start()
    {
        base.Start();

        // The subclass values are cached before SetupExtremeBlock, because the defence it builds
        // reads the guard value and the effective attribute.
        m_GuardValue = GetGuardValueForExtremeBlock();
        m_EffectiveWeaponAttribute = GetEffectiveWeaponAttribute();
        m_EffectiveDamageEffectId = GetEffectiveDamageEffectId();
        m_BarrierBreakSkillIndex = GetBarrierBreakSkillIndex();

        SetupExtremeBlock();
        FetchAIParam();
    }

    protected override void Update()
    {
        base.Update();

        if (m_AiRuntimeController == null)
        {
            //ネットワークでまだaiRuntimeControllerが設定されていない場合があるので毎回取りに行く
            FetchAIParam();
        }
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        // The barrier breaks only when the skill at the subclass's break index finishes, and only
        // the first time.
        if (!m_IsBarrierBroken && skill != null && skill.skillId == GetEnemySkillId(m_BarrierBreakSkillIndex))
        {
            BreakBarrier();
        }

        base.OnActionEnd(skill);
    }

    public override int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
    {
        // For example, if Stab is the effective attribute, a Slash hit gets the fixed guard value
        // while a Stab hit gets the base guard value. After the break, every attribute uses the
        // base value.
        if (m_IsBarrierBroken || weaponAttribute == m_EffectiveWeaponAttribute)
        {
            return base.GetGuardValue(weaponAttribute);
        }
        return m_GuardValue;
    }

    public override void DamageDataParamCallBack(DamageDataParam param, DamageData damageData)
    {
        base.DamageDataParamCallBack(param, damageData);

        // Once the barrier is broken, no count changes.
        if (m_IsBarrierBroken)
        {
            return;
        }

        switch (param.Key)
        {
            case 1001:
                // A limit of zero or below, including the unread int.MinValue, turns this count
                // off.
                if (0 < m_BarrierCountMax)
                {
                    // With a limit of 3, hits 1 and 2 play the effect and hit 3 sends the break
                    // message. The count is not reset, so every later hit sends the message again
                    // until the skill breaks the barrier.
                    m_BarrierCount++;
                    //エフェクトを流した分ダメージも無効に
                    damageData.ElementDamageValue = 0;
                    // カウンター成功になる属性受けで破壊できる
                    if (m_BarrierCount >= m_BarrierCountMax)
                    {
                        // This only sends the message; the break itself happens in OnActionEnd.
                        OnMessageTrriger(MESSAGE_BARRIER_BREAK);
                    }
                    // 破壊カウントに達する直前はエフェクトを流す
                    if (m_BarrierCount < m_BarrierCountMax && m_EffectiveDamageEffectId != INVALID_EFFECT_ID)
                    {
                        PlayEffect((Effect)m_EffectiveDamageEffectId, string.Empty, Vector3.zero);
                    }
                }
                break;
            case 1002:
                if (0 < m_CounterCountMax)
                {
                    // The count goes back to zero after each trigger, so a limit of 2 fires a
                    // counter on every second hit.
                    m_CounterCount++;
                    if (m_CounterCount >= m_CounterCountMax)
                    {
                        OnMessageTrriger(MESSAGE_EXECUTE_COUNTER);
                        m_CounterCount = 0;
                    }
                }
                break;
            default:
                break;
        }
    }

    protected override StageObject.Defence GetDefence()
    {
        if (m_IsBarrierBroken)
        {
            return base.GetDefence();
        }
        // Until the break, the custom defence replaces the base defence.
        return m_DefenceExtremeBlock;
    }

    protected override bool CanKnockBack()
    {
        if (!m_IsBarrierBroken)
        {
            return false;
        }
        return base.CanKnockBack();
    }
    #endregion

    #region inner functions
    private void FetchAIParam()
    {
        // Without a runtime controller, the previous limits are kept and Update tries again.
        if (this.MyEnemyAIRuntimeController == null)
            return;

        m_AiRuntimeController = this.MyEnemyAIRuntimeController;
        m_CounterCountMax = m_AiRuntimeController.GetInt(PARAM_NAME_COUNTER_COUNT);
        m_BarrierCountMax = m_AiRuntimeController.GetInt(PARAM_NAME_BARRIER_COUNT);
    }

    private void BreakBarrier()
    {
        m_IsBarrierBroken = true;
        // The block type is restored before the subclass hook runs, so OnBarrierBreak already sees
        // the normal block type.
        ResetBlockType();

        OnBarrierBreak();
    }

    private void SetupExtremeBlock()
    {
        blockType = BlockType.Create(Refer.BlockType.Extreme, this);
        blockType.Setup();
        CreateDefenceExtremeBlock();
    }

    private void ResetBlockType()
    {
        // Damage parameters 1001 to 1003 are removed, so no count continues after the break.
        RemoveDamageDataParam(1001);
        RemoveDamageDataParam(1002);
        RemoveDamageDataParam(1003);

        // The block type goes back to the one from the monster data.
        blockType = BlockType.Create((Refer.BlockType)monsterData.blockType, this);
        blockType.Setup();
    }

    private void CreateDefenceExtremeBlock()
    {
        // Built from the monster data; the element invalid flags come from IsElementInvalid, and
        // every attribute except the effective one gets the fixed guard value.
        m_DefenceExtremeBlock = Character.CreateDefenceParam(this, GetMonsterData(), stageEnemyData);
        m_DefenceExtremeBlock.ElementInvalid.IsFireInvalid = IsElementInvalid(Refer.ElementType.Fire);
        m_DefenceExtremeBlock.ElementInvalid.IsWaterInvalid = IsElementInvalid(Refer.ElementType.Water);
        m_DefenceExtremeBlock.ElementInvalid.IsThunderInvalid = IsElementInvalid(Refer.ElementType.Thunder);
        m_DefenceExtremeBlock.ElementInvalid.IsDarkInvalid = IsElementInvalid(Refer.ElementType.Dark);
        m_DefenceExtremeBlock.ElementInvalid.IsLightInvalid = IsElementInvalid(Refer.ElementType.Light);

        if (m_EffectiveWeaponAttribute != Refer.WeaponAttribute.Slash)
        {
            m_DefenceExtremeBlock.WeaponAttributeBlock.SlashBlock = m_GuardValue;
        }
        if (m_EffectiveWeaponAttribute != Refer.WeaponAttribute.Stab)
        {
            m_DefenceExtremeBlock.WeaponAttributeBlock.StabBlock = m_GuardValue;
        }
        if (m_EffectiveWeaponAttribute != Refer.WeaponAttribute.Beat)
        {
            m_DefenceExtremeBlock.WeaponAttributeBlock.BeatBlock = m_GuardValue;
        }
        if (m_EffectiveWeaponAttribute != Refer.WeaponAttribute.Magic)
        {
            m_DefenceExtremeBlock.WeaponAttributeBlock.MagicBlock = m_GuardValue;
        }
        if (m_EffectiveWeaponAttribute != Refer.WeaponAttribute.Monster)
        {
            m_DefenceExtremeBlock.WeaponAttributeBlock.MonsterBlock = m_GuardValue;
        }
    }
    #endregion

}
