/*
 * Sends a monitoring camera object's monitoring state as a packet that holds only that object's
 * stage object ID. ToPacket resolves the state's owner to the ID. ToState looks the ID up and
 * wraps the object in a new MonitoringCameraObjectBase.McoStateMonitoring.
 */
using UnityEngine;
using System;

/// <summary>
/// 監視動作モデル
/// </summary>
[StatePacket(typeof(MonitoringCameraObjectBase.McoStateMonitoring), typeof(Converter))]
public class Coop_Model_MonitoringCameraObjectMonitoring : Coop_Model_StatePacket
{
    public Coop_Model_MonitoringCameraObjectMonitoring()
    {
		this.packet_type = PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING;
    }
	
	/// <summary>
	/// 状態モデルコンバーター
	/// </summary>
    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_MonitoringCameraObjectMonitoring model = (Coop_Model_MonitoringCameraObjectMonitoring)packet;

            // The object is taken as the MonitoringCameraObjectBase base type, so any derived
            // camera object under this ID is accepted.
            MonitoringCameraObjectBase mco = (MonitoringCameraObjectBase)Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
            MonitoringCameraObjectBase.McoStateMonitoring state = new MonitoringCameraObjectBase.McoStateMonitoring(mco);
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
			MonitoringCameraObjectBase.McoStateMonitoring monitor = (MonitoringCameraObjectBase.McoStateMonitoring)state;
            Coop_Model_MonitoringCameraObjectMonitoring model = new Coop_Model_MonitoringCameraObjectMonitoring();

            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(monitor.owner);

            return model;
        }
    }
}
