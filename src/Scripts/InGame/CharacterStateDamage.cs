/// <summary>
/// 被ダメージ（のけぞり）ステート. moveTime の間 moveDirection へ押され、モーションが終われば待機へ.
/// </summary>
public class CharacterStateDamage : CharacterState
{
    public float moveSpeed;
    public UnityEngine.Vector3 moveDirection = UnityEngine.Vector3.zero;
    /// <summary>
    /// Seconds the push lasts; while timer is below this value the owner keeps moving at moveSpeed
    /// along moveDirection.
    /// </summary>
    public float moveTime;

    protected float timer;

    public CharacterStateDamage(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.Damage;
    }

    public override void Start()
    {
        this.timer = 0f;
        owner.MoveState = Character.MoveStateType.Stop;
        owner.OnStateDamageStart();
        owner.MoveDirection = this.moveDirection;
        owner.MoveSpeed = this.moveSpeed;
    }

    public override IState Update()
    {
        this.timer += Singleton<TimeManager>.I.DeltaTime3D;
        // After moveTime, speed is zeroed each frame, and Idle waits until the damage motion
        // stops. With moveTime 0.3 and a 0.5 s motion, the push ends at 0.3 s and Idle is called
        // at about 0.5 s.
        if (this.timer >= this.moveTime) {
            owner.MoveSpeed = 0f;
            if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)) {
                owner.Idle(false);
            }
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
        // Speed is zeroed here as well, so leaving before moveTime does not carry the push into
        // the next state.
        owner.MoveSpeed = 0f;
        owner.OnStateDamageEnd();
    }
}
