/// <summary>
/// 無料ガチャ情報.
/// </summary>
public class FreeGachaInfo
{
	/// <summary>
	/// 終了までの文字列.
	/// </summary>
	/// <example>あと23時間</example>
	public string endDesc;
	/// <summary>
	/// リンクURL.
	/// </summary>
	public string linkUrl;
	/// <summary>
	/// ボタン上部画像名.
	/// </summary>
	public string buttonTopImg;
	/// <summary>
	/// リストア可能回数.
	/// </summary>
	/// <remarks>デイリー無料ガチャでのみ有効です.</remarks>
	public int restCount;

	/// <summary>
	/// ボタン上部画像パス.
	/// </summary>
	public string PathButtonTopImg
	{
		// Same rule as CampaignGachaInfo: null when buttonTopImg is null or empty, otherwise the
		// name under TexturesDL/Gacha/ButtonTop/.
		get { return !string.IsNullOrEmpty(buttonTopImg) ? "TexturesDL/Gacha/ButtonTop/" + buttonTopImg : null; }
	}
}
