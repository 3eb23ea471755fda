/// <summary>
/// 回復カプセルの中にいるステート. カプセルの回復が終わる（カプセル側が Idle に戻す）まで何もできない.
/// </summary>
public class CharacterStateInCapsule : CharacterState
{
    private RecoverCapsule capsule;

    public CharacterStateInCapsule(Character p, RecoverCapsule capsule) : base(p)
    {
        this.capsule = capsule;
    }

    public override int GetID()
    {
        return (int)ID.InCapsule;
    }

    public override void Start()
    {
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
        owner.PlayMotionIdle();
    }

    public override IState Update()
    {
        // Update never changes state, so the character must be moved out by code outside this
        // state.
        return this;
    }

    /// <summary>
    /// Damage and pushing are blocked while inside, but death and rotation keep the base true.
    /// </summary>
    public override bool IsThinkingValid() { return false; }
    public override bool IsEnableControl() { return false; }
    public override bool IsEnablePlaySkill() { return false; }
    public override bool IsEnablePlayAdventureSkill() { return false; }
    public override bool IsEnableShootBullet() { return false; }
    public override bool IsEnableDamage() { return false; }
    public override bool IsEnablePush() { return false; }
}
