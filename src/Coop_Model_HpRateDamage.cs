/// <summary>
/// 最大HPや今のHPに対して一定の割合分だけ減らすダメージの通達. 中身はダメージと同じ.
/// </summary>
public class Coop_Model_HpRateDamage : Coop_Model_Damage
{
	/// <summary>
	/// Damage packet whose contents come from Coop_Model_Damage. Both constructors set
	/// HPRATE_DAMAGE, the second after the base has taken the damage data.
	/// </summary>
	public Coop_Model_HpRateDamage()
	{
		packet_type = PACKET_TYPE.HPRATE_DAMAGE;
	}

	public Coop_Model_HpRateDamage(DamageData damage) : base(damage)
	{
		packet_type = PACKET_TYPE.HPRATE_DAMAGE;
	}
}
