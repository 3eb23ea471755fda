public partial class TalkReadModel
{
    // 送信する会話の種類 (RequestSendForm.baType)
    public static class BaTypes
    {
        public const int BeforeBtlTalk = 0;    // 戦闘前会話 // 値は src/ から不明
        public const int AfterBtlTalk = 1;     // 戦闘後会話 // 値は src/ から不明
    }
}
