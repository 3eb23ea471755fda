/// <summary>
/// Packet holding one skill id in sid, exposed through the CatchSuccessActionSkillId property.
/// </summary>
public class Coop_Model_MonsterCatch : Coop_Model_Base
{
	public int sid; // SkillId

	public
	Coop_Model_MonsterCatch()
	{
		this.packet_type = PACKET_TYPE.MONSTER_CATCH;
	}


	public int CatchSuccessActionSkillId
	{
		set { sid = value; }
		get { return sid; }
	}


}
