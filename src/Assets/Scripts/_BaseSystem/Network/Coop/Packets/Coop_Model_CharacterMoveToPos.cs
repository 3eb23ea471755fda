/*
 * Converts a character's move-to-position state to and from a packet holding a goal point and two
 * flags. ToPacket copies the goal position, the path-finding flag and the forced-run flag from the
 * state, plus the owner's stage object id. ToState resolves the id to a Character and sets the
 * same three values on a new CharacterStateMoveToPos. The field names gp, ir and iu are reached
 * through GoalPosition, IsForceRun and IsUsePathFinding.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveToPos), typeof(Coop_Model_CharacterMoveToPos.Converter))]
public class Coop_Model_CharacterMoveToPos : Coop_Model_StatePacket
{
    public Vector3 gp;
    /// <summary>
    /// Defaults to false, so an unset packet does not force running.
    /// </summary>
    public bool ir;
    /// <summary>
    /// Defaults to true, so a packet whose IsUsePathFinding is never assigned requests path
    /// finding.
    /// </summary>
    public bool iu = true;
    public Coop_Model_CharacterMoveToPos()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOVE_TO_POS;
    }

    public Vector3 GoalPosition
    {
        get
        {
            return this.gp;
        }
        set
        {
            this.gp = value;
        }
    }

    public bool IsUsePathFinding
    {
        get
        {
            return this.iu;
        }
        set
        {
            this.iu = value;
        }
    }

    public bool IsForceRun
    {
        get
        {
            return this.ir;
        }
        set
        {
            this.ir = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterMoveToPos coop_Model_CharacterMoveToPos = (Coop_Model_CharacterMoveToPos)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateMoveToPos characterStateMoveToPos = new CharacterStateMoveToPos(character);
            characterStateMoveToPos.goalPosition = coop_Model_CharacterMoveToPos.GoalPosition;
            characterStateMoveToPos.IsUsePathFinding = coop_Model_CharacterMoveToPos.IsUsePathFinding;
            // The packet's IsForceRun and the state's IsForcedRun hold the same flag; ToPacket
            // copies it back the other way.
            characterStateMoveToPos.IsForcedRun = coop_Model_CharacterMoveToPos.IsForceRun;
            return characterStateMoveToPos;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMoveToPos characterStateMoveToPos = (CharacterStateMoveToPos)state;
            Coop_Model_CharacterMoveToPos coop_Model_CharacterMoveToPos = new Coop_Model_CharacterMoveToPos();
            coop_Model_CharacterMoveToPos.GoalPosition = characterStateMoveToPos.goalPosition;
            coop_Model_CharacterMoveToPos.IsUsePathFinding = characterStateMoveToPos.IsUsePathFinding;
            coop_Model_CharacterMoveToPos.IsForceRun = characterStateMoveToPos.IsForcedRun;
            // The owner's id is looked up last, after all state values have been copied.
            coop_Model_CharacterMoveToPos.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMoveToPos.owner);
            return coop_Model_CharacterMoveToPos;
        }
    }
}
