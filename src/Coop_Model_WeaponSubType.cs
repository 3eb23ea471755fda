/// <summary>
/// Packet carrying a weapon sub type value, a level and whether to play an effect.
/// </summary>
public class Coop_Model_WeaponSubType : Coop_Model_Base {
	public Coop_Model_WeaponSubType () 
	{
		packet_type = PACKET_TYPE.WEAPON_SUB_TYPE;
	}

	public int wst;
	public int level;
	public bool playEffect;
}
