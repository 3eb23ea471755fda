/// <summary>
/// 死亡カウント(爆弾タイマー)が0になった時の強制死亡の同期
/// </summary>
public class Coop_Model_CountDownDeath : Coop_Model_Base
{
	/// <summary>
	/// Packet for a forced death when the countdown reaches zero. It carries one flag, cd, which is
	/// also reachable as CanDeath.
	/// </summary>
	public bool cd;		// 死亡できるか

	public Coop_Model_CountDownDeath()
	{
		packet_type = PACKET_TYPE.COUNTDOWN_DEATH;
	}

	public bool CanDeath
	{
		set { cd = value; }
		get { return cd; }
	}
}
