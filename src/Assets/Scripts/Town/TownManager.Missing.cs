/// <summary>
/// 街管理（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class TownManager
{
	/// <summary> 建築物の収納通信中か </summary>
	public bool IsStorageAction { get; private set; }
}
