/// <summary>
/// ダンジョンクエスト作成モデル
/// </summary>
public class InfiniteQuestGenerateModel : QuestGenerateModel
{
    /// <summary>
    /// 通信先アドレス
    /// </summary>
    public static string Addres = "ajax/dungeon/generate";
}
