/*
 * Converts a character's upper damage state to a packet and back. No state data is sent: the
 * packet holds only the character's stage object id, and ToState builds a fresh
 * CharacterStateDamageUpper for the resolved character.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(CharacterStateDamageUpper), typeof(Converter))]
public class Coop_Model_CharacterDamageUpper : Coop_Model_StatePacket {
	public Coop_Model_CharacterDamageUpper()
	{
		packet_type = PACKET_TYPE.CHARACTER_DAMAGE_UPPER;
	}

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new CharacterStateDamageUpper(chara);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateDamageUpper _state = (CharacterStateDamageUpper)state;
			var packet = new Coop_Model_CharacterDamageUpper();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
