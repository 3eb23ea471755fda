/*
 * Of the spawnable box's states, only WATING and SPAWN count as sync states; every other ID
 * returns false.
 */
using UnityEngine;

/// <summary>
/// 破壊したら出る箱
/// </summary>
public class BreakableSpawnObjectStateContext : StateContext<BreakableSpawnObjectBase>
{
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)BreakableSpawnObjectBase.StateID.WATING:
		case (int)BreakableSpawnObjectBase.StateID.SPAWN:
			return true;
		default:
			return false;
		}
	}
}
