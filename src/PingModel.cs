/// <summary>
/// Ping call to the regist endpoint: it sends no parameters and overrides SkipResponse to return
/// true.
/// </summary>
public class PingModel : BaseModel
{
    public PingModel()
    {
    }

	public override bool SkipResponse
	{
		get
		{
			return true;
		}
	}


	public static string URL = "ajax/regist/ping";
}
