/*
 * Raises attack for a set number of action skill uses rather than for a time span, as status 62.
 * Each use's data sits in slot eNow. A Setup that arrives after a skill has started with the
 * current data is queued in eNext, and UseOnce moves it into eNow. GetRate returns the rate only
 * while a skill has started, and marks that use as active. UseOnce counts a use only when it both
 * started and was active, and ends the status when the count reaches zero. A forced restart sets a
 * flag that makes the next start uncounted and the next finish a no-op.
 */
using UnityEngine;

/// <summary>
/// 段階的スキル効果の基底
/// </summary>
public abstract class CharacterStatusSkillUpTimes : CharacterStatus
{
    public abstract bool UseOnce();
    public static readonly Refer.Status[] SkillUpTimesEffectIds =
    {
        Refer.Status.SkillAtkUpTimes,
        Refer.Status.SkillSpDownTimes
    };
}

/// <summary>
/// 段階的攻撃力アップ
/// </summary>
public class CharacterStatusSkillAtkUpTimes : CharacterStatusSkillUpTimes
{
    /// <summary>
    /// Per-grant data; isStartActionSkill and isActivate are both required before a use is counted.
    /// </summary>
    private class SkillAtkUpTimesParams
    {
        // アップ率
        public float upRate = .0f;
        // 攻撃回数
        public int count = 1;
        public bool isStartActionSkill { get; set; }
        public bool isActivate { get; set; }
    }

    private enum EParamIndex
    {
        eNow = 0,
        eNext,
        eMax,
    }

    /// <summary>
    /// Set by OnActionSkillRestart; while set, the next OnActionSkillStart does not mark a start
    /// and OnActionSkillFinish returns true without consuming a use. OnActionSkillStart clears it.
    /// </summary>
    private bool isFinishByForceActionSkill = false;
    private SkillAtkUpTimesParams[] datas = new SkillAtkUpTimesParams[(int)EParamIndex.eMax];

    public CharacterStatusSkillAtkUpTimes()
    {
    }

    #region 機能
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // The id passed to base.Setup is 2611 unless num2 is positive; when it differs from the
        // current esn, the existing effect is destroyed and cleared before base.Setup runs.
        var esn = 2611;
        if (hit.num2 > 0)
        {
            esn = hit.num2;
        }
        if (this.esn != esn)
        {
            Singleton<EffectManager>.I.Destroy(this.effect);
            this.effect = null;
        }

        base.Setup(owner, hit, esn);
        statusId = 62;

        var data = new SkillAtkUpTimesParams();
        // value is a percentage, e.g. value 30 gives an upRate of 0.3.
        data.upRate = (float)hit.value * 0.01f;
        data.isStartActionSkill = false;
        data.isActivate = false;

        if (0 < hit.num0)
        {
            data.count = hit.num0;
        }

        // Replacing eNow in the middle of a started skill would change that skill's rate and
        // count, so the new grant waits in eNext.
        if (datas[(int)EParamIndex.eNow] == null || !datas[(int)EParamIndex.eNow].isStartActionSkill)
        {
            datas[(int)EParamIndex.eNow] = data;
        }
        else
        {
            datas[(int)EParamIndex.eNext] = data;
        }
    }

    public override void OnActionSkillRestart()
    {
        isFinishByForceActionSkill = true;
    }

    public override void OnActionSkillStart()
    {
        if (!isFinishByForceActionSkill)
        {
            // 強制でキャンセルされてたらスキル開始してない事にする.
            datas[(int)EParamIndex.eNow].isStartActionSkill = true;
        }
        isFinishByForceActionSkill = false;
    }

    public override bool UseOnce()
    {
        int currentIndex = 0;
        // 用意されたデータより次のデータが用意されていればそっちを使う.
        if (datas[(int)EParamIndex.eNext] != null)
        {
            // Slot 0 is eNow, so a queued grant replaces the current one here, and the old grant's
            // remaining count is discarded.
            datas[currentIndex] = datas[(int)EParamIndex.eNext];
            datas[(int)EParamIndex.eNext] = null;
        }
        SkillAtkUpTimesParams now = datas[currentIndex];

        // 発動していた場合は回数を減らす
        if (0 < now.count && now.isActivate && now.isStartActionSkill)
        {
            now.count--;
        }

        now.isStartActionSkill = false;
        now.isActivate = false;
        if (now.count <= 0)
        {
            End();
            return false;
        }
        return true;
    }

    public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
    {
        // 強制キャンセルされたら終了しない.
        if (isFinishByForceActionSkill)
        {
            return true;
        }

        int currentIndex = 0;

        // 継続できない場合は回数を減らさない
        if (!base.OnActionSkillFinish(skill))
        {
            // The use is cleared as not started without being counted, so the count is kept.
            datas[currentIndex].isStartActionSkill = false;
            return false;
        }

        UseOnce();
        return true;
    }

    public override float GetRate()
    {
        var now = datas[(int)EParamIndex.eNow];
        if(now.isStartActionSkill)
        {
            // Reading the rate is what marks the use as active for UseOnce's count.
            now.isActivate = true;
            return now.upRate;
        }

        return 0f;
    }
    #endregion

    #region 時間経過
    protected override void UpdateTimer()
    {
        timer -= Singleton<TimeManager>.I.DeltaTime3D;
        // The timer can run below zero during a started skill; the timeout only fires once that
        // skill is no longer marked as started.
        if (timer <= 0 && !datas[(int)EParamIndex.eNow].isStartActionSkill)
        {
            OnTimeupStatus();
        }
    }
    #endregion

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        return owner.GetBuffTime(time);
    }
}
