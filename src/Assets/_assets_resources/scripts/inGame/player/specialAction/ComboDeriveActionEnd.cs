/*
 * Holds a charge started during a normal attack until that attack ends, and queues a full combo
 * derive as the next special attack. Only the original or standalone player acts on the charge.
 * isLockCharge blocks further charges until the attack completes or the touch is released.
 */
using UnityEngine;

public class ComboDeriveActionEnd : SpecialAction {

    /// <summary>
    /// True from a charge that started during a normal attack until that attack completes or the
    /// touch is lifted; CanCharge refuses while it is set.
    /// </summary>
    private bool isLockCharge = false;
    public override int GetID()
    {
        return 25;
    }

    public override void ChargeStartAction(UserController uc)
    {
        if (uc == null)
        {
            return;
        }

        // Remote copies of a player ignore the charge, so the queued type and lock are set only
        // where input is handled.
        if (!owner.IsOriginal && !owner.IsStandalone)
        {
            return;
        }

        PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
        if (state == null || !InGameUtility.IsNormalAttack(state.SkillId))
        {
            return;
        }

        // The lock, the queued derive and the blocked next normal attack are undone by the
        // completion callback added below, so each charge here adds one more handler to that
        // state's onCompleteAction.
        isLockCharge = true;
        uc.NextSpecialAttackType = Refer.SpecialActionType.ComboDeriveAll;
        uc.IsInvokeNextNormalAttack = false;
        state.onCompleteAction += () => {
            owner.SetPlayingSpecialAction(false);
            isLockCharge = false;
            uc.IsInvokeNextNormalAttack = false;
        };
    }

    public override void OnTouchUp()
    {
        owner.SetPlayingSpecialAction(false);
        isLockCharge = false;
    }

    public override bool CanCharge(UserController uc)
    {
        if (uc != null)
        {
            PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
            if (state != null)
            {
                // No charge can begin while a skill of subtype 25, the same number as this
                // action's id, is running.
                if (state.Skill.subType == 25)
                {
                    return false;
                }
            }
        }

        return !isLockCharge;
    }

    public override bool CanChargeDoneIdle(UserController uc)
    {
        if (uc != null)
        {
            PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
            if (state != null)
            {
                // Charging in place is refused during a normal attack or a subtype 25 skill.
                if (InGameUtility.IsNormalAttack(state.SkillId) || state.Skill.subType == 25)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
