/*
 * Converts a character's fook-shot movement state to and from a packet holding one extra stage
 * object id, the target being moved toward. ToPacket sends the owner's id and the state's
 * targetObj id. ToState resolves both ids and builds a new CharacterStateFookShotMove with the
 * target object.
 */
using System;

[StatePacket(typeof(CharacterStateFookShotMove), typeof(Coop_Model_CharacterStateFookShotMove.Converter))]
public class Coop_Model_CharacterStateFookShotMove : Coop_Model_StatePacket
{
    /// <summary>
    /// Stage object id of the target, read through FookTargetId.
    /// </summary>
    public int ftid;
    public Coop_Model_CharacterStateFookShotMove()
    {
        this.packet_type = PACKET_TYPE.FOOK_SHOT_MOVE;
    }
    
    public int FookTargetId
    {
        get
        {
            return this.ftid;
        }
        set
        {
            this.ftid = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateFookShotMove coop_Model_CharacterStateFookShotMove = (Coop_Model_CharacterStateFookShotMove)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateFookShotMove.dest_object_id);
            StageObject stageObject = Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateFookShotMove.FookTargetId);
            // The third constructor argument is passed as null, because the packet carries nothing
            // for it.
            CharacterStateFookShotMove characterStateFookShotMove = new CharacterStateFookShotMove(character, stageObject, null);
            return characterStateFookShotMove;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateFookShotMove characterStateFookShotMove = (CharacterStateFookShotMove)state;
            Coop_Model_CharacterStateFookShotMove coop_Model_CharacterStateFookShotMove = new Coop_Model_CharacterStateFookShotMove();
            coop_Model_CharacterStateFookShotMove.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateFookShotMove.owner);
            // Only the target's id is sent; the receiver resolves it back through GetStageObject.
            StageObject targetObj = characterStateFookShotMove.targetObj;
            coop_Model_CharacterStateFookShotMove.FookTargetId = Singleton<StageManager>.I.GetStageObjectId(targetObj);
            return coop_Model_CharacterStateFookShotMove;
        }
    }
}
