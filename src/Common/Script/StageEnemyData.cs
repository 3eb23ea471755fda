/// <summary>
/// ステージ敵データの出現条件（appear 列, Refer.SpawnTrigger の続き）
/// </summary>
public static class StageEnemyData
{
	public enum AppearType
	{
		Boss = (int)Refer.SpawnTrigger.CharaGroup + 1,	// 値は src/ から不明
	}

	public enum Appear
	{
		DOWN = (int)Refer.SpawnTrigger.CharaGroup + 2,	// 値は src/ から不明
	}
}
