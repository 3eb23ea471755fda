/// <summary>
/// MonsterStateMoveActionでの移動の速さと向きを通達して、ズレを防ぐ
/// </summary>
public class Coop_Model_MonsterMoveActionMoveSync : Coop_Model_Base
{
	/// <summary>
	/// The values are held in ms and mr. MoveSpeed and MoveRotation only read and write these
	/// fields, with no checks or conversion.
	/// </summary>
	public float ms;	// 移動速度
	public float mr;	// 移動方向 (Y軸回りの角度)

	public Coop_Model_MonsterMoveActionMoveSync()
	{
		packet_type = PACKET_TYPE.MONSTER_STATE_MOVE_ACTION_MOVE_SYNC;
	}

	public float MoveSpeed
	{
		set { ms = value; }
		get { return ms; }
	}

	public float MoveRotation
	{
		set { mr = value; }
		get { return mr; }
	}
}
