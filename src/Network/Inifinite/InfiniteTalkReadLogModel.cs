/// <summary>
/// Describes the talk-read log request: its URL, a script code with skip flag, and SkipResponse
/// true.
/// </summary>
public class InfiniteTalkReadLogModel : BaseModel
{
	public static string URL = "ajax/dungeon/logtalkread";

	public override bool SkipResponse
	{
		get
		{
			return true;
		}
	}

	public class InfiniteTalkReadLogPostParameter
	{
		public string scriptCd;

		public int skipFlg;
	}
}
