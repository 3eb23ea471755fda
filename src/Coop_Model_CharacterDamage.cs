/*
 * Converts a character's damage state to a packet and back. It carries the state's movement speed,
 * direction and time alongside the character's stage object id, and the nested Converter copies
 * these three fields one-to-one in each direction.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(CharacterStateDamage), typeof(Converter))]
public class Coop_Model_CharacterDamage : Coop_Model_StatePacket {
	public Coop_Model_CharacterDamage()
	{
		packet_type = PACKET_TYPE.CHARACTER_DAMAGE;
	}

	public float mv;
	public float MoveSpeed { get {return mv;} set{mv = value;} }
	public Vector3 md;
	public Vector3 MoveDirection { get {return md;} set{md = value;} }
	public float mt;
	public float MoveTime { get {return mt;} set{mt = value;} }

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_CharacterDamage _packet = (Coop_Model_CharacterDamage)packet;
			// This is a hard cast, so a non-null object under this id that is not a Character
			// throws here.
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new CharacterStateDamage(chara);
			state.moveTime = _packet.MoveTime;
			state.moveSpeed = _packet.MoveSpeed;
			state.moveDirection = _packet.MoveDirection;
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateDamage _state = (CharacterStateDamage)state;
			var packet = new Coop_Model_CharacterDamage();
			packet.MoveSpeed = _state.moveSpeed;
			packet.MoveDirection = _state.moveDirection;
			packet.MoveTime = _state.moveTime;
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
