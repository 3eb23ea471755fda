/*
 * Shared logic for showing a count of skill balls as effects on the owner. Setup reads the ball
 * limit, the effect ids and the granting skill from the hit. AddSkillBall raises
 * currentSkillBallNum, and the balls are switched to the max effect once the limit is reached.
 * Each ball is an unmanaged effect that this class creates and destroys itself, placed at the
 * owner's child locator "Effect" plus its index plus one. UpdateSkillBalls brings the effects in
 * line after subclasses change the count directly. Hide and Show drop and rebuild the effects
 * without touching the count.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public abstract class CharacterStatusSkillBallBase : CharacterStatusGoodStatus
{
    /// <summary>
    /// Number of balls held; IsMax compares it with maxSkillBallNum.
    /// </summary>
    [SerializeField]
    protected  int                currentSkillBallNum;
    [SerializeField]
    private    List<int>          skillBallEffectIds;
    [SerializeField]
    private    int                skillBallRemoveEffectId;
    [SerializeField]
    private    int                skillBallMaxEffectId;
    [SerializeField]
    protected  int                maxSkillBallNum = 5;
    [SerializeField]
    private    int                skillBallEffectKindNum = 1;
    [SerializeField]
    protected  int                giveEffectSkillId;
    /// <summary>
    /// When true, only the highest ball is shown instead of one effect per ball.
    /// </summary>
    [SerializeField]
    protected  bool               skillBallEffectExclusion = false;

    /// <summary>
    /// One slot per possible ball; null means no effect is shown in that slot.
    /// </summary>
    private List<EffectController> skillBallEffects;

    protected CharacterStatusSkillBallBase()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);

        if (0 < hit.num0)
        {
            maxSkillBallNum = hit.num0;
        }
        if (0 < hit.num2)
        {
            skillBallEffectKindNum = hit.num2;
        }
        skillBallEffectIds = new List<int>(maxSkillBallNum - 1);

        if (0 < hit.num1)
        {
            // 通常
            for (int i = 0; i < maxSkillBallNum - 1; i++)
            {
                // With num1 100, five balls and two kinds, the normal ids are 100, 101, 101 and
                // 101, the remove id is 102 and the max id is 103.
                skillBallEffectIds.Add(hit.num1 + Mathf.Min(i, skillBallEffectKindNum - 1));
            }

            // 除去
            skillBallRemoveEffectId = hit.num1 + skillBallEffectKindNum;

            // 最大
            skillBallMaxEffectId = hit.num1 + skillBallEffectKindNum + 1;
        }

        if (0 < hit.statVal1)
        {
            giveEffectSkillId = hit.statVal1;
        }

        // The slot list is built only once, so a later Setup keeps the existing effects.
        if (skillBallEffects == null)
        {
            skillBallEffects = new List<EffectController>(maxSkillBallNum);
            for(int i = 0; i < maxSkillBallNum; i++)
            {
                skillBallEffects.Add(null);
            }
        }

        // Any positive statGain turns on the single-ball display; nothing here turns it off again.
        if(0 < hit.statGain)
        {
            skillBallEffectExclusion = true;
        }
    }

    protected override bool IsValid()
    {
        return true;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        PlayRemoveSkillBallEffects();
        RemoveSkillBalls();

        skillBallEffects.Clear();

        base.OnDestroy();
    }

    protected override void UpdateTimer()
    {
        if (owner.IsSkillPlaying)
        {
            CharacterStateAction stateAction = owner.StateContext.CurrentState as CharacterStateAction;
            // While the owner is playing the granting skill, the timer is not advanced, so the
            // status cannot time out during that skill.
            if (stateAction != null && stateAction.SkillId == giveEffectSkillId)
            {
                // アクションスキル中に付与された場合は強制停止しない.
                return;
            }
        }

        base.UpdateTimer();
    }

    protected bool IsMax()
    {
        return maxSkillBallNum <= currentSkillBallNum;
    }

    #region スキルイベント
    // 複数の付与条件を見たい場合にオーバーライドして.
    protected virtual bool AddSkillBall()
    {
        // At the limit nothing changes and false is returned, which subclasses use to skip
        // follow-up work.
        if (IsMax())
        {
            return false;
        }

        currentSkillBallNum++;

        if (IsMax())
        {
            // Reaching the limit destroys every ball first, because CreateSkillBall skips filled
            // slots and would otherwise keep the normal effects.
            DestroySkillBalls();
        }

        CreateSkillBalls(maxSkillBallNum <= currentSkillBallNum);
        return true;
    }

    protected void RemoveSkillBalls()
    {
        DestroySkillBalls();

        currentSkillBallNum = 0;
    }

    private bool CreateSkillBall(int index, bool max)
    {
        if (index < 0) return false;
        if (maxSkillBallNum <= index) return false;
        // Filled slots are skipped, so calling CreateSkillBalls again only adds the missing balls.
        if (skillBallEffects[index] != null) return false;

        if (!Singleton<EffectManager>.IsValid()) return false;

        skillBallEffects[index] = Singleton<EffectManager>.I.Create(
            !max ? skillBallEffectIds[index] : skillBallMaxEffectId,
            owner.transform
        );

        if (null == skillBallEffects[index]) return false;

        // Unmanaged and not auto-destroyed, so the effect lasts until DestroySkillBalls or
        // UpdateSkillBalls destroys it here.
        skillBallEffects[index].isManaged = false;
        skillBallEffects[index].IsAutoDestroy = false;
        skillBallEffects[index].myTransform.parent = owner.transform;
        skillBallEffects[index].myTransform.localPosition = GetSkillBallLocator(index);
        skillBallEffects[index].myTransform.localRotation = Quaternion.identity;

        return true;
    }

    private bool CreateSkillBalls(bool max)
    {
        if (skillBallEffectExclusion)
        {
            DestroySkillBalls();
            // For example, with three balls only slot 2 is created.
            CreateSkillBall(currentSkillBallNum - 1, max);
        }
        else
        {
            for (int i = 0; i < currentSkillBallNum; i++)
            {
                CreateSkillBall(i, max);
            }
        }

        return true;
    }

    private Vector3 GetSkillBallLocator(int index)
    {
        Transform locator = null;
        // Index 0 looks for a child named "Effect1"; a missing locator puts the ball at the
        // owner's origin.
        string effectLocatorName = "Effect" + (index + 1).ToString();

        locator = owner.myTransform.Find(effectLocatorName);

        if (locator == null) return Vector3.zero;
        return locator.localPosition;
    }

    private void DestroySkillBalls()
    {
        for (int i = 0; i < skillBallEffects.Count; i++)
        {
            if (skillBallEffects[i] != null &&
                Singleton<EffectManager>.IsValid()
            )
            {
                Singleton<EffectManager>.I.Destroy(skillBallEffects[i]);
                skillBallEffects[i] = null;
            }
        }
    }

    /// <summary>
    /// isMax is the max state before the count changed; effects in slots at or above the current
    /// count play the remove effect and are destroyed.
    /// </summary>
    protected void UpdateSkillBalls(bool isMax)
    {
        // 予備枠がある場合は剥がす.
        for (int i = 0; i < skillBallEffects.Count; i++)
        {
            if (skillBallEffects[i] != null &&
                currentSkillBallNum <= i
            )
            {
                PlayRemoveSkillBallEffect(i);
                if (Singleton<EffectManager>.IsValid())
                {
                    Singleton<EffectManager>.I.Destroy(skillBallEffects[i]);
                }
                skillBallEffects[i] = null;
            }
        }

        if (isMax)
        {
            // もともと最大枠付与だったなら特殊演出は飛ばす.
            if (!IsMax())
            {
                DestroySkillBalls();
                CreateSkillBalls(false);
            }
        }
        else
        {
            CreateSkillBalls(false);
        }
    }

    protected bool PlayRemoveSkillBallEffects()
    {
        // Uses the current count, so it must run before RemoveSkillBalls sets the count to zero.
        for (int i = 0; i < currentSkillBallNum; i++)
        {
            PlayRemoveSkillBallEffect(i);
        }

        return true;
    }

    private bool PlayRemoveSkillBallEffect(int index)
    {
        if (index < 0) return false;
        if (maxSkillBallNum <= index) return false;

        if (!Singleton<EffectManager>.IsValid()) return false;

        var effect = Singleton<EffectManager>.I.Create(
            skillBallRemoveEffectId,
            owner.transform
        );

        if (null == effect) return false;

        // Offsets the world position by the locator's local position, placing the burst near that
        // ball.
        effect.myTransform.position += GetSkillBallLocator(index);

        return true;
    }

    protected override void Hide()
    {
        // Only the effects are removed; the count stays, so Show can rebuild them.
        DestroySkillBalls();
    }

    protected override void Show()
    {
        CreateSkillBalls(maxSkillBallNum <= currentSkillBallNum);
    }

    public override bool ChangeTapActionObject()
    {
        PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
        if(state == null) return false;

        // The highest ball's index selects the tap action; all balls are spent only if the state
        // accepts the change.
        int useBallIndex = currentSkillBallNum - 1;
        if(!state.ChangeTapActionObject(useBallIndex))
        {
            return false;
        }

        PlayRemoveSkillBallEffects();
        RemoveSkillBalls();

        return true;
    }
    #endregion
}
