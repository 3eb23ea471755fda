using UnityEngine;

/// <summary>
/// 動く足場状態管理クラス
/// </summary>
public class MoveObjectStateContext : StateContext<MoveObject>
{
    protected override bool isSyncState(IState state)
    {
        switch (state.GetID())
        {
        case (int)MoveObject.StateID.Move:
		case (int)MoveObject.StateID.Stop:
		case (int)MoveObject.StateID.CollisionWaitMove:
		case (int)MoveObject.StateID.CollisionWaitStop:
			return true;
        default:
            return false;
        }
    }
}
