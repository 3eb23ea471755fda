/*
 * ModeChange and Action are the only sync states; the base call passes for both and just advances
 * its Move timer.
 */
using UnityEngine;

/// <summary>
/// モンスター状態管理クラス(シーケンスエネミーモード変更時のステート同期用)
/// </summary>
public class MonsterStateModeChengeContext : CharacterStateContext<Monster>
{
	protected override bool isSyncState(IState state)
	{
		bool isResult = false;
		
		switch(state.GetID()){
		case (int)Monster.StateID.ModeChange:
			isResult = true;
			break;
		case (int)Monster.StateID.Action:
			isResult = true;
			break;
		}
		
		return (isResult & base.isSyncState(state));
	}
}
