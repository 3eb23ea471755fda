
public class UserGoldCompleteModel : BaseModel
{
	public static string path = "ajax/gold/complete";
	/// <summary>
	/// currentGold sits on the model itself, not under a result object.
	/// </summary>
	public int currentGold;
}
