/*
 * Sends a monitoring camera object's stop state as a packet that holds only that object's stage
 * object ID. ToPacket resolves the state's owner to the ID. ToState looks the ID up and wraps the
 * object in a new MonitoringCameraObjectBase.McoStateStop.
 */
using UnityEngine;
using System;

/// <summary>
/// 停止動作モデル
/// </summary>
[StatePacket(typeof(MonitoringCameraObjectBase.McoStateStop), typeof(Converter))]
public class Coop_Model_MonitoringCameraObjectStop : Coop_Model_StatePacket
{
    public Coop_Model_MonitoringCameraObjectStop()
    {
		this.packet_type = PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP;
    }
	
	/// <summary>
	/// 状態モデルコンバーター
	/// </summary>
    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_MonitoringCameraObjectStop model = (Coop_Model_MonitoringCameraObjectStop)packet;

            // The object is taken as the MonitoringCameraObjectBase base type, so any derived
            // camera object under this ID is accepted.
            MonitoringCameraObjectBase mco = (MonitoringCameraObjectBase)Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
            MonitoringCameraObjectBase.McoStateStop state = new MonitoringCameraObjectBase.McoStateStop(mco);
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonitoringCameraObjectBase.McoStateStop monitor = (MonitoringCameraObjectBase.McoStateStop)state;
            Coop_Model_MonitoringCameraObjectStop model = new Coop_Model_MonitoringCameraObjectStop();

            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(monitor.owner);

            return model;
        }
    }
}
