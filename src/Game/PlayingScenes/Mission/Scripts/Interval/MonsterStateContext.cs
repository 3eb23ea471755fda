/*
 * Monsters sync only in the Action state.
 */
using UnityEngine;

/// <summary>
/// モンスター状態管理クラス
/// </summary>
public class MonsterStateContext : CharacterStateContext<Monster>
{
	protected override bool isSyncState(IState state)
	{
		bool isSync = false;
		
		switch(state.GetID()){
		case (int)Monster.StateID.Action:
			isSync = true;
			break;
		default:
			break;
		}
		
		// Non-short-circuit &, so the base call always runs; it returns true for any non-Move
		// state and here only advances the shared timer.
		return (isSync & base.isSyncState(state));
	}
}
