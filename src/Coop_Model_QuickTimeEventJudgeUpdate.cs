/// <summary>
/// QTE 判定中の回数（タップ数など）の同期
/// </summary>
public class Coop_Model_QuickTimeEventJudgeUpdate : Coop_Model_Base
{
	/// <summary>
	/// Packet with the QTE id, its type and the running count during judgement.
	/// </summary>
	public int qteId;
	public int qteType;
	public int updateNum;

	public Coop_Model_QuickTimeEventJudgeUpdate()
	{
		packet_type = PACKET_TYPE.QTE_JUDGE_UPDATE;
	}
}
