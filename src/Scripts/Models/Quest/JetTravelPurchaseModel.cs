/// <summary>
/// Purchase shapes for jet travel: PostParameter sends eid and isZeroPrice, and result returns the
/// gold, the travel detail and a mission status that starts out non-null.
/// </summary>
public class JetTravelPurchaseModel : BaseModel
{
	public JetTravelPurchaseModel.Param result;

	public static string URL = "ajax/jet-travel/buy";

	public class Param
	{
		public JetTravelPurchaseModel.JetTravelPurchaseMaterialInfo userData;
		public JetTravelLocationModel.JetTravelDetailInfo eventData;
		public BaseModel.MissionStatus missionStatus = new BaseModel.MissionStatus();
	}

	public class JetTravelPurchaseMaterialInfo
	{
		public int gold;
	}

	public class PostParameter
	{
		public int eid;
		public bool isZeroPrice;
	}
}
