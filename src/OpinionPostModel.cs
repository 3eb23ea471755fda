/// <summary>
/// Opinion post: Request carries the URL and the message text, and the result reports success as an
/// int.
/// </summary>
public class OpinionPostModel : BaseModel
{
    public Param result = new Param();

	public class Param
	{
        public int success;
    }

    public class Request
    {
		public static string URL = "ajax/opinion/post";

        public string msg;
    }
}
