/// <summary>
/// 大砲ワープで撃ち出されて飛んでいるステート. 飛ぶ軌道は大砲（MoveWarp）が動かし、着地したら待機へ.
/// </summary>
public class CharacterStateCannonWarp : CharacterStateWarp
{
    /// <summary>着地点の番号</summary>
    public int targetIndex;

    public CharacterStateCannonWarp(Character p, MoveWarp w, int targetIndex) : base(p, w)
    {
        this.targetIndex = targetIndex;
    }

    public override int GetID()
    {
        return (int)ID.CannonWarp;
    }

    /// <summary>
    /// Without a MoveWarp nothing launches the character and it stays targetable. With one, the
    /// character is made untargetable before ShootCharacter sends it toward targetIndex.
    /// </summary>
    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);
        if (MoveWarp != null)
        {
            owner.IsTargetable = false;
            MoveWarp.ShootCharacter(owner, this.targetIndex);
        }
    }
}
