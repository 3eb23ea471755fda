/// <summary>
/// エフェクトテーブル.
/// </summary>
public static class EffectTable
{
	/// <summary>
	/// エフェクトID.
	/// </summary>
	public enum No
	{
		SUMMONTABLY_SPRITE_GHOST,	// 値は src/ から不明
		VEHICLE_SUMMONTABLY_MOCO_FIRECAT_ENTRANCE,	// 値は src/ から不明
		VEHICLE_SUMMONTABLY_ENEMYVIRUSHIDE01_CLOG_EFFECT,	// 値は src/ から不明
		VEHICLE_SUMMONTABLY_FIREBALL_EFFECT,	// 値は src/ から不明
		VEHICLE_SUMMONTABLY_PANDA_EFFECT,	// 値は src/ から不明
	}
}
