/// <summary>
/// Request body for the asset error report: a user id and a URL.
/// </summary>
public class AssetErrorSendParam 
{
	public AssetErrorSendParam () 
	{
	}

	public int userId;
	public string url;
}
