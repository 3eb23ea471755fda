/*
 * Converts a character's cannon-warp state to and from a packet holding the warp object's stage id
 * and a target index. ToPacket sends the owner's id, the id of the state's MoveWarp object and its
 * targetIndex. ToState resolves both ids through StageManager, casting one to Character and the
 * other to CannonWarp, and passes them with the index to a new CharacterStateCannonWarp.
 */
using System;

[StatePacket(typeof(CharacterStateCannonWarp), typeof(Coop_Model_CharacterStateCannonWarp.Converter))]
public class Coop_Model_CharacterStateCannonWarp : Coop_Model_StatePacket
{
    /// <summary>
    /// Stage object id of the warp object, read through CannonWarpId.
    /// </summary>
    public int cid;
    /// <summary>
    /// Read through TargetIndex and passed unchanged to the state's constructor.
    /// </summary>
    public int idx;
    public Coop_Model_CharacterStateCannonWarp()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_CANNON_WARP;
    }

    public int CannonWarpId
    {
        get
        {
            return this.cid;
        }
        set
        {
            this.cid = value;
        }
    }

    public int TargetIndex
    {
        get
        {
            return this.idx;
        }
        set
        {
            this.idx = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateCannonWarp coop_Model_CharacterStateCannonWarp = (Coop_Model_CharacterStateCannonWarp)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateCannonWarp.dest_object_id);
            // The explicit cast throws InvalidCastException when the object under this id is not a
            // CannonWarp.
            CannonWarp cannonWarp = (CannonWarp)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateCannonWarp.CannonWarpId);
            CharacterStateCannonWarp characterStateCannonWarp = new CharacterStateCannonWarp(character, cannonWarp, coop_Model_CharacterStateCannonWarp.TargetIndex);
            return characterStateCannonWarp;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateCannonWarp characterStateCannonWarp = (CharacterStateCannonWarp)state;
            Coop_Model_CharacterStateCannonWarp coop_Model_CharacterStateCannonWarp = new Coop_Model_CharacterStateCannonWarp();
            coop_Model_CharacterStateCannonWarp.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateCannonWarp.owner);
            // MoveWarp is typed StageObject here. The receiving side expects the id to resolve to
            // a CannonWarp.
            StageObject moveWarp = characterStateCannonWarp.MoveWarp;
            coop_Model_CharacterStateCannonWarp.CannonWarpId = Singleton<StageManager>.I.GetStageObjectId(moveWarp);
            coop_Model_CharacterStateCannonWarp.TargetIndex = characterStateCannonWarp.targetIndex;
            return coop_Model_CharacterStateCannonWarp;
        }
    }
}
