/// <summary>
/// ジェットキャノンで撃ち出されて飛んでいるステート. 飛ぶ軌道はキャノン（MoveWarp）が動かし、着地したら待機へ.
/// </summary>
public class CharacterStateJetCannon : CharacterStateWarp
{
    /// <summary>着地点の番号</summary>
    public int m_TargetIndex;

    public CharacterStateJetCannon(Character p, MoveWarp w, int targetIndex) : base(p, w)
    {
        this.m_TargetIndex = targetIndex;
    }

    public override int GetID()
    {
        return (int)ID.JetCannon;
    }

    /// <summary>
    /// The same launch as CharacterStateCannonWarp, reported as ID.JetCannon (44). With a MoveWarp
    /// the owner becomes untargetable and is shot toward m_TargetIndex; without one nothing
    /// launches.
    /// </summary>
    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);
        if (MoveWarp != null)
        {
            owner.IsTargetable = false;
            MoveWarp.ShootCharacter(owner, this.m_TargetIndex);
        }
    }
}
