/*
 * Provides the common base for characters waiting inside a warp device. OnEnter records the
 * character's scale, hides helpers by scaling them to zero, deactivates any summoned monster and
 * marks the character as acting. Start makes the character untargetable, weightless and
 * motionless, and OnExit returns animation culling to renderer-based. The overrides below block
 * thinking, control, skills, damage, pushing and rotation for the whole wait.
 */
using UnityEngine;

/// <summary>
/// ワープ待機状態
/// </summary>
public abstract class CharacterStateStandbyWarp : CharacterState
{
    // キャラクターの元のスケール
    Vector3 m_characterScale;

    public CharacterStateStandbyWarp(Character owner) : base(owner)
    {

    }

    public override void Start()
    {
        owner.IsTargetable = false;
        owner.IsGravity = false;
        owner.MoveSpeed = 0.0f;
    }

    public override void OnEnter(IState prev_state)
    {
        // スケールを初期化しておく
        m_characterScale = owner.myTransform.localScale;

        // ヘルパーだったらスケールを開ける
        if (CharacterManager.I.IsHelper(owner))
        {
            owner.myTransform.localScale = Vector3.zero;
        }

        // 召喚モンスターの初期化
        CharacterStatusSummonsMonster status_monster = owner.GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
        if (status_monster != null)
        {
            // CharacterStateWarp.OnGround turns the monster back on once the warp lands.
            status_monster.SetMonsterActiveForce(false);
        }

        owner.ActingAction = Character.ActingActionMode.Normal;
    }

    public override void OnExit(IState next_state)
    {
        if (owner.animation != null)
        {
            owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }
    }

    public void ResetScale()
    {
        // Uses the scale recorded in OnEnter; subclasses call this from OnExit after reparenting.
        owner.myTransform.localScale = m_characterScale;
    }

    #region プレイヤ操作系のガード

    public override bool IsThinkingValid()
    {
        return false;
    }
    public override bool IsEnableControl()
    {
        return false;
    }
    public override bool IsEnablePlaySkill()
    {
        return false;
    }
    public override bool IsEnablePlayAdventureSkill()
    {
        return false;
    }
    public override bool IsEnableDamage()
    {
        return false;
    }

    public override bool IsEnablePush()
    {
        return false;
    }

    /// <summary>
    /// Rotation is blocked here, unlike in CharacterStateWarp; dying and bullet shooting are not
    /// overridden in this class.
    /// </summary>
    public override bool IsEnableRotate()
    {
        return false;
    }
    #endregion
}
