/*
 * Shapes for the keep and multiplekeep calls: one sends a single ubId, the other a list of ubIds
 * plus basementId, and both read Param with user status, added parameters, cards and the storable
 * list.
 */
using System.Collections.Generic;

public class TownStorageModel : BaseModel
{
	public Param result = new Param();

	public class RequestStorageBuilding
	{
		public int ubId;

		public static string path = "ajax/city/keep";
	}

	public class RequestMultipleStorageBuilding
	{
		public List<int> ubId;
		public int basementId;

		public static string path = "ajax/city/multiplekeep";
	}

	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<TownStorableListModel.TownStorableInfo> userCityStorableArr = new List<TownStorableListModel.TownStorableInfo>();
	}
}
