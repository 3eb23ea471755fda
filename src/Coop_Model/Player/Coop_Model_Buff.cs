/// <summary>
/// パッシブスキルのバフの同期
/// </summary>
public class Coop_Model_Buff : Coop_Model_Base
{
	public PassiveSkillBuffParam.BuffParam bp = new PassiveSkillBuffParam.BuffParam();

	public Coop_Model_Buff()
	{
		packet_type = PACKET_TYPE.BUFF;
	}

	/// <summary>
	/// Chains to the parameterless constructor so the packet type is set, then replaces the default
	/// BuffParam with param.
	/// </summary>
	public Coop_Model_Buff(PassiveSkillBuffParam.BuffParam param) : this()
	{
		bp = param;
	}

	public PassiveSkillBuffParam.BuffParam BuffParam
	{
		set { bp = value; }
		get { return bp; }
	}
}
