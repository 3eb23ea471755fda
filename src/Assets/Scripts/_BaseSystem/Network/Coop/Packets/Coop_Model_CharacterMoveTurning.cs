/*
 * Converts a character's turning-move state to and from a packet holding a direction flag, a timer
 * and a speed. The fields ir, t and s are reached through IsRight, Timer and Speed. ToPacket
 * copies the state's isRight, timer and speed and the owner's stage object id. ToState resolves
 * that id to a Character and sets the same three values on a new CharacterStateMoveTurning.
 */
using System;

[StatePacket(typeof(CharacterStateMoveTurning), typeof(Coop_Model_CharacterMoveTurning.Converter))]
public class Coop_Model_CharacterMoveTurning : Coop_Model_StatePacket
{
    /// <summary>
    /// Defaults to false, so an unset packet describes a turn that is not to the right.
    /// </summary>
    public bool ir;
    public float t;
    public float s;
    public Coop_Model_CharacterMoveTurning()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOVE_TURNING;
    }

    public bool IsRight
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
            Coop_Model_CharacterMoveTurning coop_Model_CharacterMoveTurning = (Coop_Model_CharacterMoveTurning)packet;
            // The id is read from the cast packet. Other converters read it from the base packet,
            // but the value is the same.
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterMoveTurning.dest_object_id);
            CharacterStateMoveTurning characterStateMoveTurning = new CharacterStateMoveTurning(character);
            // The three values are plain field assignments on the new state.
            characterStateMoveTurning.isRight = coop_Model_CharacterMoveTurning.IsRight;
            characterStateMoveTurning.timer = coop_Model_CharacterMoveTurning.Timer;
            characterStateMoveTurning.speed = coop_Model_CharacterMoveTurning.Speed;
            return characterStateMoveTurning;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMoveTurning characterStateMoveTurning = (CharacterStateMoveTurning)state;
            Coop_Model_CharacterMoveTurning coop_Model_CharacterMoveTurning = new Coop_Model_CharacterMoveTurning();
            // The timer is sent as it stands when ToPacket runs, so a state partway through its
            // turn sends the time it has reached.
            coop_Model_CharacterMoveTurning.IsRight = characterStateMoveTurning.isRight;
            coop_Model_CharacterMoveTurning.Timer = characterStateMoveTurning.timer;
            coop_Model_CharacterMoveTurning.Speed = characterStateMoveTurning.speed;
            coop_Model_CharacterMoveTurning.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMoveTurning.owner);
            return coop_Model_CharacterMoveTurning;
        }
    }
}
