/*
 * Adds a fixed amount to a player's burst gauge once per cool-time period, but only while the
 * player has any of a configured set of statuses and no burst attack is running. UpdateTimer
 * advances a timer each frame and calls AddBurstGauge when it expires. SetUp must run first to
 * load the statuses, period and amount from a PassiveSkill.
 */
using System.Collections.Generic;

public class AutoAddBurstGaugeParam
{
    private List<int> m_TargetStatusId;

    private float m_CoolTime;
    private float m_CountTimer;

    private int m_AddGaugeValue;
    private bool IsParamUpBenefit;

    public AutoAddBurstGaugeParam()
    {
        m_TargetStatusId = new List<int>();
    }

    public void SetUp(PassiveSkill ps)
    {
        // Stores a reference to the skill's list rather than a copy.
        m_TargetStatusId = ps.AutoAddBurstGauge.TargetStatusID;
        m_CoolTime = ps.AutoAddBurstGauge.AddCoolTime;
        m_AddGaugeValue = ps.AutoAddBurstGauge.AddValue;
        IsParamUpBenefit = ps.AutoAddBurstGauge.IsParamUpBenefit;
    }

    /// <summary>
    /// The timer pauses only when a StageManager exists and is not Playing. On reaching m_CoolTime
    /// it is set to 0, discarding any overshoot, and a cool time of 0 makes every call attempt an
    /// add.
    /// </summary>
    public void UpdateTimer(Player p)
    {
        if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
        {
            return;
        }
        this.m_CountTimer += Singleton<TimeManager>.I.DeltaTime3D;

        if (this.m_CountTimer >= m_CoolTime)
        {
            this.m_CountTimer = 0.0f;
            AddBurstGauge(p);
        }
    }

    public void AddBurstGauge(Player p)
    {
        if (IsBurstAttackExec(p))
        {
            return;
        }
        if (p.burstSkillGaugeController != null
            && p.GaugeAttackAction != null
            && !p.GaugeAttackAction.IsPlaying
            && IsTargetStatus(p))
        {
            p.burstSkillGaugeController.AddGaugeVal(GetAddGaugeValue(p));
        }
    }

    /// <summary>
    /// Returns true at the first configured id whose slot in the status list is not null; an empty
    /// id list gives false.
    /// </summary>
    public bool IsTargetStatus(Player p)
    {
        var myStatus = p.GetStatusList();
        for (int i = 0; i < m_TargetStatusId.Count; ++i)
        {
            var status = myStatus[m_TargetStatusId[i]];
            if (status != null)
            {
                return true;
            }
        }
        return false;
    }
    private int GetAddGaugeValue(Player p)
    {
        var value = this.m_AddGaugeValue;
        if (IsParamUpBenefit)
        {
        }
        return value;
    }

    /// <summary>
    /// Only style jobs are checked, and only when the current skill id is in ActionSkillTable with
    /// type 2. It is then true when the subtype equals the burst's first action, or, for
    /// weaponClass 6, that action minus one, or when IsAccumulationSkill accepts the subtype.
    /// </summary>
    public bool IsBurstAttackExec(Player p)
    {
        if (!p.IsStyleJob())
        {
            return false;
        }

        var style_first_actiontype = p.GetAdvJobBurstFirstAction();

        ActionSkillTable.Data outData = null;
        if (ActionSkillTable.Datas.TryGetValue(p.GetCurrentSkillId(), out outData))
        {
            if (outData.type != 2)
            {
                return false;
            }
            if ((int)style_first_actiontype == outData.subType)
            {
                return true;
            }
            if (p.unit.Card.weaponClass == 6 && (int)style_first_actiontype - 1 == outData.subType)
            {
                return true;
            }
            if (IsAccumulationSkill(outData.subType))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAccumulationSkill(int type)
    {
        return type == 26
                            || type == 27;
    }
}
