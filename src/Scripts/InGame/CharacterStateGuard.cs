/// <summary>
/// 防御姿勢ステート. time 秒ガードしたら待機に戻る.
/// </summary>
public class CharacterStateGuard : CharacterState
{
    /// <summary>ガードを続ける残り時間</summary>
    public float time;

    public CharacterStateGuard(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.Guard;
    }

    public override void Start()
    {
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
        owner.PlayMotionGuard();
    }

    public override IState Update()
    {
        // time must be set before the state is entered. It counts down by the 3D delta time, and a
        // value of 0 or less ends the guard on the first Update.
        this.time -= Singleton<TimeManager>.I.DeltaTime3D;
        if (this.time <= 0f) {
            owner.Idle(false);
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
        // Runs on any exit, so the guard-end motion and OnGuardEnd happen whether time ran out or
        // another state took over.
        owner.PlayMotionGuardEnd();
        owner.OnGuardEnd();
    }
}
