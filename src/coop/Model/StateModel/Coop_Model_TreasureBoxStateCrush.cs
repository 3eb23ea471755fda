/*
 * Maps the TreasureBox crush state to a packet holding only the owner's stage object id. ToState
 * looks the box up by that id and builds a fresh crush state.
 */
using UnityEngine;
using System;

// TreasureBoxの状態、Crush
[StatePacketAttribute(typeof(TreasureBox.TreasureBoxStateCrush), typeof(Coop_Model_TreasureBoxStateCrush.Converter))]
public class Coop_Model_TreasureBoxStateCrush : Coop_Model_StatePacket {
	public Coop_Model_TreasureBoxStateCrush() {
		packet_type = PACKET_TYPE.TREASUREBOX_CRUSH;
	}

	public class Converter : IStatePacketConverter {
		public IState ToState(Coop_Model_StatePacket packet) {
			var obj = Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			// The cast throws if the object at that id is not a TreasureBox.
			var box = (TreasureBox)obj;
			return new TreasureBox.TreasureBoxStateCrush(box);
		}

		public Coop_Model_StatePacket ToPacket (IState state) {
			var s = (TreasureBox.TreasureBoxStateCrush)state;
			var ret = new Coop_Model_TreasureBoxStateCrush();
			ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return ret;
		}
	}
}
