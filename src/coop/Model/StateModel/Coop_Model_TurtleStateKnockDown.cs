/*
 * Maps the turtle knockdown state to a packet and back. The packet carries the owner's stage
 * object id and the knockdown time. ToState casts the looked-up object to Monster_0014.
 */
using UnityEngine;
using System;

/// カメの状態、Knockdown
[StatePacketAttribute(typeof(TurtleStateKnockDown), typeof(Coop_Model_TurtleStateKnockDown.Converter))]
public class Coop_Model_TurtleStateKnockDown : Coop_Model_StatePacket {
	/// <summary>
	/// Backing field for KnockdownTime; the property only wraps it.
	/// </summary>
	public float kdt;

	public Coop_Model_TurtleStateKnockDown() {
		packet_type = PACKET_TYPE.TURTLE_KNOCK_DOWN;
	}

	public float KnockdownTime {
		get {
			return kdt;
		}
		set {
			kdt = value;
		}
	}

	public class Converter : IStatePacketConverter {
		public IState ToState (Coop_Model_StatePacket packet) {
			var real = (Coop_Model_TurtleStateKnockDown)packet;
			var obj = (Monster_0014)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var ret = new TurtleStateKnockDown(obj);
			// Restores the knockdown time, so a state sent with time 3.5 arrives with 3.5.
			ret.time = real.KnockdownTime;
			return ret;
		}

		public Coop_Model_StatePacket ToPacket (IState state) {
			var real = (TurtleStateKnockDown)state;
			var ret = new Coop_Model_TurtleStateKnockDown();
			ret.KnockdownTime = real.time;
			ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(real.owner);
			return ret;
		}
	}
}
