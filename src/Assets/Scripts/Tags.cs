/// <summary>
/// GameObject のタグ名
/// </summary>
public static class Tags
{
	/// <summary>パス探索の間だけ無視する（通れるものとして扱う）地形</summary>
	public const string Passable = "Passable";
}
