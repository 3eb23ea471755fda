// エフェクトID（モンスター用）
public enum EffectIndex
{
	ID_ENEMY_HOLD_AREA_BARRIER,	// 値は src/ から不明
}
