/// <summary>
/// ダンジョン完了モデル
/// </summary>
public class InfiniteQuestCompleteModel : QuestCompleteModel
{
}
