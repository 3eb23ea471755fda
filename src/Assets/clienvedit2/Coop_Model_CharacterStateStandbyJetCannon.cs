/*
 * Converts a character's standby-for-jet-cannon state to and from a network packet. ToPacket turns
 * the state's owner and its jet cannon into two stage object IDs through StageManager. ToState
 * looks both IDs up again and builds a fresh CharacterStateStandbyJetCannon from the two objects.
 * The StatePacket attribute pairs that state type with the nested Converter.
 */
using UnityEngine;

/// <summary>
/// キャラクターの状態送信用Model　JetCannonへの移動
/// </summary>
[StatePacket(typeof(CharacterStateStandbyJetCannon), typeof(Converter))]
public class Coop_Model_CharacterStateStandbyJetCannon : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateStandbyJetCannon()
    {
        packet_type = PACKET_TYPE.CHARACTER_STANDBY_JETCANNON;
    }

	/// <summary>
	/// Jet Cannon ID
	/// </summary>	
	public int cid;
	/// <summary>
	/// Wraps cid. ToPacket fills it with the jet cannon's stage object ID, and ToState reads it
	/// back to find that object again.
	/// </summary>
	public int JetCannonId { get { return this.cid; } set { this.cid = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateStandbyJetCannon model = (Coop_Model_CharacterStateStandbyJetCannon)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
            // The object found under this ID is cast to JetCannon, so an object of another type
            // throws InvalidCastException here.
            JetCannon jetCannon = (JetCannon)Singleton<StageManager>.I.GetStageObject(model.JetCannonId);
            CharacterStateStandbyJetCannon state = new CharacterStateStandbyJetCannon(character, jetCannon);
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateStandbyJetCannon cstate = (CharacterStateStandbyJetCannon)state;
            Coop_Model_CharacterStateStandbyJetCannon model = new Coop_Model_CharacterStateStandbyJetCannon();

            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);
            StageObject jetCannon = cstate.JetCannon;
            model.JetCannonId = Singleton<StageManager>.I.GetStageObjectId(jetCannon);

            return model;
        }
    }
}
