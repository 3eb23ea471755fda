/// <summary>
/// 弾(スキル玉)のレベルアップの同期.
/// </summary>
public class Coop_Model_LevelupBullet : Coop_Model_CharacterStatusEvent
{
	/// <summary>
	/// 弾のID.
	/// </summary>
	public int bulletId;

	/// <summary>
	/// 弾の番号(配列の添字).
	/// </summary>
	public int bulletIndex;

	/// <summary>
	/// 今のレベル.
	/// </summary>
	public int currentLevel;

	public Coop_Model_LevelupBullet()
	{
		packet_type = PACKET_TYPE.LEVELUP_BULLET;
	}

	public Coop_Model_LevelupBullet(Character owner, int statusId) : base(owner, statusId)
	{
		packet_type = PACKET_TYPE.LEVELUP_BULLET;
	}
}
