/// <summary>
/// 完全撃破後の動けない状態. 止まったまま何もしない.
/// </summary>
public class CharacterStateImmobile : CharacterState
{
    public CharacterStateImmobile(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.Immobile;
    }

    public override void Start()
    {
        // Stops once at the start. Update never changes state, so leaving is decided outside this
        // state.
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
    }

    public override IState Update()
    {
        return this;
    }

    /// <summary>
    /// Everything is blocked except damage and death, which keep the base true, so an immobile
    /// character can still be hit and killed.
    /// </summary>
    public override bool IsThinkingValid() { return false; }
    public override bool IsEnableControl() { return false; }
    public override bool IsEnablePlaySkill() { return false; }
    public override bool IsEnablePlayAdventureSkill() { return false; }
    public override bool IsEnableShootBullet() { return false; }
    public override bool IsEnablePush() { return false; }
    public override bool IsEnableRotate() { return false; }
}
