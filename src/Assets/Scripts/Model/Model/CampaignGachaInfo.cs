/// <summary>
/// キャンペーンガチャ情報.
/// </summary>
public class CampaignGachaInfo
{
	/// <summary>
	/// キャンペーンID.
	/// </summary>
	public int campaignId;
	/// <summary>
	/// ボタン上部画像名.
	/// </summary>
	public string buttonTopImg;
	/// <summary>
	/// 説明.
	/// </summary>
	public string desc;

	/// <summary>
	/// ボタン上部画像のパス.
	/// </summary>
	public string buttonTopImgPath
	{
		// Yields null, not the bare folder prefix, when buttonTopImg is null or empty, so callers
		// must handle a null path.
		get { return !string.IsNullOrEmpty(buttonTopImg) ? "TexturesDL/Gacha/ButtonTop/" + buttonTopImg : null; }
	}
}
