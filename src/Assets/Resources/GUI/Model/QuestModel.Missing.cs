public partial class QuestModel
{
    public partial class Param
    {
        // チャレンジポイント消費の有効状態 (needEventMoneyStatus)
        public enum NeedEventMoneyStatus
        {
            SKIP,       // 消費チェックなし // 値は src/ から不明
            CHECK,      // 所持ポイントを確認 // 値は src/ から不明
            ERROR,      // 挑戦不可 // 値は src/ から不明
        }
    }
}
