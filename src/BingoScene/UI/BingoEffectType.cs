// ビンゴ演出の種類
public enum BingoEffectType
{
	Bingo,		// ビンゴ
	Complete,	// 全マス達成
	Next,		// 次のシートへ
}
