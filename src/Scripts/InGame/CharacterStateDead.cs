/// <summary>
/// 死亡ステート. 止まって倒れるモーションを流し、死亡処理をする.
/// </summary>
public class CharacterStateDead : CharacterState
{
    public CharacterStateDead(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.Dead;
    }

    public override void Start()
    {
        // Movement is zeroed before the die motion plays.
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
        owner.PlayMotionDie();
    }

    public override IState Update()
    {
        // 倒れるモーションが終わったら死亡処理（Character.StateDeathExit -> OnCompleteDead: 入れ替え・コンティニュー）
        if (!owner.IsCompleteDead && (owner.animation == null || !owner.animation.isPlaying))
        {
            // A missing animation counts as finished. The IsCompleteDead check skips this call
            // once it reports true.
            owner.StateDeathExit();
        }
        return this;
    }

    /// <summary>
    /// Every capability check returns false, including damage and death, so a dead character cannot
    /// be hit or killed again.
    /// </summary>
    public override bool IsThinkingValid() { return false; }
    public override bool IsEnableControl() { return false; }
    public override bool IsEnablePlaySkill() { return false; }
    public override bool IsEnablePlayAdventureSkill() { return false; }
    public override bool IsEnableShootBullet() { return false; }
    public override bool IsEnableDamage() { return false; }
    public override bool IsEnableDie() { return false; }
    public override bool IsEnablePush() { return false; }
    public override bool IsEnableRotate() { return false; }
}
