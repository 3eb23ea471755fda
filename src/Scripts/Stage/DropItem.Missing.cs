/// <summary>
/// ドロップアイテム（呼び出し側が使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class DropItem
{
	/// <summary> ドロップするリソースの種類（リソースアイコン名の並びの番号） </summary>
	public enum DropType
	{
		Resource_gold = 0,	// ゴールド
		Resource_soul = 1,	// ソウル
	}
}
