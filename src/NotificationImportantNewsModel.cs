/// <summary>
/// Important-news check: result carries only the last-update string of the important news, and it
/// stays null until assigned.
/// </summary>
public class NotificationImportantNewsModel : BaseModel
{
	public const string URL = "ajax/news/news-info";

	public Param result;

	public class Param
	{
		public string importantLastUpdate;
	}
}
