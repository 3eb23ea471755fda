/*
 * Request and response for the theater location list. SendParam sends a category and a page, and
 * the result returns paging bounds with one Item per location. Item.status is an int meant to
 * match StatusType, and banner paths are built by the area model's event image helper.
 */
using System.Collections.Generic;

public class MuseumStoryViewerEventListModel : BaseModel
{
	public const string path = "ajax/theater/locationlist";

	public Param result = new Param();

	public enum StatusType
	{
		New = 0,    //未読
		NotComplete,//未クリア
		Completed,  //クリア済
		/// <summary>
		/// Follows Completed, so it equals 3, the count of real statuses.
		/// </summary>
		MAX,
	}

	[System.Serializable]
	public class Param
	{
		public int category = 0;
		public int page;
		public int pageNumMax;
		public List<Item> locationListData = new List<Item>();
	}

	[System.Serializable]
	public class Item
	{
		public int locationId;
		public string name = string.Empty;
		public string description = string.Empty;
		public string bannerImg = string.Empty;
		public int status;
		/// <summary>
		/// Starts at -1, so an Item whose hard is never set can be told apart from difficulty 0.
		/// </summary>
		public int hard = -1;
		public string difficultyName;

		public string GetImgPath()
		{
			return AreaModel.GetEventImageAssetPath(bannerImg);
		}
	}

	public class SendParam
	{
		public int category = 0;
		public int page;
	}
}
