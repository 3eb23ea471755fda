/// <summary>
/// Packet with an index, an invalid time and a version number.
/// </summary>
public class Coop_Model_SkillTouch : Coop_Model_Base
{
	public int		index;
	public float	invalidTime;
	public int		version;

	public
	Coop_Model_SkillTouch()
	{
		packet_type = PACKET_TYPE.SKILL_TOUCH;
	}
}
