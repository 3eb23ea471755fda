// エリートランク（サーバーの rank 値）
public enum EliteRank
{
	None = 0,
}
