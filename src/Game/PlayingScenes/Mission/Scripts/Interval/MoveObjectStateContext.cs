/*
 * Moving platforms treat Idle, Wait, Moving and Reset as sync states; any other state ID returns
 * false.
 */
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
        case (int)MoveObject.StateID.Idle:
		case (int)MoveObject.StateID.Wait:
		case (int)MoveObject.StateID.Moving:
		case (int)MoveObject.StateID.Reset:
			return true;
        default:
            return false;
        }
    }
}
