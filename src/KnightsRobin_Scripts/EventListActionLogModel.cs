/*
 * Builds the body of an event-list action log request. A Request's Data is filled by one of two
 * setup methods from a UserActionLog.EventList.Status; both set the list type and the referer, and
 * the detail variant also copies area and location info. The enum properties store their values as
 * ints in the plain fields.
 */
using System.Collections.Generic;

public class EventListActionLogModel : BaseModel
{
	public enum eListType
	{
		/// <summary>
		/// EventList starts at 1, so an unset listType of 0 maps to no defined member.
		/// </summary>
		EventList = 1,
		EventDetail,
	}

	public enum eRefererType
	{
		None = 0,
		Normal,
		WebView,
		Mission,
		Quest,
		AppStart,
		Banner,
	}

	public class Request
	{
		public class LocationIdInfo
		{
			public int id;
			public int count;
		}
		
		public class Data
		{
			public int listType;

			public int areaId;
			public List<LocationIdInfo> locationIds = new List<LocationIdInfo>();
			public eListType ListType { get { return (eListType)listType; } set { listType = (int)value; } }

			public int refererType;
			public int referer;
			public eRefererType RefererType { get { return (eRefererType)refererType; } set { refererType = (int)value; } }
		}
		public Data data = new Data();

		public void SetupEventList(UserActionLog.EventList.Status status)
		{
			data.ListType = eListType.EventList;

			data.RefererType = status.referer.type;
			data.referer = status.referer.referer;
		}
		
		public void SetupEventDetail(UserActionLog.EventList.Status status)
		{
			data.ListType = eListType.EventDetail;
			
			data.areaId = status.detail.areaId;
			data.locationIds = status.detail.locationIdInfos;

			data.RefererType = status.referer.type;
			data.referer = status.referer.referer;
		}
	}
	
	public static string URL = "ajax/quest/eventactionlog";
	
	public override bool SkipResponse { get { return true; } }
}
