using UnityEngine;

/// <summary>
/// ドア状態管理クラス
/// </summary>
public class CarryingStateContext : StateContext<Door>
{
	protected override bool isSyncState( IState state ) {
		switch( state.GetID() ) {
		case (int)Door.StateID.Carrying:
			return true;
		default:
			return false;
		}
	}
}
