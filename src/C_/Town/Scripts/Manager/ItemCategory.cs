/// <summary>
/// アイテムカテゴリ
/// </summary>
public enum ItemCategory
{
	/// <summary>
	/// CHALLENGE has no initializer and is the only member, so its underlying value is 0.
	/// </summary>
	CHALLENGE, // 値は src/ から不明
}
