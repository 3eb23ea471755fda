/*
 * A timed player buff that lowers SP cost by hit.num2 percent. It blocks stat-down and debuff
 * statuses. It also registers itself on the player's removal lists, where CanRemoveStatus answers
 * true only for statuses that are not good and CanRemovePassiveSkill always answers false.
 * ApplyStatus(true) in Setup and ApplyStatus(false) in OnDestroy add and remove the same entries
 * and amounts. If the component is destroyed before its timer runs out, the player's burst gauge
 * is reset to default.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusTransBurst : CharacterStatus, IHasCanRemovePassiveSkill, IHasCanRemoveStatus
{
    /// <summary>
    /// Only OnTimeupStatus clears this; any other destruction counts as a forced removal.
    /// </summary>
    private bool m_isForceRemove = true;
    private static List<int> s_blockList; // 常に持っている相殺リスト
    private BlockParam m_blockParam = new BlockParam(); // このステータス独自の相殺パラメータ

    static CharacterStatusTransBurst()
    {
        // Four slots indexed by BlockTarget value, where 1 marks a target that is blocked; here
        // only STATUS_DOWN is set.
        s_blockList = new List<int>(4);
        var targetList = new BlockParam.BlockTarget[]  { BlockParam.BlockTarget.STATUS_DOWN };
        for (int i = 0, max = 4; i < max; ++i)
        {
            s_blockList.Add(0);
        }
        for (int i = 0, max = Util.Size(targetList); i < max; ++i)
        {
            s_blockList[(int)targetList[i]] = 1;
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // num0 is the effect id, and num0 + 1 is played when the timer runs out.
        base.Setup(owner, hit, hit.num0);

        this.statusId = 258;

        ApplyStatus(true);
    }

    public override bool OnTimeupStatus()
    {
        this.m_isForceRemove = false;

        if (hit.num0 > 0)
        {
            // Plays only when an effect id was given.
            Singleton<EffectManager>.I.Create(hit.num0 + 1, this.owner.transform);
        }

        return base.OnTimeupStatus();
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override void PlayEffect(int id)
    {
        this.PlayEffectGround(id);
    }

    protected override float GetEffectTime()
    {
        if (hit == null || hit.num1 == -1.0f)
        {
            // A num1 of -1 uses the default time; otherwise num1 / 100, so 1500 gives 15.
            return GetDefaultTime();
        }
        return hit.num1 / 100.0f;
    }

    protected virtual void ApplyStatus(bool statusStarted)
    {
        // The owner must be a Player; any other type makes this cast throw.
        Player player = (Player)owner;
        // A num2 of 20 adds 0.2 on start and subtracts 0.2 on removal, so hit.num2 must stay
        // unchanged between the two calls.
        player.SpCostReductionRate += (hit.num2 / 100.0f) * (statusStarted ? 1.0f : -1.0f);
        if (statusStarted)
        {
            // 状態異常一括解除と受動スキル解除を無効化、デバフ持たないように
            player.CanRemoveStatusList.Add(this);
            player.CanRemovePassiveSkillList.Add(this);
            // The same block parameter is set up twice, first from the stat-down list and then
            // from the debuff statuses.
            this.m_blockParam.Setup(this.owner, s_blockList, string.Empty);
            this.m_blockParam.Setup(this.owner, Character.debuffStatuses);
            player.BlockParams.Add(this.m_blockParam);
        }
        else
        {
            player.CanRemoveStatusList.Remove(this);
            player.CanRemovePassiveSkillList.Remove(this);
            player.BlockParams.Remove(this.m_blockParam);
        }
    }

    protected override void OnDestroy()
    {
        // The buff is removed before the forced-removal check.
        ApplyStatus(false);

        if (this.m_isForceRemove)
        {
            OnForceRemove();
        }

        base.OnDestroy();
    }

    private void OnForceRemove()
    {
        Player player = (Player)this.owner;

        player.burstSkillGaugeController.SetDefault();
    }

    public bool CanRemoveStatus(CharacterStatus status)
    {
        return !CharacterUtility.IsGoodStatus(status);
    }

    public bool CanRemovePassiveSkill(Character status)
    {
        return false;
    }
}
