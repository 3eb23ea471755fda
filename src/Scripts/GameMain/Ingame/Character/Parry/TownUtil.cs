/// <summary>
/// タウン関連の共通定義
/// </summary>
public static class TownUtil
{
	/// <summary>大工のモーション番号（Monster_0008 の行動番号と同じ）</summary>
	public enum MotionType
	{
		BUILDING = 45,	// 建築作業
		JUMP,			// 建物へジャンプ
	}
}
