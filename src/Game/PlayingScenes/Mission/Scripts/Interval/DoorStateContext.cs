/*
 * Doors report only OPEN and CLOSE as sync states; all other state IDs return false.
 */
using UnityEngine;

/// <summary>
/// ドア状態管理クラス
/// </summary>
public class DoorStateContext : StateContext<Door>
{
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)Door.StateID.OPEN:
		case (int)Door.StateID.CLOSE:
			return true;
		default:
			return false;
		}
	}
}
