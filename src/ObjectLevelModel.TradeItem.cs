/*
 * Request and response for trading items at an area object. SendParam names the event, status
 * type, level, difficulty and location. The result reports whether the trade succeeded, a location
 * dialog, the items involved and any special location actions.
 */
using System.Collections.Generic;

namespace ObjectLevelModel.TradeItem
{
	public class SendParam
	{
		public int eventId;
		public int statusType;
		public int lv;
		public int hard;
		public int locationId;

		public SendParam() { }
		/// <summary>
		/// The level argument is stored in the lv field.
		/// </summary>
		public SendParam(int eventId, int statusType, int level, int hard, int locationId)
		{
			this.eventId = eventId;
			this.statusType = statusType;
			this.lv = level;
			this.hard = hard;
			this.locationId = locationId;
		}

		public static string URL = "ajax/object-level/tradeitem";
	}

	public class ReceiveParam : BaseModel
	{
		/// <summary>
		/// Has no initializer, so it is null until assigned.
		/// </summary>
		public Param result;

		[System.Serializable]
		public class Param
		{   //エリアで利用しているクラス
			public bool tradeFlag;          //交換成功
			public LocationModel.Param.LocationDialogParam locationDialogParam = new LocationModel.Param.LocationDialogParam();
			public List<ItemModel.Param> items = new List<ItemModel.Param>();
			public List<SpecialLocationActionParam> specialLocationActs = new List<SpecialLocationActionParam>();
		}
	}
}
