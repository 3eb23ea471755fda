/// <summary>
/// Response shape for the jewel generator info: an int userStatus and a coolEndTime string, with
/// result created up front.
/// </summary>
public class JewelGeneratorInfoModel : BaseModel
{
	public static string URL = "ajax/city/jewel-generator-info";

	public JewelGeneratorInfoModel.Param result = new JewelGeneratorInfoModel.Param();

	public class Param
	{
		public int userStatus;

		public string coolEndTime;
	}
}
