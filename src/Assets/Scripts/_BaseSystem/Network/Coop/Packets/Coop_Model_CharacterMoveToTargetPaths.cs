/*
 * Converts a character's path-following state to and from a packet holding a list of points and a
 * speed rate. ToPacket hands the state's paths to the packet together with its speed rate and the
 * owner's stage object id. ToState resolves the id to a Character and gives a new
 * CharacterStateMoveToTargetPaths the packet's list and speed rate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveToTargetPaths), typeof(Coop_Model_CharacterMoveToTargetPaths.Converter))]
public class Coop_Model_CharacterMoveToTargetPaths : Coop_Model_StatePacket
{
    public float sr;
    /// <summary>
    /// Starts as an empty list rather than null, so a packet that is never filled carries zero
    /// points.
    /// </summary>
    public List<Vector3> pts = new List<Vector3>();
    public Coop_Model_CharacterMoveToTargetPaths()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOVE_TO_TARGET_PATHS;
    }

    public List<Vector3> Paths
    {
        get
        {
            return this.pts;
        }
        set
        {
            // Stores the reference it is given without copying the list.
            this.pts = value;
        }
    }

    public float SpeedRate
    {
        get
        {
            return this.sr;
        }
        set
        {
            this.sr = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterMoveToTargetPaths coop_Model_CharacterMoveToTargetPaths = (Coop_Model_CharacterMoveToTargetPaths)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateMoveToTargetPaths characterStateMoveToTargetPaths = new CharacterStateMoveToTargetPaths(character);
            // The list object held by the packet is handed to the new state as is.
            characterStateMoveToTargetPaths.paths = coop_Model_CharacterMoveToTargetPaths.Paths;
            characterStateMoveToTargetPaths.SpeedRate = coop_Model_CharacterMoveToTargetPaths.SpeedRate;
            return characterStateMoveToTargetPaths;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMoveToTargetPaths characterStateMoveToTargetPaths = (CharacterStateMoveToTargetPaths)state;
            Coop_Model_CharacterMoveToTargetPaths coop_Model_CharacterMoveToTargetPaths = new Coop_Model_CharacterMoveToTargetPaths();
            // If the state's paths is null, the packet's default empty list is replaced by null.
            coop_Model_CharacterMoveToTargetPaths.Paths = characterStateMoveToTargetPaths.paths;
            coop_Model_CharacterMoveToTargetPaths.SpeedRate = characterStateMoveToTargetPaths.SpeedRate;
            coop_Model_CharacterMoveToTargetPaths.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMoveToTargetPaths.owner);
            return coop_Model_CharacterMoveToTargetPaths;
        }
    }
}
