/// <summary>
/// Response model for the follow-link endpoint. Param holds follow counts, link and text fields,
/// and campaign progress, with helpers that turn &lt;BR&gt; markers into newlines and build the
/// image asset path.
/// </summary>
public class FollowLinkModel : BaseModel
{
	public class Param
	{
		public int followMaxCnt;

		public int followCnt;

		public string link = string.Empty;

		public string linkUrl = string.Empty;

		public string imgUrl = string.Empty;

		public string notice = string.Empty;

		public string message = string.Empty;

		public int openTwitter;

		public CampaignInfo campaignInfo = new CampaignInfo();

		public string GetDetailText()
		{
			// string.Replace is case-sensitive, so only the upper-case <BR> becomes a newline and
			// <br> stays as it is.
			return notice.Replace("<BR>", "\n");
		}

		public string GetMessage()
		{
			return message.Replace("<BR>", "\n");
		}

		public string GetImagePath()
		{
			// Always appends .png, so imgUrl "banner" gives "TexturesDL/Info/banner.png" and
			// "banner.png" gives "banner.png.png".
			return string.Format("TexturesDL/Info/{0}.png", imgUrl);
		}
	}

	public class CampaignInfo
	{
		public int current;

		public int max;
	}

	public static string URL = "ajax/friend/followlink";

	public Param result = new Param();
}
