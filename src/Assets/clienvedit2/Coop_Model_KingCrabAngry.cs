/*
 * Sends the king crab's angry state, during which a skill is barred for a while. The packet holds
 * the barring time, the skill name and the crab's stage object ID. ToPacket reads AngryTime and
 * skillName off the state. ToState looks the crab up as a Monster_2000 and hands both values to
 * the new state's Setup, time first.
 */
using UnityEngine;

/// <summary>
/// 一定時間Skill使用禁止Model
/// </summary>
[StatePacket(typeof(KingCrabStateAngry), typeof(Converter))]
public class Coop_Model_KingCrabStateAngry : Coop_Model_StatePacket
{
    public Coop_Model_KingCrabStateAngry()
    {
        packet_type = PACKET_TYPE.KINGCRAB_ANGRY;
    }

	/// <summary>
	/// 一定時間Skill使用禁止時間
	/// </summary>
	public float at;
	public float AngryTime { get { return this.at; } set { this.at = value; } }

	/// <summary>
	/// スキル Name
	/// </summary>
	public string sn;
	/// <summary>
	/// Copied as is in both directions with no null or empty check here, so whatever the state held
	/// reaches Setup unchanged.
	/// </summary>
	public string SkillName { get { return this.sn; } set { this.sn = value; } }

    /// <summary>
    /// 一定時間Skill使用禁止とのやり取り
    /// </summary>
    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_KingCrabStateAngry model = (Coop_Model_KingCrabStateAngry)packet;

            Monster_2000 kingCrab = (Monster_2000)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            KingCrabStateAngry state = new KingCrabStateAngry(kingCrab);
			state.Setup(model.AngryTime, model.SkillName);
            return state;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            KingCrabStateAngry cstate = (KingCrabStateAngry)state;

            Coop_Model_KingCrabStateAngry model = new Coop_Model_KingCrabStateAngry();
			model.AngryTime = cstate.AngryTime;
			model.SkillName = cstate.skillName;
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);

            return model;
        }
    }
}
