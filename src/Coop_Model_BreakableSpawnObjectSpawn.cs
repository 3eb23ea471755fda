/*
 * Converts a breakable spawn object's spawn state to a packet and back, and the StatePacket
 * attribute ties that state type to the nested Converter. The object is sent only as its stage
 * object id and is looked up again through StageManager, so both ends must map ids to the same
 * objects.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(BreakableSpawnObjectBase.BreakableSpawnObjectSpawn), typeof(Converter))]
public class Coop_Model_BreakableSpawnObjectSpawn : Coop_Model_StatePacket {
	public Coop_Model_BreakableSpawnObjectSpawn() : base()
	{
		packet_type = PACKET_TYPE.BREAKABLE_SPAWN;
	}

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_BreakableSpawnObjectSpawn _packet = (Coop_Model_BreakableSpawnObjectSpawn)packet;
			// A non-null stage object of another type under this id makes this cast throw.
			BreakableSpawnObjectBase breakableSpawn = (BreakableSpawnObjectBase)Singleton<StageManager>.I.GetStageObject(_packet.dest_object_id);
			BreakableSpawnObjectBase.BreakableSpawnObjectSpawn state = new BreakableSpawnObjectBase.BreakableSpawnObjectSpawn(breakableSpawn);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			BreakableSpawnObjectBase.BreakableSpawnObjectSpawn _state = (BreakableSpawnObjectBase.BreakableSpawnObjectSpawn)state;
			var packet = new Coop_Model_BreakableSpawnObjectSpawn();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
