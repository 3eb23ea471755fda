public partial class TalkReadLogModel
{
    // 送信する会話の種類 (RequestLogSendForm.baType)
    public static class BaTypes
    {
        /// <summary>
        /// Both values come from TalkReadModel.BaTypes, so the two request forms always send the
        /// same numbers.
        /// </summary>
        public const int BeforeBtlTalk = TalkReadModel.BaTypes.BeforeBtlTalk;    // 戦闘前会話
        public const int AfterBtlTalk = TalkReadModel.BaTypes.AfterBtlTalk;      // 戦闘後会話
    }
}
