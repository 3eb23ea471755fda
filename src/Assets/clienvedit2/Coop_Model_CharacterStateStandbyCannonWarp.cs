/*
 * Converts a character's standby-for-cannon-warp state to and from a network packet. ToPacket
 * turns the state's owner and its cannon warp into two stage object IDs through StageManager.
 * ToState looks both IDs up again and builds a fresh CharacterStateStandbyCannonWarp from the two
 * objects. The StatePacket attribute pairs that state type with the nested Converter.
 */
using UnityEngine;

/// <summary>
/// キャラクターの状態送信用Model　CannonWarpへの移動
/// </summary>
[StatePacket(typeof(CharacterStateStandbyCannonWarp), typeof(Converter))]
public class Coop_Model_CharacterStateStandbyCannonWarp : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateStandbyCannonWarp()
    {
        packet_type = PACKET_TYPE.CHARACTER_STANDBY_CANNON_WARP;
    }

	/// <summary>
	/// Cannon Warp ID
	/// </summary>	
	public int cid;
	/// <summary>
	/// Wraps cid. ToPacket fills it with the cannon warp's stage object ID, and ToState reads it
	/// back to find that object again.
	/// </summary>
	public int CannonWarpId { get { return this.cid; } set { this.cid = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateStandbyCannonWarp model = (Coop_Model_CharacterStateStandbyCannonWarp)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
            // The object found under this ID is cast to CannonWarp, so an object of another type
            // throws InvalidCastException here.
            CannonWarp cannonWarp = (CannonWarp)Singleton<StageManager>.I.GetStageObject(model.CannonWarpId);
            CharacterStateStandbyCannonWarp state = new CharacterStateStandbyCannonWarp(character, cannonWarp);
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateStandbyCannonWarp cstate = (CharacterStateStandbyCannonWarp)state;
            Coop_Model_CharacterStateStandbyCannonWarp model = new Coop_Model_CharacterStateStandbyCannonWarp();

            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);
            StageObject cannonWarp = cstate.CannonWarp;
            model.CannonWarpId = Singleton<StageManager>.I.GetStageObjectId(cannonWarp);

            return model;
        }
    }
}
