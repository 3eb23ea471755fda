/// <summary>
/// 無限回廊リザルトで出すユニットの残りスタミナ（パイ表示の段数）
/// </summary>
public enum Stamina
{
	Zero,
	One,
	Two,
}
