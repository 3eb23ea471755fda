// 協力クエストの会話既読ログ
public class CoopTalkReadLogModel
{
	public static string URL = "ajax/coop/logtalkread";

	/// <summary>
	/// Carries qid and skipFlg as raw integers, both filled in by the caller.
	/// </summary>
	public class CoopTalkReadLogPostParameter
	{
		public int qid;
		public int skipFlg;
	}
}
