/// <summary>
/// 「隊長」のAI種別（MonsterAi）
/// </summary>
public partial class Monster_0044
{
	private enum eEnemyAiType
	{
		DEFAULT = 0,	// デフォルトAI
	}
}
