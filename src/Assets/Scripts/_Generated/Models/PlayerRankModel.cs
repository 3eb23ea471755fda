/// <summary>
/// Model whose result holds a rank, a stamina maximum and a name that defaults to empty; result
/// stays null until assigned.
/// </summary>
public class PlayerRankModel : BaseModel
{
	public class Param
	{
		public int rank;
		public int stamina_max;
		public string name = string.Empty;
	}

	public PlayerRankModel.Param result;
}
