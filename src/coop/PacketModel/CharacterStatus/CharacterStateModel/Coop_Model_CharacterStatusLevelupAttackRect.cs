/// <summary>
/// 限界突破後の攻撃実態(かたまり)のレベルと終了の同期.
/// </summary>
public class Coop_Model_CharacterStatusLevelupAttackRect : Coop_Model_CharacterStatusEvent
{
	/// <summary>
	/// 今のレベル.
	/// </summary>
	public int currentLevel;

	/// <summary>
	/// 終了するか.
	/// </summary>
	public bool finish;

	/// <summary>
	/// Sets only the packet type, so currentLevel stays 0 and finish stays false until they are
	/// filled.
	/// </summary>
	public Coop_Model_CharacterStatusLevelupAttackRect()
	{
		packet_type = PACKET_TYPE.CHARACTER_STATUS_LEVELUP_ATTACK_RECT;
	}

	/// <summary>
	/// Sets the same packet type after the base constructor takes owner and statusId.
	/// </summary>
	public Coop_Model_CharacterStatusLevelupAttackRect(Character owner, int statusId) : base(owner, statusId)
	{
		packet_type = PACKET_TYPE.CHARACTER_STATUS_LEVELUP_ATTACK_RECT;
	}
}
