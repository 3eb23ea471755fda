/*
 * Converts a character's move-to-target state to and from a packet. The packet carries a target
 * point, forced-run and dizzy flags, a stop distance and a path-finding flag. ToPacket takes the
 * target point from the owner's GetTargetPosition at the moment of sending, and copies the other
 * values from the state. ToState resolves dest_object_id to a Character and copies each packet
 * value onto a new CharacterStateMoveToTarget.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveToTarget), typeof(Coop_Model_CharacterMoveToTarget.Converter))]
public class Coop_Model_CharacterMoveToTarget : Coop_Model_StatePacket
{
    public Vector3 targetPosition;
    /// <summary>
    /// ifr, idy and sd are reached through IsForcedRun, IsDizzy and StopDistance.
    /// </summary>
    public bool ifr;
    public bool idy;
    public float sd;
    /// <summary>
    /// Defaults to true, so a packet that never sets it asks the rebuilt state to use path finding.
    /// </summary>
    public bool isUsePathFinding = true;
    public Coop_Model_CharacterMoveToTarget()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOVE_TO_TARGET;
    }

    public bool IsUsePathFinding
    {
        get
        {
            return this.isUsePathFinding;
        }
        set
        {
            this.isUsePathFinding = value;
        }
    }

    public Vector3 TargetPosition
    {
        get
        {
            return this.targetPosition;
        }
        set
        {
            this.targetPosition = value;
        }
    }

    public bool IsForcedRun
    {
        get
        {
            return this.ifr;
        }
        set
        {
            this.ifr = value;
        }
    }

    public bool IsDizzy
    {
        get
        {
            return this.idy;
        }
        set
        {
            this.idy = value;
        }
    }

    public float StopDistance
    {
        get
        {
            return this.sd;
        }
        set
        {
            this.sd = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterMoveToTarget coop_Model_CharacterMoveToTarget = (Coop_Model_CharacterMoveToTarget)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateMoveToTarget characterStateMoveToTarget = new CharacterStateMoveToTarget(character);
            characterStateMoveToTarget.IsUsePathFinding = coop_Model_CharacterMoveToTarget.IsUsePathFinding;
            // The point stored here is the one the sender read from its owner's GetTargetPosition,
            // not a value read from the sender's state.
            characterStateMoveToTarget.TargetPosition = coop_Model_CharacterMoveToTarget.TargetPosition;
            characterStateMoveToTarget.IsForcedRun = coop_Model_CharacterMoveToTarget.IsForcedRun;
            characterStateMoveToTarget.StopDistance = coop_Model_CharacterMoveToTarget.StopDistance;
            characterStateMoveToTarget.IsDizzy = coop_Model_CharacterMoveToTarget.IsDizzy;
            return characterStateMoveToTarget;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMoveToTarget characterStateMoveToTarget = (CharacterStateMoveToTarget)state;
            Coop_Model_CharacterMoveToTarget coop_Model_CharacterMoveToTarget = new Coop_Model_CharacterMoveToTarget();
            coop_Model_CharacterMoveToTarget.IsUsePathFinding = characterStateMoveToTarget.IsUsePathFinding;
            // Reads the owner's current target position rather than the state's TargetPosition
            // property. The position sent is therefore the one at packet build time.
            coop_Model_CharacterMoveToTarget.TargetPosition = characterStateMoveToTarget.owner.GetTargetPosition();
            coop_Model_CharacterMoveToTarget.IsForcedRun = characterStateMoveToTarget.IsForcedRun;
            coop_Model_CharacterMoveToTarget.IsDizzy = characterStateMoveToTarget.IsDizzy;
            // A zero stop distance on the state is sent as zero; the packet adds no default of its
            // own.
            coop_Model_CharacterMoveToTarget.StopDistance = characterStateMoveToTarget.StopDistance;
            coop_Model_CharacterMoveToTarget.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMoveToTarget.owner);
            return coop_Model_CharacterMoveToTarget;
        }
    }
}
