/*
 * Moves a character over the ground to a fixed point, steering on the horizontal plane only. It
 * switches the character to idle once it is within StopDistance, or, when MoveTime is positive,
 * once that many seconds have passed. Start picks the walk or run gait and its motion. Update
 * advances the timer, re-aims on the RepathRate interval and sets speed every frame. OnExit zeroes
 * speed and marks the move as ended.
 */
using UnityEngine;

/// <summary>
/// 指定座標に移動するステート. 着く（StopDistance 以内）か MoveTime を過ぎたら待機へ.
/// </summary>
public partial class CharacterStateMoveToPos : CharacterState
{
    private const float DEFAULT_STOP_DISTANCE = 0.3f;

    public Vector3 goalPosition = Vector3.zero;

    private float timer;

    public CharacterStateMoveToPos(Character p) : base(p)
    {
    }

    /// <summary>経路探索を使う（使わない時は真っ直ぐ向かう）</summary>
    public bool IsUsePathFinding { get; set; } = true;

    /// <summary>必ず走る</summary>
    public bool IsForcedRun { get; set; }

    /// <summary>この距離まで近づいたら止まる</summary>
    public float StopDistance { get; set; } = DEFAULT_STOP_DISTANCE;

    /// <summary>移動する時間（0以下は着くまで）</summary>
    public float MoveTime { get; set; }

    public override int GetID()
    {
        return (int)ID.MoveToPos;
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
        this.timer += Singleton<TimeManager>.I.DeltaTime3D;
        Vector3 diff = this.goalPosition - owner.myTransform.position;
        // Height is dropped so a goal above or below the feet can still count as reached.
        diff.y = 0f;
        // A MoveTime of 0 or less turns the time limit off; with MoveTime 2 the move ends after
        // about 2 seconds even when the goal is still far.
        if (diff.magnitude <= StopDistance || (0f < MoveTime && MoveTime <= this.timer)) {
            owner.IsMoveEnd = true;
            owner.Idle(false);
            return this;
        }
        this.repathTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        // A RepathRate of 0 or less refills the timer to a value that is already due, so the
        // heading is recomputed on every frame.
        if (this.repathTimer <= 0f) {
            this.repathTimer = RepathRate;
            owner.TargetRotate = Util.LookRotation(diff);
            owner.MoveDirection = diff.normalized;
        }
        // Speed is refreshed on every frame, even between re-aims, so the character keeps moving
        // along the last heading.
        owner.MoveSpeed = IsForcedRun ? owner.GetRunSpeed() : owner.GetWalkSpeed();
        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.MoveSpeed = 0f;
        owner.IsMoveEnd = true;
    }
}
