/*
 * Carries a switch base's Pressing state over co-op: Converter rebuilds the state from the stage
 * object that dest_object_id names, and builds a packet holding the state owner's stage-object id.
 */
using UnityEngine;

// SwitchBaseの状態、Pressing (☆スイッチベースを押している人も同期)
[StatePacketAttribute(typeof(SwitchBase.SwitchBaseStatePressing), typeof(Coop_Model_SwitchBasePressing.Converter))]
public class Coop_Model_SwitchBasePressing : Coop_Model_StatePacket {
	public Coop_Model_SwitchBasePressing() {
		packet_type = PACKET_TYPE.SWITCHBASE_PRESSING;
	}

	public class Converter : IStatePacketConverter {
		public IState ToState (Coop_Model_StatePacket packet) {
			// The direct cast throws if the id names another kind of stage object.
			var obj = (SwitchBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new SwitchBase.SwitchBaseStatePressing(obj);
		}

		public Coop_Model_StatePacket ToPacket (IState state) {
			var s = (SwitchBase.SwitchBaseStatePressing)state;
			var ret = new Coop_Model_SwitchBasePressing();
			ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return ret;
		}
	}
}
