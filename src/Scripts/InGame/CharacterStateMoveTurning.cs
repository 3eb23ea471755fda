/*
 * Sidesteps a character around its target for a fixed time. Each Update counts timer down, faces
 * the target, and moves at right angles to the line toward it at walk speed times speed. The side
 * is picked at random in the constructor and can be overwritten. When timer reaches zero the
 * character goes idle.
 */
using UnityEngine;

/// <summary>
/// ターゲットの周りを回り込むように横へ歩くステート. timer 秒たったら待機へ.
/// </summary>
public class CharacterStateMoveTurning : CharacterState
{
    /// <summary>右回り</summary>
    public bool isRight;
    /// <summary>回る時間（秒）</summary>
    public float timer = 1f;
    /// <summary>歩く速さの倍率</summary>
    public float speed = 1f;

    public CharacterStateMoveTurning(Character p) : base(p)
    {
        // Random.Range with int bounds excludes the upper value, so it gives 0 or 1, each half the
        // time.
        this.isRight = Random.Range(0, 2) == 0;
    }

    public override int GetID()
    {
        return (int)ID.MoveTurning;
    }

    public override void Start()
    {
        owner.MoveState = Character.MoveStateType.Walk;
        owner.PlayMotionWalk();
        owner.IsMoveEnd = false;
    }

    public override IState Update()
    {
        this.timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (this.timer <= 0f) {
            owner.IsMoveEnd = true;
            owner.Idle(false);
            return this;
        }
        // With no target, the current facing stands in for the target line and the facing is left
        // unchanged.
        Vector3 toTarget = owner.myTransform.forward;
        if (owner.TargetObject != null) {
            toTarget = owner.GetTargetPosition() - owner.myTransform.position;
            toTarget.y = 0f;
            owner.TargetRotate = Util.LookRotation(toTarget);
        }
        // Up crossed with forward (0,0,1) gives (1,0,0), the right-hand side; isRight moves along
        // it and false moves the opposite way.
        Vector3 side = Vector3.Cross(Vector3.up, toTarget.normalized);
        owner.MoveDirection = this.isRight ? side : -side;
        owner.MoveSpeed = owner.GetWalkSpeed() * this.speed;
        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.MoveSpeed = 0f;
        owner.IsMoveEnd = true;
    }
}
