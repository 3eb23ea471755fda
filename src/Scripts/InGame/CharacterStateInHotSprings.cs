/// <summary>
/// 温泉効果ゾーンの中で浸かっている状態. 止まって待機モーション、移動すると湯船から上がる（回復は温泉側が行う）.
/// </summary>
public class CharacterStateInHotSprings : CharacterState
{
    public CharacterStateInHotSprings(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.InHotSprings;
    }

    public override void Start()
    {
        // Stopping the move state and zeroing speed before the idle motion keeps the character
        // still while soaking.
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
        owner.PlayMotionIdle();
    }

    public override IState Update()
    {
        // Returns itself every frame, so Update never chooses another state.
        return this;
    }

    /// <summary>
    /// All three checks answer false while this state is current.
    /// </summary>
    public override bool IsThinkingValid() { return false; }
    public override bool IsEnablePlaySkill() { return false; }
    public override bool IsEnableShootBullet() { return false; }
}
