/*
 * Runs a boss that can puppet a player and drops a bullet on every targetable friend.
 * SelectPuppetTarget picks a slot and prepares it, PuppetTarget later applies the puppet tied to
 * this boss, and OnActionEnd forgets the slot, so both calls must fall within one action. Hit mode
 * and targeting cannot be switched off while the boss is bound or under ForcedCancelAttack. In
 * that state, Update switches them back on once hitForOtherChara is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2075 : BossMonster
{
    /// <summary>
    /// -1 means no slot is selected.
    /// </summary>
    private int puppetTargetSlotNo = -1;

    private string[] execActionObjectName = new[] {
        "SetTargetable",
        "SetHitMode",
        "SetNodeActive",
        "SetBGMVolumeRate"
    };

    protected override bool IsSlowCamera()
    {
        return false;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        if (!IsTargetable) return false;
        return base.IsDamageableState(hitObj, ac);
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        puppetTargetSlotNo = -1;
    }

    private void SelectPuppetTarget()
    {
        // Only the original or standalone instance picks and applies puppets; others return.
        if (!IsOriginal && !IsStandalone) return;

        puppetTargetSlotNo = MonsterUtility.Puppet.GetTargetSlotNo();
        // -1 from GetTargetSlotNo means there is no target, so nothing is prepared.
        if (puppetTargetSlotNo == -1) return;

        Singleton<StageManager>.I.PrePuppetPlayer(
            puppetTargetSlotNo, 11776, true);
    }

    private void PuppetTarget()
    {
        if (!IsOriginal && !IsStandalone) return;
        if (puppetTargetSlotNo == -1) return;

        Singleton<StageManager>.I.PuppetPlayer(puppetTargetSlotNo,
            Singleton<StageManager>.I.GetStageObjectId(this), 11775, true);
        // Cleared so that a second call does nothing until a new slot is selected.
        puppetTargetSlotNo = -1;
    }

    protected override void MonsterDropBulletOrdering(object[] args)
    {
        int laneType = (int)args[0];
        float height = (float)args[1];
        int orderNo = (int)args[2];
        float bulletSpeed = (float)args[3];
        int colorType = (int)args[4];
        float offset = (float)args[5];
        int colorAndOption = (int)args[6];
        List<Character> cs = CharacterManager.I.GetFriends();
        for (int i = 0; i < cs.Count; i++)
        {
            Character c = cs[i];
            // Friends that MonsterUtility does not deem targettable get no bullet.
            if (!MonsterUtility.IsTargettableCharacter(c)) continue;

            MonsterDropBullet(c, laneType, height, orderNo, bulletSpeed, colorType, offset, colorAndOption, true, 0f, 0f, false);
        }
    }

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    public override void SetHitMode(bool bHit)
    {
        // Turning off is ignored while the boss is bound or under ForcedCancelAttack; turning on
        // always passes.
        if (!bHit)
        {
            if (IsBindStatus() || GetStatus(Refer.Status.ForcedCancelAttack) != null) return;
        }
        base.SetHitMode(bHit);
    }

    public override void SetTargetable(bool enable)
    {
        if (!enable)
        {
            if (IsBindStatus() || GetStatus(Refer.Status.ForcedCancelAttack) != null) return;
        }
        base.SetTargetable(enable);
    }

    protected override void Update()
    {
        base.Update();

        // Each frame, while the boss is bound or under ForcedCancelAttack and hitForOtherChara
        // exists but is inactive, hit mode and targeting are reopened.
        if (hitForOtherChara != null && !hitForOtherChara.activeInHierarchy)
        {
            if (IsBindStatus() || GetStatus(Refer.Status.ForcedCancelAttack) != null)
            {
                SetHitMode(true);
                SetTargetable(true);
            }
        }
    }
}
