/*
 * Network packet for a character's standby jump-warp state. It carries the character's stage id in
 * dest_object_id and the warp's id in jid. Its Converter turns objects into ids through
 * StageManager when building the packet and looks them up again to rebuild
 * CharacterStateStandbyJumpWarp.
 */
using UnityEngine;

/// <summary>
/// キャラクターの状態送信用Model　JumpWarpへの移動
/// </summary>
[StatePacket(typeof(CharacterStateStandbyJumpWarp), typeof(Converter))]
public class Coop_Model_CharacterStateStandbyJumpWarp : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateStandbyJumpWarp()
    {
        // Set in the constructor, so every instance carries the standby jump-warp type.
        packet_type = PACKET_TYPE.CHARACTER_STANDBY_JUMP_WARP;
    }

	/// <summary>
	/// Jump Warp ID
	/// </summary>
	public int jid;
	/// <summary>
	/// Used by the Converter on both sides of the mapping.
	/// </summary>
	public int JumpWarpId { get { return this.jid; } set { this.jid = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateStandbyJumpWarp model = (Coop_Model_CharacterStateStandbyJumpWarp)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
            // A direct cast throws if the id resolves to an object that is not a JumpWarp.
            JumpWarp jumpWarp = (JumpWarp)Singleton<StageManager>.I.GetStageObject(model.JumpWarpId);
            return new CharacterStateStandbyJumpWarp(character, jumpWarp);
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateStandbyJumpWarp cstate = (CharacterStateStandbyJumpWarp)state;
            Coop_Model_CharacterStateStandbyJumpWarp model = new Coop_Model_CharacterStateStandbyJumpWarp();

            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);
            // The warp is taken from the state's JumpWarp and sent as its stage id.
            model.JumpWarpId = Singleton<StageManager>.I.GetStageObjectId(cstate.JumpWarp);

            return model;
        }
    }
}
