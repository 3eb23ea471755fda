/*
 * Packs a character's skill-move speed, rotation and move direction for sending, and on receipt
 * writes them into that character's current action state through ConvertToActionSkillMoveData.
 */
using UnityEngine;

using Message;

public class Coop_Model_ActionSkillMove : Coop_Model_Base {
	public Coop_Model_ActionSkillMove()
	{
		packet_type = PACKET_TYPE.ACTION_SKILL_MOVE;
	}

	public Coop_Model_ActionSkillMove(Character chara, Quaternion rotation, float moveSpeed)
	{
		// With a null character the constructor returns at once, so every field, packet_type
		// included, keeps its default.
		if (chara == null)
		{
			return;
		}
		packet_type = PACKET_TYPE.ACTION_SKILL_MOVE;

		Speed = moveSpeed;
		Rotation = rotation;
		Direction = chara.MoveDirection;
		dest_object_id = Singleton<StageManager>.I.GetStageObjectId(chara);
	}

	public Vector3 direction;
	public Vector3 Direction { get {return direction;} set{direction = value;} }
	public float speed;
	public float Speed { get {return speed;} set{speed = value;} }
	public Quaternion rot = Quaternion.identity;
	public Quaternion Rotation { get {return rot;} set{rot = value;} }

	public void ConvertToActionSkillMoveData(Character chara)
	{
		if (chara == null)
		{
			return;
		}
		// Nothing is applied unless the current state is an action state; TargetRotate is derived
		// from Direction, while Rotation goes into moveRotation.
		CharacterStateAction state = chara.StateContext.CurrentState as CharacterStateAction;
		if (state != null)
		{
			state.moveRotation = Rotation;
			state.moveSpeed = Speed;
			chara.TargetRotate = Util.LookRotation(Direction);
		}
	}
}
