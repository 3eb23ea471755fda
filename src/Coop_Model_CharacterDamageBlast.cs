/*
 * Converts a character's blast damage state to a packet and back. It sends one velocity vector
 * with the character's stage object id, and the nested Converter named by the StatePacket
 * attribute copies Velocity unchanged in both directions.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(CharacterStateDamageBlast), typeof(Converter))]
public class Coop_Model_CharacterDamageBlast : Coop_Model_StatePacket {
	public Coop_Model_CharacterDamageBlast()
	{
		packet_type = PACKET_TYPE.CHARACTER_DAMAGE_BLAST;
	}

	public Vector3 v;
	public Vector3 Velocity { get {return v;} set{v = value;} }

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_CharacterDamageBlast _packet = (Coop_Model_CharacterDamageBlast)packet;
			// The hard cast throws for a non-null object of another type under this id.
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new CharacterStateDamageBlast(chara);
			state.Velocity = _packet.Velocity;
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateDamageBlast _state = (CharacterStateDamageBlast)state;
			var packet = new Coop_Model_CharacterDamageBlast();
			packet.Velocity = _state.Velocity;
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
