/*
 * Converts a character's move-back state to and from a packet holding two floats, t and s, exposed
 * as Timer and Speed. ToPacket copies the state's timer and speed and sends the owner as a stage
 * object id. ToState resolves that id to a Character through StageManager and builds a new
 * CharacterStateMoveBack that carries the sender's timer and speed values.
 */
using System;

[StatePacket(typeof(CharacterStateMoveBack), typeof(Coop_Model_CharacterMoveBack.Converter))]
public class Coop_Model_CharacterMoveBack : Coop_Model_StatePacket
{
    public float t;
    public float s;
    public Coop_Model_CharacterMoveBack()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOVE_BACK;
    }
    
    public float Timer
    {
        get
        {
            return this.t;
        }
        set
        {
            this.t = value;
        }
    }
    
    public float Speed
    {
        get
        {
            return this.s;
        }
        set
        {
            this.s = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterMoveBack coop_Model_CharacterMoveBack = (Coop_Model_CharacterMoveBack)packet;
            // The explicit cast throws InvalidCastException if the object stored under
            // dest_object_id is not a Character.
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateMoveBack characterStateMoveBack = new CharacterStateMoveBack(character);
            characterStateMoveBack.timer = coop_Model_CharacterMoveBack.Timer;
            characterStateMoveBack.speed = coop_Model_CharacterMoveBack.Speed;
            return characterStateMoveBack;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMoveBack characterStateMoveBack = (CharacterStateMoveBack)state;
            Coop_Model_CharacterMoveBack coop_Model_CharacterMoveBack = new Coop_Model_CharacterMoveBack();
            coop_Model_CharacterMoveBack.Timer = characterStateMoveBack.timer;
            coop_Model_CharacterMoveBack.Speed = characterStateMoveBack.speed;
            // The owner travels only as its stage object id. The other direction turns it back
            // into an object with GetStageObject.
            coop_Model_CharacterMoveBack.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMoveBack.owner);
            return coop_Model_CharacterMoveBack;
        }
    }
}
