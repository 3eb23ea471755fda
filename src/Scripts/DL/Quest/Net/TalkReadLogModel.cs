public partial class TalkReadLogModel : BaseModel
{
    #region - API -

    public static string addres = "ajax/quest/logtalkread";

    /// <summary>
    /// Fixed to true for every instance of this log call.
    /// </summary>
    public override bool SkipResponse
    {
        get
        {
            return true;
        }
    }
    #endregion - API -

    /// <summary>
    /// Request body for the talk-read log: quest id, battle type, difficulty flag and skip flag.
    /// </summary>
    public class RequestLogSendForm
    {
        public int qid; //quest_s_id.

        public int baType;
        public int hard;

        public int skipFlg;
    }
}
