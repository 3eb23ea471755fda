/*
 * Maps the SwitchBase validate state to a packet and back. The packet carries the owner's stage
 * object id and the unlock flag, plus a rest count and last pusher for push switches.
 */
using UnityEngine;

// SwitchBaseの状態、Validate
[StatePacketAttribute(typeof(SwitchBase.SwitchBaseStateValidate), typeof(Coop_Model_SwitchBaseValidate.Converter))]
public class Coop_Model_SwitchBaseValidate : Coop_Model_StatePacket {
	public bool IsUnlock;
	public int rst;
	public int puId;
	public Coop_Model_SwitchBaseValidate() {
		packet_type = PACKET_TYPE.SWITCHBASE_VALIDATE;
		// -1 stays in rst and puId when the owner is not an EnchantPushSwitch, and in puId when
		// its last pusher is not a Player.
		rst = -1;
		puId = -1;
	}
	public class Converter : IStatePacketConverter {
		public IState ToState (Coop_Model_StatePacket packet) {
			var real = (Coop_Model_SwitchBaseValidate)packet;
			var obj = (SwitchBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

			var ret = new SwitchBase.SwitchBaseStateValidate(obj);
			// Only the unlock flag is restored here; rst and puId are not read.
			ret.isUnlock = real.IsUnlock;

			return ret;
		}
		public Coop_Model_StatePacket ToPacket (IState state) {
			var s = (SwitchBase.SwitchBaseStateValidate)state;
			var ret = new Coop_Model_SwitchBaseValidate();
			ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			ret.IsUnlock = s.isUnlock;

			var ens = s.owner as EnchantPushSwitch;
			if (ens != null) {
				ret.rst = ens.RestCount;
				var pu = ens.GetLastPushingUser() as Player;
				if (pu != null) {
					ret.puId = Singleton<StageManager>.I.GetStageObjectId(pu);
				}
			}

			return ret;
		}
	}
}
