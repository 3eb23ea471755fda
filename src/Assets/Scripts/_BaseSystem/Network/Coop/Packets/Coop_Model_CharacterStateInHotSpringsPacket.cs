/*
 * Converts a character's hot-springs state to and from a packet that carries only the owner's
 * stage object id. ToPacket records the id. ToState resolves it to a Character and builds a new
 * CharacterStateInHotSprings from it, so no other details of the state are sent.
 */
using System;

[StatePacket(typeof(CharacterStateInHotSprings), typeof(Coop_Model_CharacterStateInHotSprings.Converter))]
public class Coop_Model_CharacterStateInHotSprings : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateInHotSprings()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_INHOTSPRINGS;
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateInHotSprings coop_Model_CharacterStateInHotSprings = (Coop_Model_CharacterStateInHotSprings)packet;
            // The explicit cast throws InvalidCastException when the object found is not a
            // Character.
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateInHotSprings.dest_object_id);
            CharacterStateInHotSprings characterStateInHotSprings = new CharacterStateInHotSprings(character);
            return characterStateInHotSprings;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateInHotSprings characterStateInHotSprings = (CharacterStateInHotSprings)state;
            Coop_Model_CharacterStateInHotSprings coop_Model_CharacterStateInHotSprings = new Coop_Model_CharacterStateInHotSprings();
            // No StageManager.IsValid check is made before calling the instance here.
            coop_Model_CharacterStateInHotSprings.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateInHotSprings.owner);
            return coop_Model_CharacterStateInHotSprings;
        }
    }
}
