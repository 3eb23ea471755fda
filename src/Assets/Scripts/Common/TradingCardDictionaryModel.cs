/// <summary>
/// Trading card dictionary model.
/// </summary>
public class TradingCardDictionaryModel : BaseModel
{
	/// <summary>
	/// カードの枠の見せ方（SpecialTreasurePresentInfo.viewFrameType、0 は通常の枠）
	/// </summary>
	public enum ViewType
	{
		Visible = 1,	// レア枠を見せる
	}
}
