/*
 * Carryable objects report a sync state only while Carryed; every other state returns false.
 */
using UnityEngine;

/// <summary>
/// ドア状態管理クラス
/// </summary>
public class CarryingStateContext : StateContext<CarryableObjectBase>
{
	protected override bool isSyncState( IState state ) {
		switch( state.GetID() ) {
		case (int)CarryableObjectBase.StateID.Carryed:
			return true;
		default:
			return false;
		}
	}
}
