/*
 * Converts a character's jet-cannon state to and from a packet holding the warp object's stage id
 * and a target index, the same layout as the cannon-warp packet. ToPacket sends the owner's id,
 * the id of the state's MoveWarp and its m_TargetIndex. ToState resolves the owner as a Character
 * and the id as a CannonWarp, and builds a new CharacterStateJetCannon with the index.
 */
using System;

[StatePacket(typeof(CharacterStateJetCannon), typeof(Coop_Model_CharacterStateJetCannon.Converter))]
public class Coop_Model_CharacterStateJetCannon : Coop_Model_StatePacket
{
    // CannonWarp.
    public int cid;
    /// <summary>
    /// Read through TargetIndex; it is filled from the state's m_TargetIndex.
    /// </summary>
    public int idx;

    public Coop_Model_CharacterStateJetCannon()
    {
        packet_type = PACKET_TYPE.CHARACTER_JETCANNON;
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
			Coop_Model_CharacterStateJetCannon castPacket = (Coop_Model_CharacterStateJetCannon)packet;
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(castPacket.dest_object_id);
			// The explicit cast throws InvalidCastException when the object under CannonWarpId is
			// not a CannonWarp.
			CannonWarp warp = (CannonWarp) Singleton<StageManager>.I.GetStageObject(castPacket.CannonWarpId);
			CharacterStateJetCannon state = new CharacterStateJetCannon(owner, warp, castPacket.TargetIndex);

			return state;
		}

		//送る側の処理
		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateJetCannon castState = (CharacterStateJetCannon)state;
			Coop_Model_CharacterStateJetCannon packet = new Coop_Model_CharacterStateJetCannon();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(castState.owner);
			// The braces that follow form a plain block with no condition, so the id is always
			// written.
			StageObject moveWarpCannon = castState.MoveWarp;
			{
				packet.CannonWarpId = Singleton<StageManager>.I.GetStageObjectId(moveWarpCannon);
			}
			packet.TargetIndex = castState.m_TargetIndex;
			return packet;
		}
    }
}
