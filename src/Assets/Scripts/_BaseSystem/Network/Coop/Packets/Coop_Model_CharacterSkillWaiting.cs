/*
 * Converts a character's skill-waiting state to and from a packet that carries nothing but the
 * owner's stage object id. ToPacket records the id. ToState resolves it to a Character and builds
 * a new CharacterStateSkillWaiting from it alone.
 */
using System;

[StatePacket(typeof(CharacterStateSkillWaiting), typeof(Coop_Model_CharacterSkillWaiting.Converter))]
public class Coop_Model_CharacterSkillWaiting : Coop_Model_StatePacket
{
    public Coop_Model_CharacterSkillWaiting()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_SKILL_WAITING;
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            // The packet is not cast to the derived type, because only the base dest_object_id is
            // read.
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            CharacterStateSkillWaiting characterStateSkillWaiting = new CharacterStateSkillWaiting(character);
            return characterStateSkillWaiting;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateSkillWaiting characterStateSkillWaiting = (CharacterStateSkillWaiting)state;
            Coop_Model_CharacterSkillWaiting coop_Model_CharacterSkillWaiting = new Coop_Model_CharacterSkillWaiting();
            coop_Model_CharacterSkillWaiting.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateSkillWaiting.owner);
            return coop_Model_CharacterSkillWaiting;
        }
    }
}
