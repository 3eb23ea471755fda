/*
 * Holds a caught character in place until its catcher lets go. On entry speed is zeroed, the
 * catcher is told through OnCatchTarget, and a touch handler counting taps is hooked when the
 * character is user-controlled and IsVallidTap is set. Update idles the character once
 * PreyingObject is cleared. OnExit unhooks the handler and notifies the catcher through
 * OnReleaseTarget. The overrides block thinking, control, skills, shooting and pushing meanwhile.
 */
using UnityEngine;

/// <summary>
/// 捕まって（よだれ・捕食）動けない状態. 捕まえた側（PreyingObject）に預けられ、離されるまで続く.
/// IsVallidTap の時はタップ数を数える（振りほどきの判定は捕まえた側がする）.
/// </summary>
public class CharacterStatePredation : CharacterState
{
    private bool isTouchRegistered;

    public CharacterStatePredation(Character p) : base(p)
    {
    }

    /// <summary>捕まえているもの</summary>
    public ICatchable PreyingObject { get; set; }

    /// <summary>捕まえている部位のキー（部位でなければ -1）</summary>
    public int Key { get; set; } = -1;

    /// <summary>タップで振りほどける</summary>
    public bool IsVallidTap { get; set; }

    /// <summary>捕まってからのタップ数</summary>
    public int TapCount { get; private set; }

    public override int GetID()
    {
        return (int)ID.Predation;
    }

    public override void OnEnter(IState prev_state)
    {
        owner.MoveSpeed = 0f;
        if (PreyingObject != null)
        {
            PreyingObject.OnCatchTarget(owner);
        }
        if (IsVallidTap && owner.controller is UserController)
        {
            Gesture.onTouchDownE += OnTouchDown;
            // The flag records the subscription so that OnExit removes only a handler that was
            // actually added.
            this.isTouchRegistered = true;
        }
    }

    public override IState Update()
    {
        // Releasing means clearing this property from outside; the state then hands over to idle.
        if (PreyingObject == null)
        {
            owner.Idle(false);
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
        if (this.isTouchRegistered)
        {
            Gesture.onTouchDownE -= OnTouchDown;
            this.isTouchRegistered = false;
        }
        if (PreyingObject != null)
        {
            // The property is cleared before OnReleaseTarget runs, so a nested exit triggered by
            // that call finds nothing and can't release twice.
            var preying = PreyingObject;
            PreyingObject = null;
            preying.OnReleaseTarget(owner);
        }
    }

    private void OnTouchDown(Vector2 pos)
    {
        TapCount++;
    }

    public override bool IsThinkingValid() { return false; }
    public override bool IsEnableControl() { return false; }
    public override bool IsEnablePlaySkill() { return false; }
    public override bool IsEnablePlayAdventureSkill() { return false; }
    public override bool IsEnableShootBullet() { return false; }
    public override bool IsEnablePush() { return false; }
}
