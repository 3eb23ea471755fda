/// <summary>
/// 見つかり度の数え手（スニーク）. 段階の表示に使う画像も渡す.
/// </summary>
public interface ISneakRiskCounter
{
	/// <summary>いまの見つかり度</summary>
	float GetDegreeOfRisk();

	UISprite GetSpriteRiskBG();

	UISprite GetSpriteRiskSliderBack();

	UISprite GetSpriteRiskLevelText();
}
