/// <summary>
/// Requests a jet-travel completion reward by eid and qm; result holds presentNum.
/// </summary>
public class JetTravelGetRewardModel : BaseModel
{
	public class PostParameter
	{
		public int eid;

		public int qm;
	}

	public class Param
	{
		public int presentNum;
	}

	public static string URL = "ajax/jet-travel/get-complete-reward";

	public JetTravelGetRewardModel.Param result;
}
