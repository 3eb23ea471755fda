/*
 * Moves a character toward its current target, or toward the last TargetPosition when no target
 * object exists. It switches to idle once the horizontal distance is within StopDistance. Each
 * Update reads the target position again, re-aims and sets speed, so a moving target is followed
 * frame by frame. When IsDizzy is set, the heading swings from side to side on a sine wave, which
 * makes the path weave.
 */
using UnityEngine;

/// <summary>
/// ターゲットの方向に移動するステート. StopDistance まで近づくかターゲットがいなくなれば待機へ.
/// 混乱中（IsDizzy）はふらふらと横にずれながら進む.
/// </summary>
public class CharacterStateMoveToTarget : CharacterState
{
    private const float DEFAULT_STOP_DISTANCE = 1.0f;
    private const float DIZZY_ANGLE = 45f;

    private float timer;

    public CharacterStateMoveToTarget(Character p) : base(p)
    {
    }

    /// <summary>経路探索を使う（使わない時は真っ直ぐ向かう）</summary>
    public bool IsUsePathFinding { get; set; } = true;

    /// <summary>必ず走る</summary>
    public bool IsForcedRun { get; set; }

    /// <summary>この距離まで近づいたら止まる</summary>
    public float StopDistance { get; set; } = DEFAULT_STOP_DISTANCE;

    /// <summary>混乱して向かう</summary>
    public bool IsDizzy { get; set; }

    /// <summary>向かう位置（同期で受け取った位置. ターゲットがいればその位置を使う）</summary>
    public Vector3 TargetPosition { get; set; }

    public override int GetID()
    {
        return (int)ID.MoveToTarget;
    }

    public override void Start()
    {
        this.timer = 0f;
        if (IsForcedRun) {
            owner.MoveState = Character.MoveStateType.Run;
            owner.PlayMotionRun();
        } else {
            owner.MoveState = Character.MoveStateType.Walk;
            owner.PlayMotionWalk();
        }
        owner.IsMoveEnd = false;
    }

    public override IState Update()
    {
        if (owner.TargetObject != null) {
            // With a live target, its position overwrites the synced value, which is then kept as
            // a fallback if the target goes away.
            TargetPosition = owner.GetTargetPosition();
        }
        Vector3 diff = TargetPosition - owner.myTransform.position;
        // Vertical difference is ignored so only ground distance is compared with StopDistance.
        diff.y = 0f;
        // The stop check uses the straight direction, before any dizzy swing is applied.
        if (diff.magnitude <= StopDistance) {
            owner.IsMoveEnd = true;
            owner.Idle(false);
            return this;
        }
        if (IsDizzy) {
            // The timer only advances while dizzy, and the heading is turned by sin(timer·π)·45°,
            // a full swing every 2 seconds: +45° at 0.5 s, 0° at 1 s, −45° at 1.5 s.
            this.timer += Singleton<TimeManager>.I.DeltaTime3D;
            diff = Quaternion.Euler(0f, Mathf.Sin(this.timer * Mathf.PI) * DIZZY_ANGLE, 0f) * diff;
        }
        owner.TargetRotate = Util.LookRotation(diff);
        owner.MoveDirection = diff.normalized;
        owner.MoveSpeed = IsForcedRun ? owner.GetRunSpeed() : owner.GetWalkSpeed();
        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.MoveSpeed = 0f;
        owner.IsMoveEnd = true;
    }
}
