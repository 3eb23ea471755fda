/*
 * Converts a character's dead state to a packet and back. The only payload is the character's
 * stage object id, from which ToState builds a new CharacterStateDead.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(CharacterStateDead), typeof(Converter))]
public class Coop_Model_CharacterDead : Coop_Model_StatePacket {
	public Coop_Model_CharacterDead()
	{
		packet_type = PACKET_TYPE.CHARACTER_DEAD;
	}

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new CharacterStateDead(chara);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateDead _state = (CharacterStateDead)state;
			var packet = new Coop_Model_CharacterDead();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
