/// <summary>
/// 段階的消費SP減少
/// </summary>
public class CharacterStatusSkillSpDownTimes : CharacterStatusSkillUpTimes
{
    /// <summary>
    /// Cleared when the current use should not count; OnActionSkillFinish sets it back to true
    /// after each check.
    /// </summary>
    public bool isEnableDecrement { get; set; }
    /// <summary>
    /// The player's UseActionSkillSpCount as last seen here; a difference shows that SP was spent
    /// since then.
    /// </summary>
    private int useSpCount;
    /// <summary>
    /// Remaining uses; 1 unless num0 is positive.
    /// </summary>
    private int count = 1;

    public CharacterStatusSkillSpDownTimes()
    {
    }

    #region 機能
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 3589);
        statusId = 95;

        // アクションスキル使用中に付与されたのなら、次のアクションスキル適用までは効果が有効にならない
        CharacterStateAction s = owner.StateContext.CurrentState as CharacterStateAction;
        // Granted during an action skill, so that skill's finish does not count as a use.
        if (s != null && owner.IsActionSkill(s.SkillId))
        {
            isEnableDecrement = false;
        }
        else
        {
            isEnableDecrement = true;
        }

        if (0 < hit.num0)
        {
            count = hit.num0;
        }

        var player = owner as Player;
        if(player != null)
        {
            // Taking the counter now means SP spent before the grant is never counted.
            useSpCount = player.UseActionSkillSpCount;
        }
    }

    public override bool UseOnce()
    {
        var player = owner as Player;
        if (player == null)
        {
            return true;
        }

        int nowSpCount = player.UseActionSkillSpCount;
        if(nowSpCount == useSpCount)
        {
            // アクションスキルを使っていないなら回数を減らさない.
            return true;
        }

        // SPを消費していたら一回として判定しカウントを減らす
        useSpCount++;
        count--;

        if (count <= 0)
        {
            End();
            return false;
        }
        return true;
    }

    public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
    {
        // 継続できない場合は適用しない
        if(!base.OnActionSkillFinish(skill))
        {
            isEnableDecrement = false;
        }

        // Skills whose required SP is zero or less do not use up the reduction.
        if(skill != null && InGameUtility.GetUseNeedSp(skill, owner as Player) <= 0)
        {
            // SPを消費しないスキルの場合は回数を減らさない
            isEnableDecrement = false;
        }

        // 消費SPを減らしている場合は回数を減らさない
        var player = owner as Player;
        if(player != null)
        {
            // An unchanged counter means no SP was spent during this skill, so the use does not
            // count; the counter is then brought up to date for the next check.
            isEnableDecrement &= !(useSpCount == player.UseActionSkillSpCount);
            useSpCount = player.UseActionSkillSpCount;
        }

        // For example, count 3 ends the status on the third counted finish; returning true does
        // not depend on the outcome.
        if (0 < count && isEnableDecrement)
        {
            // 回数判定
            count--;
            if (count <= 0)
            {
                End();
            }
        }

        // 判定リセット
        isEnableDecrement = true;

        return true;
    }

    public override float GetRate()
    {
        // value is a percentage, e.g. 20 gives a rate of 0.2.
        return (float)hit.value * 0.01f;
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
