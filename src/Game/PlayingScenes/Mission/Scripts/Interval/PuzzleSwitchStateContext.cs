using UnityEngine;

/// <summary>
/// パズルスイッチ状態管理クラス
/// </summary>
public class PuzzleSwitchStateContext : StateContext<PuzzleSwitchBase>
{
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)PuzzleSwitchBase.StateID.ContinuousIdle:
		case (int)PuzzleSwitchBase.StateID.ContinuousPress:
		case (int)PuzzleSwitchBase.StateID.One2VariousContinuousIdle:
			return true;
		default:
			return false;
		}
	}
}
