/// <summary>
/// Widgets of one stat row: backgrounds, caption, current value and preview add value.
/// </summary>
public class UI_UnitEnhanceTreeMenuParameter : UnityEngine.MonoBehaviour
{
	public UISprite bg;
	public UISprite captionBG;
	public UILabel caption;
	public UILabel currentValue;
	public UILabel addValue;
}
