/*
 * Network packet for a character's jump-warp state. It carries the character's stage id in
 * dest_object_id and the warp object's stage id in jid. The nested Converter, named in the
 * StatePacket attribute, turns a CharacterStateJumpWarp into ids through StageManager. It also
 * rebuilds the state by looking both ids up again and casting them to Character and JumpWarp.
 */
using System;

[StatePacket(typeof(CharacterStateJumpWarp), typeof(Coop_Model_CharacterStateJumpWarp.Converter))]
public class Coop_Model_CharacterStateJumpWarp : Coop_Model_StatePacket
{
    /// <summary>
    /// Field that holds the warp's stage object id; JumpWarpId reads and writes it.
    /// </summary>
    public int jid;
    public Coop_Model_CharacterStateJumpWarp()
    {
        // Set in the constructor, so every instance carries the jump-warp packet type.
        this.packet_type = PACKET_TYPE.CHARACTER_JUMP_WARP;
    }

    public int JumpWarpId
    {
        get
        {
            return this.jid;
        }
        set
        {
            this.jid = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateJumpWarp coop_Model_CharacterStateJumpWarp = (Coop_Model_CharacterStateJumpWarp)packet;
            // A direct cast throws if the id resolves to an object of another type.
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateJumpWarp.dest_object_id);
            JumpWarp jumpWarp = (JumpWarp)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateJumpWarp.JumpWarpId);
            return new CharacterStateJumpWarp(character, jumpWarp);
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateJumpWarp characterStateJumpWarp = (CharacterStateJumpWarp)state;
            Coop_Model_CharacterStateJumpWarp coop_Model_CharacterStateJumpWarp = new Coop_Model_CharacterStateJumpWarp();
            coop_Model_CharacterStateJumpWarp.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateJumpWarp.owner);
            // The state's MoveWarp is the warp sent as JumpWarpId.
            StageObject moveWarp = characterStateJumpWarp.MoveWarp;
            coop_Model_CharacterStateJumpWarp.JumpWarpId = Singleton<StageManager>.I.GetStageObjectId(moveWarp);
            return coop_Model_CharacterStateJumpWarp;
        }
    }
}
