/// <summary>
/// Sends an assetName to the city script call and reads back enable and assetName.
/// </summary>
public class TownTalkAssetNameModel : BaseModel
{
	public Param result = new Param();

	public class Request
	{
		public string assetName;

		public static string path = "ajax/city/script";
	}

	public class Param
	{
		public int enable;
		public string assetName;
	}
}
