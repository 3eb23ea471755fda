/*
 * Recovery capsules treat only PlayerIn as a sync state; others return false.
 */
using UnityEngine;

/// <summary>
/// 回復カプセル状態管理クラス
/// </summary>
public class RecoverCapsuleStateContext : StateContext<RecoverCapsule>
{
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() ){
		case (int)RecoverCapsule.StateID.PlayerIn:
			return true;
		default:
			return false;
		}
	}
}
