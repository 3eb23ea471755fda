/// <summary>
/// 製品ごとの設定値
/// </summary>
public static class ProductValues
{
	// 限界突破（上位職）のスタイル変更を表示に使うか
	// （探索出発カットは JobStyleScene.None のモデルで演出するので使わない）
	private const bool LIMIT_BREAK_ENABLED = false;

	public static bool GetLimitBreakEnabled()
	{
		return LIMIT_BREAK_ENABLED;
	}
}
