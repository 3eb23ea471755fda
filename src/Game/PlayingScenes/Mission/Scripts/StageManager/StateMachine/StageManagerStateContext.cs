/*
 * State context for StageManager. On a co-op guest, it ignores locally requested switches into
 * sync states. After each applied switch, it notifies the in-game event observer with the new and
 * previous state IDs.
 */
using UnityEngine;

/// <summary>
/// ステートマシンステートコンテキスト(StageManager用)
/// </summary>
public class StageManagerStateContext : StateContext<StageManager>
{
	public override void SetState(IState state, bool isRequiredSync = true)
	{
		if (isIgnoreState(state, isRequiredSync)) {
			return;
		} 
					
		IState beforeState = this.CurrentState;
		base.SetState(state, isRequiredSync);
		
        if (Singleton<InGameEventObserver>.IsValid() && state != null)
        {
			// A missing previous state is reported as None.
			var beforeStateId = beforeState != null ? (StageManager.StateID)beforeState.GetID() : StageManager.StateID.None;
			var afterStateId = state != null ? (StageManager.StateID)state.GetID() : StageManager.StateID.None;

			Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventChangeStageManagerState(afterStateId, beforeStateId));
		}
	}
	
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID()){
		case (int)StageManager.StateID.StageIn:	// ホストの StageIn でゲストも入る（パケットのあるステート。Setting は各自が行う）
		case (int)StageManager.StateID.Playing:
		case (int)StageManager.StateID.BeforeStageClear:
		case (int)StageManager.StateID.MissionComplete:
		case (int)StageManager.StateID.Clear:
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// True only for a co-op guest (not the room owner) asked to enter a sync state with
	/// isRequiredSync true; passing false applies the state anyway.
	/// </summary>
	private bool isIgnoreState(IState state, bool isRequiredSync)
	{
		//コープ中にしか利用しないのでなかったら無効
		if ((Singleton<CoopManager>.IsValid() == false)
		    || (state == null)) {
			return false;
		}
		
		if (Singleton<CoopManager>.I.IsCoop == false
		 || Singleton<CoopManager>.I.IsRoomOwner()
		 || isSyncState(state) == false) {
			return false;
		}
		
		return isRequiredSync;
	}
}
