// エリアの会話既読ログ
public class AreaTalkReadLogModel : BaseModel
{
	public static string URL = "ajax/area/logtalkread";

	public enum BaSkipStates
	{
		Normal,
		Skipped,
	}

	public class SendParam
	{
		public int areaId;
		/// <summary>
		/// Sends Normal or Skipped; as enum members these have the values 0 and 1.
		/// </summary>
		public BaSkipStates skipFlg;
	}

	/// <summary>
	/// Returns true for SkipResponse; this model declares no result field to fill.
	/// </summary>
	public override bool SkipResponse { get { return true; } }
}
