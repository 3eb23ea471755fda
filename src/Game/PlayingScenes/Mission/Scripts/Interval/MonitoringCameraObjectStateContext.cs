using UnityEngine;

/// <summary>
/// 監視カメラオブジェクト状態管理クラス
/// </summary>
public class MonitoringCameraObjectStateContext : StateContext<MonitoringCameraObjectBase>
{
    protected override bool isSyncState(IState state)
    {
		switch(state.GetID()){
		case (int)MonitoringCameraObjectBase.StateID.Open:
		case (int)MonitoringCameraObjectBase.StateID.Close:
			return true;
		default:
			return false;
		}
    }
}
