/*
 * The two-stage pitfall syncs only its HALFBREAK and COMPBREAK states; all other state IDs return
 * false.
 */
using UnityEngine;

/// <summary>
/// 落とし穴状態管理クラス
/// </summary>
public class PitfallAtTwiceStateContext : StateContext<PitfallAtTwice>
{
    protected override bool isSyncState(IState state)
    {
		switch(state.GetID()){
		case (int)PitfallAtTwice.StateID.HALFBREAK:
		case (int)PitfallAtTwice.StateID.COMPBREAK:
			return true;
		default:
			return false;
		}
    }
}
