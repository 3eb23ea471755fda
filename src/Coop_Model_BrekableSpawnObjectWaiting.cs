/*
 * Converts a breakable spawn object's waiting state to a packet and back, with the StatePacket
 * attribute linking that state type to the nested Converter. The packet holds nothing but the
 * owner's stage object id, which StageManager resolves back to the object on receipt, so ids must
 * match on both ends.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(BreakableSpawnObjectBase.BreakableSpawnObjectWating), typeof(Converter))]
public class Coop_Model_BrekableSpawnObjectWaiting : Coop_Model_StatePacket {
	public Coop_Model_BrekableSpawnObjectWaiting() : base()
	{
		packet_type = PACKET_TYPE.BREAKABLE_WAITING;
	}

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_BrekableSpawnObjectWaiting _packet = (Coop_Model_BrekableSpawnObjectWaiting)packet;
			// The hard cast throws if the id names a non-null stage object that is not a
			// BreakableSpawnObjectBase.
			BreakableSpawnObjectBase breakableSpawn = (BreakableSpawnObjectBase)Singleton<StageManager>.I.GetStageObject(_packet.dest_object_id);
			BreakableSpawnObjectBase.BreakableSpawnObjectWating state = new BreakableSpawnObjectBase.BreakableSpawnObjectWating(breakableSpawn);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			BreakableSpawnObjectBase.BreakableSpawnObjectWating _state = (BreakableSpawnObjectBase.BreakableSpawnObjectWating)state;
			var packet = new Coop_Model_BrekableSpawnObjectWaiting();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
