/*
 * A knocked-back state. Start sets move speed and direction from Velocity. Update stops the
 * movement after 0.8 s, plays the stand-up motion after 1.6 s, and switches to idle once that
 * motion ends. OnExit zeroes the speed and signals the end of the blast to the owner.
 */
using UnityEngine;

/// <summary>
/// 吹き飛びステート. Velocity で飛ばされ、起き上がりのモーションが終われば待機へ.
/// </summary>
public class CharacterStateDamageBlast : CharacterState
{
    private const float MOVE_TIME = 0.8f;
    private const float STAND_UP_TIME = 1.6f;

    protected float timer;
    private bool isStandUp;

    public CharacterStateDamageBlast(Character p) : base(p)
    {
    }

    /// <summary>吹き飛ぶ速度</summary>
    public Vector3 Velocity { get; set; }

    public override int GetID()
    {
        return (int)ID.DamageBlast;
    }

    public override void Start()
    {
        this.timer = 0f;
        this.isStandUp = false;
        owner.OnStateDamageBlastStart();
        owner.MoveSpeed = Velocity.magnitude;
        // Splits Velocity into a speed and a unit direction, and a zero velocity gives a zero
        // direction instead of dividing by zero. For example, (3,0,4) gives speed 5 and direction
        // (0.6,0,0.8).
        owner.MoveDirection = owner.MoveSpeed > 0f ? Velocity / owner.MoveSpeed : Vector3.zero;
    }

    public override IState Update()
    {
        if (this.timer > MOVE_TIME) {
            owner.MoveSpeed = 0f;
        }
        if (this.timer > STAND_UP_TIME) {
            if (!this.isStandUp) {
                owner.PlayMotionStandUp();
                this.isStandUp = true;
            } else if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)) {
                owner.Idle(false);
            }
        }
        this.timer += Singleton<TimeManager>.I.DeltaTime3D;
        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.MoveSpeed = 0f;
        owner.OnStateDamageBlastEnd();
    }
}
