/*
 * Converts a character's idle state to and from a network packet. The StatePacket attribute pairs
 * CharacterStateIdle with the nested Converter. ToPacket copies the skill-waiting flag, the
 * previous skill id and the previous action time from a live state, and records the owner as a
 * stage object id. ToState looks that id up in StageManager and builds a new idle state carrying
 * the same three values.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateIdle), typeof(Coop_Model_CharacterIdle.Converter))]
public class Coop_Model_CharacterIdle : Coop_Model_StatePacket
{
    private bool isSkillWaitingMode;
    private float pat;
    /// <summary>
    /// Starts at -1, so a packet built without a previous skill carries -1 rather than 0.
    /// </summary>
    private int psi = -1;
    public Coop_Model_CharacterIdle()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_IDLE;
    }

    public bool IsSkillWaitingMode
    {
        get
        {
            return this.isSkillWaitingMode;
        }
        set
        {
            this.isSkillWaitingMode = value;
        }
    }

    public int PrevSkillId
    {
        get
        {
            return this.psi;
        }
        set
        {
            this.psi = value;
        }
    }

    /// <summary>
    /// Stored in pat. It maps to the state's PrevActionTime in both directions, despite the
    /// different property name.
    /// </summary>
    public float PrevAttackTime
    {
        get
        {
            return this.pat;
        }
        set
        {
            this.pat = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterIdle coop_Model_CharacterIdle = (Coop_Model_CharacterIdle)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateIdle characterStateIdle = new CharacterStateIdle(character);
            // Setup is given only the waiting flag; the previous skill id and action time are set
            // on the state afterwards.
            characterStateIdle.Setup(coop_Model_CharacterIdle.IsSkillWaitingMode);
            characterStateIdle.PrevSkillId = coop_Model_CharacterIdle.psi;
            characterStateIdle.PrevActionTime = coop_Model_CharacterIdle.pat;
            return characterStateIdle;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            // With no valid StageManager instance, the owner id below cannot be looked up, so null
            // is returned instead of a packet.
            if (!Singleton<StageManager>.IsValid())
            {
                return null;
            }
            CharacterStateIdle characterStateIdle = (CharacterStateIdle)state;
            Coop_Model_CharacterIdle coop_Model_CharacterIdle = new Coop_Model_CharacterIdle();
            coop_Model_CharacterIdle.PrevSkillId = characterStateIdle.PrevSkillId;
            coop_Model_CharacterIdle.PrevAttackTime = characterStateIdle.PrevActionTime;
            coop_Model_CharacterIdle.IsSkillWaitingMode = characterStateIdle.IsSkillWaiting;
            coop_Model_CharacterIdle.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateIdle.owner);
            return coop_Model_CharacterIdle;
        }
    }
}
