using UnityEngine;

/// <summary>
/// 落とし穴状態管理クラス
/// </summary>
public class PitfallAtTwiceStateContext : StateContext<PitfallAtTwice>
{
    protected override bool isSyncState(IState state)
    {
		switch(state.GetID()){
		case (int)PitfallAtTwice.StateID.SwitchOnPitfall:
		case (int)PitfallAtTwice.StateID.SwitchOnPitfallPlay:
		case (int)PitfallAtTwice.StateID.SwitchOnPitfallRecovery:
			return true;
		default:
			return false;
		}
    }
}
