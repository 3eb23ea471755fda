/*
 * Converts a character's mounted-ballista state to and from a packet holding a rotation, a
 * sub-state number and the mounted object's stage id. ToPacket stores the sub-state enum as an int
 * and the owner's current transform rotation, along with the owner and mounted object ids. ToState
 * resolves both ids, casting the mounted one to MountableBallista, turns the int back into
 * SubStateID and passes everything to the CharacterStateMountableBallista constructor.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateMountableBallista), typeof(Coop_Model_CharacterStateMountableBallista.Converter))]
public class Coop_Model_CharacterStateMountableBallista : Coop_Model_StatePacket
{
    /// <summary>
    /// The owner's world rotation at the time the packet is built, not a value stored on the state.
    /// </summary>
    public Quaternion Rotation;
    /// <summary>
    /// Holds a CharacterStateMountableBallista.SubStateID as its int value, read through SubState.
    /// </summary>
    public int sub_state;
    public int moId;
    public Coop_Model_CharacterStateMountableBallista()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOUNTABLE_BALLISTA;
    }

    public int SubState
    {
        get
        {
            return this.sub_state;
        }
        set
        {
            this.sub_state = value;
        }
    }

    public int MountedObjectId
    {
        get
        {
            return this.moId;
        }
        set
        {
            this.moId = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {

        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateMountableBallista coop_Model_CharacterStateMountableBallista = (Coop_Model_CharacterStateMountableBallista)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateMountableBallista.dest_object_id);
            // The explicit cast throws InvalidCastException when the object under MountedObjectId
            // is not a MountableBallista.
            MountableBallista mountableBallista = (MountableBallista)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateMountableBallista.MountedObjectId);
            // Casting an int to an enum never throws, so a number outside the named SubStateID
            // values becomes an unnamed enum value.
            CharacterStateMountableBallista.SubStateID subState = (CharacterStateMountableBallista.SubStateID)coop_Model_CharacterStateMountableBallista.SubState;
            CharacterStateMountableBallista characterStateMountableBallista = new CharacterStateMountableBallista(character, mountableBallista, coop_Model_CharacterStateMountableBallista.Rotation, subState);
            return characterStateMountableBallista;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMountableBallista characterStateMountableBallista = (CharacterStateMountableBallista)state;
            Coop_Model_CharacterStateMountableBallista coop_Model_CharacterStateMountableBallista = new Coop_Model_CharacterStateMountableBallista();
            coop_Model_CharacterStateMountableBallista.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMountableBallista.owner);
            StageObject mountedObject = characterStateMountableBallista.MountedObject;
            coop_Model_CharacterStateMountableBallista.MountedObjectId = Singleton<StageManager>.I.GetStageObjectId(mountedObject);
            coop_Model_CharacterStateMountableBallista.SubState = (int)characterStateMountableBallista.SubState;
            // The rotation is read from the owner's GameObject transform when ToPacket runs.
            coop_Model_CharacterStateMountableBallista.Rotation = characterStateMountableBallista.owner.gameObject.transform.rotation;
            return coop_Model_CharacterStateMountableBallista;
        }
    }
}
