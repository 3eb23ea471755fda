/// <summary>
/// QTE 判定の結果の同期（部屋主が送る）
/// </summary>
public class Coop_Model_QuickTimeEventJudgeEnd : Coop_Model_Base
{
	/// <summary>
	/// Packet with the QTE id, its type and whether the judgement succeeded.
	/// </summary>
	public int qteId;
	public int qteType;
	public bool isSuccess;

	public Coop_Model_QuickTimeEventJudgeEnd()
	{
		packet_type = PACKET_TYPE.QTE_JUDGE_END;
	}
}
