/// <summary>
/// 建物クリスタル建築情報取得用Model
/// </summary>
public class BuiltBUildingCrystalModel : BaseModel
{
	/// <summary>
	/// Only the wrapper is initialised; userCityBuilding inside stays null until a response fills
	/// it.
	/// </summary>
	public BuiltBUildingCrystalModel.Param result = new BuiltBUildingCrystalModel.Param();

	/// <summary>
	/// 建物クリスタル建築パラメータ
	/// </summary>
	public class Param
	{
		/// <summary>
		/// 建物情報
		/// </summary>
		public TownModel.BuiltBuildingInfo userCityBuilding;
		/// <summary>
		/// クリスタル
		/// </summary>
		public int crystal;
	}

	/// <summary>
	/// A new building is placed by master bId and position. RequestLevelupComplete instead names an
	/// existing ubId.
	/// </summary>
	public class RequestBuildComplete
	{
		public static string path = "ajax/city/buildbycrystal";

		/// <summary>
		/// 建築した建物
		/// </summary>
		public int bId;
		/// <summary>
		/// X座標
		/// </summary>
		public int posX;
		/// <summary>
		/// Z座標
		/// </summary>
		public int posZ;
		/// <summary>
		/// 残りクリスタル
		/// </summary>	
		public int nowCrystal;
	}

	public class RequestLevelupComplete
	{
		public static string path = "ajax/city/levelupbycrystal";

		/// <summary>
		/// 建築が完了した建物
		/// </summary>
		public int ubId;
		/// <summary>
		/// 残りクリスタル
		/// </summary>
		public int nowCrystal;
	}
}
