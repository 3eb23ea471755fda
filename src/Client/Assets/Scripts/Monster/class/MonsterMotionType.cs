/// <summary>
/// モンスターのモーション番号（GetMotionName に渡す）
/// </summary>
public static class MonsterMotionType
{
	public const int Run = (int)Monster.DefaultMotionId.Run;
	public const int BackRun = 11;	// 値は src/ から不明
}
