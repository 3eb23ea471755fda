/*
 * Boost-use request by item id and date id. The response carries mission status, user status and
 * items, and only missionStatus is preset.
 */
using System.Collections.Generic;

public class ItemUseModel : BaseModel
{
	public class RequestUse
	{
		public static string URL = "ajax/item/useboost";

		public int iId;

		public int dateId;
	}

	[System.Serializable]
	public class Param
	{
		public BaseModel.MissionStatus missionStatus = new BaseModel.MissionStatus();

		public UserStatusModel.Param userStatus;

		public List<ItemModel.Param> items;
	}

	public ItemUseModel.Param result;
}
