/*
 * Maps the StoneGolem knockdown state to a packet and back. ToPacket records only the owner's
 * stage object id, and ToState looks that id up and builds a fresh knockdown state. The attribute
 * ties the state type to this converter.
 */
using UnityEngine;
using System;

// StoneGolemの状態、KnockDown
[StatePacketAttribute(typeof(StoneGolemStateKnockDown), typeof(Coop_Model_StoneGolemKnockDown.Converter))]
public class Coop_Model_StoneGolemKnockDown : Coop_Model_StatePacket {
	public Coop_Model_StoneGolemKnockDown() {
		packet_type = PACKET_TYPE.STONEGOLEM_KNOCK_DOWN;
	}

	public class Converter : IStatePacketConverter {
		public IState ToState(Coop_Model_StatePacket packet) {
			// The cast throws if the looked-up object is not a Character.
			var obj = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new StoneGolemStateKnockDown(obj);
		}

		public Coop_Model_StatePacket ToPacket (IState state) {
			var s = (StoneGolemStateKnockDown)state;
			var ret = new Coop_Model_StoneGolemKnockDown();
			ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return ret;
		}
	}
}
