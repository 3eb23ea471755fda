/// <summary>
/// 地形効果(隕石とか)の同期. ホストが決めた優先IDと攻撃データを送る.
/// </summary>
public class Coop_Model_TerrainEffect : Coop_Model_Base
{
	/// <summary>
	/// Packet with the priority id, attack id and hit data order under the short names pid, aid and
	/// oid, each with a property. The three-argument constructor chains to the default one, so the
	/// packet type is set first.
	/// </summary>
	public int pid;		// 優先ID
	public int aid;		// 攻撃ID
	public int oid;		// ヒットデータの順番

	public Coop_Model_TerrainEffect()
	{
		packet_type = PACKET_TYPE.TERRAIN_EFFECT;
	}

	public Coop_Model_TerrainEffect(int priorityId, int atkId, int orderId) : this()
	{
		pid = priorityId;
		aid = atkId;
		oid = orderId;
	}

	public int PriorityId
	{
		set { pid = value; }
		get { return pid; }
	}

	public int AtkId
	{
		set { aid = value; }
		get { return aid; }
	}

	public int OrderId
	{
		set { oid = value; }
		get { return oid; }
	}
}
