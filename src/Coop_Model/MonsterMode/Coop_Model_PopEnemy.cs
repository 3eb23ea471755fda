/// <summary>
/// 攻撃からのモンスター出現をホストに依頼する
/// </summary>
public class Coop_Model_PopEnemy : Coop_Model_Base
{
	/// <summary>出現パラメータのキー</summary>
	public int key;
	/// <summary>出現位置にするStageObjectのID</summary>
	public int transId = -1;

	/// <summary>
	/// A new packet has key 0 and transId -1; the constructor sets only the packet type.
	/// </summary>
	public Coop_Model_PopEnemy()
	{
		packet_type = PACKET_TYPE.POP_ENEMY;
	}
}
