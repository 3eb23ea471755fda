/*
 * Converts a character's predation state to and from a packet. The packet names what is being
 * caught either as a plain stage object or as one keyed catch point on a monster. ToPacket sends
 * pid as the caught object's stage id, and sets key only when the state holds a CatchParam.
 * ToState uses key to decide which kind to rebuild: a negative key means a direct ICatchable, and
 * any other key means the monster's catch parameter under that key.
 */
using System;

[StatePacket(typeof(CharacterStatePredation), typeof(Coop_Model_CharacterPredation.Converter))]
public class Coop_Model_CharacterPredation : Coop_Model_StatePacket
{
    public int pid;
    /// <summary>
    /// The -1 default marks "no catch point". ToPacket leaves it at -1 unless the prey is a
    /// CatchParam.
    /// </summary>
    public int key = -1;
    public Coop_Model_CharacterPredation()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_PREDATION;
    }

    public int PreyingObjectId
    {
        get
        {
            return this.pid;
        }
        set
        {
            this.pid = value;
        }
    }

    public int Key
    {
        get
        {
            return this.key;
        }
        set
        {
            this.key = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterPredation coop_Model_CharacterPredation = (Coop_Model_CharacterPredation)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterPredation.dest_object_id);
            CharacterStatePredation characterStatePredation = new CharacterStatePredation(character);
            // Example: pid 15 with key -1 sets PreyingObject to object 15 used as an ICatchable.
            // The `as` yields null when object 15 is not one.
            if (coop_Model_CharacterPredation.Key < 0)
            {
                characterStatePredation.PreyingObject = (Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterPredation.PreyingObjectId) as ICatchable);
            }
            else
            {
                // Example: pid 15 with key 2 fetches monster 15 and sets PreyingObject to its
                // GetCatchParam(2). Key is also stored on the state.
                Monster monster = Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterPredation.PreyingObjectId) as Monster;
                characterStatePredation.Key = coop_Model_CharacterPredation.Key;
                characterStatePredation.PreyingObject = monster.GetCatchParam(coop_Model_CharacterPredation.Key);
            }
            return characterStatePredation;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStatePredation characterStatePredation = (CharacterStatePredation)state;
            Coop_Model_CharacterPredation coop_Model_CharacterPredation = new Coop_Model_CharacterPredation();
            coop_Model_CharacterPredation.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStatePredation.owner);
            // The StageObject case is checked first, so a prey that is a StageObject is always
            // sent with key -1.
            StageObject stageObject = characterStatePredation.PreyingObject as StageObject;
            if (stageObject != null)
            {
                coop_Model_CharacterPredation.PreyingObjectId = Singleton<StageManager>.I.GetStageObjectId(stageObject);
            }
            else
            {
                // For a CatchParam, the monster that owns it is sent as pid and its Key is sent as
                // key. For example, an owner with id 15 and key 2 gives pid 15 and key 2.
                CatchParam catchParam = characterStatePredation.PreyingObject as CatchParam;
                if (catchParam != null)
                {
                    coop_Model_CharacterPredation.PreyingObjectId = Singleton<StageManager>.I.GetStageObjectId(catchParam.Owner);
                    coop_Model_CharacterPredation.Key = catchParam.Key;
                }
            }
            // If the prey is neither type, pid stays 0 and key stays -1.
            return coop_Model_CharacterPredation;
        }
    }
}
