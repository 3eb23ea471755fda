/// <summary>
/// 攻撃のスキップ(入力でとどめの攻撃をする)の同期
/// </summary>
public class Coop_Model_SkipAction : Coop_Model_Base
{
	/// <summary>スキップした攻撃の番号</summary>
	public int skipIndex;
	/// <summary>0: リベンジアタックのとどめ</summary>
	public int type;

	public Coop_Model_SkipAction()
	{
		packet_type = PACKET_TYPE.SKIPACTION;
	}
}
