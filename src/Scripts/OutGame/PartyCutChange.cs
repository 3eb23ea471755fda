/// <summary>
/// パーティのカット切り替え（地域限定の号砲カット）
/// </summary>
public static class PartyCutChange
{
	/// <summary>
	/// {0:D3} zero-pads the area id to three digits, so area 7 with "low" gives
	/// hugecut_007_low.prefab.
	/// </summary>
	private const string HugeCutPath = "OutGame/Explore/HugeCut/hugecut_{0:D3}_{1}.prefab";

	// 号砲カット（低負荷版）のパス
	public static string GetLoadHugeCutNameLow(int areaId)
	{
		return string.Format(HugeCutPath, areaId, "low");
	}

	// 号砲カット（高品質版）のパス
	public static string GetLoadHugeCutNameHigh(int areaId)
	{
		return string.Format(HugeCutPath, areaId, "high");
	}
}
