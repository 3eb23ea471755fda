/// <summary>
/// アセットバンドルのエラーを送信するエラーAPIクラス
/// </summary>
public class AssetErrorModel : BaseModel
{
	/// <summary>
	/// Relative endpoint path; the response Param declares no fields.
	/// </summary>
	public static string URL = "ajax/errorlog/add404errorlog";
	
	public class Param
	{
	}
	
	public Param result = new Param();
}
