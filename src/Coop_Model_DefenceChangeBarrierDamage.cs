/// <summary>
/// 攻撃でディフェンスチェンジして、バリアが破られた際のダメージの同期
/// </summary>
public class Coop_Model_DefenceChangeBarrierDamage : Coop_Model_Base
{
	/// <summary>
	/// Packet with the barrier damage (dmg) and the weak-point flag (iw), each also wrapped by a
	/// property.
	/// </summary>
	public int		dmg;	// バリアへのダメージ
	public bool		iw;		// 弱点ダメージとして数えるか

	public Coop_Model_DefenceChangeBarrierDamage()
	{
		packet_type = PACKET_TYPE.DEFENCE_CHANGE_BARRIER_DAMAGE;
	}

	/// <summary>
	/// Chains to the default constructor, so the packet type is set before the fields.
	/// </summary>
	public Coop_Model_DefenceChangeBarrierDamage(int damage, bool isWeak) : this()
	{
		dmg = damage;
		iw = isWeak;
	}

	public int DAMAGE
	{
		set { dmg = value; }
		get { return dmg; }
	}

	public bool IsWeak
	{
		set { iw = value; }
		get { return iw; }
	}
}
