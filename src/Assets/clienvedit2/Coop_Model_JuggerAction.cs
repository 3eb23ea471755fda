/*
 * Converts JaggerStateAction to and from a packet that extends Coop_Model_CharacterAction, reusing
 * that class's static helpers for every action field. ToPacket copies the state's fields into the
 * model with SetStateParamsToPacket and then adds the owner's stage object ID. ToState looks that
 * ID up as a Monster_1000, builds the state, and fills it with SetPacketParamsToState.
 */
using UnityEngine;

/// <summary>
/// キャラクター-CharacterAction送信用Model
/// It is equal to Coop_Model_CharacterAction at the properties.
/// </summary>
[StatePacket(typeof(JaggerStateAction), typeof(JaggerActionConverter))]
public class Coop_Model_JaggerAction : Coop_Model_CharacterAction
{
    public Coop_Model_JaggerAction()
    {
        this.packet_type = PACKET_TYPE.JAGGER_ACTION;
    }

    /// <summary>
    /// キャラクターのActionConverter
    /// </summary>
    public class JaggerActionConverter : IStatePacketConverter
    {
        public JaggerActionConverter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_JaggerAction model = (Coop_Model_JaggerAction)packet;
            // The ID is read through the base packet parameter. The cast above already throws if
            // the packet is not a Coop_Model_JaggerAction.
            Monster_1000 j = (Monster_1000)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            JaggerStateAction state = new JaggerStateAction(j);
            Coop_Model_CharacterAction.SetPacketParamsToState(state, model);
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            JaggerStateAction bstate = (JaggerStateAction)state;

            Coop_Model_JaggerAction model = new Coop_Model_JaggerAction();
            Coop_Model_CharacterAction.SetStateParamsToPacket(model, bstate);

            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(bstate.owner);

            return model;
        }
    }
}
