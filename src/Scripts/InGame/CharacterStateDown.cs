/// <summary>
/// ダウンステート. 倒れて、起き上がれば待機へ（敵の時間つきダウンは MonsterStateDown）.
/// </summary>
public class CharacterStateDown : CharacterState
{
    public CharacterStateDown(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.Down;
    }

    public override void Start()
    {
        // Only speed is zeroed here; unlike the dead and guard states, MoveState is left as it
        // was.
        owner.MoveSpeed = 0f;
        owner.PlayMotionDownStart();
    }

    public override IState Update()
    {
        // Returns to idle as soon as the playing motion stops, so that motion's length sets how
        // long the down lasts.
        if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)) {
            owner.Idle(false);
        }
        return this;
    }

    /// <summary>
    /// Thinking and control are off, but damage, death and pushing keep the base true.
    /// </summary>
    public override bool IsThinkingValid()
    {
        return false;
    }

    public override bool IsEnableControl()
    {
        return false;
    }
}
