/// <summary>
/// エリアリセットを実行するModelクラス
/// </summary>
public class AreaResetModel : BaseModel
{
	/// <summary>
	/// This class holds only the endpoint path. It defines no request or response fields.
	/// </summary>
	public static string URL = "ajax/area/newgame";
}
