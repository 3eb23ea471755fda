/*
 * Launches the character straight up at 5 units/s and applies Physics.gravity each frame. When it
 * falls to height 0 or below, it is snapped to 0 and plays the stand-up motion, then goes idle
 * once that motion ends. It calls the same start and end callbacks on the owner as the blast
 * state.
 */
using UnityEngine;

/// <summary>
/// 打ち上げられステート. 上へ飛ばされて落ち、着地して起き上がれば待機へ.
/// </summary>
public class CharacterStateDamageUpper : CharacterState
{
    private const float UPPER_SPEED = 5.0f;

    protected float timer;
    private bool isStandUp;

    public CharacterStateDamageUpper(Character p) : base(p)
    {
    }

    /// <summary>いまの速度</summary>
    public Vector3 Velocity { get; set; }

    public override int GetID()
    {
        return (int)ID.DamageUpper;
    }

    public override void Start()
    {
        owner.OnStateDamageBlastStart();
        owner.MoveSpeed = 0f;
        Velocity = Vector3.up * UPPER_SPEED;
        this.isStandUp = false;
    }

    public override IState Update()
    {
        float dt = Singleton<TimeManager>.I.DeltaTime3D;
        if (!this.isStandUp) {
            Velocity += Physics.gravity * dt;
            owner.myTransform.position += Velocity * dt;
            // Landing also requires a negative y velocity, so a launch from y=0 is not taken as
            // landing on the first frame. With gravity (0,-9.81,0), the fall begins after about
            // 0.51 s.
            if (Velocity.y < 0f && owner.myTransform.position.y <= 0f) {
                var pos = owner.myTransform.position;
                pos.y = 0f;
                owner.myTransform.position = pos;
                owner.PlayMotionStandUp();
                this.isStandUp = true;
            }
        } else if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)) {
            owner.Idle(false);
        }
        this.timer += dt;
        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.OnStateDamageBlastEnd();
    }
}
