/*
 * Puzzle switches count ALPHA, BETA and GAMMA as sync states; every other state ID returns false.
 */
using UnityEngine;

/// <summary>
/// パズルスイッチ状態管理クラス
/// </summary>
public class PuzzleSwitchStateContext : StateContext<PuzzleSwitchBase>
{
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)PuzzleSwitchBase.StateID.ALPHA:
		case (int)PuzzleSwitchBase.StateID.BETA:
		case (int)PuzzleSwitchBase.StateID.GAMMA:
			return true;
		default:
			return false;
		}
	}
}
