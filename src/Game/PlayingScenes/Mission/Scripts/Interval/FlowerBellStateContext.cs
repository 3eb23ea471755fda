/*
 * The flower bell treats only IDLE and RINGING as sync states; all other state IDs return false.
 */
using UnityEngine;

/// <summary>
/// 花のベル状態管理クラス
/// </summary>
public class FlowerBellStateContext : StateContext<FlowerBell>
{
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)FlowerBell.StateID.IDLE:
		case (int)FlowerBell.StateID.RINGING:
			return true;
		default:
			return false;
		}
	}
}
