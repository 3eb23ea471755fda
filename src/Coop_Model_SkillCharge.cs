/// <summary>
/// Packet holding a single isEnter flag, sent as SKILL_CHARGE.
/// </summary>
public class Coop_Model_SkillCharge : Coop_Model_Base
{
	public bool isEnter;

	public
	Coop_Model_SkillCharge()
	{
		packet_type = PACKET_TYPE.SKILL_CHARGE;
	}
}
