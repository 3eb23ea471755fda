/*
 * Converts a character's resurrection state to and from a packet. The packet carries the
 * resurrection count, HP and SP rates, attack and hit ids, the reviver's slot id and a
 * summon-monster flag stored as an int. ToPacket reads the count from the owner rather than the
 * state, and encodes the flag as 1 or 0. ToState writes the count straight onto the resolved
 * Character before building a new CharacterStateResurrection from the remaining values.
 */
using System;

[StatePacket(typeof(CharacterStateResurrection), typeof(Coop_Model_CharacterStateResurrection.Converter))]
public class Coop_Model_CharacterStateResurrection : Coop_Model_StatePacket
{
    /// <summary>
    /// Copied from the owner's ResurrectionCount when sent, and written back onto the receiving
    /// Character.
    /// </summary>
    public int resurrectionCount;
    public float hpRate;
    public float spRate;
    public int atkId;
    public int hitId;
    /// <summary>
    /// Defaults to -1, and is passed to the state's constructor unchanged.
    /// </summary>
    public int reviverSlotId = -1;
    /// <summary>
    /// The flag is held as an int. It starts at 1, so a packet that never sets it reads as true on
    /// the receiving side.
    /// </summary>
    public int bSummonMonster = 1;
    public Coop_Model_CharacterStateResurrection()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_RESURRECTION;
    }

    public int ResurrectionCount
    {
        get
        {
            return this.resurrectionCount;
        }
        set
        {
            this.resurrectionCount = value;
        }
    }

    public float HpRate
    {
        get
        {
            return this.hpRate;
        }
        set
        {
            this.hpRate = value;
        }
    }

    public float SpRate
    {
        get
        {
            return this.spRate;
        }
        set
        {
            this.spRate = value;
        }
    }

    public int AtkId
    {
        get
        {
            return this.atkId;
        }
        set
        {
            this.atkId = value;
        }
    }

    public int HitId
    {
        get
        {
            return this.hitId;
        }
        set
        {
            this.hitId = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateResurrection coop_Model_CharacterStateResurrection = (Coop_Model_CharacterStateResurrection)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateResurrection.dest_object_id);
            // The character's count is overwritten before the state is created, so the new state
            // sees the sender's count on its owner.
            character.ResurrectionCount = coop_Model_CharacterStateResurrection.ResurrectionCount;
            // Any non-zero bSummonMonster counts as true. For example, 1 or 2 both give true and
            // only 0 gives false.
            CharacterStateResurrection characterStateResurrection = new CharacterStateResurrection(character, coop_Model_CharacterStateResurrection.HpRate, coop_Model_CharacterStateResurrection.SpRate, coop_Model_CharacterStateResurrection.AtkId, coop_Model_CharacterStateResurrection.HitId, coop_Model_CharacterStateResurrection.bSummonMonster != 0, coop_Model_CharacterStateResurrection.reviverSlotId);
            return characterStateResurrection;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateResurrection characterStateResurrection = (CharacterStateResurrection)state;
            Coop_Model_CharacterStateResurrection coop_Model_CharacterStateResurrection = new Coop_Model_CharacterStateResurrection();
            coop_Model_CharacterStateResurrection.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateResurrection.owner);
            // Read from the owner, not the state, to match the receiving side, which writes the
            // count onto the Character.
            coop_Model_CharacterStateResurrection.ResurrectionCount = characterStateResurrection.owner.ResurrectionCount;
            coop_Model_CharacterStateResurrection.HpRate = characterStateResurrection.HpRate;
            coop_Model_CharacterStateResurrection.SpRate = characterStateResurrection.SpRate;
            coop_Model_CharacterStateResurrection.AtkId = characterStateResurrection.AtkId;
            coop_Model_CharacterStateResurrection.HitId = characterStateResurrection.HitId;
            coop_Model_CharacterStateResurrection.reviverSlotId = characterStateResurrection.reviverSlotId;
            // Encodes the bool as 1 for true and 0 for false, matching the non-zero test used when
            // the state is rebuilt.
            coop_Model_CharacterStateResurrection.bSummonMonster = (!characterStateResurrection.SummonMonster ? 0 : 1);
            return coop_Model_CharacterStateResurrection;
        }
    }
}
