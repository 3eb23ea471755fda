/// <summary>
/// 敵・オブジェクトのスコア値の種類（scoreKey1 に入るクエスト条件 Refer.QuestGameType の値）
/// </summary>
public enum ScoreValueType
{
	DESTROY = (int)Refer.QuestGameType.ScoreAttack,	// スコアアタック：倒す・壊すと得るスコア
}
