/// <summary>
/// 定数
/// </summary>
public static class Constants
{
	/// <summary>クエストのゲームタイプ（questGameType, Refer.QuestGameType の続き）</summary>
	public enum QuestGame
	{
		OPEN_ENEMY = (int)Refer.QuestGameType.DamageAttack + 1,	// 値は src/ から不明
	}
}
