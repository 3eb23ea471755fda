/// <summary>
/// Models a logging call for stage talk reads; the form names the quest, stage, SE type and skip
/// flag, and SkipResponse is fixed to true.
/// </summary>
public class QuestTalkReadLogModel : BaseModel
{
	#region - API -

	public static string addres = "ajax/quest/logstagetalk";

  public override bool SkipResponse
  {
    get
    {
      return true;
    }
  }
	#endregion - API -

	public class RequestLogSendForm
	{
		public int qid; //quest_s_id.
    public int sid; // quest_cs_id, quest_os_id　どちらかが入る.     
    public int seType;  // reference QuestCommonConstData.cs seType.

		public int hard;

		public int skipFlg;
  }
}
