/*
 * Converts a character's action state to a packet and back through the nested Converter, and the
 * two static helpers copy the fields in each direction. A skill is sent either by SkillId or by
 * SkillPath, never both, and the receiver takes the branch matching whichever one is set. Initial
 * position, initial rotation, move rotation, SP before the skill and stage id are copied
 * unconditionally.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(CharacterStateAction), typeof(Converter))]
public class Coop_Model_CharacterAction : Coop_Model_StatePacket {
	public Coop_Model_CharacterAction()
	{
		packet_type = PACKET_TYPE.CHARACTER_ACTION;
	}

	/// <summary>
	/// Defaults of -1 and an empty path mean no skill, and a receiver that sees both defaults calls
	/// neither Setup nor SetupSkillPath.
	/// </summary>
	public int si = -1;
	public int SkillId { get {return si;} set{si = value;} }
	public string sp = string.Empty;
	public string SkillPath { get {return sp;} set{sp = value;} }
	public Vector3 ips;
	public Vector3 InitialPosition { get {return ips;} set{ips = value;} }
	public float irt;
	public float InitialRotation { get {return irt;} set{irt = value;} }
	public int aa;
	public Character.ActingActionMode ActingAction { get {return (Character.ActingActionMode)aa;} set{aa = (int)value;} }
	public int st;
	public CharacterStateAction.SKILL_TYPE SkillType { get {return (CharacterStateAction.SKILL_TYPE)st;} set{st = (int)value;} }
	public Quaternion mr = Quaternion.identity;
	public Quaternion MoveRotation { get {return mr;} set{mr = value;} }
	public int sb;
	public int SpBeforeSkill { get {return sb;} set{sb = value;} }
	public int stid;
	public int StageId { get {return stid;} set{stid = value;} }
	
	static protected void SetPacketParamsToState(CharacterStateAction state, Coop_Model_CharacterAction packet)
	{
		// An id above zero wins over the path: with SkillId 12 and a path also present, only
		// Setup(12) runs, while SkillId 0 or -1 falls through to the path branch.
		if(0 < packet.SkillId)
		{
			state.SkillType = packet.SkillType;
			state.Setup(packet.SkillId);
		}
		else if (packet.SkillPath != string.Empty)
		{
			state.SetupSkillPath(packet.SkillPath, packet.ActingAction);
		}

		state.initialPosition = packet.InitialPosition;
		state.initialRotation = packet.InitialRotation;
		state.moveRotation = packet.MoveRotation;
		state.SpBeforeSkill = packet.SpBeforeSkill;
		state.StageId = packet.StageId;
	}

	static protected void SetStateParamsToPacket(Coop_Model_CharacterAction packet, CharacterStateAction state)
	{
		if(0 < state.SkillId)
		{
			packet.SkillId = state.SkillId;
			packet.SkillType = state.SkillType;
		}
		else if (state.SkillPath != string.Empty)
		{
			packet.SkillPath = state.SkillPath;
			packet.ActingAction = state.ActingAction;
		}
		packet.InitialPosition = state.initialPosition;
		packet.InitialRotation = state.initialRotation;
		packet.MoveRotation = state.moveRotation;
		packet.SpBeforeSkill = state.SpBeforeSkill;
		packet.StageId = state.StageId;
	}

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_CharacterAction _packet = (Coop_Model_CharacterAction)packet;
			// The as cast gives null instead of throwing when the id names a non-character object,
			// and that null is then passed to the CharacterStateAction constructor.
			Character chara = Singleton<StageManager>.I.GetStageObject(packet.dest_object_id) as Character;
			var state = new CharacterStateAction(chara);
			SetPacketParamsToState(state, _packet);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// Without a live StageManager no id can be resolved, so null is returned instead of a
			// packet, and callers must handle that.
			if(!Singleton<StageManager>.IsValid())
			{
				return null;
			}

			CharacterStateAction _state = (CharacterStateAction)state;
			var packet = new Coop_Model_CharacterAction();
			SetStateParamsToPacket(packet, _state);
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
