/*
 * Maps the SwitchBase invalidate state to a packet and back. The packet carries the owner's stage
 * object id and the unlock flag. ToState looks the switch up by that id.
 */
using UnityEngine;

// SwitchBaseの状態、Invalidate
[StatePacketAttribute(typeof(SwitchBase.SwitchBaseStateInvalidate), typeof(Coop_Model_SwitchBaseInvalidate.Converter))]
public class Coop_Model_SwitchBaseInvalidate : Coop_Model_StatePacket {
	public bool IsUnlock;

	public Coop_Model_SwitchBaseInvalidate() {
		packet_type = PACKET_TYPE.SWITCHBASE_INVALIDATE;
	}

	public class Converter : IStatePacketConverter {
		public IState ToState (Coop_Model_StatePacket packet) {
			var real = (Coop_Model_SwitchBaseInvalidate)packet;
			var obj = (SwitchBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

			var ret = new SwitchBase.SwitchBaseStateInvalidate(obj);
			// The unlock flag is copied in both directions, so it survives the round trip.
			ret.isUnlock = real.IsUnlock;

			return ret;
		}

		public Coop_Model_StatePacket ToPacket (IState state) {
			var s = (SwitchBase.SwitchBaseStateInvalidate)state;
			var ret = new Coop_Model_SwitchBaseInvalidate();
			ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			ret.IsUnlock = s.isUnlock;
			return ret;
		}
	}
}
