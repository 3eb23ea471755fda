/// <summary>
/// Sends a buildingId for the illustration list; Param adds scene text, speaker, sound, background
/// and message speed fields to the inherited illustration array.
/// </summary>
public class DivaIllustrationGalleryModel : IllustrationGalleryModel
{
	public static string URL = "ajax/illust/list";

	public Param result = new Param();

	public class SendParam
	{
		public int buildingId;
	}

	public class Param : IllustrationGalleryModel.ParamBase
	{
		public string asset;
		public string speaker;    // ネームスピーカー
		public string description;
		public string bgm;
		public string charaName;
		public string bgImg;
		public float msgSpeed; // 文字送り秒
	}
}
