/*
 * Converts a character's rotate state to and from a packet with three public fields: a target
 * Quaternion, a margin and a stop flag. ToPacket copies TargetRotate, Margin and
 * IsStopWhenLookToTarget from the state and sends the owner's stage object id. ToState resolves
 * that id to a Character and sets the three values on a new CharacterStateRotate.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateRotate), typeof(Coop_Model_CharacterRotate.Converter))]
public class Coop_Model_CharacterRotate : Coop_Model_StatePacket
{
    public Quaternion angle;
    /// <summary>
    /// Copied one-for-one to the state's Margin; the packet does not check its range.
    /// </summary>
    public float margin;
    /// <summary>
    /// Maps to IsStopWhenLookToTarget, and defaults to false.
    /// </summary>
    public bool stop;
    public Coop_Model_CharacterRotate()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_ROTATE;
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterRotate coop_Model_CharacterRotate = (Coop_Model_CharacterRotate)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateRotate characterStateRotate = new CharacterStateRotate(character);
            characterStateRotate.TargetRotate = coop_Model_CharacterRotate.angle;
            characterStateRotate.Margin = coop_Model_CharacterRotate.margin;
            characterStateRotate.IsStopWhenLookToTarget = coop_Model_CharacterRotate.stop;
            return characterStateRotate;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateRotate characterStateRotate = (CharacterStateRotate)state;
            Coop_Model_CharacterRotate coop_Model_CharacterRotate = new Coop_Model_CharacterRotate();
            // The owner id is written first here, but the order of these assignments does not
            // affect the packet.
            coop_Model_CharacterRotate.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateRotate.owner);
            coop_Model_CharacterRotate.angle = characterStateRotate.TargetRotate;
            coop_Model_CharacterRotate.margin = characterStateRotate.Margin;
            coop_Model_CharacterRotate.stop = characterStateRotate.IsStopWhenLookToTarget;
            return coop_Model_CharacterRotate;
        }
    }
}
