/*
 * The flower recovery point treats only BUDDING and BLOOMING as sync states; every other state ID
 * returns false.
 */
using UnityEngine;

/// <summary>
/// 花回復ポイント状態管理クラス
/// </summary>
public class FlowerSpRecoveryStateContext : StateContext<FlowerSpRecovery>
{
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)FlowerSpRecovery.StateID.BUDDING:
		case (int)FlowerSpRecovery.StateID.BLOOMING:
			return true;
		default:
			return false;
		}
	}
}
