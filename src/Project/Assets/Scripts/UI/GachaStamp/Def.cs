/// <summary>
/// 定義
/// </summary>
public static class Def
{
	/// <summary>UIで使うエフェクトID</summary>
	public enum EFFECT_UIID_CODE
	{
		GACHASTAMP_CURRENT,	// 値は src/ から不明
		GACHASTAMP_GET,		// 値は src/ から不明
	}
}
