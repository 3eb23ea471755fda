/*
 * Pulls the owner toward a target along the ground plane at a fixed speed each frame, with gravity
 * off, and ends when the target is close enough or null.
 */
using UnityEngine;

/// <summary>
/// フックショットでターゲットへ引き寄せられて移動するステート. 着いたら onComplete（無ければ待機）.
/// </summary>
public class CharacterStateFookShotMove : CharacterState
{
    private const float MOVE_SPEED = 20f;
    /// <summary>
    /// Arrival also counts one frame's step, so the pull stops instead of overshooting. At 20 units
    /// per second and a 0.05 s frame the step is 1.0, so the pull ends once the distance is 2.0 or
    /// less.
    /// </summary>
    private const float ARRIVE_DISTANCE = 1.0f;

    /// <summary>引き寄せ先</summary>
    public StageObject targetObj;

    private System.Action onComplete;

    public CharacterStateFookShotMove(Character p, StageObject target, System.Action onComplete) : base(p)
    {
        this.targetObj = target;
        this.onComplete = onComplete;
    }

    public override int GetID()
    {
        return (int)ID.FookShootMove;
    }

    public override void Start()
    {
        // Gravity stays off for the whole pull and comes back in OnExit.
        owner.IsGravity = false;
        owner.MoveSpeed = 0f;
    }

    public override IState Update()
    {
        // A null target ends the pull at once.
        if (this.targetObj == null)
        {
            Finish();
            return this;
        }
        Vector3 diff = this.targetObj.myTransform.position - owner.myTransform.position;
        // Height is dropped, so the pull is horizontal and the arrival test ignores vertical
        // offset.
        diff.y = 0f;
        float step = MOVE_SPEED * Singleton<TimeManager>.I.DeltaTime3D;
        if (diff.magnitude <= ARRIVE_DISTANCE + step)
        {
            Finish();
            return this;
        }
        owner.TargetRotate = Util.LookRotation(diff);
        owner.myTransform.position += diff.normalized * step;
        return this;
    }

    private void Finish()
    {
        if (this.onComplete != null)
        {
            // The callback is cleared before it runs, so a repeat Finish before the state changes
            // falls back to Idle instead of invoking the callback twice.
            var complete = this.onComplete;
            this.onComplete = null;
            complete();
        }
        else
        {
            owner.Idle(false);
        }
    }

    public override void OnExit(IState next_state)
    {
        // Gravity is restored however the state is left, including when another state interrupts
        // it.
        owner.IsGravity = true;
    }

    public override bool IsThinkingValid() { return false; }
    public override bool IsEnableControl() { return false; }
    public override bool IsEnablePlaySkill() { return false; }
}
