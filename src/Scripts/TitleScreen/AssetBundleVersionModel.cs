/// <summary>
/// アセットバンドルバージョンチェックAPIクラス
/// </summary>
public class AssetBundleVersionModel : BaseModel 
{
	/// <summary>
	/// Relative endpoint path; the response carries user status and user info objects created by
	/// default.
	/// </summary>
	public static string URL = "ajax/assetbundle/version";
	
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	}
	
	public Param result = new Param();

	/// <summary>
	/// Defaults to false.
	/// </summary>
	public bool useSplitSeBundle = false;
}
