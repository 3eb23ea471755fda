/*
 * Converts a character's immobile state to and from a packet that carries only the owner's stage
 * object id. ToPacket records the id. ToState resolves it and builds a new CharacterStateImmobile.
 */
using System;

[StatePacket(typeof(CharacterStateImmobile), typeof(Coop_Model_CharacterStateImmobile.Converter))]
public class Coop_Model_CharacterStateImmobile : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateImmobile()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_IMMOBILE;
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {

        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            // Unlike ToPacket, this direction does not check StageManager.IsValid before calling
            // the instance.
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateImmobile characterStateImmobile = new CharacterStateImmobile(character);
            return characterStateImmobile;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            // Returns null instead of a packet when no valid StageManager exists to turn the owner
            // into an id.
            if (!Singleton<StageManager>.IsValid())
            {
                return null;
            }
            CharacterStateImmobile characterStateImmobile = (CharacterStateImmobile)state;
            Coop_Model_CharacterStateImmobile coop_Model_CharacterStateImmobile = new Coop_Model_CharacterStateImmobile();
            coop_Model_CharacterStateImmobile.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateImmobile.owner);
            return coop_Model_CharacterStateImmobile;
        }
    }
}
