/*
 * Monitoring camera objects count only MONITORING and STOP_MONITORING as sync states; every other
 * state ID returns false.
 */
using UnityEngine;

/// <summary>
/// 監視カメラオブジェクト状態管理クラス
/// </summary>
public class MonitoringCameraObjectStateContext : StateContext<MonitoringCameraObjectBase>
{
    protected override bool isSyncState(IState state)
    {
		switch(state.GetID()){
		case (int)MonitoringCameraObjectBase.StateID.MONITORING:
		case (int)MonitoringCameraObjectBase.StateID.STOP_MONITORING:
			return true;
		default:
			return false;
		}
    }
}
