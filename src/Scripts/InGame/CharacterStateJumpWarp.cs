/// <summary>
/// ジャンプワープで跳んでいるステート. 跳ぶ軌道はジャンプワープ（MoveWarp）が動かし、着地したら待機へ.
/// </summary>
public class CharacterStateJumpWarp : CharacterStateWarp
{
    public CharacterStateJumpWarp(Character p, JumpWarp w) : base(p, w)
    {
    }

    public override int GetID()
    {
        return (int)ID.JumpWarp;
    }

    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);
        // With no warp object the character gets no launch and stays targetable. Otherwise it is
        // made untargetable for the flight and handed to the warp to be shot.
        if (MoveWarp != null)
        {
            owner.IsTargetable = false;
            MoveWarp.ShootCharacter(owner, 0);
        }
    }
}
